/*
 * Shows the party skill list: on page-in it turns on its UI, asks the server for party skills and
 * sizes the scroll list to the returned count; on page-out it empties and hides that list.
 */
using UnityEngine;

// パーティスキル「部隊スキルについて」
public class TroopsSkillStateView : SubPageContent
{

	//----自動生成領域開始----
	//----自動生成領域終了----

    [SerializeField]
    private MyRoomTop _MyRoomTop;

    [SerializeField]
    GameObject _UIRoot;
	
	/// <summary>
	/// 接続カメラ情報スクロール表示オブジェクト
	/// </summary>
	[SerializeField]
	CameraListView _CameraListView;
	
	public override void BeginPageIn (WinMoniker thisMoniker)
	{
		_UIRoot.SetActive(true);
		_CameraListView.gameObject.SetActive(true);
		Debug.Log("OnClickTroopsSkill");
		MenuNetworkManager.PostPartySkill(this.gameObject, res => {
			// On a server error only the message is logged and the list is not sized.
			if (!string.IsNullOrEmpty(res.errmsg)) {
				Debug.Log("エラー:" + res.errmsg);
				return;
			}
			
			_CameraListView.ResetScrollArea(MenuGameData.GetInstance().PartySkills.Count);
		});
		
	}
	
	public override void EndPageIn (WinMoniker thisMoniker)
	{
	}
	
	public override void BeginPageOut (WinMoniker thisMoniker)
	{
		
	}
	
	public override void EndPageOut (WinMoniker thisMoniker)
	{
		_CameraListView.DeleteScrollArea();
		_CameraListView.DeleteStock();
		_UIRoot.SetActive(false);
		_CameraListView.gameObject.SetActive(false);
	}
	
    /// <summary>
    /// ダイアログが閉じられた時の処理
    /// </summary>
    void OnClosedDialog()
    {
        print("********* OnEndFadeOut");
        // Goes back to the troops page.
        _MyRoomTop.OnTroopsClick();
    }

	// ヘルプボタンを押した時
	public void OnHelpClicked()	
	{
		// Opens the help page in the in-game web view with the default footer.
		WebViewManager.Instance.OpenBrowser(this.gameObject, "http://www.help.example/ingame/help/012.aspx", "部隊スキルについて", WebViewPanel.FooterType.Default); 
	}
}
