using UnityEngine;

/// <summary>
/// コンティニューステータス
/// </summary>
public enum ContinueStatus
{
    // コンティニューなし
    None,

    // コンティニュー続行
    Success,

    // Vel不足
    ShortVel,
}
