/// <summary>ミッションのイベント種別。値はマスター・サーバーの整数</summary>
public enum MissionEventType
{
	/// <summary>
	/// Implicit values: Event is 0 and LvUp is 4.
	/// </summary>
	Event,
	Quest,
	Special,
	Tutorial,
	LvUp,
}
