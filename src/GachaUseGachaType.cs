/// <summary>ガチャで使用するガチャの種類</summary>
public enum GachaUseGachaType
{
    /// <summary>
    /// None is 0, so Premium is 1 and PremiumEquipment is 7.
    /// </summary>
    None,
    /// <summary>プレミアム</summary>
    Premium,
    /// <summary>リスペクト</summary>
    Respect,
    /// <summary>チケット</summary>
    Ticket,
    /// <summary>期間限定</summary>
    LimitedTime,
    /// <summary>期間限定(初回無料)</summary>
    FirstTimeLimited,
    /// <summary>プレミアム(ユニット)</summary>
    PremiumUnit,
    /// <summary>プレミアム(装備)</summary>
    PremiumEquipment,
}
