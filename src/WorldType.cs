/// <summary>ワールドの種類。値はマスターの整数</summary>
public enum WorldType
{
	Normal,
	SpecialMission,
	EventWorld,
	VersusEvent,
	CaptureBattle,
	FriendBattle,
	MatchingBattle,

	/// <summary>
	/// NormalWorld, Main and DEFAULT are aliases of Normal, so all three are 0.
	/// </summary>
	NormalWorld = Normal,
	Main = Normal,
	DEFAULT = Normal,
}
