/// <summary>並び順。0 は未設定</summary>
public enum SortOrder
{
	None = 0,
	Asc,
	Desc,
}
