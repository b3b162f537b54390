/*
 * Order toggle that, when clicked, switches off the sibling order toggles of other directions.
 */
using UnityEngine;
using System.Collections.Generic;

public class SortOrderElement : ToggleElement {
	[SerializeField]
	private SortOrder _OrderType;
	public SortOrder Type { get { return _OrderType; } }

	private void OnClick() {
		// The search includes this element, which the type check skips.
		List<SortOrderElement> list = new List<SortOrderElement>(transform.parent.GetComponentsInChildren<SortOrderElement>());
		foreach (var e in list) {
			if (this.Type != e.Type) {
				e.GetComponent<UIToggle>().value = false;
			}
		}
	}
}
