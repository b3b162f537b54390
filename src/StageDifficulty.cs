/// <summary>ステージの難易度（SelectDifficulty と同じ値）</summary>
public enum StageDifficulty
{
	/// <summary>
	/// Values run from 0 to 2, the same range MapSelectDifficultyListElement clamps its level to.
	/// </summary>
	Normal = 0,
	Hard = 1,
	VeryHard = 2,
}
