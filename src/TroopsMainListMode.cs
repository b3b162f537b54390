/// <summary>部隊画面の一覧の種類</summary>
public enum TroopsMainListMode
{
	/// <summary>ユニット</summary>
	Units,

	/// <summary>兵舎</summary>
	Billets,

	Unit = Units,
}
