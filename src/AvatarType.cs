/// <summary>アバターのタイプ</summary>
public enum AvatarType
{
    /// <summary>頭装着</summary>
    Head, // 頭

    /// <summary>上装着</summary>
    Upper, // 上半身

    /// <summary>下装着</summary>
    Downer, // 下半身

    /// <summary>全身装着</summary>
    Whole, // 全身
}
