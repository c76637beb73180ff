// Does Unity's part for the game: builds a level as a scene would, runs the frames, feeds the
// player's input and the physics contacts, and loads scenes. One command a line on standard input;
// a status line after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Host {
	/// <summary>
	/// Every frame stands for a sixtieth of a second, so "wait 1.1" runs MathF.Round(1.1 /
	/// frameTime) = 66 frames, and LeanTween advances each tween by this much per frame.
	/// </summary>
	const float frameTime = 1f / 60;

	/// <summary>
	/// Every engine list here is static, so the constructor first empties the objects, tweens,
	/// prefs and input left by any earlier Host before it loads the scene.
	/// </summary>
	public Host (string scene) {
		GameObject.all.Clear ();
		LeanTween.cancelAll ();
		PlayerPrefs.DeleteAll ();
		Application.platform = RuntimePlatform.Android;
		Input.touches = new Touch[0];
		Input.mouseDown = Input.mouseHeld = Input.mouseUp = false;
		// Build indices 0 to 23 hold the numbered scenes, 24 is Finish and 25 is Donate; a bare
		// name such as "5" matches its path by file name.
		SceneManager.buildList = Enumerable.Range (0, 24).Select (i => i.ToString ()).Append ("Finish").Append ("Donate").Select (name => $"Assets/Scenes/{name}.unity").ToArray ();
		SceneManager.LoadScene (scene);
		// An unmatched name leaves the pending index at -1, so endFrame gives false and the host
		// refuses the scene.
		if (!SceneManager.endFrame ())
			throw new ArgumentException ("no scene named " + scene);
		new GameObject ("Canvas");
		var levelText = Make ("LevelText", "LevelText");
		levelText.AddComponent<Text> ();
		levelText.AddComponent<RectTransform> ();
		levelText.AddComponent<AudioSource> ();
		var menu = levelText.AddComponent<menuControl> ();
		// Each AudioClip field gets a clip named after the field, which is how the status line can
		// report sounds as clip1 or killClip.
		foreach (var field in typeof (menuControl).GetFields ().Where (f => f.FieldType == typeof (AudioClip)))
			field.SetValue (menu, new AudioClip { name = field.Name });
		// The button and the retry text are children of the Canvas, so they stay with it.
		var retry = Make ("retry", "tries");
		retry.AddComponent<Button> ();
		var tryText = Make ("trytext", "trytext");
		// The retry text starts fully transparent, so the status reads it as 0 until something
		// fades it in.
		tryText.AddComponent<Text> ().color = new Color (1, 1, 1, 0);
		tryText.AddComponent<RectTransform> ();
		// Without the kept flag, the next scene load would drop these two objects along with the
		// level.
		UnityEngine.Object.DontDestroyOnLoad (retry);
		UnityEngine.Object.DontDestroyOnLoad (tryText);
		// The played list is static too, so clearing it keeps an earlier Host's sounds out of the
		// first status line.
		AudioSource.played.Clear ();
		BuildLevel ();
	}

	static GameObject Make (string name, string tag) => new GameObject (name) { tag = tag };

	static GameObject Sprite (string name, string tag) {
		var sprite = Make (name, tag);
		sprite.AddComponent<SpriteRenderer> ();
		return sprite;
	}

	// The level's own objects, made anew for each scene, then started as Unity starts them.
	void BuildLevel () {
		// Counting the objects first lets the Start loop reach only what this call makes, not the
		// Canvas or the kept objects.
		int first = GameObject.all.Count;
		foreach (var wall in new [] { "top", "left", "bottom", "right" })
			Sprite (wall, "walls");
		Sprite ("bouncer", "Bouncer");
		Sprite ("killer", "killer");
		var block = Sprite ("block", "Untagged");
		block.AddComponent<Collider2D> ();
		block.AddComponent<Appearer> ();
		var ball = Sprite ("ball", "Player");
		ball.AddComponent<Rigidbody2D> ();
		ball.AddComponent<CircleCollider2D> ();
		ball.AddComponent<LineRenderer> ();
		// These fields are set before Start runs below, so Start already sees the speed, the
		// colours and an empty list of walls.
		var character = ball.AddComponent<Character> ();
		character.speed = 10;
		character.color = new Color (1, 1, 1);
		character.wallToColor = new Color (1, 0.5f, 0);
		character.wallsHit = new List<GameObject> ();
		// Start goes to a copy of the list, so a Start that makes or drops objects does not change
		// the list being walked.
		foreach (var o in GameObject.all.Skip (first).ToList ())
			o.SendMessage ("Start");
	}

	/// <summary>
	/// Each frame calls Update on every object in creation order, then steps the tweens, and only
	/// then applies a scene load asked for during the frame, building and starting the new level.
	/// </summary>
	void Frame () {
		foreach (var o in GameObject.all.ToList ())
			o.SendMessage ("Update");
		LeanTween.update (frameTime);
		if (SceneManager.endFrame ())
			BuildLevel ();
	}

	static GameObject Named (string name) => GameObject.Find (name) ?? throw new ArgumentException ("no object named " + name);

	// Runs one command and gives the status line.
	public string Do (string line) {
		var words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		try {
			var ball = Named ("ball");
			switch (words[0]) {
			case "platform":
				Application.platform = Enum.Parse<RuntimePlatform> (words[1]);
				break;
			case "wait":
				// A time that rounds to no frames, such as "wait 0.005", runs nothing but still
				// gives a status line.
				for (int frames = (int) MathF.Round (float.Parse (words[1], CultureInfo.InvariantCulture) / frameTime); frames > 0; frames--)
					Frame ();
				break;
			case "touch":
				var phase = words[1] switch { "began" => TouchPhase.Began, "moved" => TouchPhase.Moved, "ended" => TouchPhase.Ended, _ => throw new FormatException () };
				Input.mousePosition = Point (words);
				Input.touches = new [] { new Touch { phase = phase } };
				Frame ();
				// After its frame a began or moved touch stays held as Stationary, so later waits
				// see the finger still down, and an ended touch leaves no touches.
				Input.touches = phase == TouchPhase.Ended ? new Touch[0] : new [] { new Touch { phase = TouchPhase.Stationary } };
				break;
			case "mouse":
				// The down and drag commands hold the button, while mouseDown and mouseUp are
				// one-frame edges that are cleared once the frame has run.
				Input.mouseHeld = words[1] switch { "down" or "drag" => true, "up" => false, _ => throw new FormatException () };
				Input.mouseDown = words[1] == "down";
				Input.mouseUp = words[1] == "up";
				Input.mousePosition = Point (words);
				Frame ();
				Input.mouseDown = Input.mouseUp = false;
				break;
			case "hit":
				var other = Named (words[1]);
				// A contact reaches the ball only while its circle collider is enabled; otherwise
				// the command changes nothing.
				if (ball.GetComponent<CircleCollider2D> ().enabled)
					ball.SendMessage ("OnCollisionEnter2D", new Collision2D { gameObject = other });
				break;
			case "leave":
				var trigger = Named (words[1]).GetComponent<Collider2D> ();
				// Only an object whose collider is a trigger gets the exit, so "leave block" on a
				// solid block does nothing.
				if (trigger != null && trigger.isTrigger)
					trigger.gameObject.SendMessage ("OnTriggerExit2D", ball.GetComponent<CircleCollider2D> ());
				break;
			default:
				throw new FormatException ();
			}
		} catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) {
			return "unknown command: " + line;
		}
		return Status ();
	}

	static Vector3 Point (string[] words) => new Vector3 (float.Parse (words[2], CultureInfo.InvariantCulture), float.Parse (words[3], CultureInfo.InvariantCulture), 0);

	/// <summary>
	/// The value is rounded to two places, and adding 0f turns -0 into 0, so -0.001 prints "0" and
	/// -36.8699 prints "-36.87".
	/// </summary>
	static string N (float value) => (MathF.Round (value, 2) + 0f).ToString (CultureInfo.InvariantCulture);

	public string Status () {
		var ball = GameObject.Find ("ball");
		var character = ball.GetComponent<Character> ();
		var line = ball.GetComponent<LineRenderer> ();
		var text = GameObject.Find ("LevelText").GetComponent<Text> ();
		var block = GameObject.Find ("block");
		var velocity = ball.GetComponent<Rigidbody2D> ().velocity;
		// The aim line reports its second point, or "off" when it is disabled or has fewer than
		// two points.
		var end = line.enabled && line.positionCount > 1 ? N (line.GetPosition (1).x) + "," + N (line.GetPosition (1).y) : "off";
		var sounds = AudioSource.played.Count == 0 ? "-" : string.Join (",", AudioSource.played.Select (clip => clip.name));
		// Clearing the list after reading it means each status line lists only the sounds played
		// since the previous one.
		AudioSource.played.Clear ();
		return $"scene={SceneManager.GetActiveScene ().name} canClick={character.canClick.ToString ().ToLower ()}"
			+ $" pos={N (ball.transform.position.x)},{N (ball.transform.position.y)} rot={N (ball.transform.rotation.eulerAngles.z)}"
			+ $" vel={N (velocity.x)},{N (velocity.y)} tries={character.tries}"
			+ $" walls={(character.wallsHit.Count == 0 ? "-" : string.Join (",", character.wallsHit.Select (wall => wall.name)))}"
			+ $" text={text.text},{N (text.color.a)} ball={N (ball.GetComponent<SpriteRenderer> ().color.a)},{N (ball.transform.localScale.x)}"
			+ $" line={end}"
			+ $" block={(block.GetComponent<Collider2D> ().isTrigger ? "passable" : "solid")},{N (block.GetComponent<SpriteRenderer> ().color.a)}"
			+ $" retry={(GameObject.Find ("retry").GetComponent<Button> ().enabled ? "on" : "off")},{N (GameObject.Find ("trytext").GetComponent<Text> ().color.a)}"
			+ $" sound={sounds}";
	}

	public static void Main (string[] args) {
		var host = new Host (args.Length > 0 ? args[0] : "1");
		Console.WriteLine (host.Status ());
		// Commands are read until the input ends, and blank lines get no reply.
		for (string line; (line = Console.ReadLine ()) != null;)
			if (line.Trim () != "")
				Console.WriteLine (host.Do (line));
	}
}
