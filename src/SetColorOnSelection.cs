/*
 * Sets this widget's color from the value of the current popup list. It returns early when no
 * popup is current, finds the widget on first use, and leaves the color unchanged for any value it
 * does not list.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("NGUI/Examples/Set Color on Selection")]
public class SetColorOnSelection : MonoBehaviour
{
	UIWidget mWidget;

	public void SetSpriteBySelection ()
	{
		if (UIPopupList.current == null) return;
		if (mWidget == null) mWidget = GetComponent<UIWidget>();

		string key = UIPopupList.current.value;

		// Matching is exact and case-sensitive, so "red" falls to the default case.
		switch (key) {
			case "White": mWidget.color = Color.white; break;
			case "Red": mWidget.color = Color.red; break;
			case "Green": mWidget.color = Color.green; break;
			case "Blue": mWidget.color = Color.blue; break;
			case "Yellow": mWidget.color = Color.yellow; break;
			case "Cyan": mWidget.color = Color.cyan; break;
			case "Magenta": mWidget.color = Color.magenta; break;
			default:
				break;
		}
	}
}
