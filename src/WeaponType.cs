/// <summary>武器の種類。値はマスターの整数 (PassiveSkillFilter 16 以上と対応)</summary>
public enum WeaponType
{
	None = 0,
	/// <summary>
	/// Members count up from None, so Sword is 1 and HandMonster is 11.
	/// </summary>
	Sword,
	Knife,
	Club,
	Spear,
	LargeSword,
	Bow,
	Gun,
	LongBow,
	Wand,
	HandUnit,
	HandMonster,
}
