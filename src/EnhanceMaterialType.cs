/// <summary>
/// None is 0; Unit, Weapon and Avatar follow as 1, 2 and 3.
/// </summary>
public enum EnhanceMaterialType
{
    None,

    // ユニット
    Unit,

    // 武器
    Weapon,

    // アバター
    Avatar,
}
