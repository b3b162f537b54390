/*
 * Holds the daily and special login bonuses built from a LoginBonus. Set copies each id and day
 * into a LoginBonusItem2, which looks up its pickup data, and skips a special list that is missing
 * or has null entries.
 */
using System.Collections.Generic;

public class LoginBonusInfo
{
	public LoginBonusItem2 DailyBonus = new LoginBonusItem2();

	public List<LoginBonusItem2> SpecialBonus = new List<LoginBonusItem2>();

	public void Set(LoginBonus items)
	{
		this.DailyBonus.Set(items.daily_bonus.id, items.daily_bonus.day);
		if (items.special_bonus != null)
		{
            foreach (LoginBonusItem current in items.special_bonus)
			{
				if (current != null)
				{
					LoginBonusItem2 loginBonusItem = new LoginBonusItem2();
					loginBonusItem.Set(current.id, current.day);
					this.SpecialBonus.Add(loginBonusItem);
				}
			}
		}
	}
}
