/// <summary>出撃（Advance）画面の WinMoniker.Group。0 は未設定</summary>
public enum AdvanceMenu
{
	/// <summary>イベント</summary>
	Event = 3,

	/// <summary>出撃編成</summary>
	Party = 4,
}
