/// <summary>バフアイコンの種類</summary>
public enum BuffIcon
{
    /// <summary>クリスタルコスト減少</summary>
    CostDown,

    /// <summary>防御力減少</summary>
    DefDown,
}
