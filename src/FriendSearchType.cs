/// <summary>フレンド検索情報格納用</summary>
public enum FriendSearchType
{
	/// <summary>フレンド </summary>
	Friend = 0,

	/// <summary>申請中 申請が届く</summary>
	Offer,

	/// <summary>申請者 申請を出す</summary>
	Request,

	/// <summary>候補</summary>
	Candidate,

	/// <summary>検索結果-未申請 </summary>
	Search,

	/// <summary>ランダム検索（候補）</summary>
	Identifier = Candidate,

	/// <summary>ID 検索</summary>
	Name = Search,
}
