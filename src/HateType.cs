/// <summary>ヘイトの分類</summary>
public enum HateType
{
	/// <summary>None</summary>
	None				= 0,

	/// <summary>自分のHP</summary>
	MyHP				= 1,
	
	/// <summary>ステージのHP</summary>
	StageHP				= 2,
	
	/// <summary>領域</summary>
	Territory			= 3,
	
	/// <summary>カウントダウン</summary>
	CountDown			= 4,
	
	/// <summary>残りの先鋒</summary>	
	RemainingVanguard	= 5,

	// UnitController.HateUpdate での名前
	Hp					= MyHP,
	/// <summary>
	/// Each alias from here on reuses an earlier value. For example, TargetHp is 2 like StageHP, so
	/// the two compare equal and Enum.Parse accepts either name.
	/// </summary>
	TargetHp			= StageHP,
	TargetDistance		= Territory,
	Time				= CountDown,
	RestHp				= RemainingVanguard,
}
