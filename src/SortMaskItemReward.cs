/*
 * Flag mask for filtering the present list, with one bit per reward kind: Item is 1, Unit 2,
 * Weapon 4 and Avatar 8.
 */
using System;

/// <summary>プレゼント一覧の絞り込み</summary>
[Flags]
public enum SortMaskItemReward
{
	None = 0,
	Item = 1 << 0,
	Unit = 1 << 1,
	Weapon = 1 << 2,
	Avatar = 1 << 3,
}
