/*
 * Runs the matching-battle opponent list page: on page in it shows the UI, clears the shared
 * opponent list, zeroes the daily and weekly result panels, and asks the server for the list. The
 * response callback fills both panels from MenuGameData's battle status and rebuilds the scroll
 * list from MatchingBattleOpponents.Count. Choosing an opponent fetches quest info for the
 * matching-battle world, stores target, world, stage and difficulty in MenuGameData, and only then
 * advances through MyRoomTop. Rerolling the list is two steps: OnResetBattleList picks a currency
 * and opens a confirmation dialog, and the dialog calls OnResetMatchingVSList by name, which posts
 * the reset and reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static JsonRpc;

public class MatchingVSListView : SubPageContent
{
	[SerializeField] private MyRoomTop			m_MyRoomTop;
	[SerializeField] private MenuBackgroundController m_Background;
	[SerializeField] private GameObject 				m_UIRoot;
	[SerializeField] private CameraListView				_CameraListView;
	[SerializeField] private ArenaResult				_DailyResult;
	[SerializeField] private ArenaResult				_WeeklyResult;
	[SerializeField] private GameObject 				_BannerRoot;
	[SerializeField] private GameObject 				_NoticeBannerPrefb;
	[SerializeField] private GameObject					_DebugResetButton;					// 敵を変更するボタン(デバッグ用)
	[SerializeField] private GameObject					_ResetButton;						// 敵を変更するボタン

	private NoticeLinkBanner							_NoticeLinkBanner;
    /// <summary>
    /// Shared between the two reset steps: OnResetBattleList sets it before opening the dialog, and
    /// OnResetMatchingVSList sends whatever value it holds when the dialog confirms.
    /// </summary>
    private CurrencyType    							_TimeCurrencyType = CurrencyType.Item;

	public override void BeginPageIn( WinMoniker thisMoniker )
	{
		//ページの準備
		m_UIRoot.SetActive( true );

		_CameraListView.transform.localPosition = new Vector3(0,0,0);
		_CameraListView.gameObject.SetActive(true);

		// Cleared before the request because ResetList sizes the scroll area from this
		// collection's Count.
		MenuGameData.GetInstance().MatchingBattleOpponents.Clear();
		// Both panels show zeros until the response arrives, and keep them if the matching status
		// object is null.
		_DailyResult.Set(0,0,0);
		_WeeklyResult.Set(0,0,0);

		_DebugResetButton.SetActive(false);

		// Offline, five rows are reserved at once; the request below is still made, and if its
		// callback runs, ResetList resizes the list.
		if(Player.offline)
		{
			// オフラインはここでリスト作っちゃう
			_CameraListView.ResetScrollArea(5);
		}
		// The callback takes its figures from the status objects held in MenuGameData, and
		// ResetList runs even when both are null.
		MenuNetworkManager.PostMatchingVSList(this.gameObject, (MatchingbattleRes res) =>
		{
			BattleStatus WeeklyBattleStatus = MenuGameData.GetInstance().WeeklyBattleStatus;
			BattleStatus DailyBattleStatus = MenuGameData.GetInstance().DailyBattleStatus;

			// ウィークリー
			if(null != WeeklyBattleStatus)
			{
				// Attended counts only wins plus losses, e.g. 7 wins and 3 losses give 10
				// attended, 7 won, with keep_win passed through unchanged.
				int attend		= WeeklyBattleStatus.win + WeeklyBattleStatus.lose;
				int win			= WeeklyBattleStatus.win;
				int keep_win	= WeeklyBattleStatus.keep_win;
				_WeeklyResult.Set(attend, win, keep_win);
			}
			// デイリー
			if(null != DailyBattleStatus)
			{
				int attend		= DailyBattleStatus.win + DailyBattleStatus.lose;
				int win			= DailyBattleStatus.win;
				int keep_win	= DailyBattleStatus.keep_win;
				_DailyResult.Set(attend, win, keep_win);
			}

			// リスト更新
			ResetList();
		});

		// Recreated on every page in; SetArenaBannerData destroys the previous banner first.
		SetArenaBannerData(); // 【リーク関連】

		// With no focused world, the first normal world is taken and SelectEvent is reset to 0, so
		// the background below always has a world; this needs NormalWorlds to hold at least one
		// entry.
		if( MenuGameData.GetInstance().ForcusWorld == null ){
			MenuGameData.GetInstance().SelectEvent = 0;
			MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().NormalWorlds[0]; // 初期ワールドを選択してる体でいく
		}

		var world = MenuGameData.GetInstance().ForcusWorld;
		m_Background.NextBackground(world.backgroundModel);
	}

	public override void EndPageIn( WinMoniker thisMoniker )
	{
	}

	public override void BeginPageOut( WinMoniker thisMoniker )
	{
		// Stored so the next page knows where it came from; MissionListView reads this value to
		// choose its back target.
		MenuGameData.GetInstance().PrevMoniker = thisMoniker;

		ReleaseBanner(); // 【リーク関連】
	}

	public override void EndPageOut( WinMoniker thisMoniker )
	{
		// Rows and their pooled stock are deleted before the objects are hidden, so the next page
		// in starts from an empty list.
		_CameraListView.DeleteScrollArea();
		_CameraListView.DeleteStock();
		m_UIRoot.SetActive( false );
		_CameraListView.gameObject.SetActive(false);
	}
	void SetArenaBannerData()
	{
		// The old banner is destroyed before a new one is instantiated, so repeated page-ins do
		// not stack banners under _BannerRoot.
		ReleaseBanner();
		// 外部リンクバナー用

		GameObject obj = Util.Instantiate(_NoticeBannerPrefb, _BannerRoot.transform);
		this._NoticeLinkBanner = obj.GetComponent<NoticeLinkBanner>();

		BannerList B_List = new BannerList();
		B_List.img_url    = "http://www.game.example/upload/image/ingame_bn_pvp.png";
		B_List.detail_url = "http://www.game.example/ingame/help/pvp.aspx";
		B_List.name       = "闘技場";
		// This page's GameObject and the method name are handed over so that a click reaches the
		// private OnNoticeLinkBannerClicked by name.
		this._NoticeLinkBanner.Init(null,B_List, this.gameObject, "OnNoticeLinkBannerClicked");
	}
	void ReleaseBanner()
	{
		// 【リーク関連】
		if(this._NoticeLinkBanner != null)
		{
			// Destroys the banner's whole GameObject, not just the NoticeLinkBanner component.
			UnityEngine.Object.Destroy(this._NoticeLinkBanner.gameObject);
		}
	}
	void ResetList()
	{
		_CameraListView.gameObject.SetActive(true);
		// Row count comes from the opponents now held in MenuGameData, then ContentUpdate fills
		// the rows.
		_CameraListView.ResetScrollArea(MenuGameData.GetInstance().MatchingBattleOpponents.Count);
		_CameraListView.ContentUpdate();
	}

	public void MatchingBattleStart(MatchingBattleList opponent)
	{
		print("+++++ MatchingBattleStart");


		// Takes the first master world whose type is MatchingBattle; its id is what the quest
		// request is made for.
		MstWorld.Param param_world = MstWorld.instance.list.Find( it => it.worldType == WorldType.MatchingBattle );

		// The connecting indicator is hidden again in both the success and the error callback.
		WaitingAnimation.instance.SetConnecting( true );
		Player.GetQuestInfo( WorldType.MatchingBattle, param_world.id, (QuestRes qr) => {
			WaitingAnimation.instance.SetConnecting( false );

			// With no stages returned, nothing is selected and the page stays where it is.
			if ( 0 < qr.stages.Length ) {
				MstStage.Param param_stage = MstStage.instance.Search(qr.stages[0].mst_id);

				// SearchFriendWorld maps the stage's world id to an index into FriendWorlds.
				MenuGameData.GetInstance().ForcusWorld = MenuGameData.GetInstance().FriendWorlds[MenuGameData.GetInstance().SearchFriendWorld(param_stage.worldId)];

				//構造が悪いけど、結局参照してるのでクエストを引っ張る処理をしやすい形にしてます。

				MenuGameData.GetInstance().SelectTarget = opponent.id;
				MenuGameData.GetInstance().SelectRaid = 0;

				MenuGameData.GetInstance().SelectWorld = param_stage.worldId;
				MenuGameData.GetInstance().SelectStage = param_stage.id;

				// ここから先の処理で操作を入れられるのは影響がでかいので、今の処理の後に攻略情報を取得する処理にした

				int difficulty = 0;

				// Difficulty starts at 0 and is taken from the first quest in Player.quests with
				// this stage's id: very hard open gives 2, otherwise hard open gives 1, otherwise
				// it stays 0. A quest with hard open but very hard closed ends at 1.
				if(qr.stages.Length > 0)
				{
					// 取得したクエスト情報をもって、難易度をセットしておく
					foreach(Quest quest in Player.quests)
					{
						if(quest.mst_id == param_stage.id)
						{
							if(quest.veryhard_status != StageStatus.Close)
							{
								// 超高難易度解放されているので最大値を入れます
								difficulty = 2;
							}
							else
							if(quest.hard_status != StageStatus.Close)
							{
								// 高難易度解放されているので最大値を入れます
								difficulty = 1;
							}

							break;
						}
					}
				}


				MenuGameData.GetInstance().SelectDifficulty = difficulty;


				// Advances only after every selection field above is written to MenuGameData.
				m_MyRoomTop.OnAdvanceMatchingVSConfClick();
			}
		}, (string error) => {
			// On error, nothing is selected; only the indicator is hidden.
			print("開いてないようです");
			WaitingAnimation.instance.SetConnecting( false );
		});
	}
	private void OnContentSelectClick(MatchingVSListContent content)
	{
		// Offline skips the quest request and opponent data entirely: SelectStage is fixed at 1
		// and no target or difficulty is set.
		if(Player.offline == true)
		{
			// オフラインはすぐ戦闘へ
			{
				MenuGameData.GetInstance().SelectStage = 1;
			}
			m_MyRoomTop.OnAdvanceMatchingVSConfClick();
		}
		else
		{
			print("OnContentSelectClick ; " + content.GetContentItem().id);

			// 有効なデータならば、選択処理をする
			MatchingBattleStart(content.GetContentItem());
		}
	}
	private void OnContentIconClick(MatchingVSListContent content)
	{
		// Returns early when there is no content or no item behind it.
		if(content == null || content.GetContentItem() == null) return;
		print("OnContentIconClick ; " + content.GetContentItem().id);

		// 有効なデータならば、プロフィールをみせる
		MatchingBattleList item = content.GetContentItem();
		if(item != null )
		{
			// The opponent entry is converted into a profile object that the friend profile page
			// reads from ForcusProfile.
			MenuGameData.GetInstance().ForcusProfile = PlayerUtils.ConvertMatchingVSListToProfile(item);
			m_MyRoomTop.OnFriendsProfileClick();
		}
	}

	public void OnDebugResetBattleList()
	{
		// Only runs in debug builds; the list is fetched again only after the debug request
		// succeeds.
		if(Debug.isDebugBuild)
		{
			MenuNetworkManager.PostMatchingVSDebug(this.gameObject, (MatchingbattleDebugRes res) =>
			{
				// リストをもう一度取得
				MenuNetworkManager.PostMatchingVSList(this.gameObject, (MatchingbattleRes res2) =>
				{
					// Existing rows and stock are deleted before ResetList, so the list is rebuilt
					// from the new opponents.
					_CameraListView.DeleteScrollArea();
					_CameraListView.DeleteStock();
					ResetList();
				});
			});
		}
	}

    public void OnResetBattleList()
    {
        // Three cases: with reset items held, an Item or Ticket confirmation opens; otherwise, if
        // AfterStone is 0 or more, a stone-cost confirmation opens; a negative AfterStone opens
        // the purchase prompt instead.
        UseItemData data = ItemUseManager.GetQuestTimeCrunchUseItemData();

        if(data.UseItemCount > 0)
        {
            _TimeCurrencyType = data.nCurrecyType;

            // A currency type other than Item or Ticket opens no dialog, though _TimeCurrencyType
            // has already been overwritten.
            switch(_TimeCurrencyType)
            {
                case CurrencyType.Item:
                {
                    string title = MessageManager.GetTitle(10037);
                    int message_id = 10037;
                    Dictionary<string,string> dict = new Dictionary<string, string>();
                dict.Add("BeforeItem", data.BeforeItem.ToString());
                dict.Add("AfterItem", data.AfterItem.ToString());
                    string message = MessageManager.GetMessage(message_id, dict);

                    // On confirm, the dialog invokes OnResetMatchingVSList on this GameObject by
                    // name.
                    MessageDialog.Open( title, message, 0.15f, this.gameObject, "OnResetMatchingVSList");
                }
                    break;

                case CurrencyType.Ticket:
                {
                    string title = MessageManager.GetTitle(10038);
                    int message_id = 10038;
                    Dictionary<string,string> dict = new Dictionary<string, string>();
                dict.Add("BeforeItem", data.BeforeItem.ToString());
                dict.Add("AfterItem", data.AfterItem.ToString());
                    string message = MessageManager.GetMessage(message_id, dict);

                    MessageDialog.Open( title, message, 0.15f, this.gameObject, "OnResetMatchingVSList");
                }
                    break;
            }
        }
        else
        if(data.AfterStone >= 0)        // 使用後性があれば
        {
            // Set before the dialog opens so the confirmed reset is paid with this currency.
            _TimeCurrencyType = CurrencyType.Vel;

            string title = MessageManager.GetTitle(10039);
            int message_id = 10039;
            Dictionary<string,string> dict = new Dictionary<string, string>();
            dict.Add("BeforeItem", data.BeforeStone.ToString());
            dict.Add("AfterItem", data.AfterStone.ToString());
            dict.Add("VelUse", data.UseStoneCount.ToString());
            string message = MessageManager.GetMessage(message_id, dict);

            MessageDialog.Open( title, message, 0.15f, this.gameObject, "OnResetMatchingVSList");
        }
        else
        {
            // OnPurchaseCoin and OnPurchaseCancel are the confirm and cancel callbacks, invoked by
            // name.
            MessageDialog.Open( MessageManager.GetTitle(10040), MessageManager.GetMessage(10040, null), 0.15f, this.gameObject, "OnPurchaseCoin", "OnPurchaseCancel");        // VEL購入の確認アラートを表示
        }
	}

	// 外部リンクバナーを開く
	private void OnNoticeLinkBannerClicked(NoticeLinkBanner sender){

		// Both the URL and the browser title come from the BannerList given to the banner in
		// SetArenaBannerData.
		string path = sender.GetBannerList().detail_url;
		Debug.Log("URL:" + path);

		// ブラウザを開く
		WebViewManager.Instance.OpenBrowser(
			this.gameObject,
			path,
			sender.GetBannerList().name,	// タイトルバーのテキスト
			WebViewPanel.FooterType.Default
		);
	}

	private void OnResetMatchingVSList()
	{
		print("OnResetMatchingVSList : " + _TimeCurrencyType);

		// The list is requested only after the reset succeeds, then old rows and stock are deleted
		// and the list is rebuilt.
		MenuNetworkManager.PostMatchingVSReset(_TimeCurrencyType, this.gameObject, (MatchingbattleResetRes res) =>
		{
			// リストをもう一度取得
			MenuNetworkManager.PostMatchingVSList(this.gameObject, (MatchingbattleRes res2) =>
			{
				_CameraListView.DeleteScrollArea();
				_CameraListView.DeleteStock();
				ResetList();
			});
		});
	}

	// ショップページへ行く
	private void OnPurchaseCoin()
	{
		// Opens the shop dialog with a null argument and no callback into this page.
		ShopDialog.CreateDialog(null);
	}
	// 行かない
	private void OnPurchaseCancel()
	{
	}
}
