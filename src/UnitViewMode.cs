/// <summary>ユニット閲覧画面の表示</summary>
public enum UnitViewMode
{
	/// <summary>
	/// Default is 0, the value an unset field holds.
	/// </summary>
	Default,
	Simple,
	Detail,
}
