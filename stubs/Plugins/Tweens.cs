// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenRotation, TweenAlpha)
// and for iTween's ShakePosition, run on game time by the engine stand-in.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Moves from `from` to `to` after delay, shaped by method and curve; at the end it sets `to`, runs onFinished and disables itself.</summary>
public abstract class UITweener : MonoBehaviour {
	public enum Method {
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut
	}

	public Method method;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float elapsed;

	/// <summary>Reuses the T already on go, or adds one, and restarts it.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener, new() {
		T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
		tween.duration = duration;
		tween.elapsed = 0f;
		tween.enabled = true;
		return tween;
	}

	public void AddOnFinished(EventDelegate.Callback callback) {
		onFinished.Add(new EventDelegate(callback));
	}

	void Update() {
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		float factor = duration > 0f ? Mathf.Clamp01((elapsed - delay) / duration) : 1f;
		float value = factor;
		if (method == Method.EaseIn) value = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - value));
		else if (method == Method.EaseOut) value = Mathf.Sin(0.5f * Mathf.PI * value);
		else if (method == Method.EaseInOut) value -= Mathf.Sin(value * 2f * Mathf.PI) / (2f * Mathf.PI);
		OnUpdate(factor < 1f && animationCurve != null ? animationCurve.Evaluate(value) : factor);
		if (factor >= 1f) {
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener {
	public Vector3 from, to;

	public static TweenPosition Begin(GameObject go, float duration) {
		return Begin<TweenPosition>(go, duration);
	}

	protected override void OnUpdate(float factor) {
		transform.localPosition = from * (1f - factor) + to * factor;
	}
}

public class TweenScale : UITweener {
	public Vector3 from = Vector3.one, to = Vector3.one;

	public static TweenScale Begin(GameObject go, float duration) {
		return Begin<TweenScale>(go, duration);
	}

	protected override void OnUpdate(float factor) {
		transform.localScale = from * (1f - factor) + to * factor;
	}
}

public class TweenRotation : UITweener {
	public Vector3 from, to;

	protected override void OnUpdate(float factor) {
		transform.localEulerAngles = from * (1f - factor) + to * factor;
	}
}

/// <summary>Fades the alpha of the object's UILabel or UISprite.</summary>
public class TweenAlpha : UITweener {
	public float from = 1f, to = 1f;

	public static TweenAlpha Begin(GameObject go, float duration) {
		return Begin<TweenAlpha>(go, duration);
	}

	protected override void OnUpdate(float factor) {
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) widget.alpha = from * (1f - factor) + to * factor;
	}
}

/// <summary>Only ShakePosition: the object jitters within amount for time seconds, then stands where it started.</summary>
public class iTween : MonoBehaviour {
	Vector3 amount, start;
	float timeLeft;

	public static void ShakePosition(GameObject target, Vector3 amount, float time) {
		iTween shake = target.AddComponent<iTween>();
		shake.amount = amount;
		shake.timeLeft = time;
		shake.start = target.transform.localPosition;
	}

	void Update() {
		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0f) {
			transform.localPosition = start;
			Destroy(this);
			return;
		}
		transform.localPosition = start + new Vector3(Random.Range(-amount.x, amount.x), Random.Range(-amount.y, amount.y), Random.Range(-amount.z, amount.z));
	}
}
