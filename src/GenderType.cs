/// <summary>性別格納用</summary>
public enum GenderType
{
	/// <summary>無</summary>
	None = 0,

	/// <summary>男</summary>
	Male,

	/// <summary>女</summary>
	Female,

	/// <summary>中性</summary>
	Neutral,
}
