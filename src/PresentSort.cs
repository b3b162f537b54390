/// <summary>プレゼントの並び順</summary>
public enum PresentSort
{
	/// <summary>
	/// DateAsc is 0, the default value, and DateDesc is 1.
	/// </summary>
	DateAsc,
	DateDesc,
}
