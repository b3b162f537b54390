/// <summary>プレゼントの絞り込み分類。0 は指定なし</summary>
public enum PresentCategory
{
	/// <summary>
	/// Starting at 1 makes Unit 2, Weapon 3 and Avatar 4.
	/// </summary>
	Item = 1,
	Unit,
	Weapon,
	Avatar,
}
