/// <summary>ボタンの状態</summary>
public enum ButtonState
{
    /// <summary>無効</summary>
    Disabled,

    /// <summary>有効</summary>
    Enabled,

    /// <summary>エフェクトが再生される</summary>
    New,

    /// <summary>無効化用の灰色テクスチャで上書きする</summary>
    Mask,
}
