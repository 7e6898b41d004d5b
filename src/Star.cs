using UnityEngine;

public class Star : MonoBehaviour {
	public AudioClip starSound;
	bool isEntered;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider col){
		if (col.gameObject.tag == "Ball" && !isEntered){
			audio.PlayOneShot(starSound);
			// Hides every renderer under the parent, not just this one. The flag keeps the sound
			// to one play.
			Renderer[] renders = gameObject.transform.parent.GetComponentsInChildren<Renderer>();
			foreach (Renderer ren in renders){
				ren.enabled = false;
			}
			isEntered = true;
		}
	}
}
