/*
 * Toggle-button sort filter that carries one item-reward mask value from the inspector.
 */
using UnityEngine;

public class SortMaskItemRewardElement : ToggleButtonElement {
	[SerializeField]
	private SortMaskItemReward _Type;
	public SortMaskItemReward Type { get { return _Type; } }
}
