// The host's part, which Unity's scene files and the player's hands play in the game: builds the two scenes
// in code, with blank named placeholders for art and sound, runs the frame loop and turns typed lines into
// the player's keys and clicks and the physics' contacts. One event a line; see README.md.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

Player.Start();
for (string line; (line = Console.ReadLine()) != null; )
	Player.Handle(line);

public static class Player {
	public static void Start() {
		Host.Scenes["Intro"] = () => Make(null, "Start_Text", 0, 0, typeof(GUIText), typeof(Intro));
		Host.Scenes["MainScene"] = BuildMainScene;
		Application.LoadLevel("Intro");
		// With no objects yet, this frame only builds the queued Intro; its scripts start on the
		// next frame.
		Host.Frame();
	}

	// Every line that can't be read throws FormatException and gets a one-line answer.
	public static void Handle(string line) {
		// A blank or all-space line has no words and gets no answer.
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		try {
			switch (words[0]) {
			// The key counts as down for the next frame only, so a key line does nothing until a
			// wait runs a frame.
			case "key": Host.Press(Enum.TryParse(Arg(words, 1), out KeyCode key) ? key : throw new FormatException()); break;
			// Runs whole frames of Time.deltaTime, rounded: at 0.02 s, "wait 0.1" runs 5 frames
			// and "wait 0.005" runs none.
			case "wait": Host.Run(Number(words, 1)); break;
			case "click":
				GameObject clicked = Target(words);
				// As with a mouse click in Unity, only an object whose collider is on gets the
				// message.
				if (clicked.collider && clicked.collider.enabled) clicked.SendMessage("OnMouseDown", null);
				break;
			case "hit": Contact(Target(words), false, "OnCollisionEnter"); break;
			case "leave": Contact(Target(words), false, "OnCollisionExit"); break;
			case "enter": Contact(Target(words), true, "OnTriggerEnter"); break;
			case "speed": Ball().rigidbody.velocity = new Vector3(Number(words, 1), 0, 0); break;
			case "at": Ball().transform.position = new Vector3(Number(words, 1), Number(words, 2), Number(words, 3)); break;
			case "show": Console.WriteLine(Show(Arg(words, 1), Target(words))); break;
			default: throw new FormatException();
			}
		} catch (FormatException) {
			Console.WriteLine("can't read: " + line);
		}
	}

	// An object's name, then its children's names, joined by "/".
	public static GameObject Find(string path) {
		// The first name is looked up among the scene's objects, the rest one child level at a
		// time; any name not found gives null.
		string[] names = path.Split('/');
		Transform found = GameObject.Find(names[0])?.transform;
		foreach (string name in names.Skip(1)) found = found?.FindChild(name);
		return found?.gameObject;
	}

	static string Arg(string[] words, int i) { return i < words.Length ? words[i] : throw new FormatException(); }
	static float Number(string[] words, int i) { return float.Parse(Arg(words, i), CultureInfo.InvariantCulture); }
	static GameObject Target(string[] words) { return Find(Arg(words, 1)) ?? throw new FormatException(); }
	/// <summary>
	/// Gives the first tagged object in the scene. The prefab ball is out of the scene, so this is
	/// the ball in play.
	/// </summary>
	static GameObject Ball() { return GameObject.FindGameObjectWithTag("Ball") ?? throw new FormatException(); }

	// The ball and the object touch: the message goes to the scripts of both, while the collider can take it.
	static void Contact(GameObject other, bool trigger, string message) {
		GameObject ball = Ball();
		// Only the other object's collider is checked: "enter" needs a trigger, "hit" and "leave"
		// a solid one; otherwise nothing is sent.
		if (!other.collider || !other.collider.enabled || other.collider.isTrigger != trigger) return;
		// Each side gets the other, as a Collision naming it, or as its collider for triggers.
		other.SendMessage(message, trigger ? (object)ball.collider : new Collision { gameObject = ball });
		ball.SendMessage(message, trigger ? (object)other.collider : new Collision { gameObject = other });
	}

	static string Show(string path, GameObject go) {
		string line = path + " at " + go.transform.position;
		if (go.renderer) line += " renderer " + (go.renderer.enabled ? "on " : "off ") + go.renderer.material.mainTexture?.name;
		if (go.collider) line += " collider " + (go.collider.enabled ? "on" : "off") + (go.collider.isTrigger ? " trigger" : "");
		if (go.camera) line += " size " + go.camera.orthographicSize.ToString(CultureInfo.InvariantCulture);
		foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
			foreach (FieldInfo field in script.GetType().GetFields().Where(f => f.FieldType == typeof(bool) || f.FieldType == typeof(int)))
				line += " " + field.Name + "=" + field.GetValue(script);
		return line;
	}

