/// <summary>ログインボーナスのスタンプ状態</summary>
public enum LoginStampState
{
	/// <summary>未取得</summary>
	Unacquired,

	/// <summary>取得済み</summary>
	Acquired,

	/// <summary>本日取得</summary>
	Get,
}
