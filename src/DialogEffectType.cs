using UnityEngine;

/// <summary>
/// ダイアログアニメーションのタイプ
/// </summary>
public enum DialogEffectType
{
    /// <summary>無し</summary>
    None,

    /// <summary>イベント戦の特別ボーナスタイム</summary>
    EventPvPBonus,
}
