/*
 * Copies another icon's size and its icon source onto this object's UIIcon once at start,
 * preferring the counted reference over direct data.
 */
using UnityEngine;

public class UIIconCopy : MonoBehaviour
{
	public UIIcon m_Icon;

	void Start ()
	{
		if (m_Icon != null) {
			UIIcon uiicon = gameObject.GetComponent<UIIcon>();
			uiicon.width = m_Icon.width;
			uiicon.height = m_Icon.height;
			if (m_Icon.IconDataRef != null) {
				uiicon.IconDataRef = m_Icon.IconDataRef;
			} else {
				uiicon.IconData = m_Icon.IconData;
			}
		}
	}
}
