/// <summary>バナー押下時の遷移先</summary>
public enum BannerNextTransition
{
    /// <summary>ガチャ</summary>
    Gacha = 0,
}
