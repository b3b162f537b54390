/// <summary>スキルの使用制限</summary>
public enum SkillLimiterType
{
	/// <summary>
	/// This is the only member and its value is 0, so a field with the default value reads as
	/// OnlyOnce.
	/// </summary>
	OnlyOnce,
}
