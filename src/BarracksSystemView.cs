/*
 * Drives the barracks system submenu page. On page-in it shows or hides the serial, review, invite
 * and support buttons from ServerAddress checks and stage progress; on page-out it destroys any
 * invite dialog and hides the UI root. Button handlers either forward to MyRoomTop, open a message
 * or input dialog, or open a browser or in-game web view. Serial entry takes two steps:
 * OnSerialCodeClick opens an InputDialog that calls OnSerialCodeEnter on this GameObject by name,
 * and that method checks the text and posts it. The invite dialog is created on the first invite
 * response and reused until page-out.
 */
using UnityEngine;

public class BarracksSystemView : SubPageContent
{
	[SerializeField]
	private MyRoomTop _MyRoomTop;

	/// <summary>
	/// シリアル
	/// </summary>
	[SerializeField]
	private GameObject _SerialButton;
	/// <summary>
	/// 友達招待
	/// </summary>
	[SerializeField]
	private GameObject _InviteButton;
	/// <summary>
	/// 顧客サポート
	/// </summary>
	[SerializeField]
	private GameObject _SupportButton;

	[SerializeField]
	private GameObject _UIRoot;

	[SerializeField]
	private GameObject _InviteDialogPrefab;

	private GameObject _InviteDialog;

	//レビューボタン
	[SerializeField]
	private GameObject _ReviewButton;


	public override void BeginPageIn( WinMoniker thisMoniker)
	{
		// Each button is shown only when its matching ServerAddress disable check returns false.
		_SerialButton.SetActive(ServerAddress.disableSerial() == false);
		_ReviewButton.SetActive(ServerAddress.disableCustomerReview() == false);

		_InviteButton.SetActive(ServerAddress.disableFriendInvite() == false);

		// The support button is hidden while ServerAddress.inNextServer is true.
		_SupportButton.SetActive(ServerAddress.inNextServer == false);

		//メニューで１－３をクリアしていなければ表示しない
		if( CheckStageClear(30000) == false ) {
			// This runs after the flag check, so stage progress can hide the review button but
			// never re-show one the flag already disabled.
			_ReviewButton.SetActive(false);
		}

		_UIRoot.SetActive(true);
	}
	public override void EndPageIn(WinMoniker thisMoniker)
	{
	}

	public override void BeginPageOut(WinMoniker thisMoniker)
	{
	}
	public override void EndPageOut(WinMoniker thisMoniker)
	{
		// 友達招待
		Destroy(_InviteDialog);

		// BeginPageIn turns the UI root back on.
		_UIRoot.SetActive(false);
	}


	/// <summary>
	/// オプションボタンをクリック
	/// </summary>
	public void OnOptionClick()
	{
		_MyRoomTop.OnBarracksOptionClick();
	}


	/// <summary>
	/// 引っ越しボタンで遷移
	/// </summary>
	public void OnMovingClick()
	{
		MessageDialog.OpenOK("引っ越し", "未実装です", 0.2f);
	}


	/// <summary>
	/// 友達招待ボタンで遷移
	/// </summary>
	public void OnInviteClick()
	{
		// Offline players get a notice, and no request is sent.
		if (Player.offline)
		{
			MessageDialog.OpenOK("ともだち招待", "オフラインでは機能しません", 0.2f);
			return;
		}

		// 招待
		MenuNetworkManager.PostFriendInvite(gameObject, (res) =>
		{
			// null なら生成する
			if (null == _InviteDialog)
			{
				// Created once as a child of this view and kept for later invites until EndPageOut
				// destroys it.
				_InviteDialog = Util.Instantiate(_InviteDialogPrefab, gameObject.transform);
			}
			
			// FriendInviteDialog を取り出す
			FriendInviteDialog dialog = _InviteDialog.GetComponent<FriendInviteDialog>();

			// 取れたとき
			if (null != dialog)
			{
				Debug.Log("serial:" + res.serial);
				Debug.Log("recive:" + res.receive);
				Debug.Log("invite:" + res.invite);

				// 招待情報を渡す
				dialog.SetMyInviteData(res.serial, res.receive, res.invite);

				// Open!
				dialog.Open();
			}
			else
			{
				Debug.Log("FriendInviteDialog が関連づけられてない");
			}
		});

	}


	/// <summary>
	/// シリアル入力ボタンで遷移
	/// </summary>
	public void OnSerialCodeClick()
	{
		print("シリアル");
		// The dialog allows 16 characters and calls OnSerialCodeEnter on this GameObject by name
		// when entry is confirmed.
		InputDialog.Open("シリアル入力(半角数字16文字)", "", 16, gameObject, "OnSerialCodeEnter");
	}


