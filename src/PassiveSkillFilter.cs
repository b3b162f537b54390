/// <summary>パッシブスキルの対象絞り込み。16 以上は武器種 (16 = WeaponType 1)</summary>
public enum PassiveSkillFilter
{
	All,
	Base,
	Plain,
	Wasteland,
	Desert,
	Water,
	Bush,
	Air,
}
