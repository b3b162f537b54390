/*
 * Drives the owned-equipment list page used for selecting, selling and extending capacity. On
 * entry it restores the sort settings saved for the EquipList menu, rebuilds the shared list in
 * MenuGameData, resets the bulk button and refreshes counts, keeping any existing selections.
 * Check boxes and the bulk, auto and deselect-all buttons edit MenuGameData's weapon and cloth
 * selection sets, and each ends with ActivateSellButton. Selling copies the chosen items into the
 * pickup list before MyRoomTop switches page. The capacity extension asks the server for price and
 * limits before confirming.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ラインナップメニュートップ、UIの管理
/// </summary>

public class EquipmentListView : SubPageContent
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

	[SerializeField] private GameObject _SortButtonCover;
	[SerializeField] private UIButton _SellButton;

	[SerializeField] private UIButton _BulkSelection;
	[SerializeField] private UISprite _BulkSelectSprite;
	[SerializeField] private UILabel _BulkSelectLabel;
	private enum BulkSelection
	{
		Rare1, Rare2, Clear,
	}
	/// <summary>
	/// The bulk button cycles Rare1, then Rare2, then Clear, then back to Rare1. The stored value
	/// names the action the next press will perform.
	/// </summary>
	private BulkSelection _BulkSelectionID = BulkSelection.Rare1;
	
	[SerializeField] private AutoBallooon _Balloon;
	
	
	/**
	 * 並べ替え
	 */
	private SortMaskEquip _SortMaskEquip;
	private EquipListOrderPanel _EquipListOrderPanel;
	/// <summary>
	/// These three are filled by the extension confirm response. After a successful extension,
	/// _ExtensionAddNum is read again to derive the capacity before it.
	/// </summary>
	private int _ExtensionPrice = 0;
	private int _ExtensionLimit = 0;
	private int _ExtensionAddNum = 0;
	private SortOrder		_SortOrder = SortOrder.Desc;
	private SortType		_SortType = SortType.Rarity;
	
	public override void BeginPageIn( WinMoniker thisMoniker )
	{
		_UIRoot.SetActive(true);
		
		_CameraListView.gameObject.SetActive(true);
		
		MenuGameData.GetInstance().ListOptionEnable( MenuGameData.LISTOPTION.SELECT_EQUIP_ALL );
		MenuGameData.GetInstance().InitEquipmentList( null );
		MenuGameData.GetInstance().InitPickupEquipList( null );

		if ( GameOptionManager.GetGameOption() != null ) {
			GameOption.SortMenuType menu_kind;
			GameOption option_data;
			menu_kind = GameOption.SortMenuType.EquipList;
			option_data = GameOptionManager.GetGameOption();

			_SortMaskEquip = (SortMaskEquip)option_data.GetSortMask( menu_kind );
			_SortOrder = (SortOrder)option_data.GetSortOrder( menu_kind );
			_SortType = (SortType)option_data.GetSortType( menu_kind );

			if ( option_data.CheckSortMask( _SortMaskEquip ) ) {
				_SortButtonCover.SetActive (true);
			}
			else {
				_SortButtonCover.SetActive (false);
			}
		}

		//ソート順をプレイヤーから取得してデータを作成
		EquipmentOrderManager.InitAllEquipmentList( _SortMaskEquip, _SortOrder, _SortType, false );
		// Resets the bulk button to its first state, with no balloon on entry.
		ChangeSelection(BulkSelection.Rare1, false);
		ResetList();
	}
	
	public override void EndPageIn( WinMoniker thisMoniker )
	{
		MenuGameData.GetInstance().PrevSubMoniker.Clear();
	}
	
	public override void BeginPageOut( WinMoniker thisMoniker )
	{
		// PrevMoniker is recorded only when the page is not in SimpleViewPage mode.
		if (!MenuGameData.GetInstance().SimpleViewPage) {
			MenuGameData.GetInstance().PrevMoniker = thisMoniker;
		}
	}
	
	public override void EndPageOut( WinMoniker thisMoniker )
	{
		_UIRoot.SetActive(false);
		
		_CameraListView.ResetScrollArea(0);
		_CameraListView.gameObject.SetActive(false);
		
		_Balloon.gameObject.SetActive(false);
	}

	/**
	 * 売却一覧に遷移するボタンの表示設定
	 */
	private void ActivateSellButton()
	{
		// The button ends up visible whatever the selection is. Its collider is enabled only if at
		// least one selected weapon or cloth exists on the player and has protect other than 1.
		// For example, two selected items that are both protected leave the button visible but not
		// clickable.
		long[] weapons = MenuGameData.GetInstance().SelectionWeapons.Selects();
		long[] cloths = MenuGameData.GetInstance().SelectionCloths.Selects();
		
		//選択された装備データ
		_SellButton.gameObject.SetActive(false);
		_SellButton.GetComponent<BoxCollider>().enabled = false;
		foreach (long weaponId in weapons) {
			Weapon equip = Player.SearchWeapon (weaponId);
			if(equip == null) {
				continue;
			}
			if(equip.protect == 1) {
				//売却対象なし
				continue;
			}
			_SellButton.GetComponent<BoxCollider>().enabled = true;
			break;
		}
		foreach (long clothId in cloths) {
			Cloth equip = Player.SearchCloth (clothId);
			if(equip == null) {
				continue;
			}
			if(equip.protect == 1) {
				//売却対象なし
				continue;
			}
			_SellButton.GetComponent<BoxCollider>().enabled = true;
			break;
		}
		_SellButton.gameObject.SetActive(true);
	}
	
	/**
	 * 選択された装備をPickupに入れて装備売却へ
	 */
	public void OnSellClick()
	{
		// With nothing selected, an error dialog opens. Otherwise each selected ID is matched
		// against EquipmentListItems, protected matches are skipped, and each match is added to
		// the pickup list before the sell page opens.
		long[] weapons = MenuGameData.GetInstance().SelectionWeapons.Selects();
		long[] cloths = MenuGameData.GetInstance().SelectionCloths.Selects();
		if ( weapons.Length == 0 && cloths.Length == 0) {
			MessageDialogSimple.OpenOK ("エラー", "対象が選択されていません。", 0.15f, null, "");
		} else {
			List<EquipmentListItem> list = new List<EquipmentListItem>();
			//武器一覧
			foreach (long weaponId in weapons) {
				foreach (EquipmentListItem item in MenuGameData.GetInstance().EquipmentListItems) {
					if (item.weaponID == weaponId) {
						Weapon equip = Player.SearchWeapon (item.weaponID);
						if(equip.protect == 1) {
							//売却対象なし
							continue;
						}
						list.Add(item);
						// Entries in item.List are added right after their parent, so each group's
						// members follow it in the pickup list.
						foreach (EquipmentListItem includeItem in item.List) {
							list.Add (includeItem);
						}
					}
				}
			}
			//服リスト
			foreach (long clothId in cloths) {
				foreach (EquipmentListItem item in MenuGameData.GetInstance().EquipmentListItems) {
					if (item.clothID == clothId) {
						Cloth equip = Player.SearchCloth (item.clothID);
						if(equip.protect == 1) {
							//売却対象なし
							continue;
						}
						list.Add(item);
						foreach (EquipmentListItem includeItem in item.List) {
							list.Add (includeItem);
						}
						// Cloth matching stops at the first list entry with that ID.
						break;
					}
				}
			}
			MenuGameData.GetInstance().InitPickupEquipList (list);
			_MyRoomTop.OnTroopsEquipmentSellingClick ();
		}
	}
	
	/**
	 * 装備リストを再表示
	 */
	void ResetList()
	{
		_ListNumCount.text = Player.GetEquipmentNum().ToString();
		_ListMaxCount.text = PlayerManager.GetEquipmentMaxCount().ToString();
		_CameraListView.ResetScrollArea( MenuGameData.GetInstance().EquipmentListItems.Length );
		// The sell button is re-evaluated because the list, and which selected items it holds, may
		// have changed.
		ActivateSellButton();
	}

	/**
	 * 再表示を更新して正しい位置に表示する
	 */
	void FinishRegroup()
	{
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

		_EquipListOrderPanel = order;
		SortMaskEquip mask = order.GetMask();
		SortOrder		order_type = order.GetSortOrder();
		SortType		order_kind = order.GetSortType();
		// The flow matches the enhance page: preview the panel's settings, open the by-name
		// callback dialog if the preview is empty, and apply at once otherwise. No empty-list
		// message follows on this page.
		List<EquipmentListItem> list = EquipmentOrderManager.CreateAllEquipmentList( mask, order_type, order_kind );
		
		if ( list.Count == 0 ) {
			int mst_id = 10026;
			string title = MstMessage.instance.Search( mst_id ).title;
			string message = MstMessage.instance.Search( mst_id ).message;
		
			MessageDialogSimple.instance.BeginOpen( title, message, 0.25f, gameObject, "OnEnterOrderPanel_CallBack", string.Empty );
		}
		else {
			OnEnterOrderPanel_CallBack();
		}
	}
	
	private void OnEnterOrderPanel_CallBack()
	{
		EquipListOrderPanel order = _EquipListOrderPanel;
		
		GameOption option_data = GameOptionManager.GetGameOption();
		if ( option_data.CheckSortMask( order.GetMask() ) ) {
			_SortButtonCover.SetActive (true);
		}
		else {
			_SortButtonCover.SetActive (false);
		}

		_SortMaskEquip 	= order.GetMask();
		_SortOrder	   	= order.GetSortOrder();
		_SortType 		= order.GetSortType();
		
		// The list is rebuilt with false as the last argument, where the enhance page passes true.
		// The settings are then saved under EquipList.
		EquipmentOrderManager.InitAllEquipmentList( _SortMaskEquip, _SortOrder, _SortType, false );
		ResetList();
		FinishRegroup();
		
		GameOptionManager.GetGameOption().SetSortMenuData( GameOption.SortMenuType.EquipList,
		                                                  (int)order.GetMask(),
		                                                  (int)order.GetSortOrder(),
		                                                  (int)order.GetSortType() );
		order.ClosePanel();
	}
	
	/**
	 * アイコンをクリックした時
	 */
	private void OnContentIconClick(EquipmentListContent sender)
	{
		// A weapon ID takes priority. The other focus ID is zeroed before the detail view opens,
		// and an item with both IDs 0 does nothing.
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
	private void OnContentSelectClick(EquipmentListContent sender)
	{
		if (sender == null) {
			return;
		}
		// Only the check box and the sell button change here. Focus and view stay as they were.
		sender.ChangeCheckBox();
		ActivateSellButton();
	}

	private void ChangeSelection( BulkSelection selection, bool balloon )
	{
		// count is taken when ChangeSelection is called, so callers select first; for example, 3
		// weapons and 2 cloths picked give 5 in the balloon. The method sets the label and sprite
		// for the next action and stores it.
		int count = MenuGameData.GetInstance().SelectionCloths.Count + MenuGameData.GetInstance().SelectionWeapons.Count;

		switch( selection ) {
		case BulkSelection.Rare1:
			if ( balloon ) {
				// The Rare1 state is reached again from Clear, so its balloon reports that the
				// selections were removed.
				_Balloon.Init( "全ての選択を解除しました。" );
			}
			_BulkSelectLabel.text = "★1選択";
			_BulkSelectSprite.spriteName = "ui_button_com04";
			break;
		case BulkSelection.Rare2:
			if ( balloon ) {
				_Balloon.Init( "[FF0000]" + count.ToString() + "[111111]件の装備品を選択しました。" );
			}
			_BulkSelectLabel.text = "★2選択";
			_BulkSelectSprite.spriteName = "ui_button_com04";
			break;
		case BulkSelection.Clear:
			if ( balloon ) {
				_Balloon.Init( "[FF0000]" + count.ToString() + "[111111]件の装備品を選択しました。" );
			}
			_BulkSelectLabel.text = "選択解除";
			// Clear uses a different sprite from the two select states.
			_BulkSelectSprite.spriteName = "ui_button_com04r";
			break;
		}
		_BulkSelectionID = selection;
	}

	public void OnBulkSelection()
	{
		Debug.Log ("OnBulkSelection : " + _BulkSelectionID);
		// 選択を初期化する
		MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
		MenuGameData.GetInstance().SelectionCloths.ClearSelects();
		
		if ( _BulkSelectionID == BulkSelection.Clear ) {
			ChangeSelection ( BulkSelection.Rare1, true );
		} else {
			int rarity = 0;
			if ( _BulkSelectionID == BulkSelection.Rare1 ) {
				rarity = 1;
			} else if ( _BulkSelectionID == BulkSelection.Rare2 ) {
				rarity = 2;
			}
			
			foreach (EquipmentListItem item in MenuGameData.GetInstance().EquipmentListItems ) {
				
				if (item.weaponID > 0) {
					MstWeapon.Param data = MstWeapon.instance.Search (item.mst_id);
					Weapon equip = Player.SearchWeapon (item.weaponID);
					// Only items with unit_id 0 or less, rarity at or below the target, protect 0
					// and level exactly 1 are selected. For example, a level 1 item of rarity 2 is
					// skipped on the Rare1 press and picked on the Rare2 press.
					if (equip.unit_id <= 0 && data.rarity <= rarity && equip.protect == 0 && equip.level == 1) {
						// 合成以外の武器かつ★X未満かつプロテクトされていないか
						MenuGameData.GetInstance().SelectionWeapons.Select (item.weaponID);
					}
				} else if (item.clothID > 0) {
					MstAvatar.Param data = MstAvatar.instance.Search (item.mst_id);
					Cloth equip = Player.SearchCloth (item.clothID);
					if ( equip.unit_id <= 0 && data.rarity <= rarity && equip.protect == 0 && equip.level == 1) {
						// 合成以外の防具かつ★X未満かつプロテクトされていないか
						MenuGameData.GetInstance().SelectionCloths.Select (item.clothID);
					}
				}
			}

			// The state advances only after selecting, so the balloon count includes the new
			// picks.
			if ( _BulkSelectionID == BulkSelection.Rare1 ) {
				ChangeSelection ( BulkSelection.Rare2, true );
			}
			else if ( _BulkSelectionID == BulkSelection.Rare2 ) {
				ChangeSelection ( BulkSelection.Clear, true );
			}
		}

		// ContentUpdate redraws the rows so their check boxes match the new sets.
		_CameraListView.ContentUpdate();
		
		ActivateSellButton();
	}
	
	public void OnAutoSelect()
	{
		Debug.Log ("OnBulkSelection : " + _BulkSelectionID);
		// 選択を初期化する
		MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
		MenuGameData.GetInstance().SelectionCloths.ClearSelects();

		int rarity = 2;

		foreach (EquipmentListItem item in MenuGameData.GetInstance().EquipmentListItems ) {
			
			if (item.weaponID > 0) {
				MstWeapon.Param data = MstWeapon.instance.Search (item.mst_id);
				if (data.rarity <= rarity ) {
					// ★X以下の武器
					MenuGameData.GetInstance().SelectionWeapons.Select (item.weaponID);
				}
			} else if (item.clothID > 0) {
				MstAvatar.Param data = MstAvatar.instance.Search (item.mst_id);
				if ( data.rarity <= rarity ) {
					// ★X以下の防具
					MenuGameData.GetInstance().SelectionCloths.Select (item.clothID);
				}
			}
		}
		
		_CameraListView.ContentUpdate();
		
		ActivateSellButton();
	}

	public void OnDeselectAll()
	{
		Debug.Log ("OnBulkSelection : " + _BulkSelectionID);
		// 選択を初期化する
		MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
		MenuGameData.GetInstance().SelectionCloths.ClearSelects();
		
		_CameraListView.ContentUpdate();
		
		ActivateSellButton();
	}
	
	public void OnButtonEquipCapacityExtension()
	{
		// The fields are zeroed before the confirm request and set from its response. They are
		// read again if the user confirms.
		_ExtensionPrice = _ExtensionLimit = _ExtensionAddNum = 0;
		Debug.Log ("OnButtonEquipCapacityExtension");
		//所持数拡張
		MenuNetworkManager.PostUserEquip_ext_confirm( gameObject, (JsonRpc.UserEquip_ext_confirmRes res) => {
			_ExtensionPrice = res.price;
			_ExtensionLimit = res.limit;
			_ExtensionAddNum = res.addnum;
			int state = 0;
			//AdditionalEquipmentはこれまでの拡張数ではないので、拡張された数を算出する必要がある
			if(_ExtensionAddNum == 0) {
				state = Player.user.additional_equipment / 1;
			} else {
				state = Player.user.additional_equipment / _ExtensionAddNum;
			}
			Debug.Log ("魔石消費数=" + _ExtensionPrice + 
				" | 1回の増加量=" + _ExtensionAddNum + 
				" | 拡張回数の上限=" + _ExtensionLimit + 
				" | 現在の拡張回数=" + state);
			// There are three outcomes. At or over the limit, an OK dialog opens. With enough vel,
			// a confirm dialog calls OnEquipCapacityExtension by name. Otherwise a dialog calls
			// OnPurchaseCoin. Each falls back to fixed text when MstMessage has no entry.
			if (state >= res.limit) {
				//もう拡張の上限ですの
				int mst_id = 10054;
				string title = string.Empty;
				string message = string.Empty;
				if(MstMessage.instance.Search (mst_id) == null) {
					title = "拡張上限";
					message = "これ以上は拡張できません（仮）";
				} else {
					title = MstMessage.instance.Search (mst_id).title;
					message = MstMessage.instance.Search (mst_id).message;
				}
				MessageDialog.OpenOK(title, message, 0.25f, gameObject);
			} else if (Player.user.vel >= _ExtensionPrice) {
				//魔石を持ってますなら拡張も出来ますの
				int mst_id = 10051;
				string title = string.Empty;
				string message = string.Empty;
				if(MstMessage.instance.Search (mst_id) == null) {
					title = "購入ダイアログ";
					message = "購入（仮）：値段：" + _ExtensionPrice;
				} else {
					title = MstMessage.instance.Search (mst_id).title;
					Dictionary<string,string> parameters = new Dictionary<string, string>();
					// The after values are computed from the current vel and capacity. For
					// example, 100 vel with price 30, and capacity 200 with addnum 10, give 70 and
					// 210.
					parameters.Add("VelUse", _ExtensionPrice.ToString());
					parameters.Add("BeforeVel", Player.user.vel.ToString());
					parameters.Add("AfterVel", (Player.user.vel - _ExtensionPrice).ToString());
					parameters.Add("BeforeCapacity", PlayerManager.GetEquipmentMaxCount().ToString());
					parameters.Add("AfterCapacity", (PlayerManager.GetEquipmentMaxCount() + _ExtensionAddNum).ToString());
					message = MessageManager.GetMessage(mst_id, parameters);
				}
				MessageDialog.Open(title, message, 0.25f, gameObject, "OnEquipCapacityExtension" );
			} else {
				int mst_id = 10053;
				string title = string.Empty;
				string message = string.Empty;
				if(MstMessage.instance.Search (mst_id) == null) {
					title = "魔石不足";
					message = "魔石を購入しますか？（仮）";
				} else {
					title = MstMessage.instance.Search (mst_id).title;
					Dictionary<string,string> parameters = new Dictionary<string, string>();
					parameters.Add("WantVel", _ExtensionPrice.ToString());
					message = MessageManager.GetMessage(mst_id, parameters);
				}
				MessageDialog.Open(title, message, 0.25f, gameObject, "OnPurchaseCoin" );
			}
		});
	}
	private void OnEquipCapacityExtension()
	{
		//所持数拡張
		MenuNetworkManager.PostUserEquip_extension( gameObject, (JsonRpc.UserEquip_extensionRes res) => {
			// A non-empty errmsg is only logged; no dialog opens and the header is not refreshed.
			if(!string.IsNullOrEmpty(res.errmsg)) {
				Debug.Log ("エラー:" + res.errmsg);
				return;
			}
			int mst_id = 10052;
			string title = string.Empty;
			string message = string.Empty;
			if(MstMessage.instance.Search (mst_id) == null) {
				title = "拡張完了";
				message = "装備所持数を拡張しました（仮）";
			} else {
				title = MstMessage.instance.Search (mst_id).title;
				Dictionary<string,string> parameters = new Dictionary<string, string>();
				// The capacity before is derived as the current maximum minus _ExtensionAddNum
				// from the confirm step.
				parameters.Add("BeforeCapacity", (PlayerManager.GetEquipmentMaxCount() - _ExtensionAddNum).ToString());
				parameters.Add("AfterCapacity", PlayerManager.GetEquipmentMaxCount().ToString());
				message = MessageManager.GetMessage(mst_id, parameters);
			}
			MessageDialog.OpenOK(title, message, 0.25f, gameObject);
			UpdateHeaderData();
		});
	}
	private void OnPurchaseCoin()
	{
		ShopDialog.CreateDialog (null);
	}
	private void UpdateHeaderData()
	{
		// Refreshes only the two count labels, leaving the scroll area and sell button untouched.
		_ListNumCount.text = Player.GetEquipmentNum().ToString();
		_ListMaxCount.text = PlayerManager.GetEquipmentMaxCount().ToString();
	}
}
