/*
 * Drives the equipment list page from which an item is picked for enhancement. On entry it clears
 * both weapon and cloth selections and restores the sort mask, order and type saved in GameOption
 * for the EquipmentEnhance menu. It then rebuilds the shared list in MenuGameData through
 * EquipmentOrderManager and sizes the scroll view to it. Clicking an icon or a check box writes
 * that item's weapon or cloth ID into MenuGameData's focus fields, zeroing the other, before
 * MyRoomTop switches view, so the next page reads its target from that shared state. Applying the
 * sort panel rebuilds the list, refreshes counts and scroll position, and saves the new settings
 * back to GameOption.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipmentEnhanceSelect : SubPageContent
{
	
	/**
	 * 編成のステータス確認のビューを表示するために装備一覧での処理を行う
	 */
	[SerializeField] private MyRoomTop _MyRoomTop;
	[SerializeField] private MenuBackgroundController _MenuBackground;
	[SerializeField] private GameObject _UIRoot;

	[SerializeField] private CameraListView _CameraListView;

	[SerializeField] private UILabel _ListNumCount;
	[SerializeField] private UILabel _ListMaxCount;

	[SerializeField] private string _NoEntryMessage = "強化可能な装備がありません。";

	[SerializeField] private GameObject _SortButtonCover;
	[SerializeField] private UIButton _SellButton;

	[SerializeField] private UIButton _BulkSelection;
	[SerializeField] private UISprite _BulkSelectSprite;
	[SerializeField] private UILabel _BulkSelectLabel;
	private enum BulkSelection
	{
		Rare1, Rare2, Clear,
	}
	private BulkSelection _BulkSelectionID;

	[SerializeField] private AutoBallooon _Balloon;


	/**
	 * 並べ替え
	 */
	private EquipListOrderPanel _EquipListOrderPanel;
	/// <summary>
	/// These defaults stay in force only until BeginPageIn reads a saved GameOption. If no mask has
	/// been saved, they are also the values written back.
	/// </summary>
	private SortMaskEquip _SortMaskEquip = SortMaskEquip.DefaultALL;
	private SortOrder _SortOrder = SortOrder.Desc;
	private SortType _SortType = SortType.Rarity;

	public override void BeginPageIn( WinMoniker thisMoniker )
	{
		_UIRoot.SetActive(true);

		_CameraListView.gameObject.SetActive(true);
		_CameraListView.ContentUpdate();

		// Both selection sets are cleared on every entry, so no check marks from an earlier visit
		// remain on this page.
		MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
		MenuGameData.GetInstance().SelectionCloths.ClearSelects();

		MenuGameData.GetInstance().ListOptionEnable( MenuGameData.LISTOPTION.SELECT_EQUIP_ALL );
		MenuGameData.GetInstance().InitEquipmentList( null );
		MenuGameData.GetInstance().InitPickupEquipList( null );

		if ( GameOptionManager.GetGameOption() != null ) {
			GameOption.SortMenuType menu_kind;
			GameOption option_data;
			menu_kind = GameOption.SortMenuType.EquipmentEnhance;
			option_data = GameOptionManager.GetGameOption();

			// A saved mask of -1 is treated as none stored. The field default is kept, and all
			// three current values are written through SetSortMenuData before order and type are
			// read back below.
			if ( option_data.GetSortMask( menu_kind ) != -1 ) {
				_SortMaskEquip = (SortMaskEquip)option_data.GetSortMask( menu_kind );
			}
			else {
				GameOptionManager.GetGameOption().SetSortMenuData( GameOption.SortMenuType.EquipmentEnhance,
				                                                  (int)_SortMaskEquip,
				                                                  (int)_SortOrder,
				                                                  (int)_SortType );
			}
			// Order and type are read back from the option data whether or not a mask had been
			// saved.
			_SortOrder = (SortOrder)option_data.GetSortOrder( menu_kind );
			_SortType = (SortType)option_data.GetSortType( menu_kind );

			// CheckSortMask on the active mask decides whether the sort button cover is shown.
			if ( option_data.CheckSortMask( _SortMaskEquip ) ) {
				_SortButtonCover.SetActive (true);
			}
			else {
				_SortButtonCover.SetActive (false);
			}
		}		

		//ソート順をプレイヤーから取得してデータを作成
		EquipmentOrderManager.InitAllEquipmentList( _SortMaskEquip, _SortOrder, _SortType, true );
		// This must follow the list rebuild, because ResetList sizes the scroll area from
		// EquipmentListItems.Length.
		ResetList();

		// If the rebuilt list is empty, _NoEntryMessage opens in MessageWindow. BeginPageOut and
		// CloseMessageWindow close it again.
		if ( MenuGameData.GetInstance().EquipmentListItems.Length == 0 ) {
			MessageWindow.Open( _NoEntryMessage );
		}
	}

	public override void EndPageIn( WinMoniker thisMoniker )
	{
		MenuGameData.GetInstance().PrevSubMoniker.Clear();
	}

	public override void BeginPageOut( WinMoniker thisMoniker )
	{
		// Stores this page's moniker in PrevSubMoniker before leaving, and closes any open
		// no-entry message.
		MenuGameData.GetInstance().PrevSubMoniker = thisMoniker;
		MessageWindow.Close();
	}

	public override void EndPageOut( WinMoniker thisMoniker )
	{
		_UIRoot.SetActive(false);

		// The scroll area is reset to zero items before the list view is hidden.
		_CameraListView.ResetScrollArea(0);
		_CameraListView.gameObject.SetActive(false);

		_Balloon.gameObject.SetActive(false);
	}

	//--------------------------------------------------------------------------------
	//初期化

	void Start()
	{
	}
	void Update()
	{
	}


	/**
	 * 装備リストを再表示
	 */
	void ResetList()
	{
		// Refreshes the owned and maximum equipment counts, then sizes the scroll area to the
		// current item count. Redrawing the rows is left to ContentUpdate.
		_ListNumCount.text = Player.GetEquipmentNum().ToString();
		_ListMaxCount.text = PlayerManager.GetEquipmentMaxCount().ToString();
		_CameraListView.ResetScrollArea( MenuGameData.GetInstance().EquipmentListItems.Length );
	}

	/**
	 * 再表示を更新して正しい位置に表示する
	 */
	void FinishRegroup()
	{
		// Redraws the rows, then has the draggable camera update its scroll bar so the view
		// matches the rebuilt list.
		_CameraListView.ContentUpdate();
		_CameraListView.draggableCamera.OnScrollBar();
	}

	//--------------------------------------------------------------------------------
	/**
	 * ソートパネル操作
	 */

	public void OnCloseOrderPanel( EquipListOrderPanel order )
	{
	}

	private void OnEnterOrderPanel( EquipListOrderPanel order )
	{
		Debug.Log ("EquipmentListView:OnEnterOrderPanel");
		
		// The panel is kept in a field because OnEnterOrderPanel_CallBack takes no arguments and
		// may be invoked by name from a dialog.
		_EquipListOrderPanel = order;
		SortMaskEquip mask = order.GetMask();
		SortOrder		order_type = order.GetSortOrder();
		SortType		order_kind = order.GetSortType();
		// The panel's settings are first previewed with CreateAllEquipmentList, which leaves the
		// shared list untouched. If the preview is empty, a dialog opens with
		// OnEnterOrderPanel_CallBack passed by name as its callback. Otherwise the callback runs
		// at once.
		List<EquipmentListItem> list = EquipmentOrderManager.CreateAllEquipmentList( mask, order_type, order_kind );
		
		if ( list.Count == 0 ) {
			int mst_id = 10026;
			string title = MstMessage.instance.Search( mst_id ).title;
			string message = MstMessage.instance.Search( mst_id ).message;
			
			MessageDialogSimple.instance.BeginOpen( title, message, 0.25f, gameObject, "OnEnterOrderPanel_CallBack", string.Empty );
		}
		else {
			OnEnterOrderPanel_CallBack();

			if ( MenuGameData.GetInstance().EquipmentListItems.Length == 0 ) {
				MessageWindow.Open( _NoEntryMessage );
			}
		}
	}

	private void OnEnterOrderPanel_CallBack()
	{
		// Applies the panel's choice: updates the sort cover, copies mask, order and type into the
		// fields, rebuilds the shared list, refreshes counts and scroll, saves the settings under
		// EquipmentEnhance, and closes the panel.
		EquipListOrderPanel order = _EquipListOrderPanel;

		GameOption option_data = GameOptionManager.GetGameOption();
		if ( option_data.CheckSortMask( order.GetMask() ) ) {
			_SortButtonCover.SetActive (true);
		}
		else {
			_SortButtonCover.SetActive (false);
		}

		_SortMaskEquip 	= order.GetMask();
		_SortOrder 		= order.GetSortOrder();
		_SortType 		= order.GetSortType();

		EquipmentOrderManager.InitAllEquipmentList( _SortMaskEquip, _SortOrder, _SortType, true );
		ResetList();
		FinishRegroup();

		GameOptionManager.GetGameOption().SetSortMenuData( GameOption.SortMenuType.EquipmentEnhance,
		                                                  (int)_SortMaskEquip,
		                                                  (int)_SortOrder,
		                                                  (int)_SortType );
		order.ClosePanel();
	}

	/**
	 * アイコンをクリックした時
	 */
	private void OnContentIconClick(EquipmentEnhanceListContent sender)
	{
		// sender.Index indexes EquipmentListItems, so it must match the current list order. A
		// weapon ID wins over a cloth ID, and the other focus ID is zeroed. An item with both IDs
		// 0 does nothing.
		EquipmentListItem data = MenuGameData.GetInstance().EquipmentListItems[sender.Index];
		if (data.weaponID != 0) {
			MenuGameData.GetInstance().ForcusWeaponID = data.weaponID;
			MenuGameData.GetInstance().ForcusClothID = 0;
			_MyRoomTop.OnTroopsEquipmentDetailViewClick ();
		} else if (data.clothID != 0) {
			MenuGameData.GetInstance().ForcusClothID = data.clothID;
			MenuGameData.GetInstance().ForcusWeaponID = 0;
			_MyRoomTop.OnTroopsEquipmentDetailViewClick ();
		}
	}

	/**
	 * 選択チェックボックスを押した時
	 */
	private void OnContentSelectClick(EquipmentEnhanceListContent sender)
	{
		if (sender == null) {
			return;
		}
		// The check box toggles first, then the item is focused the same way as for an icon click.
		// Unlike the icon path, MyRoomTop opens the enhance view even when both IDs are 0.
		sender.ChangeCheckBox();
		EquipmentListItem data = MenuGameData.GetInstance().EquipmentListItems[sender.Index];
		if (data.weaponID != 0) {
			MenuGameData.GetInstance().ForcusWeaponID = data.weaponID;
			MenuGameData.GetInstance().ForcusClothID = 0;
		} else if (data.clothID != 0) {
			MenuGameData.GetInstance().ForcusClothID = data.clothID;
			MenuGameData.GetInstance().ForcusWeaponID = 0;
		}
		_MyRoomTop.OnClick_TroopsEquipEnhaceView();
	}

	/**
	 * ヘルプボタンをクリック
	 */
	public void OnHelpClicked()
	{
		WebViewManager.Instance.OpenBrowser( gameObject, "http://www.game-help.example/ingame/help/010.aspx", "装備強化について", WebViewPanel.FooterType.Default );
	}

	private void UpdateHeaderData()
	{
		_ListNumCount.text = Player.GetEquipmentNum().ToString();
		_ListMaxCount.text = PlayerManager.GetEquipmentMaxCount().ToString();
	}

	public void OnClick_ButtonBack()
	{
		Debug.Log ("OnClick_ButtonBack");
		// The back button returns through MyRoomTop's strengthen-menu handler.
		_MyRoomTop.OnTroopsStrengthenClick();
	}

	public void CloseMessageWindow()
	{
		MessageWindow.Close();
	}
}
