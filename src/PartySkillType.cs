/// <summary>部隊スキルの種類</summary>
public enum PartySkillType
{
	/// <summary>
	/// Implicit values: Growth is 0 and Learn is 6.
	/// </summary>
	Growth,
	Bargain,
	Leader,
	Capacity,
	Action,
	Fortune,
	Learn,
}
