/*
 * Turns off the sibling equip sort toggles of other types when this one is clicked.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipListSortElement : ToggleElement {
	[SerializeField]
	private EquipSortType _SortType;
	public EquipSortType Type { get { return _SortType; } }
	
	private void OnClick() {
		// The search starts at the parent, so this element is found too and is skipped by the type
		// check.
		List<EquipListSortElement> list = new List<EquipListSortElement>(transform.parent.GetComponentsInChildren<EquipListSortElement>());
		foreach (var e in list) {
			if (this.Type != e.Type) {
				e.GetComponent<UIToggle>().value = false;
			}
		}
	}
}
