/// <summary>通貨の種類</summary>
public enum CurrencyType
{
    /// <summary>0</summary>
    None,
    /// <summary>アイテム</summary>
    Item,
    /// <summary>クリスタル(赤)</summary>
    Vel,
    /// <summary>チケット アリーナコイン</summary>
    Ticket,
}
