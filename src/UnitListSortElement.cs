/*
 * Clicking a unit sort toggle switches off every sibling unit sort toggle of a different type.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitListSortElement : ToggleElement {
	[SerializeField]
	private UnitSortType _SortType;
	public UnitSortType Type { get { return _SortType; } }
	
	private void OnClick() {
		List<UnitListSortElement> list = new List<UnitListSortElement>(transform.parent.GetComponentsInChildren<UnitListSortElement>());
		foreach (var e in list) {
			if (this.Type != e.Type) {
				e.GetComponent<UIToggle>().value = false;
			}
		}
	}
}
