/// <summary>対戦の種類</summary>
public enum BattleType
{
    /// <summary>フレンド対戦</summary>
    FriendBattle = 0,

    /// <summary>マッチング対戦</summary>
    MatchingBattle = 1,

    /// <summary>イベント対戦</summary>
    EventBattle = 2,

    /// <summary>イベントNPC対戦</summary>
    EventNpcBattle = 3,
}
