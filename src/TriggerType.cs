/// <summary>ムービーの再生タイミング（FieldTrigger.TriggerType とは別）</summary>
public enum TriggerType
{
	MapFinish,
}
