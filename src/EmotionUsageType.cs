/// <summary>エモーションの利用するシチュエーション</summary>
public enum EmotionUsageType
{
    /// <summary>デフォルト</summary>
    Default = 0,
}
