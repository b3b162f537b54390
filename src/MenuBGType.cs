/// <summary>メニュー背景の種類。5 以上はバラック背景 (値 - 5)</summary>
public enum MenuBGType
{
	None = 0,
}
