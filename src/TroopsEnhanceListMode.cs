/// <summary>強化画面の一覧の種類</summary>
public enum TroopsEnhanceListMode
{
	Units,
	Billets,
	Equipments,

	/// <summary>
	/// An alias of Units, so both names are 0 and ToString may print either one.
	/// </summary>
	Unit = Units,
}
