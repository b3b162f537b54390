/// <summary>宝箱の種類</summary>
public enum TreasureBoxType
{
	/// <summary>
	/// Implicit values: Copper is 0, Silver 1, Gold 2 and Platinum 3.
	/// </summary>
	Copper,
	Silver,
	Gold,
	Platinum,
}
