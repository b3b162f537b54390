/*
 * Runs the mission list page: on page in it shows the UI, starts the background filter effect and
 * requests missions; on success it rebuilds the scroll list from Player.missions.Count, notifies
 * the list camera and fires a tutorial event. Clicking a mission opens one lazily created detail
 * dialog, reused on later clicks, and the dialog's reward button comes back to OnGetRewardClick,
 * which posts the clear, writes the reward text into that dialog, refreshes the list and re-reads
 * user info. On page out the filter stops, the dialog is destroyed and the list is emptied, and
 * OnBackHomeClicked picks the return page from the stored previous moniker.
 */
using System;
using System.Linq;
using UnityEngine;
using static JsonRpc;

public class MissionListView : SubPageContent
{
	[SerializeField] private MyRoomTop						_MyRoomTop;
	[SerializeField] private MenuBackgroundController		_Background;
	[SerializeField] private GameObject						_UIRoot;
	[SerializeField] private CameraListView					_CameraListView;
	[SerializeField] private GameObject						_DetailDialogPrefab;
	[SerializeField] private GameObject						_DialogAnchor;

	private GameObject										_DialogInstance;

	public override void BeginPageIn( WinMoniker thisMoniker )
	{
		// ページを開く
		_UIRoot.SetActive(true);
		
		// スクロールエリアの準備
		_CameraListView.transform.localPosition = new Vector3(0,0,0);
		_CameraListView.gameObject.SetActive(true);
		
		// リストを作る
		if(!MenuNetworkManager.CheckOnline){
			// Offline, eight rows are reserved up front, before the request runs.
			_CameraListView.ResetScrollArea(8);	// オフラインの場合、ここで個数を確保
		}

		// フィルタエフェクトON
		_Background.BackgroundFilterEffectStart();

		MenuNetworkManager.PostMissionList(this.gameObject, (MissionRes res) =>
		{
			print("**** Success");
			// リスト更新
			UpdateMissionList();
			// DontRequireReceiver means no error is raised when nothing on the camera object
			// handles this message.
			_CameraListView.gameObject.SendMessage("OnUIDraggableCamera2Update", SendMessageOptions.DontRequireReceiver);

			TutorialController.instance.EventFire("MissionListView/Init");	// チュートリアル用イベント発行
		});
	}

	public override void EndPageIn( WinMoniker thisMoniker )
	{
		
	}

	/// <summary>
	/// PrevMoniker is written here so other pages can tell they came from this one.
	/// </summary>
	public override void BeginPageOut( WinMoniker thisMoniker )
	{
		// モニカ書き換え
		MenuGameData.GetInstance().PrevMoniker = thisMoniker;

		// フィルタエフェクトOFF
		_Background.BackgroundFilterEffectEnd();
	}

	/// <summary>
	/// The dialog is released first, then rows and stock are deleted, then the objects are hidden.
	/// </summary>
	public override void EndPageOut( WinMoniker thisMoniker )
	{
		// リソースの破棄
		Release();

		// スクロールエリアの片付け
		_CameraListView.DeleteScrollArea();
		_CameraListView.DeleteStock();

		// ページの片付け
		_UIRoot.SetActive(false);
		_CameraListView.gameObject.SetActive(false);
	}

	// missionリスト更新処理
	private void UpdateMissionList()
	{
		// Re-enabled in case the list object was hidden before the response arrived.
		_CameraListView.gameObject.SetActive(true);

		_CameraListView.ResetScrollArea(Player.missions.Count);
		_CameraListView.ContentUpdate();
	}

	// 解放処理
	private void Release()
	{
		if(null != _DialogInstance)
		{
			UnityEngine.Object.Destroy(_DialogInstance);
			// Nulled so the next icon click creates a new dialog from the prefab.
			_DialogInstance = null;
		}
	}

	// ミッションアイコンをクリックした時
	private void OnIconClick(MissionListContent content)
	{
		//　選択したmission データを取得する
		MissionList mission = (Player.missions.Count > 0) ?  Player.missions[content.Index] : null;

		//　詳細ウィンドウを作る
		if(_DialogInstance==null)
		{
			// Created once and reused for every later click until Release destroys it.
			_DialogInstance = Util.Instantiate( _DetailDialogPrefab, _DialogAnchor.transform );
		}
		// The mission comes from Player.missions at content.Index, or is null when the list is
		// empty; Open gets this page's GameObject so the reward button can call back here.
		_DialogInstance.GetComponent<MissionDetailDialog>().Open(this.gameObject, mission);



		TutorialController.instance.EventFire("MissionListView/OpenMissionDetailDialog");	// チュートリアル用イベント発行
	}

	// ダイアログの報酬ボタンをクリックした時
	private void OnGetRewardClick(MissionList mission)
	{
		print("+++++ OnGetRewardClick");
		// A null mission sends no request.
		if(null != mission)
		{
			MenuNetworkManager.PostMissionClear(this.gameObject, mission.mid, (MissionClearRes res) =>
			{		
				// mission結果表示
				string reward_message 			=	MstMission.instance.Search(mission.mid).rewardText;
					   reward_message			+=	"\nを受け取りました。";
				Debug.Log(reward_message);

				// Writes the result into the same dialog instance that OnIconClick opened.
				_DialogInstance.GetComponent<MissionDetailDialog>().Update_ResultWindowText(reward_message);
				
				// リスト更新
				UpdateMissionList();



				// Fired after the list refresh and before the user info is fetched again.
				TutorialController.instance.EventFire("MissionListView/OnGetRewardClick");	// チュートリアル用イベント発行



				// ★美術素材のみの人たちは報酬でvelやアバター、ユニットを受け取ってないので再同期する
				Player.GetUserInfo(
					
					user_res => {
						
						// ミッション状況更新
						MenuGameData.GetInstance().SyncPlayerData();
						
						// PLAYERステータス同期
						WaitingAnimation.instance.SetConnecting( false );
					}
					
					, (string error) => {
						
						//失敗したら諦めます。
						print("*** Failed.");
					}
				); // -★美術素材のみの人たちは報酬でvelやアバター、ユニットを受け取ってないので再同期する

			});
		}
	}

	// ページ戻り
	public void OnBackHomeClicked()
	{
		// Checked in a fixed order, Advance, Troops, Friends, Barracks, with Home as the fallback;
		// coming from Troops, for example, calls OnTroopsClick.
		if( MenuGameData.GetInstance().PrevMoniker.IsIndex(MonikerIndex.Advance) ) // Home と Advance の２択が前の画面なら、それを採用する
		{
			_MyRoomTop.OnAdvanceClick();
		}
		else
		if( MenuGameData.GetInstance().PrevMoniker.IsIndex(MonikerIndex.Troops) )
		{
			_MyRoomTop.OnTroopsClick();
		}
		else
		if( MenuGameData.GetInstance().PrevMoniker.IsIndex(MonikerIndex.Friends) )
		{
			_MyRoomTop.OnFriendsClick();
		}
		else
		if( MenuGameData.GetInstance().PrevMoniker.IsIndex(MonikerIndex.Barracks) )
		{
			_MyRoomTop.OnBarracksClick();
		}
		else
		{
			_MyRoomTop.OnHomeClick();
		}
	}
}
