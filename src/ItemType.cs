/// <summary>アイテムの種類。値はマスターの整数</summary>
public enum ItemType
{
	/// <summary>
	/// Event is the only member, so it takes the default value 0.
	/// </summary>
	Event,
}
