/// <summary>
/// Map difficulty levels, in order: None, Normal, Hard, then Max.
/// </summary>
public enum MapDifficultyLevel 
{
	None,
	Normal,
	Hard,
	Max
}
