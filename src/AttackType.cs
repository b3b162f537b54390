/// <summary>攻撃半径タイプ</summary>
public enum AttackType
{
    /// <summary>近接攻撃</summary>
    Melee = 0,

    /// <summary>遠距離単体攻撃</summary>
    Ranged = 1,

    /// <summary>範囲攻撃</summary>
    Area = 2,

    /// <summary>遠距離拠点攻撃</summary>
    ToBase = 3,

    /// <summary>自己中心範囲攻撃</summary>
    AreaSelf = 4,
}
