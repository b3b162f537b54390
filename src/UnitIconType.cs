/// <summary>ユニットアイコンの種類</summary>
public enum UnitIconType
{
	/// <summary>
	/// Implicit values: Player is 0, Friend 1 and EntryImpossibility 2.
	/// </summary>
	Player,
	Friend,
	EntryImpossibility,
}
