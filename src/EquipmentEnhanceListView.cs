/*
 * Builds the page that lists enhancement materials for the focused weapon or cloth and hands the
 * chosen ones on to the confirmation step. On page-in it filters the shared MenuGameData equipment
 * list to items with the focused item's master ID, leaving out the focused item itself. It loads
 * that list into _CameraListView and draws the base item's experience gauge. Checkbox state lives
 * in MenuGameData's SelectionWeapons or SelectionCloths, and whether ForcusWeaponID or
 * ForcusClothID names a player item decides which one is read. Flags set by the click handlers
 * decide what page-out does to PrevMoniker and the background.
 */
using UnityEngine;
using System.Collections.Generic;

// 装備強化対象一覧
public class EquipmentEnhanceListView : SubPageContent {

    [SerializeField]
    private MyRoomTop _MyRoomTop;
	[SerializeField]
	private GameObject _UIRoot;
	[SerializeField]
	private CameraListView _CameraListView;
	[SerializeField]
	private EquipmentEnhanceContent _EnhanceBase;
	[SerializeField]
	private MenuBackgroundController _Background;
	[SerializeField]
	private MasteryGauge _ExpGauge;
	[SerializeField]
	private SwitchUI _ButtonConfView;
	[SerializeField]
	private UILabel _ExpLabel;
	/// <summary>
	/// Experience still needed to reach the next level, set by SetBaseItemExpGauge; it stays 0 when
	/// the base item is at max level.
	/// </summary>
	private int nextExp;

	/// <summary>
	/// Set by an icon tap; it tells BeginPageOut that the page is leaving for the equipment detail
	/// view.
	/// </summary>
	private bool _IsChangeEnhanceDetail;
	/// <summary>
	/// Set when OnClick_ButtonEnhanceEntry moves on to confirmation; it tells EndPageOut to leave
	/// the background type alone.
	/// </summary>
	private bool _IsNextPage;
	private WinMoniker _PrevMonikerData;
	/// <summary>
	/// Assigned on every BeginPageIn, so it points at the most recently opened list page and is
	/// null until the first page-in.
	/// </summary>
	private static EquipmentEnhanceListView _Instance;

	[SerializeField]
	private SEAudioClip _SE_Flame;


	// ダイアログテキスト
	private string _NoEntryMessage = "強化素材がありません。";


	// 内部カメラシーンへの作用用
	PositionSpring m_PageSpring = new PositionSpring();

	/// <summary>
	/// Copy of MenuGameData.PrevSubMoniker taken at page-in; the result page reads it to choose
	/// where to return.
	/// </summary>
	public WinMoniker PrevMonikerData {
		get { return _PrevMonikerData; }
	}

	public static EquipmentEnhanceListView GetInstance {
		get { return _Instance; }
	}

	#region Unity内メソッド

	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		// 強化素材リストの初期化
		List<EquipmentListItem> enhanceItems = GetEnhanceItemList();
		// The filtered materials replace the menu-wide equipment list, so later index lookups
		// (OnContentIconClick) and selection matching see only materials.
		MenuGameData.GetInstance().InitEquipmentList(enhanceItems.ToArray());
		_IsChangeEnhanceDetail = false;

		// リスト表示の初期化
		_CameraListView.transform.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
		_UIRoot.SetActive (true);
		_CameraListView.gameObject.SetActive (true);
		// The scroll area is sized from the list just stored, so this must run after
		// InitEquipmentList.
		_CameraListView.ResetScrollArea(MenuGameData.GetInstance().EquipmentListItems.Length);
		_CameraListView.ContentUpdate();

		// ベース装備
		_EnhanceBase.SetContent_Base(MenuGameData.GetInstance().ForcusWeaponID, MenuGameData.GetInstance().ForcusClothID);
		_IsNextPage = false;
		SetBaseItemExpGauge();

		// 確定ボタンを表示するかを判定して切り替え
		bool switch_state = GetSelectEnhaceItemList().Count > 0;
		_ButtonConfView.SwitchChange(switch_state);

		_PrevMonikerData = MenuGameData.GetInstance().PrevSubMoniker;
		_Instance = this;

