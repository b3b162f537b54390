/*
 * Sort-type toggle button that, when clicked, switches off its siblings of other sort types
 * through SetEnabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class SortTypeElement : ToggleButtonElement {
	[SerializeField]
	private SortType _Type;
	public SortType Type { get { return _Type; } }

	private void OnClick() {
		List<SortTypeElement> list = new List<SortTypeElement>(transform.parent.GetComponentsInChildren<SortTypeElement>());
		foreach (var e in list) {
			if (this.Type != e.Type) {
				e.SetEnabled(false);
			}
		}
	}
}
