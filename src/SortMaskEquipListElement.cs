/*
 * Toggle-button sort filter that carries one equip mask value, set in the inspector.
 */
using UnityEngine;

public class SortMaskEquipListElement : ToggleButtonElement {
	[SerializeField]
	private SortMaskEquip _Type;
	public SortMaskEquip Type { get { return _Type; } }
}
