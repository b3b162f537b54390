/// <summary>報酬の種類。サーバーの整数から変換</summary>
public enum RewardType
{
	None = 0,
	/// <summary>
	/// Members count up from None, so Item is 1 and Gold is 5.
	/// </summary>
	Item,
	Unit,
	Weapon,
	Avatar,
	Gold,
}
