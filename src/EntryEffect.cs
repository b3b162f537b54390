/// <summary>
/// Entry effects with explicit values: None is 0, three knockback variants are 1 to 3, and Flash is
/// 4.
/// </summary>
public enum EntryEffect
{
    None = 0,
    KnockBack = 1,
    KnockBackX3 = 2,
    KnockBackX9 = 3,
    Flash = 4,
}
