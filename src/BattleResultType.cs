/// <summary>戦闘結果格納用</summary>
public enum BattleResultType
{
	/// <summary>無</summary>
	None = 0,

	/// <summary>勝利</summary>
	Win,

	/// <summary>負</summary>
	Lose,

	/// <summary>
	/// Orver follows Lose, so its value is 3.
	/// </summary>
	Orver,

	/// <summary>引き分け</summary>
	Draw = Orver,
}
