// Stand-in for NGUI: UITweener and its tweens, SpringPosition, SpringPanel and ActiveAnimation, run by the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	/// <summary>
	/// Only Once exists in this stub, unlike NGUI, which also has Loop and PingPong.
	/// </summary>
	public enum Style { Once }

	static public UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public int tweenGroup = 0;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public GameObject eventReceiver;
	public string callWhenFinished;

	bool mStarted = false;
	float mDelayLeft = 0f;
	float mSign = 1f;
	float mFactor = 0f;

	protected virtual void Start() { }

	void Update()
	{
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			if (mDelayLeft > 0f) return;
			delta = -mDelayLeft;
			mDelayLeft = 0f;
		}

		// The factor runs from 0 to 1 over the duration (back to 0 when reversed); without a duration the tween ends at once.
		if (duration > 0f)
			mFactor += mSign * delta / duration;
		if (duration <= 0f || (mSign > 0f && mFactor >= 1f) || (mSign < 0f && mFactor <= 0f))
		{
			mFactor = mSign > 0f ? 1f : 0f;
			Sample(mFactor, true);
			enabled = false;
			UITweener before = current;
			current = this;
			try
			{
				EventDelegate.Execute(onFinished);
				if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
					eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}
			finally { current = before; }
		}
		else Sample(mFactor, false);
	}

	// Eases the factor by the method (quadratic: slow start, slow end; smoothstep: both), maps it through the curve
	// when one is set, and hands the result to OnUpdate.
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		// This stub eases with quadratic formulas, unlike NGUI, which uses sine-based curves and
		// also offers bounce methods.
		switch (method)
		{
			case Method.EaseIn: val = val * val; break;
			case Method.EaseOut: val = val * (2f - val); break;
			case Method.EaseInOut: val = val * val * (3f - 2f * val); break;
		}
		if (animationCurve != null && animationCurve.length > 0) val = animationCurve.Evaluate(val);
		OnUpdate(val, isFinished);
	}

	abstract protected void OnUpdate(float factor, bool isFinished);

	public void Play(bool forward = true)
	{
		mSign = forward ? 1f : -1f;
		if (!enabled) enabled = true;
		Update();
	}

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mSign < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>
	/// Both do nothing in this stub, and no tween here overrides them, unlike NGUI, where each
	/// tween copies its current value into from or to.
	/// </summary>
	public virtual void SetStartToCurrentValue() { }
	public virtual void SetEndToCurrentValue() { }

	// Gets (or adds) the tween of group 0 on the object and restarts it with the duration.
	static public T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = null;
		foreach (T t in go.GetComponents<T>())
		{
			if (t.tweenGroup == 0) { comp = t; break; }
		}
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mSign = 1f;
		comp.style = Style.Once;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.onFinished.Clear();
		comp.enabled = true;
		return comp;
	}

	static internal T BeginFinish<T>(T comp, float duration) where T : UITweener
	{
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	UIWidget mWidget;
	UIPanel mPanel;
	bool mCached;

	// The alpha of the object's widget, or else of its panel.
	public float value
	{
		get
		{
			Cache();
			return mWidget != null ? mWidget.alpha : (mPanel != null ? mPanel.alpha : 1f);
		}
		set
		{
			Cache();
			if (mWidget != null) mWidget.alpha = value;
			else if (mPanel != null) mPanel.alpha = value;
		}
	}

	void Cache()
	{
		if (mCached) return;
		mCached = true;
		mWidget = GetComponent<UIWidget>();
		if (mWidget == null) mPanel = GetComponent<UIPanel>();
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from + (to - from) * factor; }

	static public TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		return BeginFinish(comp, duration);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished) { transform.localScale = from + (to - from) * factor; }

	static public TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = go.transform.localScale;
		comp.to = scale;
		return BeginFinish(comp, duration);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace = false;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		Vector3 v = from + (to - from) * factor;
		if (worldSpace) transform.position = v;
		else transform.localPosition = v;
	}

	static public TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.worldSpace ? go.transform.position : go.transform.localPosition;
		comp.to = pos;
		return BeginFinish(comp, duration);
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(from + (to - from) * factor);
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	// The colour of the object's widget, else its light, else its renderer's material.
	public Color value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) return w.color;
			Light l = GetComponent<Light>();
			if (l != null) return l.color;
			Renderer r = GetComponent<Renderer>();
			return r != null && r.material != null ? r.material.color : Color.black;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) { w.color = value; return; }
			Light l = GetComponent<Light>();
			if (l != null) { l.color = value; return; }
			Renderer r = GetComponent<Renderer>();
			if (r != null && r.material != null) r.material.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

	static public TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		return BeginFinish(comp, duration);
	}
}