	/// <summary>
	/// ヘルプボタンで遷移
	/// </summary>
	public void OnHelpClick()
	{
		print("ヘルプ");
		// ブラウザを開く

		WebViewManager.Instance.OpenBrowser(gameObject, "http://www.game-info.example/ingame/help/", "ヘルプ", WebViewPanel.FooterType.Default);
	}


	/// <summary>
	/// オフィシャルサイト
	/// </summary>
	public void OnOfficialSiteClick()
	{
		print("オフィシャルサイト");

		string title = "確認";
		string message = "姫王と最後の騎士団\n公式サイトを\nブラウザで開きますか？";
		// The confirmation dialog names OpenBrowser on this GameObject as its callback, which
		// opens the external browser rather than the in-game web view.
		MessageDialogSimple.instance.BeginOpen(title, message, 0.25f, gameObject, "OpenBrowser", null);
	}


	/// <summary>
	/// 利用規約ボタンで遷移
	/// </summary>
	public void OnTermsClick()
	{
		print("利用規約");

		WebViewManager.Instance.OpenBrowser(gameObject, "http://www.game-info.example/ingame/agreement/","利用規約", WebViewPanel.FooterType.Default);
	}


	/// <summary>
	/// 資金決済法ボタンで遷移
	/// </summary>
	public void OnSettlementClick()
	{
		print("資金決済法");

		WebViewManager.Instance.OpenBrowser(gameObject, "http://www.game-info.example/ingame/settlement/", "資金決済法", WebViewPanel.FooterType.Default);
	}


	/// <summary>
	/// 顧客サポートボタンをクリック
	/// </summary>
	public void OnSupportClick()
	{
		print("サポート");
		// When GetInstance returns null the click does nothing.
		if( MelratorDelegates.GetInstance() != null )
		{
			MelratorDelegates.GetInstance().StartSocialDirectPageActivity();
		}
	}


	/// <summary>
	/// Gets the InputDialog's UIInput and reads its label text. An empty string or one shorter than
	/// 16 characters gets an error dialog, and the input dialog stays open. Otherwise the code is
	/// posted, and the input dialog is closed only in the success callback.
	/// </summary>
	void OnSerialCodeEnter(UIInput input)
	{
		// シリアルを取り出す
		string serial = input.label.text;

		print("OnSerialCodeEnter : " + serial);

		// 文字列がからのとき
		if (string.IsNullOrEmpty(serial))
		{
			MessageDialogSimple.Open("エラー", "シリアルが入力されていません。", 0.15f,gameObject, "", "");
			return;
		}

		// 文字数が足りないとき
		if (serial.Length < 16)
		{
			MessageDialogSimple.Open("エラー", "有効なシリアルではありません。", 0.15f,gameObject, "", "");
			return;
		}

		// シリアル登録
		MenuNetworkManager.PostSerialCode(gameObject, serial, (res) =>
		{
			// 登録ウィンドウを閉る
			InputDialog.Close();

			// 登録完了！
			string serialItems ="";
			// Each granted item adds a line of its name, を, its amount and 個, so an item with
			// amount 3 yields name + を3個 and a newline.
			foreach (var item in res.serial_items)
			{
				serialItems += item.name + "を" + item.amount + "個\n";
			}

			MessageDialogSimple.Open("入力完了", serialItems + "\n\n※アイテムは受け取り所に送られました", 0.15f, gameObject, "", "");
		});
	}


	void OnInputWindowClosed()
	{
		print("OnInputWindowClosed");
	}

	/// <summary>
	/// レビューボタン
	/// </summary>
	public void OnReviewButtonClick(){
		Debug.Log ("レビュー");
		EvaluationDialog.instance.Open ();
	}

	/// <summary>
	/// Scans Player.quests for the first quest whose mst_id matches and returns its cleared flag.
	/// An ID not in the list, or an empty list, gives false.
	/// </summary>
	public bool CheckStageClear(int stageID){
		foreach (Quest quest in Player.quests) {
			if (quest.mst_id == stageID) {
				Debug.Log ("mstID="+quest.mst_id);
				return quest.cleared;
			}
		}
		return false;
	}

	/// <summary>
	/// Callback named by the official site confirmation dialog; opens the page with
	/// Application.OpenURL.
	/// </summary>
	public void OpenBrowser(){
		Application.OpenURL( "http://game-info.example/");
	}
}
