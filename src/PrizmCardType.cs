/// <summary>プリズムカードの種類</summary>
public enum PrizmCardType
{
	/// <summary>
	/// Implicit values: Unit is 0, Weapon 1, Avatar 2 and Item 3.
	/// </summary>
	Unit,
	Weapon,
	Avatar,
	Item,
}
