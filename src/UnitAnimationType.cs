/// <summary>ユニットの閲覧用モーション。値を 1 ずつ送る</summary>
public enum UnitAnimationType
{
	/// <summary>
	/// Celebration is 6, so stepping past it leaves the defined values.
	/// </summary>
	Idle = 0,
	IdleRelax,
	Run,
	Knockback,
	Rolling,
	Jump,
	Celebration,
}
