/// <summary>ステージの編成制限。値はマスターの整数</summary>
public enum StageLimitType
{
	/// <summary>
	/// Implicit values: Under50Cost is 8, ChiefWeaponSword 9, ChiefWeaponHand 18, WeaponSword 19
	/// and WeaponHand 28.
	/// </summary>
	None = 0,
	Female,
	Male,
	Melee,
	Ranged,
	Area,
	Under3Star,
	Under4Star,
	Under50Cost,

	/// <summary>リーダーの武器（メッセージ 10301～10310 の順）</summary>
	ChiefWeaponSword,
	ChiefWeaponKnife,
	ChiefWeaponClub,
	ChiefWeaponBow,
	ChiefWeaponWand,
	ChiefWeaponGun,
	ChiefWeaponSpear,
	ChiefWeaponLargeSword,
	ChiefWeaponLongBow,
	ChiefWeaponHand,

	/// <summary>全員の武器（メッセージ 10312～10321 の順）</summary>
	WeaponSword,
	WeaponKnife,
	WeaponClub,
	WeaponBow,
	WeaponWand,
	WeaponGun,
	WeaponSpear,
	WeaponLargeSword,
	WeaponLongBow,
	WeaponHand,
}
