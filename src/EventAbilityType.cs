/// <summary>イベントのボーナス対象の種類</summary>
public enum EventAbilityType
{
    /// <summary>
    /// None is 0, the value a default-initialized EventAbilityType holds.
    /// </summary>
    None,

    Item,
    Unit,
    Weapon,
    Avatar,
}
