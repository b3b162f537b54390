/// <summary>画面遷移の段階</summary>
public enum WindowState
{
	/// <summary>
	/// Implicit values: BeginPageIn is 0 and EndPageOut is 3.
	/// </summary>
	BeginPageIn,
	EndPageIn,
	BeginPageOut,
	EndPageOut,
}
