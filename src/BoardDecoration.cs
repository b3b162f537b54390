/// <summary>
/// ボードのデコレーション
/// </summary>
public enum BoardDecoration
{
    /// <summary>
    /// None is 0, the default for an unset field.
    /// </summary>
    None,
    Flash,
}
