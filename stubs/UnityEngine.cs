// Stand-in for the Unity engine, which is not available here: only the members that the game's
// scripts call, and what a host program needs to drive them. Nothing is drawn, played or simulated;
// the host sets the input, the platform and the build list, and ends each frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;

		public static T[] FindObjectsOfType<T> () => GameObject.all.SelectMany (o => o.components.OfType<T> ()).ToArray ();

		// Kept objects survive scene loads.
		public static void DontDestroyOnLoad (Object target) => ((GameObject) target).kept = true;
	}

	public class GameObject : Object {
		// The objects of the loaded scenes, in the order they were made.
		public static List<GameObject> all = new List<GameObject> ();
		public List<Component> components = new List<Component> ();
		public string tag = "Untagged";
		public bool activeSelf = true, kept;

		public GameObject (string name) {
			this.name = name;
			all.Add (this);
			AddComponent<Transform> ();
		}

		public Transform transform => GetComponent<Transform> ();

		public T AddComponent<T> () where T : Component, new () {
			var component = new T { gameObject = this };
			components.Add (component);
			return component;
		}

		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();

		public void SetActive (bool value) => activeSelf = value;

		public static GameObject Find (string name) => all.Find (o => o.name == name);

		public static GameObject FindGameObjectWithTag (string tag) => all.Find (o => o.tag == tag);

		public static GameObject[] FindGameObjectsWithTag (string tag) => all.FindAll (o => o.tag == tag).ToArray ();

		// Calls the named method, public or not, on each script of this object.
		public void SendMessage (string methodName, object value = null) {
			foreach (var script in components.OfType<MonoBehaviour> ().ToList ()) {
				var method = script.GetType ().GetMethod (methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				method?.Invoke (script, method.GetParameters ().Length == 0 ? null : new [] { value });
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform => gameObject.transform;

		public T GetComponent<T> () => gameObject.GetComponent<T> ();
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 localScale = new Vector3 (1, 1, 1);

		public Vector3 up {
			get {
				float z = rotation.eulerAngles.z / Mathf.Rad2Deg;
				return new Vector3 (-MathF.Sin (z), MathF.Cos (z), 0);
			}
		}
	}

	public class RectTransform : Transform {
	}

	public struct Quaternion {
		public Vector3 eulerAngles;

		public static Quaternion Euler (Vector3 euler) => new Quaternion { eulerAngles = euler };
	}

	public record struct Vector2 (float x, float y);

	public record struct Vector3 (float x, float y, float z) {
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);

		public static Vector3 operator * (float d, Vector3 a) => new Vector3 (d * a.x, d * a.y, d * a.z);

		public static implicit operator Vector2 (Vector3 v) => new Vector2 (v.x, v.y);

		public void Normalize () {
			float length = MathF.Sqrt (x * x + y * y + z * z);
			this = length > 1e-5f ? new Vector3 (x / length, y / length, z / length) : default;
		}
	}

	public record struct Color (float r, float g, float b, float a = 1);

	public static class Mathf {
		public const float Rad2Deg = 180 / MathF.PI;

		public static float Atan2 (float y, float x) => MathF.Atan2 (y, x);
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;
	}

	public class CircleCollider2D : Collider2D {
	}

	public enum ForceMode2D { Impulse }

	public enum RigidbodyInterpolation2D { None, Interpolate }

	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public bool freezeRotation;
		public RigidbodyInterpolation2D interpolation;

		// An impulse on a body of mass 1 adds to its velocity.
		public void AddForce (Vector2 force, ForceMode2D mode) => velocity = new Vector2 (velocity.x + force.x, velocity.y + force.y);
	}

	public class Collision2D {
		public GameObject gameObject;
	}

	public class LineRenderer : Behaviour {
		Vector3[] positions = new Vector3[0];

		public int positionCount {
			get => positions.Length;
			set => Array.Resize (ref positions, value);
		}

		public void SetPosition (int index, Vector3 position) => positions[index] = position;

		public Vector3 GetPosition (int index) => positions[index];
	}

	public class SpriteRenderer : Behaviour {
		public Color color = new Color (1, 1, 1);
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		// What every source played, in order, for the host to read.
		public static List<AudioClip> played = new List<AudioClip> ();
		public AudioClip clip;
		public float volume = 1;

		public void Play () => played.Add (clip);
	}

	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer, WebGLPlayer }

	public static class Application {
		public static RuntimePlatform platform;
		public static int targetFrameRate;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public TouchPhase phase;
	}

	// The host sets the touches, the mouse position and the state of the left mouse button.
	public static class Input {
		public static Touch[] touches = new Touch[0];
		public static Vector3 mousePosition;
		public static bool mouseDown, mouseHeld, mouseUp;

		public static int touchCount => touches.Length;

		public static Touch GetTouch (int index) => touches[index];

		public static bool GetMouseButtonDown (int button) => button == 0 && mouseDown;

		public static bool GetMouseButton (int button) => button == 0 && mouseHeld;

		public static bool GetMouseButtonUp (int button) => button == 0 && mouseUp;
	}

	// Screen units are world units.
	public class Camera : Behaviour {
		public static Camera main = new Camera ();

		public Vector3 ScreenToWorldPoint (Vector3 position) => position;
	}

	public static class PlayerPrefs {
		static Dictionary<string, string> values = new Dictionary<string, string> ();

		public static string GetString (string key) => values.GetValueOrDefault (key, "");

		public static void SetString (string key, string value) => values[key] = value;

		public static void DeleteAll () => values.Clear ();
	}
}

namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text = "";
		public Color color = new Color (1, 1, 1);
	}

	public class Button : Behaviour {
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name;
		public int buildIndex;
	}

	public static class SceneManager {
		// The scene paths of the build, by build index; the host sets them.
		public static string[] buildList = new string[0];
		static int active, next = -1;

		public static Scene GetActiveScene () => new Scene { name = Path.GetFileNameWithoutExtension (buildList[active]), buildIndex = active };

		public static void LoadScene (int sceneBuildIndex) => next = sceneBuildIndex;

		public static void LoadScene (string sceneName) => next = SceneUtility.GetBuildIndexByScenePath (sceneName);

		// The host ends each frame here: a load asked for in the frame drops every object that is not
		// kept and makes the new scene active. Gives true when the scene changed.
		public static bool endFrame () {
			if (next < 0 || next >= buildList.Length) {
				next = -1;
				return false;
			}
			GameObject.all.RemoveAll (o => !o.kept);
			active = next;
			next = -1;
			return true;
		}
	}

	public static class SceneUtility {
		// Matches a build-list path or a bare scene name; -1 when none does.
		public static int GetBuildIndexByScenePath (string scenePath) => Array.FindIndex (SceneManager.buildList, path => path == scenePath || Path.GetFileNameWithoutExtension (path) == scenePath);

		public static string GetScenePathByBuildIndex (int buildIndex) => buildIndex >= 0 && buildIndex < SceneManager.buildList.Length ? SceneManager.buildList[buildIndex] : "";
	}
}