	// An object at (x, y) from its parent, with the given parts; each sound a script plays is a placeholder named after its field.
	static GameObject Make(Transform parent, string name, float x, float y, params Type[] parts) {
		GameObject go = new GameObject(name);
		// The parent is set first so that (x, y) is taken relative to it.
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0);
		foreach (Type type in parts) {
			Component part = go.AddComponent(type);
			// PlayOneShot prints "sound: " and the clip's name, so every sound shows up under its
			// field's name.
			foreach (FieldInfo field in type.GetFields().Where(f => f.FieldType == typeof(AudioClip)))
				field.SetValue(part, new AudioClip { name = field.Name });
		}
		return go;
	}

	static void BuildMainScene() {
		Controller ctrl = Make(null, "Controller", 0, 0, typeof(AudioSource), typeof(Controller)).GetComponent<Controller>();
		ctrl.levels = Enumerable.Range(1, 3).Select(BuildLevel).ToArray();
		ctrl.cameraSize = new float[] { 8, 6, 5, 4, 20, 3 };
		ctrl.textures = Enumerable.Range(1, 3).Select(i => new Texture2D { name = "Instructions" + i }).ToArray();
		ctrl.Ball_Prefab = BuildBall();
		// The first ball leaves the scene to serve as the prefab that Instantiate copies; the
		// second is the ball in play.
		Host.KeepAsPrefab(ctrl.Ball_Prefab);
		BuildBall();
		Make(null, "MainCamera", 0, 0, typeof(Camera), typeof(MainCamera));
		Make(null, "Instructions", 0, 4, typeof(Renderer));
		Make(null, "ClickArrow", -4, 3, typeof(Renderer)).renderer.enabled = false;
		Make(null, "Fireworks", 0, 0, typeof(Renderer)).renderer.enabled = false;
		Make(null, "CamInitPosition", 0, 2);
		Make(null, "CamFinalPosition", 20, -15);
		Make(null, "CamWinPosition", 0, 0);
		Obstacle(null, "Obstacle0", -3, 2, 0);
		Obstacle(null, "Obstacle1", -3, 0.5f, 1).tag = "Level1Obstacles";
		GameObject loseZone = Make(null, "FinalLoseZone", 20, -45, typeof(Collider));
		loseZone.tag = "FinalLoseZone";
		// This must be a trigger, so that "enter FinalLoseZone" reaches it.
		loseZone.collider.isTrigger = true;
	}

	static GameObject BuildBall() {
		GameObject ball = Make(null, "Ball", -3, 2.5f, typeof(Renderer), typeof(Collider), typeof(Rigidbody), typeof(AudioSource), typeof(Ball));
		ball.tag = "Ball";
		Make(ball.transform, "Appear", 0, 0, typeof(ParticleEmitter));
		Make(ball.transform, "Disappear", 0, 0, typeof(ParticleEmitter));
		return ball;
	}

	static GameObject Obstacle(Transform parent, string name, float x, float y, int curLevel) {
		GameObject obstacle = Make(parent, name, x, y, typeof(Renderer), typeof(Collider), typeof(AudioSource), typeof(Obstacles));
		obstacle.GetComponent<Obstacles>().curLevel = curLevel;
		return obstacle;
	}

	// Every ramp starts High, so EndPoint, Floor, Star and Obstacles stand at rampHigh's heights in LevelButton's tables.
	// Level1 stands at a fixed place; Controller places the others.
	static GameObject BuildLevel(int number) {
		Transform level = Make(null, "Level" + number, -2, 0).transform;
		string[] ramps = { "rampLow", "rampMid", "rampHigh" };
		for (int i = 0; i < 3; i++)
			Make(level, ramps[i], 0, 0, typeof(Renderer), typeof(Collider), typeof(MaterialAngularDrag)).GetComponent<MaterialAngularDrag>().targetAngularDrag = 3 - i;
		Make(level, "EndPoint", 12, -11.18389f);
		GameObject floor = Make(level, "Floor", 8, -9.658626f, typeof(Collider), typeof(MaterialAngularDrag));
		floor.tag = "Floor";
		floor.GetComponent<MaterialAngularDrag>().materialName = "mud";
		Transform star = Make(level, "Star", 5, -8.063818f, typeof(Renderer)).transform;
		// This must be a trigger, so that the ball reaches the star through "enter".
		Make(star, "Shine", 0, 0, typeof(Star), typeof(Collider), typeof(Renderer), typeof(AudioSource)).collider.isTrigger = true;
		// Level n's obstacle has curLevel n + 1, following Obstacle0 (0) and Obstacle1 (1).
		Transform obstacles = Obstacle(level, "Obstacles", 10, -10.35012f, number + 1).transform;
		Make(obstacles, "FallZone", 2, -3, typeof(Collider)).tag = "FallZone";
		Transform buttons = Make(level, "Buttons", 2, 1).transform;
		// Only DownButton sets sign; UpButton keeps the default.
		Make(buttons, "DownButton", 0, -0.5f, typeof(Collider), typeof(Renderer), typeof(AudioSource), typeof(LevelButton)).GetComponent<LevelButton>().sign = true;
		Make(buttons, "UpButton", 0, 0.5f, typeof(Collider), typeof(Renderer), typeof(AudioSource), typeof(LevelButton));
		Make(level, "CamPosition", 6, -5);
		return level.gameObject;
	}
}
