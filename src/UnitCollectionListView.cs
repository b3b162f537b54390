/*
 * Runs the unit collection page: a scrolling grid of collection entries with acquired and total
 * counts, a sort and filter panel, and a detail view for a tapped unit. Page entry fills the
 * collection list, from a server request when online, and rebuilds the grid through ContentUpdate.
 * The first tap on a unit opens an emphasis panel, and a repeat tap on the same unit opens its
 * card view. Choosing sort settings rebuilds the list, saves the settings to game options and
 * closes the panel. Page exit destroys the spawned views before it tears down the scroll area.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitCollectionListView : SubPageContent { 
	[SerializeField] MyRoomTop	_MyRoomTop				= null;
	[SerializeField] MenuBackgroundController _Background = null;
	[SerializeField] GameObject	_UIRoot					= null;
	[SerializeField] CameraListView _CameraListView		= null;
	[SerializeField] UILabel	_ActiveCount			= null;
	[SerializeField] UILabel	_MaxCount				= null;
	[SerializeField] GameObject _SortButtonCover 		= null;

	[SerializeField] UnitModelViewController	_ViewController;

	[SerializeField]
	GameObject _ContentPrefab;
	[SerializeField]
	GameObject _ContentAnchor;
	GameObject _ContentInstance;

	[SerializeField]
	GameObject _UnitViewPrefab;
	[SerializeField]
	GameObject _UnitViewAnchor;
	GameObject _UnitViewInstance;
	
	//--ボタン連打防止
	private long _SelectUnitID_Now;

	// ソートflag
	private SortMaskUnit _SortMaskUnit = SortMaskUnit.DefaultALL;
	/// <summary>
	/// These hold the last applied sort settings. OnEnterOrderPanel_CallBack overwrites them and
	/// saves them to game options.
	/// </summary>
	private SortOrder _SortOrder = SortOrder.Desc;
	private SortType _SortType = SortType.Rarity;

	/// <summary>
	/// The panel is kept here between OnEnterOrderPanel and its callback, which may run later,
	/// after a dialog.
	/// </summary>
	private UnitCollectionOrderPanel _UnitCollectionOrderPanel;

	public override void BeginPageIn(WinMoniker thisMoniker) {
		//カメラとUIのアクティブを有効にする
		_UIRoot.SetActive(true);
		_CameraListView.gameObject.SetActive(true);
		MenuGameData.GetInstance().FocusUnitID = 0;

		// Setting this to -1 resets the repeat-tap check, so the first tap after entering the page
		// opens the emphasis panel rather than the card view.
		_SelectUnitID_Now = -1;

		//--コレクションコンテンツ更新
		if (MenuNetworkManager.CheckOnline == false) {
			// When offline, the grid gets 10 empty rows and the collection list is not rebuilt.
			_CameraListView.ResetScrollArea( 10 );
		}
		else if (JsonRpc.instance != null) {
			// The list is rebuilt and the grid refreshed only when the server reply arrives. That
			// can happen after the rest of this method has already run.
			JsonRpc.OnCollectionUnit callback = delegate(JsonRpc.CollectionUnitRes res) {
				//無駄に一度本編時のものをクリアしてからゲームデータを入れなおす
				MenuGameData.GetInstance().InitUnitCollectionList(null);
				_SortButtonCover.SetActive(false);
				ContentUpdate();
			};
			MenuNetworkManager.PostCollectionUnit(this.gameObject, callback);
		} else {
			MenuGameData.GetInstance().InitUnitCollectionList(null);
			ContentUpdate();
		}
		
		// After BeginPageOut destroys the instance, Unity's null comparison reports it as null, so
		// a later page entry creates a new one.
		if(_ContentInstance == null) {
			_ContentInstance = Util.Instantiate(_ContentPrefab, _ContentAnchor.transform);
		}

		_Background.BackgroundFilterEffectStart();
		_SortButtonCover.SetActive(false);
	}

	public override void EndPageIn(WinMoniker thisMoniker) {
	}


	public override void BeginPageOut(WinMoniker thisMoniker) {
		if(_ContentInstance != null) {
			GameObject.Destroy(_ContentInstance);
		}
		
		// ユニットサムネール削除
		if(_UnitViewInstance != null) {
			GameObject.Destroy(_UnitViewInstance);
		}

		// This needs a SortOrderController on the same object. The spawned views are torn down
		// here, before EndPageOut removes the scroll area.
		GetComponent<SortOrderController>().Release();
		_Background.BackgroundFilterEffectEnd();
	}

	public override void EndPageOut(WinMoniker thisMoniker) {
		_CameraListView.DeleteScrollArea();
		_CameraListView.DeleteStock();

		//不要になったのでカメラとUIのアクティブを無効にする
		_UIRoot.SetActive(false);
		_CameraListView.gameObject.SetActive(false);
	}

	void ContentUpdate() {
		//表示スクロールエリアを定義
		//５コンテンツにつき、スクロールエリア作成しなければならないので5で割る
		int colCount	= MenuGameData.GetInstance().UnitCollectionIDs.Count /5;
		if( MenuGameData.GetInstance().UnitCollectionIDs.Count %5 != 0 ){
			colCount ++;
		}
		
		// Only entries in the Acquire category are counted as acquired, while the max label shows
		// the size of the whole stored list.
		int activeCount = 0;
		foreach(UnitCollection c in MenuGameData.GetInstance().UnitCollectionIDs){
			if(c.category == CollectionType.Acquire){
				activeCount++;
			}
		}
		_ActiveCount.text = activeCount.ToString();
		_MaxCount.text = MenuGameData.GetInstance().UnitCollectionIDs.Count.ToString();
		
		//スクロールエリアセット（コンテンツ１つ分用意）
		_CameraListView.ResetScrollArea(colCount);
		// The scroll bar returns to the top before the grid content is refreshed.
		_CameraListView.draggableCamera.verticalScrollBar.value = 0.0f;
		
		//Viewのコンテンツ初期化と情報セット
		_CameraListView.ContentUpdate();
		_CameraListView.draggableCamera.OnScrollBar();
	}

	void UpdateView()
	{
		// Without the player's collection data, the grid is left as it is.
		if (Player.unitCollections == null)
		{
			return;
		}

		ContentUpdate();
	}

	public void OnPicturebookIconClick() {
		// A tap on the unit that is already selected opens its card view. A tap on another unit
		// records that unit and opens the emphasis panel instead.
		if (_SelectUnitID_Now == (int)MenuGameData.GetInstance().ForcusMasterUnitID) {	
			OnContentIconClick(null);
			return;
		}

		_SelectUnitID_Now = (int)MenuGameData.GetInstance().ForcusMasterUnitID;

		// タップしたキャラを取得
		MstUnit.Param mstUnit = MstUnit.instance.Search( (int)MenuGameData.GetInstance().ForcusMasterUnitID);
		if( mstUnit != null ){
			_ContentInstance.GetComponent<UnitEmphaticContent>().OpenEmphaticUnitContent( this.gameObject, mstUnit);
		}
		_CameraListView.ContentUpdate();
	}

	void OnContentIconClick(UnitEmphaticContent item) {
		if (MenuGameData.GetInstance().ForcusMasterUnitID > 0) {
			print("ForcusMasterUnitID : " + MenuGameData.GetInstance().ForcusMasterUnitID);
			
			// Whether or not a view existed, the code ends by destroying it and instantiating a
			// fresh one, so each call builds a new card view.
			if(_UnitViewInstance == null) {
				_UnitViewInstance = Util.Instantiate(_UnitViewPrefab, _UnitViewAnchor.transform);
			}
			
			if(_UnitViewInstance != null) {
				//ユニットサムネール削除
				GameObject.Destroy(_UnitViewInstance);
				
				//ユニットサムネール生成
				_UnitViewInstance = Util.Instantiate(_UnitViewPrefab, _UnitViewAnchor.transform);
				UnitViewController unitView = _UnitViewInstance.GetComponent<UnitViewController>();
				
				MstUnit.Param tempMstUnit = MstUnit.instance.Search((int)MenuGameData.GetInstance().ForcusMasterUnitID);

				// A temporary Unit built from the master ID is passed to the card view. Its level
				// is taken from the matching collection entry below.
				Unit tempUnit = new Unit();
				tempUnit.id = (int)MenuGameData.GetInstance().ForcusMasterUnitID;
				tempUnit.mst_id = (int)MenuGameData.GetInstance().ForcusMasterUnitID;

				//達成状態確認用
				foreach(UnitCollection cs in MenuGameData.GetInstance().UnitCollectionIDs){
					if (cs.mst_unit_id == MenuGameData.GetInstance().ForcusMasterUnitID){
						
						// Later checks override earlier ones. With maxLevel 50, addAdditionalLevel
						// 10 and limitBreak 70, lv_max alone gives 50, adding limit_break_max
						// gives 60, and lv_limit_break_max gives 70; with none set, the level
						// stays 1. Only the first matching entry is read.
						MstUnitLevel.Param param = MstUnitLevel.instance.Search(tempMstUnit.rarity);
						tempUnit.level = 1;
						if(cs.lv_max > 0){
							tempUnit.level = param.maxLevel;
						}
						if(cs.limit_break_max > 0){
							tempUnit.level = param.maxLevel + param.addAdditionalLevel;
						}
						if(cs.lv_limit_break_max > 0){
							tempUnit.level = param.limitBreak;
						}
						break;
					}
				}
				
				unitView.Initialize( _Background, _ViewController, UnitViewMode.Simple );
				unitView.OpenUnitCardView(tempUnit, this.gameObject);
			}
			
		}
	}

	///////////////////////////////////////////////////////////////////////////
	// 順序関数 
	///////////////////////////////////////////////////////////////////////////
	//次のウィンドウ(ユニットカード)が生成される時に呼ばれる
	public void OnCloseOrderPanel(UnitCollectionOrderPanel order) {
	}

	///////////////////////////////////////////////////////////////////////////
	//自ウィンドウのswitchstateが呼ばれる前に呼ばれる
	void OnEnterOrderPanel(UnitCollectionOrderPanel order) {

		Debug.Log("UnitCollectionListView:OnEnterOrderPanel");
		_UnitCollectionOrderPanel = order;

		SortMaskUnit currMask = order.GetMask();
		SortOrder currOrder = order.GetSortOrder();
		SortType currSort = order.GetSortType();

		// The filtered list is built here only to check whether it is empty; the callback builds
		// it again to apply it.
		List<UnitCollection> units = UnitCollectionOrderManager.CreateUnits( currMask, currOrder, currSort );

		//抽出件数が0件の時、表示件数ゼロでよろしいですか的な確認表示
		if ( units.Count == 0 )
		{		
			int messageID	  = 10026;
			string messageTitle		= MstMessage.instance.Search(messageID).title;
			string messageMsg		= MstMessage.instance.Search(messageID).message;

			// With no matches, a dialog for message 10026 is opened and OnEnterOrderPanel_CallBack
			// is named as the method to call on this object. Applying the settings therefore waits
			// for the dialog.
			MessageDialogSimple.instance.BeginOpen( messageTitle, messageMsg, 0.25f, this.gameObject, "OnEnterOrderPanel_CallBack", string.Empty );		
		} else
		{
			OnEnterOrderPanel_CallBack();
		}

	}

	void OnEnterOrderPanel_CallBack()
	{
		
		UnitCollectionOrderPanel order = _UnitCollectionOrderPanel;

		Debug.Log("***** SetOrder  Order:" + order.GetSortOrder() + " Type:" + order.GetSortType() + " mask:" + order.GetMask());

		
		//並べ替え時にキャラがオンのボタンのアイコン隠す
		GameOption option = GameOptionManager.GetGameOption();
		// The sort button cover is shown when the game option accepts the chosen mask, and hidden
		// otherwise.
		if( option.CheckSortMask( order.GetMask()) ){
			_SortButtonCover.SetActive(true);
		}
		else{
			_SortButtonCover.SetActive(false);
		}
		
		_SortMaskUnit = order.GetMask();
		_SortOrder = order.GetSortOrder();
		_SortType = order.GetSortType();
		
		// The rebuilt list is stored in MenuGameData before UpdateView, because ContentUpdate
		// sizes the grid from that stored list.
		List<UnitCollection> units = UnitCollectionOrderManager.CreateUnits(_SortMaskUnit, _SortOrder, _SortType);
		// ユニットコレクションリストを作成
		MenuGameData.GetInstance().InitUnitCollectionList( units );

		// 画面更新
		UpdateView();
		
		//ソート情報反映
		GameOptionManager.GetGameOption().SetSortMenuData(GameOption.SortMenuType.UnitCollection, (int)_SortMaskUnit, (int)_SortOrder, (int)_SortType);

		// The panel closes only after the new settings have been applied and saved.
		order.ClosePanel();
	}
}