public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;
	Vector3 mPos, mScale;
	Quaternion mRot;
	bool mCached;

	// Moves between the two transforms; without 'from' it starts where the object was.
	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null) return;
		Transform t = transform;
		if (!mCached)
		{
			mCached = true;
			mPos = t.position;
			mRot = t.rotation;
			mScale = t.localScale;
		}
		Vector3 p = from != null ? from.position : mPos;
		Quaternion r = from != null ? from.rotation : mRot;
		Vector3 s = from != null ? from.localScale : mScale;
		t.position = p + (to.position - p) * factor;
		t.localScale = s + (to.localScale - s) * factor;
		t.rotation = Quaternion.Slerp(r, to.rotation, factor);
	}
}

public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace = false;
	public bool ignoreTimeScale = false;
	public OnFinished onFinished;

	void Update()
	{
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		Transform t = transform;
		Vector3 pos = NGUIMath.SpringLerp(worldSpace ? t.position : t.localPosition, target, strength, delta);
		bool done = (pos - target).sqrMagnitude < 0.0001f;
		if (done) pos = target;
		if (worldSpace) t.position = pos;
		else t.localPosition = pos;
		if (done)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}

	static public SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}

// Springs a panel's local position to a target, shifting its clip offset the other way so the view scrolls.
public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	void Update()
	{
		Transform t = transform;
		Vector3 before = t.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, RealTime.deltaTime);
		bool done = (after - target).sqrMagnitude < 0.0001f;
		if (done) after = target;
		t.localPosition = after;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector3 offset = after - before;
			panel.clipOffset = new Vector2(panel.clipOffset.x - offset.x, panel.clipOffset.y - offset.y);
		}
		if (done) enabled = false;
	}

	static public SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}

// Plays an animation clip and reports its end (after the clip's length, in real time) to onFinished.
public class ActiveAnimation : MonoBehaviour
{
	static public ActiveAnimation current;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float mLeft;

	public bool isPlaying { get { return enabled; } }

	void Update()
	{
		mLeft -= RealTime.deltaTime;
		if (mLeft > 0f) return;
		enabled = false;
		ActiveAnimation before = current;
		current = this;
		try { EventDelegate.Execute(onFinished); }
		finally { current = before; }
	}

	static public ActiveAnimation Play(Animation anim, AnimationOrTween.Direction playDirection)
	{
		return Play(anim, null, playDirection);
	}

	/// <summary>
	/// This stub ignores playDirection and always plays the clip forward, and it times the end by
	/// the clip's length, unlike NGUI, which can play in reverse or toggle.
	/// </summary>
	static public ActiveAnimation Play(Animation anim, string clipName, AnimationOrTween.Direction playDirection)
	{
		if (anim == null || !anim.gameObject.activeInHierarchy) return null;
		ActiveAnimation aa = anim.GetComponent<ActiveAnimation>();
		if (aa == null) aa = anim.gameObject.AddComponent<ActiveAnimation>();
		AnimationState state = string.IsNullOrEmpty(clipName) ? null : anim[clipName];
		if (string.IsNullOrEmpty(clipName)) anim.Play();
		else anim.Play(clipName);
		aa.mLeft = state != null ? state.length : (anim.clip != null ? anim.clip.length : 0f);
		aa.onFinished.Clear();
		aa.enabled = true;
		return aa;
	}
}
