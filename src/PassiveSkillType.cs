/// <summary>パッシブスキルの効果</summary>
public enum PassiveSkillType
{
	/// <summary>
	/// Implicit values from 0: BoostPlain is 5 and BoostAir is 10.
	/// </summary>
	Attack,
	Defense,
	Heal,
	Poison,
	MoveSpeed,
	BoostPlain,
	BoostWasteland,
	BoostDesert,
	BoostWater,
	BoostBush,
	BoostAir,
}
