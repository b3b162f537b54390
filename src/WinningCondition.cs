/// <summary>勝利条件。値はマスターの整数</summary>
public enum WinningCondition
{
	/// <summary>
	/// Default is 0, and the last member, Wipeout, is 5.
	/// </summary>
	Default,
	Touchdown,
	NPCTouchdown,
	TouchdownAfterWipeout,
	NPCTouchdownAfterWipeout,
	Wipeout,
}
