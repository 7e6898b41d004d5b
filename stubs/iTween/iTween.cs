// A small working replacement for the iTween tween library, not iTween itself: only what Controller calls.
// Each tween is a script on the object that it moves, advanced by the engine stand-in's frames.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType { easeOutExpo }

	public static Hashtable Hash(params object[] args) {
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	// Moves the object from where it stands to "position", a Transform's position or a Vector3.
	public static void MoveTo(GameObject target, Hashtable args) {
		Vector3 from = target.transform.position;
		Transform place = args["position"] as Transform;
		Vector3 to = place != null ? place.position : (Vector3)args["position"];
		Tween(target, args, share => target.transform.position = from + (to - from) * share);
	}

	// Sends the value going from "from" to "to" to the object's "onupdate" method every frame.
	public static void ValueTo(GameObject target, Hashtable args) {
		float from = (float)args["from"], to = (float)args["to"];
		Tween(target, args, share => target.SendMessage((string)args["onupdate"], from + (to - from) * share));
	}

	/// <summary>
	/// Ignores every key except those used here, unlike iTween, which also reads keys such as delay
	/// and oncomplete.
	/// </summary>
	static void Tween(GameObject target, Hashtable args, Action<float> apply) {
		target.AddComponent<iTween>().StartCoroutine(Run((float)args["time"], apply));
	}

	// easeOutExpo, the one ease that the game uses; the tween ends exactly on its target.
	static IEnumerator Run(float time, Action<float> apply) {
		for (float elapsed = 0; elapsed < time; elapsed += Time.deltaTime) {
			apply(1 - (float)Math.Pow(2, -10 * elapsed / time));
			yield return null;
		}
		apply(1);
	}
}
