/// <summary>スキルの種類。値はマスターの整数</summary>
public enum SkillType
{
	/// <summary>
	/// Implicit values: Attack is 0 and Repair is 5.
	/// </summary>
	Attack,
	Buff,
	Heal,
	Sacrifice,
	DropCrystal,
	Repair,
}
