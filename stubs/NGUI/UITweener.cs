// Stand-in for NGUI's UITweener and its TweenPosition, TweenScale, TweenAlpha and TweenColor.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }

	public Method method = Method.Linear;
	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public float tweenFactor;
	float mElapsed;
	bool mStarted;

	protected abstract void OnUpdate(float factor);

	void Update()
	{
		// The first frame after Begin only starts the clock.
		if (mStarted) mElapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		mStarted = true;
		if (mElapsed < delay) return;
		tweenFactor = duration > 0f ? Mathf.Clamp01((mElapsed - delay) / duration) : 1f;
		float f = tweenFactor;
		if (method == Method.EaseIn) f = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - f));
		else if (method == Method.EaseOut) f = Mathf.Sin(0.5f * Mathf.PI * f);
		else if (method == Method.EaseInOut) f = f - Mathf.Sin(2f * Mathf.PI * f) / (2f * Mathf.PI);
		OnUpdate(tweenFactor >= 1f ? 1f : f);
		if (tweenFactor < 1f) return;
		enabled = false;
		List<EventDelegate> done = new List<EventDelegate>(onFinished);
		// This stub drops every finished callback after one run, while NGUI puts back the ones not
		// marked one-shot, so they fire again on later runs.
		onFinished.Clear();
		EventDelegate.Execute(done);
	}

	public void SetOnFinished(EventDelegate.Callback del)
	{
		onFinished.Clear();
		EventDelegate.Add(onFinished, del);
	}

	public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }

	// Gets or adds the tweener on go and restarts it; callbacks from an earlier run are dropped.
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T t = go.GetComponent<T>();
		if (t == null) t = go.AddComponent<T>();
		// A zero duration reaches the target on the next Update in this stub, while NGUI's Begin
		// applies the end value at once and disables the tween.
		t.duration = duration;
		t.delay = 0f;
		t.mElapsed = 0f;
		t.mStarted = false;
		t.tweenFactor = 0f;
		t.onFinished.Clear();
		t.enabled = true;
		return t;
	}
}

// TweenPosition and TweenScale: a vector of the transform, from its value at Begin to the target.
public abstract class TweenVector : UITweener
{
	public Vector3 from, to;

	protected abstract Vector3 value { get; set; }

	protected override void OnUpdate(float f) { value = Vector3.Lerp(from, to, f); }

	protected static T Begin<T>(GameObject go, float duration, Vector3 target) where T : TweenVector
	{
		T t = Begin<T>(go, duration);
		t.from = t.value;
		t.to = target;
		return t;
	}
}

public class TweenPosition : TweenVector
{
	protected override Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos) { return Begin<TweenPosition>(go, duration, pos); }
}

public class TweenScale : TweenVector
{
	protected override Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale) { return Begin<TweenScale>(go, duration, scale); }
}

// Fades the object's UIWidget, or else its UIPanel.
public class TweenAlpha : UITweener
{
	public float from, to;

	public float value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) return w.alpha;
			UIPanel p = GetComponent<UIPanel>();
			return p != null ? p.alpha : 1f;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) w.alpha = value;
			else
			{
				UIPanel p = GetComponent<UIPanel>();
				if (p != null) p.alpha = value;
			}
		}
	}

	protected override void OnUpdate(float f) { value = from + (to - from) * f; }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha t = Begin<TweenAlpha>(go, duration);
		t.from = t.value;
		t.to = alpha;
		return t;
	}
}

public class TweenColor : UITweener
{
	public Color from, to;

	protected override void OnUpdate(float f)
	{
		// This stub colours only a UIWidget, while NGUI's TweenColor also handles lights,
		// materials and sprite renderers.
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, f);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor t = Begin<TweenColor>(go, duration);
		UIWidget w = go.GetComponent<UIWidget>();
		t.from = w != null ? w.color : Color.white;
		t.to = color;
		return t;
	}
}
