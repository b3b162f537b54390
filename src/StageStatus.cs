/// <summary>クエストの難易度ごとの状態。0 は未開放（hard_status != 0 で開放済み）</summary>
public enum StageStatus
{
	/// <summary>未開放</summary>
	Close = 0,

	/// <summary>開放・未クリア</summary>
	Open = 1,

	/// <summary>クリア済み</summary>
	Cleard = 2,

	Lock = Close,
	Locked = Close,
	NotCleard = Close,
}
