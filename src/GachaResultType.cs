/// <summary>ガチャ演出で選択した演出のタイプを表す</summary>
public enum GachaResultType
{
    /// <summary>演出なし(非リザルト)</summary>
    None,
    /// <summary>通常</summary>
    Normal,
    /// <summary>レア以上</summary>
    Rare,
    /// <summary>ゲージ</summary>
    Gauge,
}
