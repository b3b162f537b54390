using UnityEngine;

/// <summary>
/// カード反転成否エフェクトのタイプ
/// </summary>
public enum CardEffectType
{
    /// <summary>
    /// None is 0; Failed, Success and GreatSuccess follow as 1, 2 and 3.
    /// </summary>
    None,
    Failed,
    Success,
    GreatSuccess,
}
