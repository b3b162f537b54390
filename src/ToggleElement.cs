/*
 * Treats the UIToggle on the same GameObject as on/off state; without one, the setters do nothing
 * and IsEnabled returns false.
 */
using UnityEngine;

public abstract class ToggleElement : MonoBehaviour {
	public virtual void SetEnabled(bool value) { 
		UIToggle toggle = GetComponent<UIToggle>();
		if (toggle != null) {
			toggle.value = value;
		}
	}
	public virtual bool IsEnabled() {
		UIToggle toggle = GetComponent<UIToggle>();
		return (toggle != null && toggle.value == true);
	}
	/// <summary>
	/// Restores the toggle's starting state rather than forcing it off.
	/// </summary>
	public virtual void Reset() {
		UIToggle toggle = GetComponent<UIToggle>();
		if (toggle != null) {
			toggle.value = toggle.startsActive;
		}
	}
}
