/// <summary>装備タイプ アイコンタイプその２：カテゴリアイコン</summary>
public enum EquipmentCategoryIcon
{
    /// <summary>武器(黄色に緑枠)</summary>
    Weapon,

    /// <summary>上Avatar(白地に線画)</summary>
    Upper,

    /// <summary>下Avatar(白地に線画)</summary>
    Lower,

    /// <summary>頭Avatar(白地に線画)</summary>
    Head,
}
