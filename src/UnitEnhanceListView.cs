/*
 * Builds the page where the player picks enhancement materials for the base unit named by
 * MenuGameData.BaseUnitID, from three lists: units, billets and equipment. BeginPageIn reads the
 * shared MenuGameData singleton and the saved GameOption sort settings, then builds and sizes the
 * lists, places the three camera list views side by side and fills the top panel with the exp
 * gauge and the price. Each frame, Update slides the lists with a spring toward the one chosen in
 * MenuGameData.TroopsEnhanceSelect. Taps and bulk selection change the selection sets held in
 * MenuGameData, and each change is followed by RecalcInformationView. Sort panel callbacks rebuild
 * the lists and save the sort choice, and OnUnitEnhanceConf hands the chosen materials to
 * MenuGameData and MyRoomTop.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitEnhanceListView : SubPageContent
{
	[SerializeField]
    private MyRoomTop _MyRoomTop;

    [SerializeField]
    private MenuBackgroundController _MenuBackground;

    [SerializeField]
    private GameObject _UnitsUIRoot;

    [SerializeField]
    private CameraListView _UnitsCameraListView;

    [SerializeField]
    private GameObject _BilletsUIRoot;

    [SerializeField]
    private CameraListView _BilletsCameraListView;

    [SerializeField]
    private GameObject _EquipmentsUIRoot;

    [SerializeField]
    private CameraListView _EquipmentsCameraListView;

    [SerializeField]
    private SortOrderController _SortOrderController;
    [SerializeField]
    private GameObject _SortButtonCover;

	/// <summary>
	/// 上部情報表示のプレハブ
	/// </summary>
	[SerializeField]
	private GameObject _PanelPrefab;

	/// <summary>
	/// 上部情報表示生成位置
	/// </summary>
	[SerializeField]
	private GameObject _PanelAnchor;

	/// <summary>
	/// 上部情報表示
	/// </summary>
	private GameObject _PanelInstance;

	/// <summary>
	/// 上部情報表示のスクリプト
	/// </summary>
	private EnhanceViewPanel _Panel;

	/// <summary>
	/// 強化サンプルのプレファブ
	/// </summary>
	[SerializeField]
	private GameObject _ContentPrefab;

	/// <summary>
	/// 強化サンプルの親
	/// </summary>
	[SerializeField]
	private GameObject _ContentAnchor;

	/// <summary>
	/// 選択コントロールボタン。
	/// </summary>
    [SerializeField]
    private UIButton _BulkSelection;

    [SerializeField]
    private UISprite _BulkSelectSprite;

    [SerializeField]
    private UILabel _BulkSelectLabel;

    /// <summary>
    /// リスト選択コントロールバルーン。
    /// </summary>
    [SerializeField]
    private AutoBallooon _Balloon;

    /// <summary>
    /// リスト選択件数表示バルーン。
    /// </summary>
    [SerializeField]
    private AutoBallooon _NowSelectCountBalloon;
    /// <summary>
    /// Total selection count as of the last select tap. The count balloon is re-initialised only
    /// when a new total differs from this value. Nothing shown here resets it, including page exit.
    /// </summary>
    private int _Old_Count;

    /// <summary>
    /// List mode seen on the previous frame. Update compares it with
    /// MenuGameData.TroopsEnhanceSelect to detect a switch between lists.
    /// </summary>
    private TroopsEnhanceListMode _TroopsEnhanceListModeNow;

	/// <summary>
	/// Set in BeginPageIn and passed to MyRoomTop by the icon tap handlers, so those handlers need
	/// BeginPageIn to have run first.
	/// </summary>
	private WinMoniker _ThisMoniker;
    /// <summary>
    /// One spring drives the horizontal slide for all three list modes. Start sets its constants,
    /// and Update resets it whenever it reports Snapped before stepping toward a new target.
    /// </summary>
    private PositionSpring m_PageSpring = new PositionSpring();

	/// <summary>
	/// 個の情報表示スクリプトのインスタンス
	/// </summary>
	private GameObject _ContentInstance;

    //コンテンツ選択制御
    private BulkSelection _BulkSelectionID;
    /// <summary>
    /// Order panels are stored when sorting is entered. The callbacks can then read them, including
    /// when a dialog calls the callback later by name.
    /// </summary>
    private UnitListOrderPanel _UnitListOrderPanel;
    private EquipListOrderPanel _EquipListOrderPanel;

    /// <summary>
    /// Field defaults only. BeginPageIn overwrites the equipment settings every time.
    /// </summary>
    private SortMaskEquip _SortMaskEquip = SortMaskEquip.DefaultALL;
    private SortOrder _SortEquipOrder = SortOrder.Desc;
    private SortType _SortEquipType = SortType.Rarity;

    /// <summary>
    /// The unit sort settings are loaded from GameOption only in the non-LimitBreak, non-Evolution
    /// branch of BeginPageIn. In those two modes they keep their defaults or whatever a previous
    /// visit left.
    /// </summary>
    private SortMaskUnit _SortMaskUnit = SortMaskUnit.DefaultALL;
    private SortOrder _SortUnitOrder = SortOrder.Desc;
    private SortType _SortUnitType = SortType.Rarity;
    

    /// <summary>
    /// ページ開始時に呼ばれるコールバック
    /// </summary>
	public override void BeginPageIn(WinMoniker thisMoniker)
    {
		// Stored for the tap handlers, which pass it on to MyRoomTop.
		_ThisMoniker = thisMoniker;

        MenuGameData.GetInstance().SimpleViewPage = false;
		// Snapshot of the mode, so that Update does not treat the first frame as a mode switch and
		// reset the bulk button a second time.
		_TroopsEnhanceListModeNow = MenuGameData.GetInstance().TroopsEnhanceSelect;

		// BeginPageOut destroys this instance. A destroyed Unity object compares equal to null, so
		// the panel is rebuilt on the next page entry.
		if (_PanelInstance == null)
		{
			_PanelInstance = Util.Instantiate(_PanelPrefab, _PanelAnchor.transform);
			_Panel = _PanelInstance.GetComponent<EnhanceViewPanel>();
			_Panel.SetViewMode(EnhanceViewPanel.ViewMode.Enhance);
		}


        // The result is dereferenced below without a check, so BaseUnitID must name a unit that
        // Player can find.
        Unit baseUnit = Player.SearchUnit(MenuGameData.GetInstance().BaseUnitID);

        //限界突破
        if (MenuGameData.GetInstance().CompositionSelect == MenuGameData.CompositionSelectType.LimitBreak)
        {            
            Debug.Log("LimitBreak");
            MenuGameData.GetInstance().InitUnitAndBilletList(new long[] { baseUnit.mst_id }, new long[] { MenuGameData.GetInstance().BaseUnitID });

        }
        else if (MenuGameData.GetInstance().CompositionSelect == MenuGameData.CompositionSelectType.Evolution)
        {
            // Evolution leaves the unit and billet lists exactly as MenuGameData already holds
            // them.
            Debug.Log("Evolution");
        }
        else
        {
            Debug.Log("その他");

            _SortUnitOrder = (SortOrder)GameOptionManager.GetGameOption().GetSortOrder(GameOption.SortMenuType.UnitEnhanceUnit);
            _SortUnitType = (SortType)GameOptionManager.GetGameOption().GetSortType(GameOption.SortMenuType.UnitEnhanceUnit);
            _SortMaskUnit = (SortMaskUnit)GameOptionManager.GetGameOption().GetSortMask(GameOption.SortMenuType.UnitEnhanceUnit);
            
            GameOption option = GameOptionManager.GetGameOption();
            // The sort button cover is shown exactly when GameOption.CheckSortMask accepts the
            // mask. OnChangeTroopsSelectMode and both sort callbacks apply the same rule.
            if (option.CheckSortMask(_SortMaskUnit))
            {
                _SortButtonCover.SetActive(true);
            }
            else
            {
                _SortButtonCover.SetActive(false);
            }


            // The base unit ID goes in as the extra ID array, the same way the unit sort callback
            // calls it.
            MenuGameData.GetInstance().UnitAndBilletListSort(_SortUnitOrder, _SortUnitType, _SortMaskUnit, new long[] { MenuGameData.GetInstance().BaseUnitID });
        }        
        
        // The lists sit 640 units apart horizontally: units, billets, then equipment. The active
        // one is placed at x = 0, and Update later keeps this spacing. If the mode matches none of
        // the three branches, nothing is repositioned.
        if (MenuGameData.GetInstance().TroopsEnhanceSelect == TroopsEnhanceListMode.Units)
        {
            Debug.Log("ユニットのリスト");
            _UnitsCameraListView.transform.localPosition = new Vector3(0f, 0f, 0f);
            _BilletsCameraListView.transform.localPosition = new Vector3(640f, 0f, 0f);

            _UnitsUIRoot.SetActive(true);
            _UnitsCameraListView.gameObject.SetActive(true);
            _BilletsUIRoot.SetActive(false);
            _BilletsCameraListView.gameObject.SetActive(false);
        }
        else if (MenuGameData.GetInstance().TroopsEnhanceSelect == TroopsEnhanceListMode.Billets)
        {
            Debug.Log("宿舎のリスト");
            _UnitsCameraListView.transform.localPosition = new Vector3(-640f, 0f, 0f);
            _BilletsCameraListView.transform.localPosition = new Vector3(0f, 0f, 0f);

            _UnitsUIRoot.SetActive(false);
            _UnitsCameraListView.gameObject.SetActive(false);
            _BilletsUIRoot.SetActive(true);
            _BilletsCameraListView.gameObject.SetActive(true);
        }
        else if (MenuGameData.GetInstance().TroopsEnhanceSelect == TroopsEnhanceListMode.Equipments)
        {
            Debug.Log("装備のリスト");
            // The equipment list is the only one moved in this branch. In the units and billets
            // branches it keeps its previous position until Update moves it.
            _UnitsCameraListView.transform.localPosition = new Vector3(-1280f, 0f, 0f);
            _BilletsCameraListView.transform.localPosition = new Vector3(-640f, 0f, 0f);
            _EquipmentsCameraListView.transform.localPosition = new Vector3(0f, 0f, 0f);

            _UnitsUIRoot.SetActive(false);
            _UnitsCameraListView.gameObject.SetActive(false);
            _BilletsUIRoot.SetActive(false);
            _BilletsCameraListView.gameObject.SetActive(false);
            _EquipmentsUIRoot.gameObject.SetActive(true);
            _EquipmentsCameraListView.gameObject.SetActive(true);
        }

        // Scroll areas are sized from the counts that the sort or list setup above just produced,
        // so these calls must follow it.
        _UnitsCameraListView.ResetScrollArea(MenuGameData.GetInstance().UnitIDs.Count);
        _BilletsCameraListView.ResetScrollArea(MenuGameData.GetInstance().BilletIDs.Count);

        //装備リスト作成
        MenuGameData.GetInstance().InitEquipmentList(null);

        //デフォルトソート
        if (GameOptionManager.GetGameOption() == null)
        {
            _SortMaskEquip = SortMaskEquip.DefaultALL;
            _SortEquipOrder = SortOrder.Asc;
            _SortEquipType = SortType.Rarity;
        }
        else
        {
            _SortMaskEquip = (SortMaskEquip)GameOptionManager.GetGameOption().GetSortMask(GameOption.SortMenuType.UnitEnhanceEquip);
            _SortEquipOrder = (SortOrder)GameOptionManager.GetGameOption().GetSortOrder(GameOption.SortMenuType.UnitEnhanceEquip);
            _SortEquipType = (SortType)GameOptionManager.GetGameOption().GetSortType(GameOption.SortMenuType.UnitEnhanceEquip);
        }

        // The equipment list must be built before its scroll area is sized, because the next line
        // reads EquipmentListItems.Length.
        EquipmentOrderManager.InitAllEquipmentList(_SortMaskEquip, _SortEquipOrder, _SortEquipType, false);
        _EquipmentsCameraListView.ResetScrollArea(MenuGameData.GetInstance().EquipmentListItems.Length);
      
		if (_ContentInstance == null)
		{
			_ContentInstance = Util.Instantiate(_ContentPrefab, _ContentAnchor.transform);
		}
		// Shows the base unit in the content area, passing this page's GameObject along with the
		// unit ID.
		_ContentInstance.GetComponent<UnitEmphaticContent>().OpenEmphaticUnitContent(this.gameObject,baseUnit.id, true);

        // Resets the bulk button without a balloon. RecalcInformationView then prices whatever
        // selections MenuGameData still holds.
        ChangeSelection(BulkSelection.Rare1, false);
        RecalcInformationView();

        //強化後のレベルの最大レベルを求める。
		int maxLevelSetAfter = UnitManager.GetMaxLevel(baseUnit);

        // At or past the maximum level, the gauge is emptied and the remaining exp shows 0.
        if (maxLevelSetAfter <= baseUnit.level)
        {
            _Panel.NextExp.text = "0";
			_Panel.ExpBar.SetGaugeParam(0, 0, true);
        }
        else if (MstUnitLevelExp.instance.list.Count >= baseUnit.level + 1)
        {
            //レベル1から次のレベルまでに必要な経験値
			int thisLevelExp = baseUnit.exp - MstUnitLevelExp.instance.Search(baseUnit.level).exp;
            //現在のレベルから次のレベルまで戦闘なるために必要なEXP(現在の表示に使う)
			int nextNeedExp = MstUnitLevelExp.instance.Search(baseUnit.level + 1).exp - MstUnitLevelExp.instance.Search(baseUnit.level).exp;

            // The before and after values both start from the current unit. As written,
            // afterPercent equals beforePercent and the level-difference term is 0.
            int beforeUnit_exp = baseUnit.exp;
			int beforeUnit_level = baseUnit.level;

            int afterUnit_exp = baseUnit.exp;
			int afterUnit_level = baseUnit.level;

            //強化の次までに必要な経験値、素材で得る経験値による増分を追加するように再計算
            int openNextNeedExp = nextNeedExp - thisLevelExp;

            print("thisLevelExp : " + thisLevelExp);
            print("nextNeedExp : " + nextNeedExp);
            print("beforeUnit_exp : " + beforeUnit_exp);
            print("beforeUnit_level : " + beforeUnit_level);
            print("afterUnit_exp : " + afterUnit_exp);
            print("afterUnit_level : " + afterUnit_level);

            //% で計算して起きたほうがクライアント受け渡しに正確な値が得られでそう。
            int beforePercent = UnitManager.GetSurplusExpPercent(beforeUnit_exp, beforeUnit_level);
            int afterPercent = UnitManager.GetSurplusExpPercent(afterUnit_exp, afterUnit_level);

            // The gauge end value adds 100 for each level gained. For example, one level up
            // landing at 40% gives 140.
            _Panel.ExpBar.SetGaugeParam(beforePercent, afterPercent + (afterUnit_level - beforeUnit_level) * 100, true);
            _Panel.NextExp.text = openNextNeedExp.ToString();
        }
        // The count balloon starts hidden. Because _Old_Count is kept, it reappears only after a
        // tap changes the total from the last recorded value.
        _NowSelectCountBalloon.gameObject.SetActive(false);


    }

    public override void EndPageIn(WinMoniker thisMoniker) { }

    /// <summary>
    /// ページ終了し始めたときに呼ばれるコールバック
    /// </summary>
    public override void BeginPageOut(WinMoniker thisMoniker)
    {
        // サーバのデータと同期を取る
        MenuGameData.GetInstance().SyncPlayerData();

		if (_PanelInstance != null)
		{
			Destroy(_PanelInstance);
		}
		if (_ContentInstance != null)
		{
			Destroy(_ContentInstance);
		}
    }

    public override void EndPageOut(WinMoniker thisMoniker)
    {
        // Each of the three lists has its scroll area and stock deleted and is hidden. The next
        // BeginPageIn rebuilds the scroll areas.
        _UnitsCameraListView.DeleteScrollArea();
        _UnitsCameraListView.DeleteStock();
        _UnitsUIRoot.SetActive(false);
        _UnitsCameraListView.gameObject.SetActive(false);

        _BilletsCameraListView.DeleteScrollArea();
        _BilletsCameraListView.DeleteStock();
        _BilletsUIRoot.SetActive(false);
        _BilletsCameraListView.gameObject.SetActive(false);

        _EquipmentsCameraListView.DeleteScrollArea();
        _EquipmentsCameraListView.DeleteStock();
        _EquipmentsUIRoot.SetActive(false);
        _EquipmentsCameraListView.gameObject.SetActive(false);

        _Balloon.gameObject.SetActive(false);
    }

    /// <summary>
    /// 合成対象ユニットのIDリストを返す。
    /// </summary>
    private List<long> GetEnhanceMaterialUnitIDs()
    {
        // Unit and billet selections are merged into one list, and the base unit's own ID is
        // dropped so it cannot be its own material. For example, selections {7, 12} and {12, 40}
        // with base 12 give [7, 40]. An ID selected in both sets that is not the base unit appears
        // twice.
        Unit baseUnit = Player.SearchUnit(MenuGameData.GetInstance().BaseUnitID);
        List<long> unitIDs = new List<long>(MenuGameData.GetInstance().SelectionUnits.Selects());
        unitIDs.AddRange(new List<long>(MenuGameData.GetInstance().SelectionBillets.Selects()));

        List<long> list = new List<long>();
        foreach (var unitID in unitIDs)
        {
            if (unitID != baseUnit.id)
            {
                list.Add(unitID);
            }
        }
        return list;
    }

    /// <summary>
    /// 合成対象装備のリストを返す。
    /// </summary>
    private List<EquipmentListItem> GetEnhanceMaterialEquipments()
    {
        // Each item carries exactly one nonzero ID: weapons first as (id, 0), then cloths as (0,
        // id).
        List<EquipmentListItem> list = new List<EquipmentListItem>();
        foreach (var weaponID in MenuGameData.GetInstance().SelectionWeapons.Selects())
        {
            list.Add(new EquipmentListItem(weaponID, 0));
        }
        foreach (var clothID in MenuGameData.GetInstance().SelectionCloths.Selects())
        {
            list.Add(new EquipmentListItem(0, clothID));
        }
        return list;
    }

    /// <summary>
    /// 上部情報を再計算し、表示する。
    /// </summary>
    private void RecalcInformationView()
    {
        Unit baseUnit = Player.SearchUnit(MenuGameData.GetInstance().BaseUnitID);

        MstUnit.Param mstM = MstUnit.instance.Search(baseUnit.mst_id);
        

        
        Debug.LogWarning("Rarity=" + mstM.rarity + " | defaultZec=" + Player.user.coeficent_default_zec + " | level=" + baseUnit.level + " | settingZec=" + Player.user.coeficent_setting_zec);
        //巨大能力強化に必要な提督ゼクセル
        //デフォルトZ設定値＊基礎値(レアリティ*現在レベル)＊現在レベル・レアリティ依存値＊素材ユニットの基礎値
        //現在レベルは合成のゼクセルを求めるときのみ使用するValue
        int normalEnhanceZecCoefficent = mstM.rarity * baseUnit.level * Player.user.coeficent_setting_zec;
        // Each call rebuilds its list from the current selections, so the price always follows the
        // latest selection state.
        int beforeEnhanceUnitZec = normalEnhanceZecCoefficent * GetEnhanceMaterialUnitIDs().Count;
        int beforeEnhanceEquipZec = normalEnhanceZecCoefficent * GetEnhanceMaterialEquipments().Count;
        _Panel.PriceLabel.text = (beforeEnhanceUnitZec + beforeEnhanceEquipZec).ToString();

    }

	void Start()
    {
		// Spring constants for the list slide. They are set once, before the first Update.
		m_PageSpring.SetKV(32.0f, 16.0f, 0.0f, 5.0f);
	}

    // Update is called once per frame
    void Update()
    {
        // The units list's x is the reference position. Billets sit at +640 and equipment at +1280
        // from it, and the targets for units, billets and equipment are 0, -640 and -1280.
        Vector3 cameraPosition = _UnitsCameraListView.transform.localPosition;

        // The sort controller defaults to the unit sort every frame. Only the equipment branch
        // overrides it.
        _SortOrderController._SelectWindow = 0;
        _SortOrderController._SortMenuType = GameOption.SortMenuType.UnitEnhanceUnit;

        if (MenuGameData.GetInstance().TroopsEnhanceSelect == TroopsEnhanceListMode.Units)
        {
            // The comparison is exact, so the slide continues until the spring returns exactly the
            // target x.
            if (cameraPosition.x != 0f)
            {
                _UnitsUIRoot.SetActive(true);
                _UnitsCameraListView.gameObject.SetActive(true);

                if (m_PageSpring.Snapped) m_PageSpring.Reset();
                // The units list moves first and the others follow at fixed offsets. For example,
                // in billets mode, with units at -640, billets land at 0.
                cameraPosition.x = m_PageSpring.Update(0f, cameraPosition.x, Time.deltaTime, false);

                _UnitsCameraListView.transform.localPosition = cameraPosition;
                cameraPosition.x = cameraPosition.x + 640f;
                _BilletsCameraListView.transform.localPosition = cameraPosition;
                cameraPosition.x = cameraPosition.x + 640f;

                if (_EquipmentsCameraListView != null)
                {
                    _EquipmentsCameraListView.transform.localPosition = cameraPosition;
                }
            }
            else
            {
                // Once the units list is in place, the other lists are hidden. While it is still
                // moving, the units list is kept visible.
                _BilletsUIRoot.SetActive(false);
                _BilletsCameraListView.gameObject.SetActive(false);

                if (_EquipmentsUIRoot != null)
                {
                    _EquipmentsUIRoot.SetActive(false);
                }
                if (_EquipmentsCameraListView != null)
                {
                    _EquipmentsCameraListView.gameObject.SetActive(false);
                }
            }
        }
        else if (MenuGameData.GetInstance().TroopsEnhanceSelect == TroopsEnhanceListMode.Billets)
        {
            if (cameraPosition.x != -640f)
            {
                _BilletsUIRoot.SetActive(true);
                _BilletsCameraListView.gameObject.SetActive(true);

                if (m_PageSpring.Snapped) m_PageSpring.Reset();
                cameraPosition.x = m_PageSpring.Update(-640f, cameraPosition.x, Time.deltaTime, false);

                // In billets mode only the units and billets lists are moved during the slide, and
                // the equipment list stays where it was.
                _UnitsCameraListView.transform.localPosition = cameraPosition;
                cameraPosition.x = cameraPosition.x + 640f;
                _BilletsCameraListView.transform.localPosition = cameraPosition;
            }
            else
            {
                _UnitsUIRoot.SetActive(false);
                _UnitsCameraListView.gameObject.SetActive(false);

                if (_EquipmentsUIRoot != null)
                {
                    _EquipmentsUIRoot.SetActive(false);
                }
                if (_EquipmentsCameraListView != null)
                {
                    _EquipmentsCameraListView.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // Equipment mode points the sort controller at the equipment sort. The value 2 is the
            // window index used for it.
            _SortOrderController._SelectWindow = 2;
            _SortOrderController._SortMenuType = GameOption.SortMenuType.UnitEnhanceEquip;

            if (cameraPosition.x != -1280f)
            {
                _EquipmentsUIRoot.SetActive(true);
                _EquipmentsCameraListView.gameObject.SetActive(true);

                if (m_PageSpring.Snapped) m_PageSpring.Reset();
                cameraPosition.x = m_PageSpring.Update(-1280f, cameraPosition.x, Time.deltaTime, false);

                _UnitsCameraListView.transform.localPosition = cameraPosition;
                cameraPosition.x = cameraPosition.x + 640f;
                _BilletsCameraListView.transform.localPosition = cameraPosition;
                cameraPosition.x = cameraPosition.x + 640f;
                _EquipmentsCameraListView.transform.localPosition = cameraPosition;
            }
            else
            {
                _UnitsUIRoot.SetActive(false);
                _UnitsCameraListView.gameObject.SetActive(false);
                _BilletsUIRoot.SetActive(false);
                _BilletsCameraListView.gameObject.SetActive(false);
            }

        }

		// 宿舎とユニットの切り替わりを記憶
		if (_TroopsEnhanceListModeNow != MenuGameData.GetInstance().TroopsEnhanceSelect)
		{
            ChangeSelection(BulkSelection.Rare1,false);
			_TroopsEnhanceListModeNow = MenuGameData.GetInstance().TroopsEnhanceSelect;
		}
	}

	/// <summary>
	/// 強化決定ボタンをタップ。
	/// </summary>
	public void OnUnitEnhanceConf()
    {
        List<long> unitIDs = GetEnhanceMaterialUnitIDs();
        List<EquipmentListItem> equips = GetEnhanceMaterialEquipments();
        // At least one unit, billet or equipment material is required. Otherwise an error dialog
        // opens and nothing is passed on.
        if (unitIDs.Count == 0 && equips.Count == 0)
        {
            //エラー表示
            MessageDialogSimple.OpenOK("エラー", "合成対象が選択されていません。", 0.15f, null, string.Empty);
        }
        else
        {
            // The material lists are stored in MenuGameData before MyRoomTop moves on, so the next
            // screen can read them.
            MenuGameData.GetInstance().InitEnhanceMaterialList(unitIDs, equips);
            _MyRoomTop.OnTroopsUnitEnhanceConf();
        }
	}

	/// <summary>
	/// 限界突破モードへの切り替え。
	/// </summary>
	private void OnUnitLimitBreakClick(UnitBaseContent sender)
	{
		// Unit and billet selections are cleared before the switch to limit break. Weapon and
		// cloth selections are left unchanged.
		MenuGameData.GetInstance().SelectionUnits.ClearSelects();
		MenuGameData.GetInstance().SelectionBillets.ClearSelects();

        _MyRoomTop.OnTroopsUnitLimitBreakViewClick();
	}

    /// <summary>
    /// アイコンをタップ。
    /// </summary>
    private void OnContentIconClick(UnitEmphaticContent sender)
    {       
        // The focused unit is written to MenuGameData before the simple view opens.
        MenuGameData.GetInstance().FocusUnitID = sender.UnitID;
        _ThisMoniker.DebugLog();
        _MyRoomTop.OnTroopsUnitSimpleViewClick(_ThisMoniker);               
    }

    private void OnContentIconClick(UnitListContent sender)
    {
        // Taps from content owned by another list view are ignored. Index is a position in
        // UnitIDs.
        if (sender.Owner == _UnitsCameraListView)
        {
            MenuGameData.GetInstance().FocusUnitID = MenuGameData.GetInstance().UnitIDs[sender.Index];
            _ThisMoniker.DebugLog();
            _MyRoomTop.OnTroopsUnitSimpleViewClick(_ThisMoniker);
        }
    }

    private void OnContentIconClick(BilletListContent sender)
    {
        if (sender.Owner == _BilletsCameraListView)
        {
            // Same as the unit overload, but indexes BilletIDs.
            MenuGameData.GetInstance().FocusUnitID = MenuGameData.GetInstance().BilletIDs[sender.Index];
            _ThisMoniker.DebugLog();
            _MyRoomTop.OnTroopsUnitSimpleViewClick(_ThisMoniker);
        }
    }

    /// <summary>
    /// アイコンをタップ。
    /// </summary>
    private void OnContentIconClick(UnitEnhanceEquipmentListContent sender)
    {
        EquipmentListItem equipmentItem = sender.GetContentItem();
        // A positive weapon ID takes priority. The other focus ID is zeroed so only one piece of
        // equipment is focused.
        if (equipmentItem.weaponID > 0)
        {
            MenuGameData.GetInstance().ForcusWeaponID = equipmentItem.weaponID;
            MenuGameData.GetInstance().ForcusClothID = 0;
        }
        else
        {
            MenuGameData.GetInstance().ForcusWeaponID = 0;
            MenuGameData.GetInstance().ForcusClothID = equipmentItem.clothID;
        }

        _MyRoomTop.OnTroopsEquipmentSimpleViewClick(_ThisMoniker);
    }

	/// <summary>
	/// 強化素材ユニットの選択アイコンをタップ。
	/// </summary>
	private void OnContentSelectClick(UnitListContent sender)
	{
        // Only content owned by the units or billets list toggles its check box and reprices.
        // Other owners fall through to the count update only.
        if (sender.Owner == _UnitsCameraListView)
        {
            sender.ChangeCheckBox();

            //上部情報の再計算とUI表示
            RecalcInformationView();
        }
        else if (sender.Owner == _BilletsCameraListView)
        {
            sender.ChangeCheckBox();

            //上部情報の再計算とUI表示
            RecalcInformationView();
        }

        if (MenuGameData.GetInstance() != null)
        {
            // The total covers all four selection sets, not only the list that was tapped.
            int count = 0;
            count += MenuGameData.GetInstance().SelectionUnits.Count;
            count += MenuGameData.GetInstance().SelectionBillets.Count;
            count += MenuGameData.GetInstance().SelectionWeapons.Count;
            count += MenuGameData.GetInstance().SelectionCloths.Count;
            if (_Old_Count != count)
            {
                // When the total drops to 0, it is recorded but the balloon is not re-initialised
                // or hidden.
                if (count > 0)
                {
                    string message = count + "件選択中";
                    _NowSelectCountBalloon.Init(message);
                }
                _Old_Count = count;
            }
        }
	}

    /// <summary>
    /// 強化素材装備の選択アイコンをタップ。
    /// </summary>
    private void OnContentSelectClick(UnitEnhanceEquipmentListContent sender)
    {
        // Equipment taps count only when they come from the equipment list view. The same total
        // and balloon rule as the unit overload follows.
        if (sender.Owner == _EquipmentsCameraListView)
        {
            sender.ChangeCheckBox();

            //上部情報の再計算とUI表示
            RecalcInformationView();
        }

        if (MenuGameData.GetInstance() != null)
        {
            int count = 0;
            count += MenuGameData.GetInstance().SelectionUnits.Count;
            count += MenuGameData.GetInstance().SelectionBillets.Count;
            count += MenuGameData.GetInstance().SelectionWeapons.Count;
            count += MenuGameData.GetInstance().SelectionCloths.Count;
            if (_Old_Count != count)
            {
                if (count > 0)
                {
                    string message = count + "件選択中";
                    _NowSelectCountBalloon.Init(message);
                }
                _Old_Count = count;
            }
        }


	}

	/// <summary>
	/// 強化可能な素材選択リストを「提督」「ユニット」「装備」の間で切り替える。
	/// </summary>
	public void OnChangeTroopsSelectMode()
    {
        Debug.Log("OnChangeTroopsSelectMode : " + MenuGameData.GetInstance().TroopsEnhanceSelect);

        GameOption option = GameOptionManager.GetGameOption();

        // The cover is hidden first, then shown if the sort mask of the newly chosen list passes
        // CheckSortMask. Units and billets share the unit mask.
        _SortButtonCover.SetActive(false);
        switch (MenuGameData.GetInstance().TroopsEnhanceSelect)
        {
            case TroopsEnhanceListMode.Units:
            case TroopsEnhanceListMode.Billets:
                if (option.CheckSortMask(_SortMaskUnit))
                {
                    _SortButtonCover.SetActive(true);
                }
                break;
            case TroopsEnhanceListMode.Equipments:
                if (option.CheckSortMask(_SortMaskEquip))
                {
                    _SortButtonCover.SetActive(true);
                }
                break;
        }
    }

    /// <summary>
    /// 戻るボタンが押された時の処理（キャラ強化トップ画面へ戻る）
    /// </summary>
    public void OnBackButtonClick()
    {
        MenuGameData.GetInstance().PrevMoniker.DebugLog();

        // Where the back button leads depends on the previous moniker. For any other screen, the
        // base unit becomes the focus before the detail view opens.
        if (MenuGameData.GetInstance().PrevMoniker.IsEqual(MonikerIndex.Troops, (int)TroopsMenu.SpSkill))
        {
            _MyRoomTop.OnTroopsBuildupUnitsListClick();
        }
        else
        {
            MenuGameData.GetInstance().FocusUnitID = MenuGameData.GetInstance().BaseUnitID;
            _MyRoomTop.OnTroopsUnitDetailViewClick();
        }
    }

    #region 並び替えコールバック処理（装備用）
    //装備用の並び替え処理記述
    //並び替え結果が空でないかを確認し、空ならメッセージを表示してその後OnEnterOrderPanel_EquipListOrder_CallBack()へ行く
    private void OnEnterOrderPanel(EquipListOrderPanel order)
    {
        Debug.Log("UnitEnhanceListView:OnEnterOrderPanel:EquipListOrderPanel");

        // Stored so the callback can reach the panel when the dialog invokes it later.
        _EquipListOrderPanel = order;

        SortMaskEquip sortMask = order.GetMask();
        SortOrder sortOrder = order.GetSortOrder();
        SortType sortType = order.GetSortType();

        // A test list built with the new settings. An empty result opens a dialog first instead of
        // applying the settings right away.
        List<EquipmentListItem> checkEquipmentList = EquipmentOrderManager.CreateAllEquipmentList(sortMask, sortOrder, sortType);
        if (checkEquipmentList.Count == 0)
        {
            //メッセージ内容取得
            int messageNum = 10026;//現在「アイテムがありません。条件を変えてください。」
            string sendEquipTitle = MstMessage.instance.Search(messageNum).title; //リスト取得
            string sendEquipMessage = MstMessage.instance.Search(messageNum).message;//リスト取得

            // The callback is passed by its method name as a string, so renaming
            // OnEnterOrderPanel_EquipListOrder_CallBack would break this call without a compile
            // error.
            MessageDialogSimple.instance.BeginOpen(sendEquipTitle, sendEquipMessage, 0.25f, base.gameObject, "OnEnterOrderPanel_EquipListOrder_CallBack", string.Empty);
        }
        else
        {
            OnEnterOrderPanel_EquipListOrder_CallBack();
        }

    }


    private void OnEnterOrderPanel_EquipListOrder_CallBack()
    {
        EquipListOrderPanel order = _EquipListOrderPanel;

        // If the equipment list is not active, the callback returns: the sort is neither applied
        // nor saved, and the panel stays open.
        if (!_EquipmentsCameraListView.isActiveAndEnabled) return;

        GameOption option = GameOptionManager.GetGameOption();
        if (option.CheckSortMask(order.GetMask()))
        {
            _SortButtonCover.SetActive(true);
        }
        else
        {
            _SortButtonCover.SetActive(false);
        }

        _SortMaskEquip = order.GetMask();
        _SortEquipOrder = order.GetSortOrder();
        _SortEquipType = order.GetSortType();

        Debug.Log("***** SetOrder  Order:" + order.GetSortOrder() + " Type:" + order.GetSortType() + " mask:" + order.GetMask());

        // The equipment list is rebuilt before ResetList, because ResetList sizes the scroll area
        // from EquipmentListItems.Length.
        EquipmentOrderManager.InitAllEquipmentList(order.GetMask(), order.GetSortOrder(), order.GetSortType(), false);

        // Passing false resizes the scroll areas without clearing the current selections.
        ResetList(false);

        Debug.Log("_EquipmentsCameraListView");
        _EquipmentsCameraListView.ContentUpdate(); _EquipmentsCameraListView.draggableCamera.OnScrollBar();

        //ソート項目をPlayerPref
        GameOptionManager.GetGameOption().SetSortMenuData(GameOption.SortMenuType.UnitEnhanceEquip, (int)_SortMaskEquip, (int)_SortEquipOrder, (int)_SortEquipType);

        //Order閉じる
        order.ClosePanel();
    }

    #endregion

    #region 並び替えコールバック処理（ユニット・宿舎用）
    //ユニット用の並び替え処理記述
    //OnEnterOrderPanel でリストチェックを行い、ない場合はメッセージを表示してからコールバックへ進む。
    private void OnEnterOrderPanel(UnitListOrderPanel order)
    {
        Debug.Log("UnitEnhanceListView:OnEnterOrderPanel:UnitListOrderPanel");

        _UnitListOrderPanel = order;

        SortMaskUnit sortMask = order.GetMask();
        SortOrder sortOrder = order.GetSortOrder();
        SortType sortType = order.GetSortType();

        List<Unit> checkUnitList = UnitListOrderManager.CreateUnits(sortMask, sortOrder, sortType);
        if (checkUnitList.Count == 0)
        {
            //メッセージ内容取得
            int messageNum = 10026;//現在「アイテムがありません。条件を変えてください。」
            string sendEquipTitle = MstMessage.instance.Search(messageNum).title;
            string sendEquipMessage = MstMessage.instance.Search(messageNum).message;

            // As with the equipment dialog, the callback is found by its name string and must keep
            // that name.
            MessageDialogSimple.instance.BeginOpen(sendEquipTitle, sendEquipMessage, 0.25f, base.gameObject, "OnEnterOrderPanel_UnitListOrder_CallBack", string.Empty);
        }
        else
        {
            OnEnterOrderPanel_UnitListOrder_CallBack();
        }


    }

    private void OnEnterOrderPanel_UnitListOrder_CallBack()
    {
        UnitListOrderPanel order = _UnitListOrderPanel;

        GameOption option = GameOptionManager.GetGameOption();
        if (option.CheckSortMask(order.GetMask()))
        {
            _SortButtonCover.SetActive(true);
        }
        else
        {
            _SortButtonCover.SetActive(false);
        }

        _SortMaskUnit = order.GetMask();
        _SortUnitOrder = order.GetSortOrder();
        _SortUnitType = order.GetSortType();

        Debug.Log("***** SetOrder  Order:" + order.GetSortOrder() + " Type:" + order.GetSortType() + " mask:" + order.GetMask());

        List<Unit> units = UnitListOrderManager.CreateUnits(_SortMaskUnit, _SortUnitOrder, _SortUnitType);

        // The shared unit and billet lists are re-sorted, with the base unit ID passed the same
        // way as in BeginPageIn.
        MenuGameData.GetInstance().UnitAndBilletListSort(_SortUnitOrder, _SortUnitType, _SortMaskUnit, new long[] { MenuGameData.GetInstance().BaseUnitID });

        ResetList(false);

        _UnitsCameraListView.ContentUpdate();
        _BilletsCameraListView.ContentUpdate();

        // Both lists get new content, but only an active list has its scroll bar refreshed.
        if (_UnitsCameraListView.isActiveAndEnabled)
        {
            Debug.Log("_UnitsCameraListView");
            _UnitsCameraListView.draggableCamera.OnScrollBar();
        }
        if (_BilletsCameraListView.isActiveAndEnabled)
        {
            Debug.Log("_BilletsCameraListView");
            _BilletsCameraListView.draggableCamera.OnScrollBar();
        }

        //ソート項目をPlayerPref
        GameOptionManager.GetGameOption().SetSortMenuData(GameOption.SortMenuType.UnitEnhanceUnit, (int)_SortMaskUnit, (int)_SortUnitOrder, (int)_SortUnitType);

        //Order閉じる
        order.ClosePanel();
    }
    #endregion

    /// <summary>
    /// Every call shown here passes false, so the selections survive. The true default would also
    /// clear friend selections.
    /// </summary>
    private void ResetList(bool selectionClear = true)
    {
        //ゲーム内リスト再生成
        MenuGameData.GetInstance().ListOptionEnable(MenuGameData.LISTOPTION.SELECT_UNIT_ALL);
        MenuGameData.GetInstance().ListOptionDisable(MenuGameData.LISTOPTION.SELECT_UNITUNLIMIT);

        if (selectionClear)
        {
            MenuGameData.GetInstance().SelectionUnits.ClearSelects();
            MenuGameData.GetInstance().SelectionBillets.ClearSelects();
            MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
            MenuGameData.GetInstance().SelectionCloths.ClearSelects();
            MenuGameData.GetInstance().SelectionFriends.ClearSelects();
        }

        // All three scroll areas are resized from the current list lengths.
        _UnitsCameraListView.ResetScrollArea(MenuGameData.GetInstance().UnitIDs.Count);
        _BilletsCameraListView.ResetScrollArea(MenuGameData.GetInstance().BilletIDs.Count);
        _EquipmentsCameraListView.ResetScrollArea(MenuGameData.GetInstance().EquipmentListItems.Length);
    }

    /// <summary>
    /// States of the bulk button. Each names the action the button performs next.
    /// </summary>
    private enum BulkSelection
    {
        Rare1,
        Rare2,
        Clear,
    }

    /// <summary>
    /// 一括選択ボタン状態切り替え
    /// </summary>
    private void ChangeSelection(BulkSelection selection, bool balloon)
    {
        // The total of four selection sets, read before the balloon text is built.
        int count = MenuGameData.GetInstance().SelectionUnits.Count +
                    MenuGameData.GetInstance().SelectionBillets.Count +
                    MenuGameData.GetInstance().SelectionCloths.Count +
                    MenuGameData.GetInstance().SelectionWeapons.Count;

        //選択解除状態
        if (selection == BulkSelection.Rare1)
        {
            // Rare1 is also the cleared state, so its balloon reports that all selections were
            // removed.
            if (balloon == true)
            {
                _Balloon.Init("全ての選択を解除しました。");
            }
            _BulkSelectLabel.text = "★1選択";
            _BulkSelectSprite.spriteName = "ui_button_com04";
        }
        else if (selection == BulkSelection.Rare2)
        {
            if (balloon == true)
            {
                _Balloon.Init("[FF0000]" + count + "[111111]件のアイテムを選択しました。");
            }
            _BulkSelectLabel.text = "★2選択";
            _BulkSelectSprite.spriteName = "ui_button_com04";
        }
        else if (selection == BulkSelection.Clear)
        {
            if (balloon == true)
            {
                _Balloon.Init("[FF0000]" + count + "[111111]件のアイテムを選択しました。");
            }
            _BulkSelectLabel.text = "選択解除";
            _BulkSelectSprite.spriteName = "ui_button_com04r";

        }
        // Stored last, so the next OnBulkSelection performs the action that the label now shows.
        _BulkSelectionID = selection;
    }

    /// <summary>
    /// 一括選択ボタンクリック。
    /// </summary>
    public void OnBulkSelection()
    {        
        print("OnBulkSelection : " + _BulkSelectionID);

        //1度選択を解除してから処理することで、class SelectionUnitsのMaxValueが加算されることを防ぐ。
        MenuGameData.GetInstance().SelectionUnits.ClearSelects();
        MenuGameData.GetInstance().SelectionBillets.ClearSelects();
        MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
        MenuGameData.GetInstance().SelectionCloths.ClearSelects();
        //選択解除処理
        if (_BulkSelectionID == BulkSelection.Clear)
        {
            ChangeSelection(BulkSelection.Rare1, true);
        }
        else
        {
            // Stays 0 only if the state is neither Rare1 nor Rare2, a case the Clear check above
            // already excludes.
            int targetRarity = 0; 

            if (_BulkSelectionID == BulkSelection.Rare1)
            {
                targetRarity = 1;
            }
            else if (_BulkSelectionID == BulkSelection.Rare2)
            {
                targetRarity = 2;
            }
            TroopsEnhanceListMode listMode = MenuGameData.GetInstance().TroopsEnhanceSelect;

            //一括選択で選ぶ件数の上限
            int maxCount = 74;

            switch (listMode)
            {
                case TroopsEnhanceListMode.Units:
                    foreach (var unitID in MenuGameData.GetInstance().UnitIDs)
                    {
                        Unit unit = Player.SearchUnit(unitID);
                        MstUnit.Param mstM = MstUnit.instance.Search(unit.mst_id);

                        // Because the selections were cleared first, a rarity ≤ 2 pass also picks
                        // rarity-1 units. Protected units are always skipped.
                        if (mstM.rarity <= targetRarity && unit.protect == (int)ProtectedUnitOrEquipmentStateKind.OFF)
                        {
                            MenuGameData.GetInstance().SelectionUnits.Select(unitID);
                        }

                        if (MenuGameData.GetInstance().SelectionUnits.Count >= maxCount)
                        {
                            break;
                        }
                    }
                    break;
                case TroopsEnhanceListMode.Billets:
                    foreach (var unitID in MenuGameData.GetInstance().BilletIDs)
                    {
                        Unit unit = Player.SearchUnit(unitID);
                        MstUnit.Param mstM = MstUnit.instance.Search(unit.mst_id);

                        if (mstM.rarity <= targetRarity && unit.protect == (int)ProtectedUnitOrEquipmentStateKind.OFF)
                        {
                            MenuGameData.GetInstance().SelectionBillets.Select(unitID);
                        }
                        if (MenuGameData.GetInstance().SelectionBillets.Count >= maxCount)
                        {
                            break;
                        }
                    }
                    break;
                case TroopsEnhanceListMode.Equipments:
                    foreach (var equip in MenuGameData.GetInstance().EquipmentListItems)
                    {
                        if (equip.weaponID > 0)
                        {
                            MstWeapon.Param mstWeapon = MstWeapon.instance.Search(equip.mst_id);
                            Weapon weapon = Player.SearchWeapon(equip.weaponID);
                            // Equipment must also be unequipped (unit_id ≤ 0) and still at level 1
                            // to be picked.
                            if (weapon.unit_id <= 0 && 
                                mstWeapon.rarity <= targetRarity && 
                                weapon.protect == (int)ProtectedUnitOrEquipmentStateKind.OFF && 
                                weapon.level == 1)
                            {
                                MenuGameData.GetInstance().SelectionWeapons.Select(equip.weaponID);
                            }
                        }
                        else if (equip.clothID > 0)
                        {
                            MstAvatar.Param mstAvatar = MstAvatar.instance.Search(equip.mst_id);
                            Cloth cloth = Player.SearchCloth(equip.clothID);
                            if (cloth.unit_id <= 0 && 
                                mstAvatar.rarity <= targetRarity && 
                                cloth.protect == (int)ProtectedUnitOrEquipmentStateKind.OFF && 
                                cloth.level == 1)
                            {
                                MenuGameData.GetInstance().SelectionCloths.Select(equip.clothID);
                            }
                        }

                        // The cap counts weapons and cloths together.
                        int count = MenuGameData.GetInstance().SelectionWeapons.Count + MenuGameData.GetInstance().SelectionCloths.Count;
                        if (count >= maxCount)
                        {
                            break;
                        }
                    }
                    break;
            }

            // Only the list for the current mode gets new selections, while the other sets stay
            // cleared. The button then moves to its next state and shows the count balloon.
            if (_BulkSelectionID == BulkSelection.Rare1)
            {
                ChangeSelection(BulkSelection.Rare2, true);
            }
            else if (_BulkSelectionID == BulkSelection.Rare2)
            {
                ChangeSelection(BulkSelection.Clear,true);
            }
        }

		// All three lists are redrawn, since the clear above may have changed selections in lists
		// that are not visible.
		_UnitsCameraListView.ContentUpdate();

		_BilletsCameraListView.ContentUpdate();

		_EquipmentsCameraListView.ContentUpdate();

        //上部情報の再計算とUI表示
        RecalcInformationView();
    }
}
