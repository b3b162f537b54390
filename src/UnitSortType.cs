/// <summary>ユニットの並び替え</summary>
public enum UnitSortType
{
}
