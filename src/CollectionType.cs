/// <summary> カードの収集状態を分類する </summary>
public enum CollectionType
{
    /// <summary> 0: 無し </summary>
    None,
    /// <summary> 1: 取得済み </summary>
    Acquire,
    /// <summary> 2: 未取得 </summary>
    Ungained,
    /// <summary> 無効（None と同じ） </summary>
    Invalid = None,
}
