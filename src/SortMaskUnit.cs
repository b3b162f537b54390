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

	SHOW_DENIAL = 1 << 12,
	SHOW_T_SHOOTER = 1 << 13,
	SHOW_T_NORMAL = 1 << 14,
	SHOW_T_TANK = 1 << 15,
	SHOW_T_BACK = 1 << 16,
	SHOW_T_HEAL = 1 << 17,
	SHOW_T_SPECIAL = 1 << 18,
	SHOW_T_RUSH = 1 << 19,
	SHOW_T_SNIPE = 1 << 20,
	SHOW_T_SUPPORT = 1 << 21,
	SHOW_T_SPEED = 1 << 22,
	SHOW_FOLLOW = 1 << 23,

	/// <summary>初期値: お気に入りと SHOW_DENIAL 以外すべて</summary>
	DefaultALL = Sword | LargeSword | Knife | Club | Spear | Gun | Bow | Wand | LongBow | Unique | Summon
		| SHOW_T_SHOOTER | SHOW_T_NORMAL | SHOW_T_TANK | SHOW_T_BACK | SHOW_T_HEAL | SHOW_T_SPECIAL
		| SHOW_T_RUSH | SHOW_T_SNIPE | SHOW_T_SUPPORT | SHOW_T_SPEED | SHOW_FOLLOW,
}
