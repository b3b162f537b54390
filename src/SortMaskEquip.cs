/*
 * A bit-flag filter for the equipment list. Bits 0 to 12 choose weapon and gear kinds, bits 13 to
 * 15 are list modes, and bits 16 and 17 are separate switches. The SHOW_OTHER names reuse the low
 * bits.
 */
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

	/// <summary>
	/// SHOW_MAIN_WEAPON is 65536 and SHOW_MAIN_CLOTH is 131072, and neither shares its bit with
	/// another name.
	/// </summary>
	SHOW_MAIN_WEAPON = 1 << 16,
	SHOW_MAIN_CLOTH = 1 << 17,
	// GameOption.CheckSortMask の名前: 絞り込みに使う 12 種と同じビット（銃は絞り込みに使われない）
	SHOW_OTHER_WEAPON = Sword,
	SHOW_OTHER_CLOTH = LargeSword,
	/// <summary>
	/// Because the bits are shared, testing SHOW_OTHER_HEAD is the same test as testing Knife: a
	/// mask of 4 passes both.
	/// </summary>
	SHOW_OTHER_HEAD = Knife,
	SHOW_OTHER_UPPER = Club,
	SHOW_OTHER_LOWER = Spear,
	SHOW_OTHER_EXTRA = Bow,
	SHOW_OTHER_FINGER = Wand,
	SHOW_OTHER_ARM = LongBow,
	/// <summary>
	/// The aliases skip Gun's bit 8, so SHOW_OTHER_TAIL takes Head's bit 9, which is 512.
	/// </summary>
	SHOW_OTHER_TAIL = Head,
	SHOW_OTHER_WING = Upper,
	SHOW_OTHER_FACE = Downer,
	SHOW_OTHER_HAIR = Whole,

	/// <summary>初期値: 装備・非装備・圧縮表示・SHOW_MAIN 以外すべて (GameOptionManager の 8191)</summary>
	DefaultALL = Sword | LargeSword | Knife | Club | Spear | Bow | Wand | LongBow | Gun | Head | Upper | Downer | Whole,
}
