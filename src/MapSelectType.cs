/// <summary>
/// Map selection kinds valued 0 to 7, with the four battle kinds following Max (3).
/// </summary>
public enum MapSelectType 
{
	None,
	Normal,
	Hard,
	Max,
	// 対戦系（難易度カードの枚数 1～3 の外）
	VSBattle,
	MachingBattle,
	EventBattle,
	OccupationBattle,
}
