/// <summary>メインメニューの画面。値が menuComponents の添字</summary>
public enum MenuComponent
{
	/// <summary>
	/// Implicit values: Home indexes slot 0 and StageBattle slot 8.
	/// </summary>
	Home,
	Stage,
	Unit,
	Friend,
	Barrack,
	System,
	StageEvent,
	StageExpedition,
	StageBattle,
}
