using UnityEngine;

/// <summary>スキル効果を受けた対象にかかるバフデバフの種類</summary>
public enum BuffType
{
    //Skill Plus Offense
    Attack,         //攻撃力
    //Skill Plus Defense
    Plain,          //平地
    /// <summary>
    /// Skill param1 is matched against these exact names, so renaming a member breaks skill data
    /// that spells it.
    /// </summary>
    Wasteland,      //荒地
    Desert,         //砂地
    Water,          //水中
    Bush,           //草むら
    Air,            //空中
    //Skill Plus Speed
    MoveSpeed,      //移動スピード
    //Skill Plus Bless
    KnockbackPoint, //ノックバック蓄積ポイント
    Knockback,      //ノックバック
    MeleeResist,    //近接耐性
    RangeResist,    //遠距離耐性
    AreaResist,     //範囲耐性
    CrystalCost,    //クリスタルコスト
    Stun,           // スタン時間

    //Defense
    Defense,        //防御力
}
