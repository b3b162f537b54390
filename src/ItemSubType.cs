/// <summary>アイテムの種類（サブ）。値はマスターの整数</summary>
public enum ItemSubType
{
	/// <summary>
	/// None is set to 0 and each later member counts up by one, so Vel is 1 and EventAction is 5.
	/// </summary>
	None = 0,
	Vel,
	Respect,
	Gold,
	UnitEvolution,
	EventAction,
}
