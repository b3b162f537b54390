/// <summary>エフェクトレアリティ</summary>
public enum EffectRarity
{
    /// <summary>低</summary>
    Low = 1,

    /// <summary>中</summary>
    Mid = 3,

    /// <summary>高</summary>
    High = 4,
}
