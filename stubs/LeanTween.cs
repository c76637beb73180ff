// Small working replacement for the LeanTween tween library, which no registry here serves: the
// tweens the game makes, run by the host's call to update each frame. Tweens run in the order they
// were made, so a later one wins over an earlier one on the same value.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LTDescr {
	public int id;
	internal GameObject target;
	internal float time, elapsed;
	internal bool easeInQuad;
	internal Action onComplete;
	// Reads the value the target has when the tween first runs, and gives the setter for a point
	// from 0 to 1 of the way.
	internal Func<Action<float>> begin;
	internal Action<float> set;

	public LTDescr setOnComplete (Action onComplete) {
		this.onComplete = onComplete;
		return this;
	}

	public LTDescr setEaseInQuad () {
		easeInQuad = true;
		return this;
	}
}

public static class LeanTween {
	static List<LTDescr> tweens = new List<LTDescr> ();
	static int lastId;

	static LTDescr add (GameObject target, float time, Func<Action<float>> begin) {
		var tween = new LTDescr { id = ++lastId, target = target, time = time, begin = begin };
		tweens.Add (tween);
		return tween;
	}

	static float lerp (float from, float to, float t) => from * (1 - t) + to * t;

	public static LTDescr alpha (GameObject gameObject, float to, float time) {
		var sprite = gameObject.GetComponent<SpriteRenderer> ();
		return add (gameObject, time, () => {
			float from = sprite.color.a;
			return t => sprite.color = sprite.color with { a = lerp (from, to, t) };
		});
	}

	public static LTDescr color (GameObject gameObject, Color to, float time) {
		var sprite = gameObject.GetComponent<SpriteRenderer> ();
		return add (gameObject, time, () => {
			var from = sprite.color;
			return t => sprite.color = new Color (lerp (from.r, to.r, t), lerp (from.g, to.g, t), lerp (from.b, to.b, t), lerp (from.a, to.a, t));
		});
	}

	public static LTDescr scale (GameObject gameObject, Vector3 to, float time) {
		var transform = gameObject.transform;
		return add (gameObject, time, () => {
			var from = transform.localScale;
			return t => transform.localScale = new Vector3 (lerp (from.x, to.x, t), lerp (from.y, to.y, t), lerp (from.z, to.z, t));
		});
	}

	public static LTDescr textAlpha (RectTransform rectTransform, float to, float time) {
		var text = rectTransform.gameObject.GetComponent<Text> ();
		return add (rectTransform.gameObject, time, () => {
			float from = text.color.a;
			return t => text.color = text.color with { a = lerp (from, to, t) };
		});
	}

	public static void cancel (GameObject gameObject) => tweens.RemoveAll (tween => tween.target == gameObject);

	public static void cancelAll () => tweens.Clear ();

	// Advances every running tween by the frame's time. A tween made in a callback starts on the
	// next frame.
	public static void update (float deltaTime) {
		foreach (var tween in tweens.ToArray ()) {
			if (!tweens.Contains (tween))
				continue;
			tween.set ??= tween.begin ();
			tween.elapsed += deltaTime;
			float t = Math.Min (1, tween.elapsed / tween.time);
			tween.set (tween.easeInQuad ? t * t : t);
			if (t < 1)
				continue;
			tweens.Remove (tween);
			tween.onComplete?.Invoke ();
		}
	}
}
