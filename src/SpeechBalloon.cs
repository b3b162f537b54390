/*
 * A speech balloon that sets text and font size. For a positive unit master id, it also loads that
 * unit's "face" icon and marks it face-only. OnDestroy clears the icon and unregisters the load
 * callback.
 */
using UnityEngine;

public class SpeechBalloon : MonoBehaviour
{
	[SerializeField] private UILabel	m_Text;
	[SerializeField] private UIIcon		m_Icon;

	private void OnDestroy()
	{
		m_Icon.IconDataRef = null;

		IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
	}

	public void Init(string text, int fontsize, int mst_unitId)
	{
		m_Text.text = text;
		m_Text.fontSize = fontsize;
		
		if (0 < mst_unitId)
		{
			IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(mst_unitId), "face", OnLoadIcon);
		}
	}

	private void OnLoadIcon(IconDataRef icon)
	{
		if(icon != null)
		{
			icon.Data.SetFaceOnly(true);
			m_Icon.IconDataRef = icon;
		}
	}
}
