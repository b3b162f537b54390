/// <summary>ガチャ結果画面の次へボタンの種類</summary>
public enum NextGachaButtonType
{
	SpecialGaugeOn,
	OneMore,
	BackOnly,
}
