// Stand-in for the Unity engine (UnityEngine), written from how the game's scripts call it: plain objects and transforms,
// a player loop that the host runs frame by frame, coroutines, plain 2D box physics, input, PlayerPrefs, audio and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float k) { return new Vector3(a.x * k, a.y * k, a.z * k); }
	}

	public class Object {
		// Copies the whole hierarchy; fields that point into it point at the copies. Awake runs at once, Start next frame.
		public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays) {
			Dictionary<object, object> copies = new Dictionary<object, object>();
			GameObject copy = Copy(original, copies);
			copy.transform.SetParent(parent, worldPositionStays);
			foreach(object o in copies.Values) {
				foreach(FieldInfo f in o.GetType().GetFields()) {
					object v = f.GetValue(o);
					if(o is Component && v != null && copies.ContainsKey(v)) {
						f.SetValue(o, copies[v]);
					}
				}
			}
			foreach(object o in copies.Values) {
				if(o is MonoBehaviour b && b.gameObject.activeInHierarchy) {
					PlayerLoop.Awake(b);
				}
			}
			return copy;
		}

		static GameObject Copy(GameObject original, Dictionary<object, object> copies) {
			GameObject copy = new GameObject(original.name);
			copy.tag = original.tag;
			copy.active = original.active;
			copies[original] = copy;
			copies[original.transform] = copy.transform;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localScale = original.transform.localScale;
			foreach(Component c in original.components) {
				if(c is Transform) {
					continue;
				}
				// MemberwiseClone shares arrays and lists between original and copy, and only
				// public fields that point straight at copied objects are remapped. Unity's
				// Instantiate gives the copy its own serialized arrays and remaps private
				// serialized references too.
				Component clone = (Component)c.MemberwiseClone();
				clone.gameObject = copy;
				copy.components.Add(clone);
				copies[c] = clone;
			}
			foreach(Transform child in original.transform.children) {
				Copy(child.gameObject, copies).transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		/// <summary>
		/// This stub removes the object at once, whereas Unity's Destroy waits until the end of the
		/// frame.
		/// </summary>
		public static void Destroy(GameObject obj) {
			obj.transform.SetParent(null, true);
			Remove(obj.transform);
		}

		static void Remove(Transform t) {
			t.gameObject.destroyed = true;
			GameObject.all.Remove(t.gameObject);
			foreach(Transform child in t.children) {
				Remove(child);
			}
		}

		/// <summary>
		/// This stub gives at most one component per object, the first of type T, whereas Unity's
		/// version returns every matching component.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Component {
			List<T> found = new List<T>();
			foreach(GameObject g in GameObject.all) {
				if(g.activeInHierarchy && g.GetComponent<T>() != null) {
					found.Add(g.GetComponent<T>());
				}
			}
			return found.ToArray();
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool destroyed;
		public string name;
		public string tag = "Untagged";
		public bool active = true;
		public Transform transform;

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			all.Add(this);
		}

		internal bool activeInHierarchy {
			get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component {
			foreach(Component c in components) {
				if(c is T t) {
					return t;
				}
			}
			return null;
		}

		internal void Send(string message, object arg) {
			foreach(Component c in components.ToArray()) {
				if(c is MonoBehaviour b) {
					PlayerLoop.Send(b, message, arg);
				}
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component {
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		internal float rotationZ;
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);

		/// <summary>
		/// This stub adds parent positions only and ignores parent rotation and scale, which
		/// Unity's position applies.
		/// </summary>
		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public Transform parent {
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		internal void SetParent(Transform newParent, bool worldPositionStays) {
			Vector3 world = position;
			if(parentTransform != null) {
				parentTransform.children.Remove(this);
			}
			parentTransform = newParent;
			if(newParent != null) {
				newParent.children.Add(this);
			}
			if(worldPositionStays) {
				position = world;
			}
		}

		public Transform GetChild(int index) {
			return children[index];
		}
	}

	public class MonoBehaviour : Component {
		internal bool awoken, started;

		public static void print(object message) {
			Console.Error.WriteLine(message);
		}

		public void StartCoroutine(IEnumerator routine) {
			PlayerLoop.Start(this, routine);
		}
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// The host's side of the player: it runs the game one frame at a time.
	public static class PlayerLoop {
		class Routine {
			public MonoBehaviour owner;
			public IEnumerator steps;
			public float until;
			public int frame;
		}

		static List<Routine> routines = new List<Routine>();
		static int frame;

		public static void Frame(float deltaTime) {
			frame++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			foreach(MonoBehaviour b in Live()) {
				Awake(b);
			}
			foreach(MonoBehaviour b in Live()) {
				if(!b.started) {
					b.started = true;
					Send(b, "Start", null);
				}
			}
			// Bodies move once per rendered frame by deltaTime, not at Unity's separate fixed
			// physics step, which is 0.02 s by default.
			foreach(Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>()) {
				body.Move(deltaTime);
			}
			foreach(MonoBehaviour b in Live()) {
				Send(b, "Update", null);
			}
			foreach(Routine r in routines.ToArray()) {
				if(!r.owner.gameObject.activeInHierarchy) {
					routines.Remove(r);
				} else if(r.frame < frame && Time.time >= r.until) {
					Step(r);
				}
			}
			iTween.Step(deltaTime);
			Input.click = false;
		}

		static List<MonoBehaviour> Live() {
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach(GameObject g in GameObject.all.ToArray()) {
				if(g.activeInHierarchy) {
					foreach(Component c in g.components) {
						if(c is MonoBehaviour b) {
							live.Add(b);
						}
					}
				}
			}
			return live;
		}

		internal static void Awake(MonoBehaviour b) {
			if(!b.awoken) {
				b.awoken = true;
				Send(b, "Awake", null);
			}
		}

		// Calls a message by name as Unity does; one that returns IEnumerator runs as a coroutine; exceptions go to the log.
		internal static void Send(MonoBehaviour b, string message, object arg) {
			// GetMethod finds only public methods, so a private Start, Update or message handler
			// is never called here. Unity calls them.
			MethodInfo m = b.GetType().GetMethod(message);
			if(m == null) {
				return;
			}
			try {
				object result = m.Invoke(b, arg == null ? null : new object[] { arg });
				if(result is IEnumerator routine) {
					Start(b, routine);
				}
			} catch(TargetInvocationException e) {
				MonoBehaviour.print(e.InnerException);
			}
		}

		internal static void Start(MonoBehaviour owner, IEnumerator steps) {
			Routine r = new Routine { owner = owner, steps = steps };
			routines.Add(r);
			Step(r);
		}

		static void Step(Routine r) {
			try {
				if(!r.steps.MoveNext()) {
					routines.Remove(r);
					return;
				}
			} catch(Exception e) {
				MonoBehaviour.print(e);
				routines.Remove(r);
				return;
			}
			WaitForSeconds wait = r.steps.Current as WaitForSeconds;
			r.until = wait == null ? 0 : Time.time + wait.seconds;
			r.frame = frame;
		}

		internal static void Clear() {
			GameObject.all.Clear();
			routines.Clear();
			iTween.Clear();
		}
	}

	public enum RigidbodyType2D { Dynamic, Static }

	public class Collision2D {
		public GameObject gameObject;
	}

	// An axis-aligned box of a set size centred on its object.
	public class Collider2D : Component {
		public bool enabled = true;
		public bool isTrigger;
		public Vector2 size = new Vector2(1, 1);
	}

	public class Rigidbody2D : Component {
		RigidbodyType2D type;
		List<Collider2D> contacts = new List<Collider2D>();
		public Vector2 velocity;

		public RigidbodyType2D bodyType {
			get { return type; }
			set {
				type = value;
				if(value == RigidbodyType2D.Static) {
					velocity = new Vector2(0, 0);
				}
			}
		}

		// One fixed step of 0.02 s at mass 1.
		public void AddForce(Vector2 force) {
			velocity.x += force.x * 0.02f;
			velocity.y += force.y * 0.02f;
		}

		internal void Move(float deltaTime) {
			List<Collider2D> was = contacts;
			contacts = new List<Collider2D>();
			Collider2D mine = GetComponent<Collider2D>();
			if(type != RigidbodyType2D.Dynamic) {
				return;
			}
			velocity.y -= 9.81f * deltaTime;
			transform.position += new Vector3(velocity.x, velocity.y, 0) * deltaTime;
			if(mine == null || !mine.enabled) {
				return;
			}
			// Solid boxes first, which push the body out, then triggers.
			for(int pass = 0; pass < 2; pass++) {
				foreach(Collider2D other in FindObjectsOfType<Collider2D>()) {
					bool trigger = other.isTrigger || mine.isTrigger;
					Vector3 a = transform.position;
					Vector3 b = other.transform.position;
					float ox = (mine.size.x + other.size.x) / 2 - Math.Abs(a.x - b.x);
					float oy = (mine.size.y + other.size.y) / 2 - Math.Abs(a.y - b.y);
					if(other == mine || !other.enabled || trigger != (pass == 1) || ox <= 0 || oy <= 0) {
						continue;
					}
					if(!trigger) {
						// Out of the box the shorter way, with a thin skin, and no more movement along it.
						if(ox < oy) {
							a.x += a.x < b.x ? -ox - 0.001f : ox + 0.001f;
							velocity.x = 0;
						} else {
							a.y += a.y < b.y ? -oy - 0.001f : oy + 0.001f;
							velocity.y = 0;
						}
						transform.position = a;
					}
					contacts.Add(other);
					if(!was.Contains(other)) {
						// Only the moving body's object gets the enter message in this stub; Unity
						// sends it to the other collider's object as well.
						gameObject.Send(trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? other : new Collision2D { gameObject = other.gameObject });
					}
					if(type != RigidbodyType2D.Dynamic || !gameObject.activeInHierarchy) {
						return;
					}
				}
			}
		}
	}

	public static class Input {
		// Set by the host for one frame.
		public static bool click;
		public static Vector3 mousePosition;

		public static bool GetMouseButtonDown(int button) {
			return click && button == 0;
		}
	}

	public static class Screen {
		/// <summary>
		/// The height is fixed at 1920, unlike Unity's Screen.height, which reports the real
		/// screen.
		/// </summary>
		public static int height = 1920;
	}

	public static class Time {
		public static float deltaTime;
		internal static float time;
	}

	public static class Random {
		static System.Random random = new System.Random();

		public static int Range(int min, int max) {
			return random.Next(min, max);
		}

		public static float Range(float min, float max) {
			return min + (float)random.NextDouble() * (max - min);
		}
	}

	// Saved as key=value lines to a file, read back at the next start.
	public static class PlayerPrefs {
		static string file = "PlayerPrefs.txt";
		static Dictionary<string, string> values;

		public static string path {
			get { return file; }
			set { file = value; values = null; }
		}

		static Dictionary<string, string> Values() {
			if(values == null) {
				values = new Dictionary<string, string>();
				if(File.Exists(file)) {
					foreach(string line in File.ReadAllLines(file)) {
						int i = line.IndexOf('=');
						values[line.Substring(0, i)] = line.Substring(i + 1);
					}
				}
			}
			return values;
		}

		public static bool HasKey(string key) {
			return Values().ContainsKey(key);
		}

		public static int GetInt(string key) {
			string v;
			return Values().TryGetValue(key, out v) ? int.Parse(v) : 0;
		}

		public static void SetInt(string key, int value) {
			Values()[key] = value.ToString();
		}

		public static void SetString(string key, string value) {
			Values()[key] = value;
		}

		public static void Save() {
			List<string> lines = new List<string>();
			foreach(KeyValuePair<string, string> kv in Values()) {
				lines.Add(kv.Key + "=" + kv.Value);
			}
			File.WriteAllLines(file, lines);
		}
	}

	public static class AudioListener {
		public static bool pause;
	}

	public class AudioSource : Component {
		public float pitch = 1;
		public int plays;

		/// <summary>
		/// This stub counts calls and makes no sound, whereas Unity's Play plays the clip.
		/// </summary>
		public void Play() {
			plays++;
		}
	}

	// No animation runs here: playing a state changes nothing that the scripts read.
	public class Animator : Component {
		public void Play(string stateName, int layer, float normalizedTime) {
		}
	}

	// A blank placeholder for art.
	public class Sprite : Object {
	}

	public class SpriteRenderer : Component {
		public Sprite sprite;
		public int sortingOrder;
	}

	public class Camera : Component {
		public static Camera main {
			get {
				foreach(Camera camera in FindObjectsOfType<Camera>()) {
					if(camera.tag == "MainCamera") {
						return camera;
					}
				}
				return null;
			}
		}
	}

	public static class Application {
		public static int loadedLevel;
		// Registered by the host: builds scene number index.
		public static Action<int> sceneLoader;

		public static void LoadLevel(int index) {
			PlayerLoop.Clear();
			loadedLevel = index;
			sceneLoader(index);
		}
	}
}
