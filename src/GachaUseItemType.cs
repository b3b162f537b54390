/// <summary>ガチャで使用した通貨の種類</summary>
public enum GachaUseItemType
{
    /// <summary>
    /// None is 0, so a currency field that was never set reads as None.
    /// </summary>
    None = 0,

    /// <summary>Vel</summary>
    Vel = 1,

    /// <summary>チケット</summary>
    TicketItem = 2,

    /// <summary>リスペクトメダル</summary>
    Respect = 3,
}
