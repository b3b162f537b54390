/*
 * Toggle-button sort filter that carries one unit mask value from the inspector.
 */
using UnityEngine;

public class SortMaskUnitElement : ToggleButtonElement {
	[SerializeField]
	private SortMaskUnit _Type;
	public SortMaskUnit Type { get { return _Type; } }
}
