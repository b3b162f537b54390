/// <summary>パッシブスキルの対象陣営</summary>
public enum PassiveSkillTarget
{
	/// <summary>
	/// Implicit values: All is 0, Myself is 1 and Friends is 2.
	/// </summary>
	All,
	Myself,
	Friends,
}
