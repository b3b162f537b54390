/// <summary>並び替えの基準。0 は未設定</summary>
public enum SortType
{
	/// <summary>
	/// Implicit values after None: ID is 1 and GetOrder is 19.
	/// </summary>
	None = 0,
	ID,
	Time,
	Rarity,
	Level,
	Hp,
	Cost,
	Attack,
	Defense,
	MeleeResist,
	RangeResist,
	AreaResist,
	Plain,
	Wasteland,
	Desert,
	Water,
	Bush,
	Air,
	PossessionCount,
	GetOrder,
}
