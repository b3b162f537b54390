// Stand-in for NGUI: buttons and input controls (UIButtonColor, UIButton, UIButtonMessage, UIToggle, UIInput, UIPopupList, UIProgressBar, UISlider, UIScrollBar).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	[SerializeField] GameObject mTweenTarget;
	static readonly Color disabledColor = Color.grey;
	State mState = State.Normal;
	UIWidget mWidget;
	Color mDefaultColor;

	public GameObject tweenTarget
	{
		get { return mTweenTarget != null ? mTweenTarget : gameObject; }
		set
		{
			if (mTweenTarget == value) return;
			State s = mState;
			SetState(State.Normal);
			mTweenTarget = value;
			mWidget = null;
			SetState(s);
		}
	}

	public State state
	{
		get { return mState; }
		set { SetState(value); }
	}

	// Tints the target's widget grey when disabled and back to its first colour otherwise; its alpha is left alone.
	protected void SetState(State s)
	{
		if (mWidget == null)
		{
			mWidget = tweenTarget.GetComponent<UIWidget>();
			if (mWidget != null) mDefaultColor = mWidget.color;
		}
		mState = s;
		if (mWidget == null) return;
		// In this stub Hover and Pressed show the default colour and every change is instant,
		// unlike NGUI, which tweens the widget to its own hover and pressed colours.
		Color c = s == State.Disabled ? disabledColor : mDefaultColor;
		c.a = mWidget.alpha;
		mWidget.color = c;
	}
}

public class UIButton : UIButtonColor
{
	static public UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	bool mEnabledNoCollider = true;

	// The collider's state when there is one; a button without one keeps its own flag.
	public bool isEnabled
	{
		// This stub never checks a Collider2D, and a button with no collider counts as enabled,
		// unlike NGUI, where such a button reads as disabled.
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled : mEnabledNoCollider;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			else mEnabledNoCollider = value;
			SetState(value ? State.Normal : State.Disabled);
		}
	}

	void OnPress(bool isPressed)
	{
		if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal);
	}

	void OnClick()
	{
		if (!isEnabled) return;
		UIButton prev = current;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = prev; }
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnPress, OnRelease }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnClick() { if (trigger == Trigger.OnClick) Send(); }
	void OnPress(bool isPressed) { if (trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease)) Send(); }

	// Sends functionName, with this object as its argument, to the target (or this object).
	void Send()
	{
		if (enabled && !string.IsNullOrEmpty(functionName))
			(target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIToggle : MonoBehaviour
{
	static public UIToggle current;
	public bool startsActive = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[NonSerialized] bool mIsActive = true;
	[NonSerialized] bool mStarted = false;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) { startsActive = value; return; }
			if (mIsActive == value) return;
			mIsActive = value;
			UIToggle prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}

	void Start()
	{
		if (mStarted) return;
		mStarted = true;
		mIsActive = startsActive;
	}

	void OnClick()
	{
		if (!enabled) return;
		Start();
		value = !value;
	}
}

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public int characterLimit = 0;
	public string savedAs;
	[NonSerialized] string mValue = "";
	[NonSerialized] bool mSelected;

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
			mValue = value;
			if (label != null) label.text = value;
		}
	}

	public bool isSelected
	{
		get { return mSelected; }
		set { mSelected = value; }
	}

	// Starts from the value saved under savedAs, if any.
	void Start()
	{
		if (!string.IsNullOrEmpty(savedAs) && PlayerPrefs.HasKey(savedAs)) value = PlayerPrefs.GetString(savedAs);
	}

	void OnClick() { mSelected = true; }
}

public class UIPopupList : MonoBehaviour
{
	static public UIPopupList current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] string mSelectedItem;

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			UIPopupList prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}
}

public class UIProgressBar : MonoBehaviour
{
	static public UIProgressBar current;
	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected UIWidget mBG;
	[SerializeField] float mValue = 1f;
	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public UIWidget foregroundWidget { get { return mFG; } set { mFG = value; } }
	public UIWidget backgroundWidget { get { return mBG; } set { mBG = value; } }

	// 0..1, snapped to the steps when there are several.
	public float value
	{
		get
		{
			if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		// This stub only stores the value and raises onChange, unlike NGUI, which also resizes or
		// refills the foreground widget.
		set
		{
			float before = this.value;
			mValue = Mathf.Clamp01(value);
			if (before == this.value) return;
			UIProgressBar prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}

	public float alpha
	{
		get { return mFG != null ? mFG.alpha : (mBG != null ? mBG.alpha : 1f); }
		set
		{
			if (mFG != null) mFG.alpha = value;
			if (mBG != null) mBG.alpha = value;
		}
	}

	void Start() { OnStart(); }

	protected virtual void OnStart() { }
}

public class UISlider : UIProgressBar
{
	// The value of one step.
	public float one { get { return numberOfSteps > 1 ? 1f / (numberOfSteps - 1) : 1f; } }
}

public class UIScrollBar : UISlider
{
	[SerializeField] float mSize = 1f;

	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}
}
