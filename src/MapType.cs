/// <summary>マップの種類。値はマスターの整数</summary>
public enum MapType
{
	/// <summary>通常（mapType != 0 で通常以外）</summary>
	Normal = 0,
	/// <summary>
	/// BattleRoyal is 1, and later members count up to TowerDefense at 8.
	/// </summary>
	BattleRoyal,
	Boss,
	Movie,
	NormalRaid,
	MultiRaid,
	TeamBattle,
	LineDefense,
	TowerDefense,
}
