/// <summary>ユニット合成の種類</summary>
public enum UnitFusionType
{
	/// <summary>
	/// Implicit values: Enhance is 0, LimitBreak 1 and Evolution 2.
	/// </summary>
	Enhance,
	LimitBreak,
	Evolution,
}
