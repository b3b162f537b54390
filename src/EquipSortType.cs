/// <summary>アバターのソート順を決める値</summary>
public enum EquipSortType
{
    None,
    /// <summary>レベル</summary>
    Level,
    /// <summary>レアリティ</summary>
    Rarity,
    /// <summary>
    /// Max follows Rarity, so its value, 3, equals the number of members before it.
    /// </summary>
    Max
}