		// The page is fully set up first; with no materials it still shows, with an empty list and
		// this message on top.
		if (enhanceItems.Count == 0) {
			MessageWindow.Open(_NoEntryMessage);
		}
	}

	public override void EndPageIn(WinMoniker thisMoniker)
	{
		_SE_Flame.Play ();
	}

	public override void BeginPageOut(WinMoniker thisMoniker)
	{
		// This page is recorded as PrevMoniker only when leaving through an icon tap to the detail
		// view.
		if (_IsChangeEnhanceDetail) {
			MenuGameData.GetInstance().PrevMoniker = thisMoniker;
		}
		MenuGameData.GetInstance().SyncPlayerData();
		MessageWindow.Close();
	}

	public override void EndPageOut(WinMoniker thisMoniker)
	{
		_CameraListView.DeleteScrollArea();
		_CameraListView.DeleteStock();
		_UIRoot.SetActive (false);
		_CameraListView.gameObject.SetActive (false);

		// After moving to confirmation the background is kept; any other exit returns it to the
		// normal type.
		if (!_IsNextPage) {
			_Background.NextNormalType ();
		}
	}

	void Start(){
		// スプリング生成
		m_PageSpring.SetKV (32.0f, 16.0f, 0.0f, 5.0f);
	}

	void Update () {
		
		Vector3 pos = _CameraListView.transform.localPosition;
		// Any horizontal offset of the list is animated back toward 0 each frame, and while offset
		// the UI root and list are kept active.
		if (pos.x != 0) {
			_UIRoot.SetActive (true);
			_CameraListView.gameObject.SetActive (true);
			
			if (m_PageSpring.Snapped) {
				m_PageSpring.Reset ();
			}
			
			// スプリングアップデート
			pos.x = m_PageSpring.Update (0.0f, pos.x, Time.deltaTime, false);
			_CameraListView.transform.localPosition = pos;
			
			pos.x += 640.0f;
		}
	}

	#endregion

	
    #region 編集エリア

	public void OnEnhanceConf(){

		print("+++++ UnitEnhanceConf");
		print("MenuGameData.GetInstance().ForcusWeaponID : " + MenuGameData.GetInstance().ForcusWeaponID);
		if (MenuGameData.GetInstance().ForcusWeaponID > 0) {

		}
		print("MenuGameData.GetInstance().ForcusClothID : " + MenuGameData.GetInstance().ForcusClothID);
		if (MenuGameData.GetInstance().ForcusClothID > 0) {
		}


		// 素材選択リストから、選択されている素材を取得
		long[] select_ids = (MenuGameData.GetInstance().ForcusWeaponID > 0) ? MenuGameData.GetInstance().SelectionWeapons.Selects() : MenuGameData.GetInstance().SelectionCloths.Selects();
		// An empty selection shows an error dialog and returns without touching the pickup list.
		if (select_ids.Length == 0) {
			string _select_msg = "対象が選択されていません。";
			MessageDialogSimple.OpenOK ("エラー", _select_msg, 0.15f, null, string.Empty);
			return;
		}


		// 素材選択リストから、アイテムデータを取得
		List<EquipmentListItem> result = new List<EquipmentListItem>();
		EquipmentListItem[] all = MenuGameData.GetInstance().EquipmentListItems;
		// Items are matched by weaponID or clothID; result keeps
		// the order of select_ids, and an ID with no matching item is dropped.
		foreach (long select_id in select_ids) { 
			foreach (EquipmentListItem item in all) {
				if(item.weaponID == select_id || item.clothID == select_id) {
					result.Add(item);
					break;
				}
			}
		}


		// セレクションリストを編集システムに登録
		foreach (EquipmentListItem item in result) {
			print("equip: " + item.weaponID);
		}
		// The matched items become the pickup list used by the enhancement step.
		MenuGameData.GetInstance().InitPickupEquipList(result);

	}

	#endregion


	#region メソッドエリア
	
	// 装備タップ時に装備使用ページへ遷移
	private void ChangeDetailView(long weaponID, long clothID){

		// A weapon ID wins when both are nonzero, and the other focus ID is zeroed so only one
		// item is focused; when both are 0 nothing happens.
		if (weaponID != 0) {
			MenuGameData.GetInstance().ForcusWeaponID = weaponID;
			MenuGameData.GetInstance().ForcusClothID = 0;
			_MyRoomTop.OnTroopsEquipmentDetailViewClick();
		} else if (clothID != 0) {
			MenuGameData.GetInstance().ForcusClothID = clothID;
			MenuGameData.GetInstance().ForcusWeaponID = 0;
			_MyRoomTop.OnTroopsEquipmentDetailViewClick();
		}

		
	}

	private void OnContentIconClick(EquipmentListContent sender)
	{
		_IsChangeEnhanceDetail = true;
	
		// sender.Index indexes EquipmentListItems, which holds the filtered material list at this
		// point.
		EquipmentListItem item = MenuGameData.GetInstance().EquipmentListItems[sender.Index];
		ChangeDetailView(item.weaponID, item.clothID);
		
	}

	private void OnContentIconClick(EquipmentEmphaticContent sender)
	{
		_IsChangeEnhanceDetail = true;
		// The emphatic content's AvatarID is passed as the cloth ID.
		ChangeDetailView(sender.WeaponID, sender.AvatarID);
		
	}
	
	private void OnContentSelectClick(EquipmentListContent sender)
	{

		if (sender != null) {
			// The checkbox is toggled first so the recount below already includes the change.
			sender.ChangeCheckBox();

			// 確定ボタンを表示するかを判定して切り替え
			bool switch_state = (GetSelectEnhaceItemList().Count > 0) ? true : false;
			_ButtonConfView.SwitchChange(switch_state);


			Debug.Log("OnContentSelectClick:" + GetSelectEnhaceItemList().Count);
		}
		
	}

	/// <summary>
	/// Returns the selected material items in selection order. Unlike OnEnhanceConf, the selection
	/// set is chosen by whether the focused weapon or cloth exists in Player data. Each ID takes
	/// the first item whose weaponID or clothID equals it; IDs with no item are skipped.
	/// </summary>
	private List<EquipmentListItem> GetSelectEnhaceItemList(){

		// 対象武器、対象防具の取得
		Weapon targetWeapon = Player.SearchWeapon (MenuGameData.GetInstance().ForcusWeaponID );
		Cloth targetCloth = Player.SearchCloth (MenuGameData.GetInstance().ForcusClothID);

		List<EquipmentListItem> result = new List<EquipmentListItem>();
		EquipmentListItem[] selectionItems = MenuGameData.GetInstance().EquipmentListItems;
		long[] select_ids = null;
		if (targetWeapon != null) {
			select_ids = MenuGameData.GetInstance ().SelectionWeapons.Selects ();
		} else if (targetCloth != null) {
			select_ids = MenuGameData.GetInstance ().SelectionCloths.Selects ();
		}

		foreach (long select_id in select_ids) { 
			foreach (EquipmentListItem item in selectionItems) {
				if (item.weaponID == select_id) {
					result.Add (item);
					break;
				}else if (item.clothID == select_id){
					result.Add (item);
					break;
				}
			}
		}
		
		return result;
	}

	/// <summary>
	/// Collects materials for the focused item. A candidate must share its master ID, must not be
	/// the focused item, and must be of the same kind (nonzero weaponID for a weapon target,
	/// nonzero clothID for cloth). Example: focused weapon id 5 with mst 100; an item with weaponID
	/// 5 is skipped, weaponID 7 with mst 100 is kept, a cloth-only item with mst 100 is skipped.
	/// When neither focus resolves, the list is empty.
	/// </summary>
	private List<EquipmentListItem> GetEnhanceItemList(){

		Debug.LogWarning ("GetEnhanceItemList");

		List<EquipmentListItem> result = new List<EquipmentListItem> ();

		// Initializeを呼び、ソートさせておく
		MenuGameData.GetInstance().InitEquipmentList(null);
		
		// 対象武器、対象防具の取得
		Weapon targetWeapon = Player.SearchWeapon (MenuGameData.GetInstance().ForcusWeaponID );
		Cloth targetCloth = Player.SearchCloth (MenuGameData.GetInstance().ForcusClothID);
		
		// 強化武器の抽出
		if (targetWeapon != null) {
			
			MstWeapon.Param param = MstWeapon.instance.Search (targetWeapon.mst_id);
			Debug.Log ("weapon ID=" + targetWeapon.id + ",MstID=" + targetWeapon.mst_id + ",name=" + param.name);


			EquipmentListItem[] items = MenuGameData.GetInstance ().EquipmentListItems;
			foreach (EquipmentListItem item in items) { 

				// フォーカス中のものは含めない
				if(item.weaponID == targetWeapon.id){
					continue;
				}

				// マスタIDが違っていても外す
				if( item.mst_id != targetWeapon.mst_id){
					continue;
				}

				// 装備のみ許可
				if(item.weaponID == 0){
					continue;
				}

				result.Add(item);
			}


		} else if (targetCloth != null) {
			
			MstAvatar.Param param = MstAvatar.instance.Search (targetCloth.mst_id);
			Debug.Log ("cloth ID=" + targetCloth.id + ",MstID=" + targetCloth.mst_id + ",name=" + param.name);
			
			EquipmentListItem[] items = MenuGameData.GetInstance ().EquipmentListItems;
			foreach (EquipmentListItem item in items) { 
				
				// フォーカス中のものは含めない
				if(item.clothID == targetCloth.id){
					continue;
				}
				
				// マスタIDが違っていても外す
				if( item.mst_id != targetCloth.mst_id){
					continue;
				}
				
				// 装備のみ許可
				if(item.clothID == 0){
					continue;
				}

				Debug.LogWarning ("GetEnhanceItemList:ID=" + item.weaponID);
				
				result.Add(item);
			}


		}

		return result;
	}

	/// <summary>
	/// Fills the base item's gauge and label. Percent is current exp over the next level's exp row,
	/// and the label is the exp still missing. Example: exp 30, next row 120 gives 25% and label
	/// 90. With no next row, or at the rarity cap, the gauge is set to 99 and the label to 0.
	/// </summary>
	public void SetBaseItemExpGauge(){

		MasteryGauge gauge = _ExpGauge;

		// 数値取得
        Weapon targetWeapon = Player.SearchWeapon(MenuGameData.GetInstance().ForcusWeaponID);
        Cloth targetCloth = Player.SearchCloth(MenuGameData.GetInstance().ForcusClothID);

        // 装備ゲージ
        int percentage = 0;
		nextExp = 0;

		MstEquipmentLevelExp.Param exp_param = null;
		MstEquipmentLevelExp.Param next_exp_param = null;
		int lvl = 0;
		int exp = 0;
		int rarity = 0;
        if (targetWeapon != null)
        {
	        exp_param = MstEquipmentLevelExp.instance.Search(targetWeapon.level);
            next_exp_param = MstEquipmentLevelExp.instance.Search(targetWeapon.level + 1);
            lvl = targetWeapon.level;
            exp = targetWeapon.exp;

            MstWeapon.Param param = MstWeapon.instance.Search(targetWeapon.mst_id);
            rarity = param.rarity;
        }
        else if (targetCloth != null) 
        {
            exp_param = MstEquipmentLevelExp.instance.Search(targetCloth.level);
            next_exp_param = MstEquipmentLevelExp.instance.Search(targetCloth.level + 1);
            lvl = targetCloth.level;
            exp = targetCloth.exp;

            MstAvatar.Param param = MstAvatar.instance.Search(targetCloth.mst_id);
            rarity = param.rarity;
        }


        // 最大レベル判定
        MstEquipmentLevel.Param lvl_param = MstEquipmentLevel.instance.Search(rarity);
        // The level cap depends on rarity, so a next-level row can exist and still be ignored.
        if (lvl_param.maxLevel <= lvl)
        {
        	next_exp_param = null;
        }
        _EnhanceBase.SetLevelMaxView(next_exp_param);
        
        
        if (next_exp_param != null)
        {
        	// 次のレベルに必要な経験値を算出
	        float exp_level = next_exp_param.exp;
	        float exp_cur = (float)exp;
	        // The int cast truncates, so 119 of 120 shows 99.
	        percentage = (int)((exp_cur / exp_level) * 100);
	        nextExp = (int)(next_exp_param.exp - exp_cur);
        }
        else
        {
	        // 上限
			gauge.SetGaugeParam (99.0f, 0.0f, true);
			_ExpLabel.text = "0";
	        return;
        }	
        _ExpLabel.text = nextExp.ToString();
        gauge.SetGaugeParam (percentage, percentage, true);

        Debug.Log("nNextLevel=" + (lvl + 1) + ",nLevel=" + lvl + ",nExp=" + exp + ",nNextExp=" + nextExp);
	}
	

	/// <summary> 強化対象選択ボタン </summary>
	public void OnClick_ButtonEnhanceEntry(){

		// Blocks entry at max level, detected either by a missing exp row for level+1 or by the
		// rarity cap, the same two tests the gauge uses.
		Weapon targetWeapon = Player.SearchWeapon (MenuGameData.GetInstance().ForcusWeaponID);
		Cloth targetCloth = Player.SearchCloth (MenuGameData.GetInstance().ForcusClothID);

		int level = 0;
		int rarity = 0;
		if (targetWeapon != null) {
			level = targetWeapon.level;
			rarity = MstWeapon.instance.Search(targetWeapon.mst_id).rarity;
		} else if (targetCloth != null) {
			level = targetCloth.level;
			rarity = MstAvatar.instance.Search(targetCloth.mst_id).rarity;
		}

		// Both the experience table and the rarity-based cap used by the gauge decide "max" here.
		MstEquipmentLevelExp.Param next_lvl = MstEquipmentLevelExp.instance.Search (level + 1);
		MstEquipmentLevel.Param lvl_param = MstEquipmentLevel.instance.Search(rarity);
		if (next_lvl == null || (lvl_param != null && lvl_param.maxLevel <= level)) {

			int messageID = 10500;	// 装備強化の最大レベル
			string title = string.Empty;
            string message = "装備のレベルが最大です。";
            // Title and text come from MstMessage when that entry exists; otherwise the built-in
            // text with an empty title is shown.
            MstMessage.Param param = MstMessage.instance.Search(messageID);
            if (param != null)
            {
                title = param.title;
                message = param.message;
            }
			MessageDialog.OpenOK (title, message, 0.25f, null, string.Empty );
			return;
		}

		// After the page switch is requested, the selected items become both the pickup list and
		// the equipment list, so the list shows only the selections.
		_MyRoomTop.OnClick_TroopsEquipEnhaceConf ();



		// セレクションされた装備リストを取得
		List<EquipmentListItem> select_items = GetSelectEnhaceItemList();
		foreach (EquipmentListItem item in select_items) {
			print("equip: " + item.weaponID);
		}
		MenuGameData.GetInstance().InitPickupEquipList(select_items);

		// 強化素材リストの再初期化
		MenuGameData.GetInstance().InitEquipmentList(select_items.ToArray());
		_CameraListView.ResetScrollArea(select_items.Count);
		_CameraListView.ContentUpdate();


		_IsNextPage = true;
	}
	
	// 一つ元のページに戻る。
	public void OnClick_ButtonBack(){

		MenuGameData.GetInstance ().PrevMoniker.DebugLog ();

		// A recorded sub moniker of (Troops, 21) returns to enhancement target selection; any
		// other goes to equipment detail, restoring FocusUnitID from BaseUnitID first.
		if( MenuGameData.GetInstance().PrevSubMoniker.IsEqual( MonikerIndex.Troops, 21 ) ) {

			Debug.Log ("装備強化対象選択へ");
			_MyRoomTop.OnClick_TroopsEquipEnhaceSelect ();

		} else {

			Debug.Log ("装備詳細へ");
			MenuGameData.GetInstance().FocusUnitID = MenuGameData.GetInstance().BaseUnitID;
			_MyRoomTop.OnTroopsEquipmentDetailViewClick();
		}
	}

	#endregion
}
