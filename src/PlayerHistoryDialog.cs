// ------------------------------------------------------------------------------
// ヒストリーダイアログ
// ------------------------------------------------------------------------------
using UnityEngine;

public class PlayerHistoryDialog : MonoBehaviour {
	
	// コントロール類
	[SerializeField]
	GameObject m_HistoryRoot;						// 履歴情報の親
	[SerializeField]
	GameObject m_HistoryPanelPrefab;				// 操作用パネル
	[SerializeField]
	int m_HistoryPanelHeight = 140;					// パネルの高さ

	[SerializeField]
	GameObject m_MessageRoot;						// メッセージの親
	[SerializeField]
	UILabel m_MessageLabel;							// メッセージラベル

	TitleController m_Owner;						// 持ち主	


	/// <summary>
	/// ヒストリーダイアログの作成
	/// </summary>
	/// <returns>
	/// The dialog.
	/// </returns>
	public static PlayerHistoryDialog CreateDialog()
	{
		// Loads the dialog prefab from Resources and returns its component; Unity returns null if
		// the instance has no PlayerHistoryDialog.
		GameObject Instance = GameObject.Instantiate(Resources.Load("Prefabs/RestoreDialog") as GameObject);

		return Instance.GetComponent<PlayerHistoryDialog>();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(TitleController _Owner, AccountList[] lists)
	{
		m_Owner = _Owner;

		// 履歴を作る
		int createYPos = 0;
		// Stacks one panel per account downward from y 0; with a height of 140 the panels sit at
		// 0, -140 and -280.
		for(int i=0; i < lists.Length; ++i)
		{
			GameObject instance = GameObject.Instantiate(m_HistoryPanelPrefab);
			// The parent is set before the local position, rotation and scale, so those values are
			// relative to the history root.
			instance.transform.parent = m_HistoryRoot.transform;
			instance.transform.localPosition = new Vector3(0, createYPos, 0);
			instance.transform.localRotation = Quaternion.identity;		// ポジション初期化
			instance.transform.localScale = Vector3.one;				// スケール 1
			createYPos -= m_HistoryPanelHeight;							// 表示の高さ分Yを下げる

			PlayerHistoryPanel panel = instance.GetComponent<PlayerHistoryPanel>();
			panel.Init(this, lists[i]);
		}
	}
	
	/// <summary>
	/// OK開始が押された時の応答
	/// 
	/// 		* HistoryPanelから呼ばれる
	/// </summary>
	public void OnOKClick(AccountList account)
	{
		// Hands the chosen account to the owner, then the dialog destroys itself.
		m_Owner.RestoryPlayer(account);
		Destroy(this.gameObject);			// 終わり
	}

	/// <summary>
	/// 新規開始が押された時の応答
	/// </summary>
	public void OnNewPlayer()
	{
		// Same as OnOKClick, but passes null instead of an account.
		m_Owner.RestoryPlayer(null);
		Destroy(this.gameObject);			// 終わり
	}

}
