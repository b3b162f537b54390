/// <summary>ユニットのタグ。値は MstUnitTag の id、他の名前はマスターの文字列から</summary>
public enum UnitTag
{
	None = 0,
	none = 0,
	NONE = 0,
	UnitTag_INVALID = 0,
}
