// A plain stand-in for the Unity engine (Unity 4 API), not the engine itself: only the types and members
// that the game's scripts, iTween and the example call, with the engine rules that they rely on (the frame
// loop, Start and Update, coroutines, messages by name, the scene's objects). No physics, renderer or sound
// device: the host (example/) sends the contacts, and a sound played is a printed line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	// The host's part: the scenes by name, the frame loop, the keys and the prefabs.
	public static class Host {
		public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		internal static List<GameObject> objects = new List<GameObject>(), doomed = new List<GameObject>();
		internal static List<Routine> routines = new List<Routine>();
		internal static string levelToLoad;
		internal static int frame;

		public static void Press(KeyCode key) { Input.down = key; }

		public static void KeepAsPrefab(GameObject prefab) {
			foreach (GameObject part in prefab.Tree()) objects.Remove(part);
		}

		public static void Run(float seconds) {
			for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--) Frame();
		}

		public static void Frame() {
			Time.time = ++frame * Time.deltaTime;
			List<MonoBehaviour> scripts = objects.SelectMany(go => go.GetComponents<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour script in scripts.Where(s => !s.started)) {
				script.started = true;
				script.Send("Start", null);
			}
			foreach (MonoBehaviour script in scripts) if (script) script.Send("Update", null);
			foreach (Routine routine in routines.ToList()) {
				if (!routine.owner) routines.Remove(routine);
				else if (routine.frame < frame && Time.time >= routine.wake) routine.Next();
			}
			Input.down = KeyCode.None;
			foreach (GameObject part in doomed.SelectMany(go => go.Tree()).ToList()) {
				part.destroyed = true;
				objects.Remove(part);
			}
			doomed.Clear();
			if (levelToLoad == null) return;
			foreach (GameObject go in objects) go.destroyed = true;
			objects.Clear();
			routines.Clear();
			string scene = levelToLoad;
			levelToLoad = null;
			Scenes[scene]();
		}
	}

	// A coroutine: runs to its next yield; WaitForSeconds wakes it after that much game time, anything else next frame.
	class Routine {
		internal MonoBehaviour owner;
		internal IEnumerator steps;
		internal int frame;
		internal float wake;

		internal void Next() {
			if (!steps.MoveNext()) {
				Host.routines.Remove(this);
				return;
			}
			WaitForSeconds wait = steps.Current as WaitForSeconds;
			frame = Host.frame;
			wake = Time.time + (wait == null ? 0 : wait.seconds);
		}
	}

	public class Object {
		public string name;

		public static implicit operator bool(Object o) { return o != null && !o.Dead(); }
		internal virtual bool Dead() { return false; }

		/// <summary>
		/// Only a GameObject can be destroyed here; a component passed in fails the cast, unlike
		/// Unity, which removes that component.
		/// </summary>
		public static void Destroy(Object obj) { Host.doomed.Add((GameObject)obj); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject copy = Copy((GameObject)original, null);
			copy.name += "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		// The copy's scripts get the original's public fields, as Unity copies serialized fields.
		static GameObject Copy(GameObject original, Transform parent) {
			GameObject copy = new GameObject(original.name);
			copy.tag = original.tag;
			copy.transform.parent = parent;
			copy.transform.localPosition = original.transform.localPosition;
			foreach (Component part in original.GetComponents<Component>().Where(c => !(c is Transform))) {
				Component copied = copy.AddComponent(part.GetType());
				// Only public fields are copied and references are kept as they are, unlike Unity,
				// which also copies private serialized fields and points references within the
				// copied objects at the copies.
				foreach (FieldInfo field in part.GetType().GetFields()) field.SetValue(copied, field.GetValue(part));
			}
			foreach (Transform child in original.transform.children) Copy(child.gameObject, copy.transform);
			return copy;
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public Transform transform;
		internal bool destroyed;
		List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Host.objects.Add(this);
		}

		internal override bool Dead() { return destroyed; }

		internal IEnumerable<GameObject> Tree() {
			return new[] { this }.Concat(transform.children.SelectMany(child => child.gameObject.Tree()));
		}

		public Component AddComponent(Type type) {
			Component part = (Component)Activator.CreateInstance(type);
			part.gameObject = this;
			components.Add(part);
			return part;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() where T : Component { return components.OfType<T>().ToArray(); }
		public T[] GetComponentsInChildren<T>() where T : Component {
			return Tree().SelectMany(go => go.GetComponents<T>()).ToArray();
		}

		/// <summary>
		/// The name is matched as a whole, with no "/" paths, unlike Unity, which can follow a path
		/// through children.
		/// </summary>
		public static GameObject Find(string name) { return Host.objects.FirstOrDefault(go => go.name == name); }
		/// <summary>
		/// Any tag string is accepted and gives null when nothing has it, unlike Unity, which
		/// throws for a tag not defined in the project.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return Host.objects.FirstOrDefault(go => go.tag == tag); }

		public void SendMessage(string methodName, object value) {
			// A message that no script handles is silently dropped in this stub, unlike Unity's
			// SendMessage, which by default logs an error when there is no receiver.
			foreach (MonoBehaviour script in GetComponents<MonoBehaviour>()) script.Send(methodName, value);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }

		internal override bool Dead() { return gameObject.destroyed; }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }

		public Renderer renderer { get { return gameObject.renderer; } }
		public Collider collider { get { return gameObject.collider; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public Camera camera { get { return gameObject.camera; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public GUIText guiText { get { return gameObject.guiText; } }
		public ParticleEmitter particleEmitter { get { return gameObject.particleEmitter; } }
	}

	public class MonoBehaviour : Component {
		internal bool started;

		public void StartCoroutine(IEnumerator routine) {
			Routine running = new Routine { owner = this, steps = routine };
			Host.routines.Add(running);
			running.Next();
		}

		// A message by name, private methods too; one that returns IEnumerator runs as a coroutine.
		internal void Send(string methodName, object value) {
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null) return;
			IEnumerator routine = method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
			if (routine != null) StartCoroutine(routine);
		}
	}

	// Positions only: no rotation or scale enters the maths.
	public class Transform : Component {
		public Vector3 localPosition;
		public Quaternion rotation;
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		// Keeps the world position, as Unity does.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 world = position;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = world;
			}
		}

		public Transform FindChild(string name) { return children.FirstOrDefault(child => child.gameObject.name == name); }
		public Transform Find(string name) { return FindChild(name); }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}

	public struct Quaternion {
		/// <summary>
		/// The four values are discarded in this stub, unlike Unity, which keeps them as x, y, z
		/// and w.
		/// </summary>
		public Quaternion(float x, float y, float z, float w) { }
	}

	public struct Color {
		public float r, g, b, a;
		public static readonly Color magenta = new Color { r = 1, b = 1, a = 1 };
	}

	public static class Mathf {
		public static float Abs(float f) { return Math.Abs(f); }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Time {
		public static float time { get; internal set; }
		/// <summary>
		/// Every frame is a fixed 0.02 seconds in this stub, unlike Unity, where deltaTime is the
		/// measured length of the last frame.
		/// </summary>
		public static readonly float deltaTime = 0.02f;
	}

	public enum KeyCode { None, Space }

	public static class Input {
		internal static KeyCode down;
		public static bool GetKeyDown(KeyCode key) { return key == down; }
	}

	public static class Application {
		public static void LoadLevel(string name) { Host.levelToLoad = name; }
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Collision {
		public GameObject gameObject;
	}

	public class Collider : Component {
		public bool enabled = true, isTrigger;
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public float angularDrag = 0.05f;
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material = new Material();
	}

	public class Material : Object {
		public Color color;
		public Texture2D mainTexture;
	}

	public class Texture2D : Object { }

	public class AudioClip : Object { }

	public class Camera : Component {
		public float orthographicSize = 5;
	}

	public class AudioSource : Component {
		public float volume = 1;
		public void PlayOneShot(AudioClip clip) { Console.WriteLine("sound: " + clip.name); }
	}

	public class GUIText : Component {
		public bool enabled = true;
		public Material material = new Material();
	}

	public class ParticleEmitter : Component {
		public bool emit;
	}
}
