/// <summary>ガチャ結果画面の次へボタンの種類（0 は未設定: GachaScrollPanel が未設定か見てから決める）</summary>
public enum NextGachaButtonType
{
	SpecialGaugeOn = 1,
	OneMore,
	BackOnly,
}
