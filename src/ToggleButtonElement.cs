/*
 * Offers the same toggle API as ToggleElement but drives a UIToggleButton; without one, the
 * setters do nothing and IsEnabled returns false.
 */
using UnityEngine;

public class ToggleButtonElement : ToggleElement {
	public override void SetEnabled(bool value) {
		UIToggleButton toggle = GetComponent<UIToggleButton>();
		if (toggle != null) {
			toggle.value = value;
		}
	}
	public override bool IsEnabled() {
		UIToggleButton toggle = GetComponent<UIToggleButton>();
		return (toggle != null && toggle.value == true);
	}
	/// <summary>
	/// Reset always turns the button off, unlike the base class's starting state.
	/// </summary>
	public override void Reset() {
		UIToggleButton toggle = GetComponent<UIToggleButton>();
		if (toggle != null) {
			toggle.value = false;
		}
	}
}
