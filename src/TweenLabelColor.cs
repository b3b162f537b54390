/*
 * Tweens a UILabel's text color and effect color together. The label is looked up lazily on this
 * object or its children, triggered by each color getter and setter. Begin starts both tweens from
 * the label's current values, and the context menu entries copy values between the label and the
 * from/to fields.
 */
using UnityEngine;

/// <summary>
/// Tween the object's color.
/// </summary>

[AddComponentMenu("NGUI/Tween/Tween Color")]
public class TweenLabelColor : UITweener
{
	/// <summary>
	/// Set even when no label is found, so the search runs at most once.
	/// </summary>
	bool mCached = false;
	UILabel mLabel;
	public Color color_from = Color.white;
	public Color color_to = Color.white;
	public Color effect_from = Color.white;
	public Color effect_to = Color.white;

	void Cache ()
	{
		mCached = true;
		mLabel = GetComponent<UILabel>();
		if (mLabel == null) {
			// Falls back to the first UILabel among the children when this object has none.
			mLabel = GetComponentInChildren<UILabel>();
		}
	}

	/// <summary>
	/// Forwards to colorValue.
	/// </summary>
	[System.Obsolete("Use 'value' instead")]
	public Color color { get { return colorValue; } set { colorValue = value; } }
	public Color colorValue {
		get {
			if (!mCached) {
				Cache();
			}
			if (mLabel != null) {
				return mLabel.color;
            }
			// Without a label, the getter returns black and the setter does nothing.
			return Color.black;
		}
		set {
			if (!mCached) {
				Cache();
			}

			if (mLabel != null) {
				mLabel.color = value;
            }
		}
	}

	public Color effectValue {
		get {
			if (!mCached) {
				Cache();
			}
			if (mLabel != null) {
				return mLabel.effectColor;
			}
			return Color.black;
		}
		set {
			if (!mCached) {
				Cache();
			}
			
			if (mLabel != null) {
				mLabel.effectColor = value;
			}
		}
	}
	

	/// <summary>
	/// Both channels share the same factor, so the text and effect colors reach their targets
	/// together.
	/// </summary>
	override protected void OnUpdate (float factor, bool isFinished) { colorValue = Color.Lerp(color_from, color_to, factor);
		effectValue = Color.Lerp(effect_from, effect_to, factor); }

	/// <summary>
	/// Tween the value.
	/// </summary>

	static public TweenLabelColor Begin (GameObject go, float duration, Color color, Color effect)
	{
		TweenLabelColor comp = UITweener.Begin<TweenLabelColor>(go, duration);
		comp.color_from = comp.colorValue;
		comp.color_to = color;
		comp.effect_from = comp.effectValue;
		comp.effect_to = effect;

		// A duration of zero or less snaps both colors to their targets and disables the tweener.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	/// <summary>
	/// Captures both current colors as the tween start.
	/// </summary>
	[ContextMenu("Set 'From' to current value")]
	public override void SetStartToCurrentValue () {
		color_from = colorValue;
		effect_from = effectValue;
	}

	[ContextMenu("Set 'To' to current value")]
	public override void SetEndToCurrentValue () {
		color_to = colorValue;
		effect_to = effectValue;
	}

	[ContextMenu("Assume value of 'From'")]
	void SetCurrentValueToStart () {
		colorValue = color_from;
		effectValue = effect_from;
	}

	[ContextMenu("Assume value of 'To'")]
	void SetCurrentValueToEnd () {
		colorValue = color_to;
		effectValue = effect_to;
	}
}
