/// <summary>プレゼントの絞り込みレア度</summary>
public enum PresentRarity
{
	/// <summary>
	/// Starts at 1 so each value equals its rarity; no member has the value 0.
	/// </summary>
	Rare1 = 1,
	Rare2,
	Rare3,
	Rare4,
	Rare5,
}
