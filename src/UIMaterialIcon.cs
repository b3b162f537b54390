/*
 * Shows an item icon with an amount label, requesting the icon from IconManager with a callback
 * that binds it to the UIIcon when it arrives.
 */
using UnityEngine;

public class UIMaterialIcon : MonoBehaviour
{
	[SerializeField]
	private UIIcon _Icon;

	[SerializeField]
	private UILabel _Amount;

	public void Open(int mstItemID, int amount)
	{
		this._Amount.text = "x" + amount.ToString();
		IconManager.GetInstance().LoadIcon(ResourceNames.ItemIcon(mstItemID), string.Empty, new IconData.OnLoadIcon(this.OnLoadIcon));
		base.gameObject.SetActive(true);
	}

	public void Close()
	{
		if (this._Icon != null)
		{
			// Close drops the bound icon before unlinking the callback, so a hidden entry holds no
			// IconDataRef.
			this._Icon.IconDataRef = null;
		}
		IconManager.GetInstance().DelegateUnlink(new IconData.OnLoadIcon(this.OnLoadIcon));
		base.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		IconManager.GetInstance().DelegateUnlink(new IconData.OnLoadIcon(this.OnLoadIcon));
		this.Close();
	}

	private void OnLoadIcon(IconDataRef icon)
	{
		if (icon != null)
		{
			this._Icon.IconDataRef = icon;
		}
	}
}
