using System;

/// <summary>ユニット一覧の絞り込み。0 は絞り込みなし</summary>
[Flags]
public enum SortMaskUnit
{
	None = 0,

	// UnitListOrderPanel の AllUnitMaskBits (1|2|4|8|16|64|128|256|1024) と ExtraUnitMaskBit (2048)
	Sword = 1 << 0,
	LargeSword = 1 << 1,
	Knife = 1 << 2,
	Club = 1 << 3,
	Spear = 1 << 4,
	Gun = 1 << 5,
	Bow = 1 << 6,
	Wand = 1 << 7,
	LongBow = 1 << 8,
	Unique = 1 << 9,
	Summon = 1 << 10,
	Favorite = 1 << 11,

	// GameOption.CheckSortMask の名前: 同じビット（既定値 2047 の 11 種と、お気に入り）
	SHOW_DENIAL = Favorite,
	SHOW_T_SHOOTER = Sword,
	SHOW_T_NORMAL = LargeSword,
	SHOW_T_TANK = Knife,
	SHOW_T_BACK = Club,
	SHOW_T_HEAL = Spear,
	SHOW_T_SPECIAL = Gun,
	SHOW_T_RUSH = Bow,
	SHOW_T_SNIPE = Wand,
	SHOW_T_SUPPORT = LongBow,
	SHOW_T_SPEED = Unique,
	SHOW_FOLLOW = Summon,

	/// <summary>初期値: お気に入り以外すべて (GameOptionManager の 2047)</summary>
	DefaultALL = Sword | LargeSword | Knife | Club | Spear | Gun | Bow | Wand | LongBow | Unique | Summon,
}
