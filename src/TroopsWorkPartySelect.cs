/*
 * Lets the player choose up to five units for auto patrol. The chosen IDs live in static five-slot
 * arrays in which 0 marks an empty slot, so they outlive this page and can be set from elsewhere
 * through SetUnitSelectData. BeginPageIn builds the selectable list, draws the slot icons and
 * snapshots the party. List selections and icon taps edit the party, OK validates it and opens the
 * working menu, and Back restores the snapshot first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

// 自動巡回ユニット選択
public class TroopsWorkPartySelect : SubPageContent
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

	[SerializeField]
	PartyScrollListElement _PartyScrollListElement;
	
	[SerializeField]
	UIIconData _EmptyIcon;

	public static long[] PartyUnitID {
		get {
			return _PartyUnitID;
		}
	}
	
	public static long[] ActivePartyUnitID {
		get {
			return _ActivePartyUnitID;
		}
	}
	
	/// <summary>
	/// Copy of the party taken at page-in and restored by OnBackButton; set to null at page-out.
	/// </summary>
	long[] _OldSelectUnitID;

	WinMoniker _ThisMoniker;

	/// <summary>
	/// Shared by all instances; the index is the slot position and 0 means empty.
	/// </summary>
	private static long[] _PartyUnitID = new long[5];

	/// <summary>
	/// Filled together with _PartyUnitID by SetUnitSelectData; this page's selection handlers do
	/// not change it.
	/// </summary>
	private static long[] _ActivePartyUnitID = new long[5];

	public override void BeginPageIn (WinMoniker thisMoniker)
	{
		Debug.Log("TroopsWorkPartySelect");

		_ThisMoniker = thisMoniker;
		_CameraListView.transform.localPosition = new Vector3(0,0,0);
		_CameraListView.gameObject.SetActive(true);

		_UIRoot.SetActive(true);

		CreateUnitList();

		UnitIconInit();

		UnitIconUpdate_WorkPartySelect(_PartyUnitID);

		// Copied element by element, so later slot edits leave the snapshot unchanged.
		int partyMax = _PartyUnitID.Length;
		_OldSelectUnitID = new long[partyMax];
		for(int i=0; i<partyMax; i++)
		{
			_OldSelectUnitID[i] = _PartyUnitID[i];
		}

	}

	public override void BeginPageOut (WinMoniker thisMoniker)
	{
	}

	public override void EndPageIn (WinMoniker thisMoniker)
	{
	}

	public override void EndPageOut (WinMoniker thisMoniker)
	{
		_CameraListView.DeleteScrollArea();
		_CameraListView.DeleteStock();
		_UIRoot.SetActive(false);
		_CameraListView.gameObject.SetActive(false);

		_OldSelectUnitID = null;
	}

	public void Update()
	{
	}
	
	public static void SetUnitSelectData(long[] unitID)
	{
		// Both arrays are zeroed first, so a null argument leaves an empty party.
		for(int i=0; i<_PartyUnitID.Length; i++)
		{
			_PartyUnitID[i] = 0;
			_ActivePartyUnitID[i] = 0;
		}

		if(null == unitID)
		{
			return;
		}
		int unitMax = unitID.Length;
		// New arrays replace the old ones, so arrays read earlier through the properties keep
		// their zeroed contents. IDs fill slots from 0 upward, and a shorter input leaves the
		// remaining slots at 0.
		_PartyUnitID = new long[5];
		_ActivePartyUnitID = new long[5];
		
		for(int i=0; i<unitMax; i++)
		{
			_PartyUnitID[i] = unitID[i];
			_ActivePartyUnitID[i] = unitID[i];
		}
	}

	public void UnitIconInit()
	{
		// Resets every slot icon to the empty icon with eject off; does nothing if either
		// reference is unset.
		if(null == _EmptyIcon || null == _PartyScrollListElement)	
		{
			return;
		}

		foreach(UnitIcon unitIcon in _PartyScrollListElement.UnitIcons )
		{
			unitIcon.Clear();
			unitIcon.IconData = _EmptyIcon;
			unitIcon.EffectSetNonActive();
			unitIcon.SetEject(false);
		}
	}

	public void UnitIconUpdate_WorkPartySelect(long[] unitList)
	{
		// Icon i mirrors slot i. A slot whose unit cannot be found keeps its previous look, which
		// after UnitIconInit is empty.
		int unitMax = unitList.Length;
		for(int i=0; i<unitMax; i++)
		{
			if(0 == unitList[i])
			{
				_PartyScrollListElement.UnitIcons[i].Clear();
				_PartyScrollListElement.UnitIcons[i].IconData = _EmptyIcon;
				_PartyScrollListElement.UnitIcons[i].EffectSetNonActive();
				_PartyScrollListElement.UnitIcons[i].SetEject(false);
			}
			else
			{
				long unitID = unitList[i];
				Unit unit = Player.SearchUnit(unitID);
				if(null != unit)
				{
					Debug.Log("UnitName:" + MstUnit.instance.Search(unit.mst_id).name);

					_PartyScrollListElement.UnitIcons[i].SetUnit(unit);
					// Only icons that show a found unit are ejectable, and OnIconClick requires
					// that before it clears a slot.
					_PartyScrollListElement.UnitIcons[i].SetEject(true);
				}
			}
		}
	}
	
	void CreateUnitList()
	{
		// ソートタイプを設定
		SortMaskUnit sortMask = SortMaskUnit.DefaultALL;
		SortOrder sortOrder = SortOrder.Asc;
		SortType extraSortOrder = SortType.Level;
		
		// Units are sorted ascending with level as the extra key. The selectable list is then
		// built from UnitIDs followed by BilletIDs, leaving out Fairy, Summon and Material types.
		List<Unit> unitLists = UnitListOrderManager.CreateUnits(sortMask, sortOrder, extraSortOrder);
		
		MenuGameData.GetInstance().InitUnitSortList(unitLists.ToArray(), null);

		List<long> pickupUnitIDs = new List<long>();
		Unit unit;
		MstUnit.Param unitParam;
		
		foreach(long unitID in MenuGameData.GetInstance().UnitIDs)
		{
			unit = Player.SearchUnit(unitID);
			unitParam = MstUnit.instance.Search(unit.mst_id);
			if(unitParam.type == UnitType.Fairy)
			{
				continue;
			}
			if(unitParam.type == UnitType.Summon)
			{
				continue;
			}
			
			if(unitParam.type == UnitType.Material)
			{
				continue;
			}
			
			pickupUnitIDs.Add(unit.id);
		}
		
		foreach(long unitID in MenuGameData.GetInstance().BilletIDs)
		{
			unit = Player.SearchUnit(unitID);
			unitParam = MstUnit.instance.Search(unit.mst_id);
			if(unitParam.type == UnitType.Fairy)
			{
				continue;
			}
			if(unitParam.type == UnitType.Summon)
			{
				continue;
			}
			
			if(unitParam.type == UnitType.Material)
			{
				continue;
			}
			
			pickupUnitIDs.Add(unit.id);
		}
		MenuGameData.GetInstance().InitPickupUnitList(pickupUnitIDs);
		
		// Sizes the scroll list to the selectable count and redraws it.
		_CameraListView.ResetScrollArea(MenuGameData.GetInstance().PickupUnitIDs.Count);
		_CameraListView.ContentUpdate();
	}

	/// <summary>
	/// Returns the first free slot, meaning one holding 0 or a unit the player no longer has. For
	/// example, {12, 0, 7, 0, 0} gives 1, and a full party gives -1.
	/// </summary>
	int IsUnitPartyEntry()
	{
		int max = _PartyUnitID.Length;
		Debug.Log("partyMax=" + max);
		for(int i = 0; i < max; i++)
		{
			long unitID = _PartyUnitID[i];
			if(0 == unitID)
			{
				return i;
			}

			Unit unit = Player.SearchUnit(unitID);
			if (null == unit)
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Returns the slot holding unitID, or -1 if the unit is not in the party.
	/// </summary>
	int IsCheckPartyAfterEntry(long unitID)
	{
		int max = _PartyUnitID.Length;
		for(int i = 0; i < max; i++)
		{
			if (_PartyUnitID[i] == unitID)
			{
				return i;
			}
		}
		
		return -1;
	}

    public void OnOKButton()
	{
		Debug.Log("OnOKButton");

		// Offline only logs a warning and carries on.
		if(Player.offline)
		{
			Debug.LogWarning(":オフライン");
		}

		// Any message from PartyMemberCheck blocks confirmation; the messages are joined one per
		// line into the dialog.
		List<string> partyCheckList = AdvanceMapSelectSideMenuContent.PartyMemberCheck(_PartyUnitID);
		
		string partyCheckListLog = string.Empty;
		foreach(string log in partyCheckList)
		{
			partyCheckListLog += log + "\n";
		}
		if(!string.IsNullOrEmpty(partyCheckListLog))
		{
			MessageDialog.OpenOK("ユニット選択エラー", "同じ名前のユニットでパーティを組むことはできません。" + "\n\n" + partyCheckListLog, 0.15f, null, string.Empty);
			return;
		}

		for(int i=0; i<_PartyUnitID.Length; i++)
		{
			Debug.Log("ID:" + _PartyUnitID[i]);

		}

		_MyRoomTop.OnTroopsWorkingMenuClick();
		// Set true here and false in OnBackButton.
		TroopsWorkingMenuView.IsShiftPartySelect = true;
	}

    public void OnBackButton()
	{
		Debug.Log("OnBackButton");
		TroopsWorkingMenuView.IsShiftPartySelect = false;

		// Relies on the snapshot taken in BeginPageIn and drops every slot edit made on this page.
		for(int i=0; i<_PartyUnitID.Length; i++)
		{
			_PartyUnitID[i] = _OldSelectUnitID[i];
		}

		_MyRoomTop.OnTroopsWorkingMenuClick();
	}

    public void OnHomeButton()
	{
		Debug.Log("OnHomeButton");

        _MyRoomTop.OnTroopsClick();
	}

	private void OnIconClick(int index)
	{
		Debug.Log("OnUnitIconClick_" + index);
		
		UnitIcon unit = _PartyScrollListElement.UnitIcons[index];
		// Only a slot showing a found unit can be emptied by tapping its icon; the list and the
		// icons are then redrawn.
		if(true == unit.IsEject())
		{
			_PartyUnitID[index] = 0;
			
			_CameraListView.ContentUpdate();

			UnitIconUpdate_WorkPartySelect(_PartyUnitID);
		}

	}

	// 左端ユニット（カードデータが存在していてかつ、空欄ではない場合）押した場合
	public void OnUnitIconClick_01()
	{
		OnIconClick(0);
	}
	
	// 左から2番目のユニット（カードデータが存在していてかつ、空欄ではない場合）を押した場合
	public void OnUnitIconClick_02()
	{
		OnIconClick(1);
	}
	
	// 左から3番目のユニット（カードデータが存在していてかつ、空欄ではない場合）を押した場合
	public void OnUnitIconClick_03()
	{
		OnIconClick(2);
	}
	
	// 左から4番目のユニット（カードデータが存在していてかつ、空欄ではない場合）を押した場合
	public void OnUnitIconClick_04()
	{
		OnIconClick(3);
	}
	
	// 左から5番目のユニット（カードデータが存在していてかつ、空欄ではない場合）を押した場合
	public void OnUnitIconClick_05()
	{
		OnIconClick(4);
	}

	// ユニットアイコン長押し
	public void OnUnitIconLongPress(UnitIcon icon)
	{
		// Icons without a unit ignore long presses; otherwise the unit is focused and the simple
		// unit view opens with this page's moniker.
		if (null == icon.UnitData) {
			return;
		}
		MenuGameData.GetInstance().FocusUnitID = icon.UnitData.id;

		_MyRoomTop.OnTroopsUnitSimpleViewClick(_ThisMoniker);
	}

	// ユニット一覧のアイコンを押した場合
	public void OnContentIconClick(UnitListContent sender)
	{
		print("OnContentIconClick : " + sender.Index);

		// The row index points into PickupUnitIDs, which CreateUnitList builds.
		Unit unit = Player.SearchUnit(MenuGameData.GetInstance().PickupUnitIDs[sender.Index]);
		MstUnit.Param param = MstUnit.instance.Search(unit.mst_id);
		
		MenuGameData.GetInstance().FocusUnitID = unit.id;
		
		_MyRoomTop.OnTroopsUnitSimpleViewClick(_ThisMoniker);

	}

	// ユニット一覧の「選択」を押した場合
	public void OnContentSelectClick(UnitListContent sender)
	{
		print("OnContentSelectClick : " + sender.Index);

		long unitID = MenuGameData.GetInstance().PickupUnitIDs[sender.Index];
		Unit unit = Player.SearchUnit(unitID);
		MstUnit.Param param = MstUnit.instance.Search(unit.mst_id);


		// 選択しているユニットかチェック
		int index = IsCheckPartyAfterEntry(unit.id);
		// Selecting acts as a toggle: a unit already in the party is removed from its slot.
		if(0 <= index)
		{
			Debug.Log("Remove index=" + index);
			_PartyUnitID[index] = 0;
			
			_CameraListView.ContentUpdate();
			
			UnitIconUpdate_WorkPartySelect(_PartyUnitID);
			return;
		}

		// 空いているインデックスを検索
		index = IsUnitPartyEntry();
		// Otherwise the unit goes into the first free slot; when all five are taken, nothing
		// changes.
		if(0 > index)
		{
			Debug.Log("Entry Limit");
			return;
		}

		Debug.Log("Entry index="+index);
		_PartyUnitID[index] = unit.id;
		
		_CameraListView.ContentUpdate();
		
		UnitIconUpdate_WorkPartySelect(_PartyUnitID);
	}
	
}
