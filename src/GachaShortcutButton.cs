/*
 * Sets up a shortcut button: the base Initialize receives the owner, callback name and index, then
 * an icon sprite is chosen by lottery type, with s00 for any type that has no branch.
 */
using UnityEngine;

public class GachaShortcutButton : UIButtonCategoryIndex
{
	[SerializeField] private UISprite _Icon = null;
	
	public void Initialize(GameObject owner, string methodName, int index, GachaUseGachaType type)
	{
		Initialize(owner, methodName, index);
		
		if (type == GachaUseGachaType.FirstTimeLimited)
		{
			_Icon.spriteName = "ui_gacha_button_s04";
		}
		else if (type == GachaUseGachaType.LimitedTime)
		{
			_Icon.spriteName = "ui_gacha_button_s03";
		}
		else if (type == GachaUseGachaType.Premium)
		{
			_Icon.spriteName = "ui_gacha_button_s02";
		}
		else if (type == GachaUseGachaType.Respect)
		{
			_Icon.spriteName = "ui_gacha_button_s05";
		}
		else if (type == GachaUseGachaType.PremiumUnit)
		{
			_Icon.spriteName = "ui_gacha_button_s06";
		}
		else if (type == GachaUseGachaType.PremiumEquipment)
		{
			_Icon.spriteName = "ui_gacha_button_s07";
		}
		else if (type == GachaUseGachaType.Ticket)
		{
			_Icon.spriteName = "ui_gacha_button_s01";
		}
		else
		{
			_Icon.spriteName = "ui_gacha_button_s00";
		}
	}
}
