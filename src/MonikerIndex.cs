/// <summary>画面のタブ位置（WinMoniker.Index）</summary>
public enum MonikerIndex
{
	/// <summary>
	/// The values are explicit, so reordering the members keeps each tab's index.
	/// </summary>
	Home = 0,
	Advance = 1,
	Troops = 2,
	Friends = 3,
	Barracks = 4,
	Shop = 5,
}
