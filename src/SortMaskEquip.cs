using System;

/// <summary>装備一覧の絞り込み。0 は絞り込みなし</summary>
[Flags]
public enum SortMaskEquip
{
	None = 0,
	Sword = 1 << 0,
	LargeSword = 1 << 1,
	Knife = 1 << 2,
	Club = 1 << 3,
	Spear = 1 << 4,
	Bow = 1 << 5,
	Wand = 1 << 6,
	LongBow = 1 << 7,
	Gun = 1 << 8,
	Head = 1 << 9,
	Upper = 1 << 10,
	Downer = 1 << 11,
	Whole = 1 << 12,

	/// <summary>装備中</summary>
	Equip = 1 << 13,

	/// <summary>非装備のみ</summary>
	NonEquip = 1 << 14,

	/// <summary>圧縮表示</summary>
	CompressionView = 1 << 15,

	SHOW_MAIN_WEAPON = 1 << 16,
	SHOW_MAIN_CLOTH = 1 << 17,
	SHOW_OTHER_WEAPON = 1 << 18,
	SHOW_OTHER_CLOTH = 1 << 19,
	SHOW_OTHER_HEAD = 1 << 20,
	SHOW_OTHER_UPPER = 1 << 21,
	SHOW_OTHER_LOWER = 1 << 22,
	SHOW_OTHER_EXTRA = 1 << 23,
	SHOW_OTHER_FINGER = 1 << 24,
	SHOW_OTHER_ARM = 1 << 25,
	SHOW_OTHER_TAIL = 1 << 26,
	SHOW_OTHER_WING = 1 << 27,
	SHOW_OTHER_FACE = 1 << 28,
	SHOW_OTHER_HAIR = 1 << 29,

	/// <summary>初期値: 装備・非装備・圧縮表示・SHOW_MAIN 以外すべて</summary>
	DefaultALL = Sword | LargeSword | Knife | Club | Spear | Bow | Wand | LongBow | Gun | Head | Upper | Downer | Whole
		| SHOW_OTHER_WEAPON | SHOW_OTHER_CLOTH | SHOW_OTHER_HEAD | SHOW_OTHER_UPPER | SHOW_OTHER_LOWER | SHOW_OTHER_EXTRA
		| SHOW_OTHER_FINGER | SHOW_OTHER_ARM | SHOW_OTHER_TAIL | SHOW_OTHER_WING | SHOW_OTHER_FACE | SHOW_OTHER_HAIR,
}
