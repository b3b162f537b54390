/// <summary>登場タイミングの基準</summary>
public enum TimePivot
{
	/// <summary>
	/// Implicit values: GameStart is 0 and WingmanHP is 3.
	/// </summary>
	GameStart,
	GoalPostHP,
	StartPostHP,
	WingmanHP,
}
