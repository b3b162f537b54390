/// <summary>攻撃判定のタイプ</summary>
public enum HitType
{
	/// <summary>近距離</summary>
	Melee = 0,

	/// <summary>遠距離単体</summary>
	Ranged,

	/// <summary>範囲</summary>
	Area,
}
