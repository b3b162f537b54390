// ------------------------------------------------------------------------------
// リストア候補１個表示用
// ------------------------------------------------------------------------------
using UnityEngine;

/// <summary>
/// One restore candidate showing the account name and last login time.
/// </summary>
public class PlayerHistoryPanel : MonoBehaviour {
	
	// コントロール類
	[SerializeField]
	UILabel m_Captioin;					// 名前
	[SerializeField]
	GameObject m_SelectButton;				// このデータを使用する

	// 管理データ

	PlayerHistoryDialog m_Owner;			// 持ち主	
	AccountList m_Account;					// アカウント
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(PlayerHistoryDialog _Owner, AccountList account)
	{
		m_Owner = _Owner;
		m_Account = account;

		// ラベルの構築
		m_Captioin.text = m_Account.name + "\n" + m_Account.logged_in_at;
	}

	/// <summary>
	/// OK開始が押された
	/// </summary>
	public void OnOKClick()
	{
		// The account is passed up; the parent dialog restores it and closes.
		m_Owner.OnOKClick(m_Account);	// 親に送る
	}
	
}
