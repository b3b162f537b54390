/// <summary>攻撃対象の優先</summary>
public enum TargetPriority
{
	/// <summary>
	/// Implicit values: Normal is 0, LeaderOrBoss 1, Unit 2 and Object 3.
	/// </summary>
	Normal,
	LeaderOrBoss,
	Unit,
	Object,
}
