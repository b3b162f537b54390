/// <summary>ショップ画面</summary>
public static class ShopTopTabView
{
	/// <summary>ショップの WinMoniker.Group（0 は未設定）</summary>
	public enum TabType
	{
		ItemExchange = 1,
	}
}
