public class TagEffectData
{
    /// <summary>
    /// Pairs a unit tag with its integer parameter.
    /// </summary>
    public UnitTag nTag;

    /// <summary>
    /// パラメータ値
    /// </summary>
    public int pNum;
}
