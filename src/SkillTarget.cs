/// <summary>スキルの対象。マスターの文字列をこの名前で解釈する</summary>
public enum SkillTarget
{
	/// <summary>
	/// Parsed by name, so renaming a member changes which master strings match.
	/// </summary>
	Self,
	AllAlly,
	AllEnemy,
	Leader,
	DistanceAlly,
	DistanceEnemy,
	TagAlly,
	TagEnemy,
}
