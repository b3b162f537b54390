/// <summary>セリフのきっかけ。値はマスターの整数</summary>
public enum SpeechTrigger
{
	/// <summary>
	/// FairyFieldTrigger is 0, and the last member, FairyWinningConditionNPCNotYetArrived, is 7.
	/// </summary>
	FairyFieldTrigger,
	LeaderFieldTrigger,
	NpcFieldTrigger,
	FairyIdle,
	FairyStageStart,
	FairyInCombat,
	FairyWinningConditionNotSatisfied,
	FairyWinningConditionNPCNotYetArrived,
}
