// A plain stand-in for the Unity engine, so that the game's scripts run in a terminal: only the
// members that they, the start and the tests call. Sprites and positions are not drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 Lerp (Vector2 a, Vector2 b, float t) => new Vector2 (L (a.x, b.x, t), L (a.y, b.y, t));
		internal static float L (float a, float b, float t) => a + (b - a) * Math.Clamp (t, 0f, 1f);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y, 0f);
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) => new Vector3 (Vector2.L (a.x, b.x, t), Vector2.L (a.y, b.y, t), Vector2.L (a.z, b.z, t));
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color (float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color red => new Color (1f, 0f, 0f);
		public static Color green => new Color (0f, 1f, 0f);
		public static Color Lerp (Color c, Color d, float t) => new Color (Vector2.L (c.r, d.r, t), Vector2.L (c.g, d.g, t), Vector2.L (c.b, d.b, t), Vector2.L (c.a, d.a, t));
	}

	public class Object
	{
		public string name;

		public static GameObject Instantiate (GameObject original)
		{
			var copy = new GameObject (original.name);
			// Unity also copies child objects and names the copy with "(Clone)"; this stub keeps
			// the name and shallow-copies only the object's own components.
			copy.components = original.components.Select (c => (Component)c.MemberwiseClone ()).ToList ();
			copy.components.ForEach (c => c.gameObject = copy);
			return copy;
		}

		public static void Destroy (Object o)
		{
			// Removal is immediate here, while Unity destroys at the end of the frame; passing a
			// component removes nothing here, whereas Unity removes that component.
			PlayerLoop.objects.Remove (o as GameObject);
			PlayerLoop.dirty = true;
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component> ();
		bool active = true;

		public GameObject (string name)
		{
			this.name = name;
			AddComponent<Transform> ();
			PlayerLoop.objects.Add (this);
			PlayerLoop.dirty = true;
		}

		public Transform transform => GetComponent<Transform> ();
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public T AddComponent<T> () where T : Component, new ()
		{
			if (typeof (T) == typeof (RectTransform))
				components.Remove (transform);
			var c = new T { gameObject = this };
			components.Add (c);
			return c;
		}

		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();

		public void SetActive (bool value)
		{
			active = value;
			PlayerLoop.dirty = true;
		}

		public static GameObject Find (string name) => PlayerLoop.objects.FirstOrDefault (o => o.name == name && o.activeInHierarchy);
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Transform parent;
		public void SetParent (Transform p) => parent = p;
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta, anchoredPosition;
		public Vector3 localScale;
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		public void StartCoroutine (IEnumerator routine) => PlayerLoop.Step (routine);

		public void Invoke (string method, float time) => StartCoroutine (Call (method, time));

		IEnumerator Call (string method, float time)
		{
			yield return new WaitForSeconds (time);
			PlayerLoop.Call (this, method);
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class AudioClip : Object { }
	public class Sprite : Object { }
	public class TextAsset : Object { public string text; }
	public class SpriteRenderer : Component { public Sprite sprite; }
	public class BoxCollider2D : Component { public bool isTrigger; public Vector2 size = new Vector2 (1f, 1f); }
	public class Rigidbody2D : Component { internal float speed; }

	public class Collision2D
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool playOnAwake, loop;
		public void Play () => Console.WriteLine ("(sound: " + clip?.name + ")");
	}

	public class Animator : Component
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool> ();
		public void SetBool (string name, bool value) => bools [name] = value;
		public bool GetBool (string name) => bools.GetValueOrDefault (name);
	}

	public enum KeyCode { None, LeftShift, RightShift, CapsLock, LeftControl, RightControl }

	public static class Input
	{
		public static bool anyKeyDown;
		public static string inputString = "";
		internal static KeyCode key;
		public static bool GetKeyDown (KeyCode k) => key == k;
	}

	public static class Time { public static float deltaTime; }

	public static class Random
	{
		static readonly System.Random random = new System.Random ();
		public static int Range (int min, int max) => random.Next (min, max);
	}

	public static class Resources
	{
		public static Object Load (string path) =>
			new TextAsset { text = File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "Resources", path + ".txt")) };
	}

	public static class Application
	{
		public static string persistentDataPath = AppContext.BaseDirectory;
		public static int loadedLevel;
		public static void LoadLevel (int index) => PlayerLoop.next = index;
		public static void Quit () => PlayerLoop.quit = true;
	}

	/// <summary>
	/// Runs the scripts frame by frame: keys, Start and Update, coroutines, physics, scene loads and drawing.
	/// </summary>
	public static class PlayerLoop
	{
		internal static List<GameObject> objects = new List<GameObject> ();
		internal static bool dirty;
		internal static int? next;
		public static bool quit;
		static double now;
		static readonly List<(IEnumerator routine, double due)> routines = new List<(IEnumerator, double)> ();
		static readonly Queue<(string text, KeyCode key)> keys = new Queue<(string, KeyCode)> ();

		public static void Press (string text, KeyCode key = KeyCode.None) => keys.Enqueue ((text, key));

		public static void Run ()
		{
			Application.LoadLevel (0);
			while (!quit)
			{
				if (Console.KeyAvailable)
					Press (Console.ReadKey (true).KeyChar.ToString ().Trim ('\0'));
				Frame (1f / 60f);
				Thread.Sleep (16);
			}
		}

		public static void Frame (float deltaTime)
		{
			now += Time.deltaTime = deltaTime;
			Input.anyKeyDown = keys.TryDequeue (out var k);
			Input.inputString = k.text ?? "";
			Input.key = k.key;
			var button = All<Button> ().FirstOrDefault (b => Input.inputString != "" && char.ToLower (b.gameObject.name [0]) == Input.inputString [0]);
			if (button != null)
			{
				button.gameObject.components.OfType<IPointerEnterHandler> ().ToList ().ForEach (h => h.OnPointerEnter (new PointerEventData ()));
				button.gameObject.components.OfType<IPointerDownHandler> ().ToList ().ForEach (h => h.OnPointerDown (new PointerEventData ()));
				button.onClick ();
			}

			var scripts = All<MonoBehaviour> ();
			foreach (var s in scripts.Where (s => !s.started))
			{
				s.started = true;
				// Awake and OnEnable are never called in this stub, unlike Unity.
				Call (s, "Start");
			}
			scripts.ForEach (s => Call (s, "Update"));

			foreach (var r in routines.Where (r => r.due < now).ToList ())
			{
				routines.Remove (r);
				Step (r.routine);
			}

			foreach (var body in objects.SelectMany (o => o.components.OfType<Rigidbody2D> ()).ToList ())
				Fall (body, deltaTime);

			if (next != null)
			{
				objects.Clear ();
				routines.Clear ();
				Application.loadedLevel = next.Value;
				next = null;
				SceneManagement.SceneManager.scenes [Application.loadedLevel] ();
			}

			if (dirty)
			{
				dirty = false;
				All<Text> ().ForEach (t => Console.WriteLine (t.text));
				Console.WriteLine ("--");
			}
		}

		// Falls from rest each time the object is active again; touching another solid box tells that
		// object's scripts.
		static void Fall (Rigidbody2D body, float deltaTime)
		{
			var box = body.GetComponent<BoxCollider2D> ();
			if (!body.gameObject.activeInHierarchy)
			{
				body.speed = 0f;
				return;
			}
			body.speed += 9.81f * deltaTime;
			body.transform.position.y -= body.speed * deltaTime;
			foreach (var other in All<BoxCollider2D> ().Where (o => o != box && !o.isTrigger && !box.isTrigger))
			{
				Vector3 a = box.transform.position, b = other.transform.position;
				// Unity sends OnCollisionEnter2D once, when contact begins, to scripts on both
				// objects, and stops the bodies; this stub tells only the other object, does so on
				// every frame they overlap, and lets the body pass through.
				if (Math.Abs (a.x - b.x) * 2 < box.size.x + other.size.x && Math.Abs (a.y - b.y) * 2 < box.size.y + other.size.y)
					other.gameObject.components.OfType<MonoBehaviour> ().ToList ()
						.ForEach (s => Call (s, "OnCollisionEnter2D", new Collision2D { gameObject = body.gameObject }));
			}
		}

		static List<T> All<T> () => objects.Where (o => o.activeInHierarchy).SelectMany (o => o.components.OfType<T> ()).ToList ();

		internal static void Call (object target, string method, params object[] args) =>
			target.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (target, args);

		internal static void Step (IEnumerator routine)
		{
			if (routine.MoveNext ())
				routines.Add ((routine, now + ((routine.Current as WaitForSeconds)?.seconds ?? 0f)));
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager { public static Action[] scenes; }
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		string content = "";
		public Color color;
		public string text { get => content; set { content = value; PlayerLoop.dirty = true; } }
	}

	public class Image : Component
	{
		public Color color;
		public RectTransform rectTransform => GetComponent<RectTransform> ();
	}

	public class Button : Component { public Action onClick; }
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData { }
	public interface IPointerEnterHandler { void OnPointerEnter (PointerEventData eventData); }
	public interface IPointerDownHandler { void OnPointerDown (PointerEventData eventData); }
}
