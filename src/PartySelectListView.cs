/*
 * Drives a party-formation page with up to five slots, filled first by the player's own units and
 * then by friendly-force leaders. BeginPageIn clears the selection sets in the MenuGameData
 * singleton, builds the sorted own-unit pickup list and copies the saved friend choices into a
 * working list. It then calls Init, which sizes the slot arrays from the stage limits, restores
 * the last team and starts the icon loads. Clicks on list rows and slot icons add or remove IDs in
 * m_UnitIDs and m_FriendlyForceIDs, keep the selection sets and _WorkFriendSelectData in step, and
 * recompute the cost label. Update slides the two list views on a spring according to
 * TroopsUnitSelect, and OnPartyDecide writes the working friends and the team back to
 * MenuGameData.
 */
using System.Collections.Generic;
using UnityEngine;
using static JsonRpc;


public class PartySelectListView : SubPageContent {
    [SerializeField] private MyRoomTop m_MyRoomTop;
    [SerializeField] private MenuBackgroundController m_Background;
    [SerializeField] private GameObject m_UnitsUIRoot;
    [SerializeField] private CameraListView m_UnitsCameraListView;
    [SerializeField] private GameObject m_FriendsUIRoot;
    [SerializeField] private CameraListView m_FriendsCameraListView;
    [SerializeField] private GameObject m_UnitSelectBtn;
    [SerializeField] private GameObject m_FriendSelectBtn;
    /// <summary>
    /// These three arrays are indexed by overall slot, in step with each other; the per-slot
    /// handlers reach indexes 0 to 4.
    /// </summary>
    [SerializeField] private UnitIcon[] _UnitIcons;
    [SerializeField] private UnitHPIndicator[] _UnitHPIndicators;
    [SerializeField] private GameObject[] _UnitHPIndicatorBases;
	[SerializeField] private UIIconData m_EmptyOwnIcon;
	[SerializeField] private UIIconData m_EmptyFriendIcon;

	[SerializeField] private UILabel _PartyCost;

	[SerializeField] private GameObject _SortButtonCover;

	[SerializeField] private SEAudioClip _Exchange;//パーティー切替SE
    [SerializeField] private UILabel _PartyNumber;
	[SerializeField] private GameObject _Button_DisplaySwitch;

    [SerializeField] private int _TouchIconIndex = 0;

	/// <summary>
	/// The sort state is reset in BeginPageIn, reloaded from GameOption in UpdateFriendList and
	/// taken from the order panel in OnEnterOrderPanel.
	/// </summary>
	private SortMaskUnit _SortMaskUnit = SortMaskUnit.DefaultALL;
	private SortOrder _SortOrder = SortOrder.Desc;
	private SortType _SortType = SortType.Rarity;

	/// <summary>
	/// One callback per slot, built in Init. They are kept as fields so OnDestroy can unlink the
	/// same delegate instances from IconManager.
	/// </summary>
	private IconData.OnLoadIcon[] m_OnLoadCallbacks;

	private WinMoniker _ThisMoniker;
	/// <summary>
	/// Working copy of MenuGameData._NowSelectFriendQuest. Each entry pairs a FriendQuest with its
	/// IconIndex, which counts from 0 within the friend slots rather than over all slots. It is
	/// written back only by OnPartyDecide.
	/// </summary>
	[SerializeField] private List<MenuGameData.QuestFriendSelect> _WorkFriendSelectData = new List<MenuGameData.QuestFriendSelect>();
    /// <summary>
    /// Own-unit ID per own slot, with 0 meaning empty; its length is set in Init from the stage
    /// limit.
    /// </summary>
    private long[] m_UnitIDs;
    /// <summary>
    /// FriendQuest id per friend slot, with 0 meaning empty; overall slot index = m_UnitIDs.Length
    /// + position here.
    /// </summary>
    private long[] m_FriendlyForceIDs;

    /// <summary>
    /// Spring that moves the list views between the two modes; it is configured once in Start.
    /// </summary>
    private PositionSpring m_PageSpring = new PositionSpring();
    /// <summary>
    /// Snapshot of m_UnitIDs taken when a unit detail view is opened. Init uses it once, in place
    /// of the team history, and then clears it.
    /// </summary>
    private List<long> m_Partytmp = new List<long>();

    public override void BeginPageIn( WinMoniker thisMoniker )
    {
		// Kept so OnContentIconClick can pass it to the detail view.
		_ThisMoniker = thisMoniker;

            MenuGameData.GetInstance().ListOptionEnable(MenuGameData.LISTOPTION.SELECT_UNIT_ALL);
			MenuGameData.GetInstance().ListOptionDisable(MenuGameData.LISTOPTION.SELECT_SUMMON);
			MenuGameData.GetInstance().ListOptionDisable(MenuGameData.LISTOPTION.SELECT_MATERIAL);

            // Selections start empty here; Init selects the restored team again.
            MenuGameData.GetInstance().SelectionUnits.ClearSelects();
            MenuGameData.GetInstance().SelectionBillets.ClearSelects();
            MenuGameData.GetInstance().SelectionFriendlyForces.ClearSelects();


        // Puts the two views 640 apart with the active one at x=0, so Update finds the units view
        // already at its target and does not animate on entry.
        if( MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units )
        {
            m_UnitsCameraListView.transform.localPosition = new Vector3( 0, 0, 0 );
            m_FriendsCameraListView.transform.localPosition = new Vector3( 640, 0, 0 );

            m_UnitsUIRoot.SetActive( true );
            m_UnitsCameraListView.gameObject.SetActive( true );
            m_FriendsUIRoot.SetActive( false );
            m_FriendsCameraListView.gameObject.SetActive ( false );
            m_Background.NextNormalType();
        }
        else
        {
            m_UnitsCameraListView.transform.localPosition = new Vector3( -640, 0, 0 );
            m_FriendsCameraListView.transform.localPosition = new Vector3( 0, 0, 0 );

            m_UnitsUIRoot.SetActive( false );
            m_UnitsCameraListView.gameObject.SetActive( false );
            m_FriendsUIRoot.SetActive( true );
            m_FriendsCameraListView.gameObject.SetActive( true );
            m_Background.NextBarrackType( 0 );
        }

		// Sorting starts at the default mask, descending by rarity, on each entry.
		_SortMaskUnit = SortMaskUnit.DefaultALL;
		_SortOrder = SortOrder.Desc;
		_SortType = SortType.Rarity;

		_SortButtonCover.SetActive(false);
        // The own-unit pickup list is built before Init, because Init keeps restored units only if
        // they appear in PickupUnitIDs.
        UpdatePartyPickupList( null );
        // The friend list is sized from whatever friendly forces are already cached; no request is
        // sent here.
        m_FriendsCameraListView.ResetScrollArea( MenuGameData.GetInstance().PickupFriendlyForces.Count );

        // コンテンツのモードに応じて、一方しか表示しない(所属不明のため)
        if( MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units )
        {
            m_UnitSelectBtn.SetActive( false );
            m_FriendSelectBtn.SetActive( true );
        }
        else
        {
            m_UnitSelectBtn.SetActive( true );
            m_FriendSelectBtn.SetActive( false );
        }
	
		// SelectParty counts from 0 and is shown plus one, so 0 displays "パーティ1".
		if( _PartyNumber != null )
		{
			_PartyNumber.text = "パーティ" + (MenuGameData.GetInstance().SelectParty + 1);
		}

		_WorkFriendSelectData.Clear();
        // A new list, so adding or removing entries on this page does not change
        // _NowSelectFriendQuest until OnPartyDecide.
        _WorkFriendSelectData = new List<MenuGameData.QuestFriendSelect>(MenuGameData.GetInstance()._NowSelectFriendQuest);
		// Init must come after the pickup list and the working friend copy, since it reads both.
		Init();
    }

    public override void EndPageIn( WinMoniker thisMoniker )
    {

    }

    public override void BeginPageOut( WinMoniker thisMoniker )
    {
        // Records this page as the previous moniker, restores the normal background and puts the
        // content view mode back to 0.
        MenuGameData.GetInstance().PrevMoniker = thisMoniker;
        thisMoniker.DebugLog();
        m_Background.NextNormalType();

        MenuGameData.GetInstance().ContentViewMode = 0;
    }

    public override void EndPageOut( WinMoniker thisMoniker  )
    {
        // Both list views are torn down and hidden; BeginPageIn rebuilds them on the next entry.
        m_UnitsCameraListView.DeleteScrollArea();
		m_UnitsCameraListView.DeleteStock();
        m_UnitsUIRoot.SetActive( false );
        m_UnitsCameraListView.gameObject.SetActive(false);

        m_FriendsCameraListView.DeleteScrollArea();
		m_FriendsCameraListView.DeleteStock();
        m_FriendsUIRoot.SetActive( false );
        m_FriendsCameraListView.gameObject.SetActive ( false );
    }

    // Use this for initialization
    void Start () {
        // The spring is set up once; Update reuses it for every switch between modes.
        m_PageSpring.SetKV( 32, 16, 0.0f, 5.0f );
	}

    // Update is called once per frame
    void Update () {

        // The units view x drives both views; the friends view is kept at units x + 640.
        Vector3 pos = m_UnitsCameraListView.transform.localPosition;

        // Units mode moves the units view to x=0. While it moves, both sides stay active so both
        // are visible during the slide, and the friends side is hidden once x reaches 0.
        if( MenuGameData.GetInstance().TroopsUnitSelect == TroopsMainListMode.Units )
        {
            if( pos.x != 0 )
            {
                m_UnitsUIRoot.SetActive( true );
                m_UnitsCameraListView.gameObject.SetActive( true );

                {
                    // A spring left snapped by an earlier transition is reset before it steps
                    // toward the new target.
                    if( m_PageSpring.Snapped )
                    {
                        m_PageSpring.Reset();
                    }

                    pos.x = m_PageSpring.Update( 0, pos.x, Time.deltaTime );

                    m_UnitsCameraListView.transform.localPosition = pos;

                    // For example, with the units view at -320 the friends view is placed at 320.
                    pos.x = pos.x + 640;
                    m_FriendsCameraListView.transform.localPosition = pos;

                }
            }
            else
            {
                m_FriendsUIRoot.SetActive( false );
                m_FriendsCameraListView.gameObject.SetActive ( false );
            }
        }
        else
        {
            // Billets mode moves the units view to -640, which brings the friends view to x=0; the
            // units side is hidden once x reaches -640.
            if( pos.x != -640 )
            {
                m_FriendsUIRoot.SetActive( true );
                m_FriendsCameraListView.gameObject.SetActive( true );

                {
                    if( m_PageSpring.Snapped )
                    {
                        m_PageSpring.Reset();
                    }

                    pos.x = m_PageSpring.Update( -640, pos.x, Time.deltaTime );

                    m_UnitsCameraListView.transform.localPosition = pos;
                    pos.x = pos.x + 640;
                    m_FriendsCameraListView.transform.localPosition = pos;

                }
            }
            else
            {
                m_UnitsUIRoot.SetActive( false );
                m_UnitsCameraListView.gameObject.SetActive(false);
            }
        }
	}

    private void UpdatePartyPickupList( UnitListOrderPanel order )
    {
        // Units are built with the current sort fields and handed to MenuGameData. Its UnitIDs is
        // then walked to form the pickup order.
        var units = UnitListOrderManager.CreateUnits(_SortMaskUnit, _SortOrder, _SortType);

        MenuGameData.GetInstance().InitUnitSortList(units.ToArray(), null);

        List<long> new_list = new List<long>();

		List<long> summons = new List<long>();
		List<long> materials= new List<long>();

        // Fairies are dropped, and summons and materials go after all other units, each group in
        // its existing order. For example, [P1, S1, P2, M1] becomes [P1, P2, S1, M1].
        foreach (long unitId in MenuGameData.GetInstance().UnitIDs)
        {
            Unit unit = Player.SearchUnit(unitId);
            var param = MstUnit.instance.Search( unit.mst_id );

            if (param.type == UnitType.Fairy)
            {
                continue;
            }
            else if (param.type == UnitType.Summon)
            {
                summons.Add(unit.id);
                continue;
            }
            else if (param.type == UnitType.Material)
            {
                materials.Add(unit.id);
                continue;
            }
            new_list.Add(unit.id);
        }

		new_list.AddRange(summons);
		new_list.AddRange(materials);

        MenuGameData.GetInstance().InitPickupUnitList( new_list );

        // The list view is resized to the new pickup count and its rows are refreshed.
        m_UnitsCameraListView.ResetScrollArea( MenuGameData.GetInstance().PickupUnitIDs.Count );
		m_UnitsCameraListView.ContentUpdate();
    }

    /// <summary>
    /// Adds up the cost of the filled own slots, skipping IDs that Player.SearchUnit does not find,
    /// plus the friends found in PickupFriendlyForces. It then shows the total against the stage
    /// cost limit.
    /// </summary>
    private void UpdatePartyFolder()
    {
        int stageID = MenuGameData.GetInstance().SelectStage;
        MstStage.Param stageParam = MstStage.instance.Search( stageID );

        int cost = 0;
        foreach ( long unitID in m_UnitIDs )
        {
            Unit unit = Player.SearchUnit( unitID );
            if( unit != null )
            {
                cost += UnitManager.GetCost( unit );
            }
        }

        foreach ( long forceID in m_FriendlyForceIDs )
        {
            // FriendQuest.id is compared as an int, so each stored long is cast back.
            int id = (int)forceID;

            // With no cached friendly forces, friend slots add nothing to the cost.
            if( MenuGameData.GetInstance().PickupFriendlyForces.Count > 0 )
            {
                FriendQuest friendQuest = null;
                foreach( FriendQuest fq in MenuGameData.GetInstance().PickupFriendlyForces )
                {
                    if( fq.id == id )
                    {
                        friendQuest = fq;
                        break;
                    }
                }
                if( friendQuest != null )
                {
                    FriendUnit friend = friendQuest.leader_unit;
                    List<int> clothIDs = new List<int>();
                    List<int> clothLvs = new List<int>();
                    if( friend.cloths != null )
                    {
                        foreach( FriendCloth cloth in friend.cloths )
                        {
                            clothIDs.Add( cloth.mst_id );
                            clothLvs.Add( cloth.level );
                        }
                    }
                    int weaponID = friend.weapon == null ? 0 : friend.weapon.mst_id;
                    int weaponLv = friend.weapon == null ? 0 : friend.weapon.level;
                    // A friend with friend_flag 1 adds nothing to the cost. Other friends are
                    // costed from the leader unit with its weapon and cloths, where a missing
                    // weapon counts as id 0, level 0.
                    cost += friendQuest.friend_flag == 1 ? 0 : UnitManager.GetCost( friend.mst_id, weaponID, weaponLv, clothIDs, clothLvs );
                }
            }
        }

		// Over the limit, the total is wrapped in label colour tags, red and then white. For
		// example, a cost of 32 against a limit of 30 shows "[ff0000]32[ffffff]/30".
		if(cost <= stageParam.cost)
		{
        	_PartyCost.text = cost.ToString() + "/" + stageParam.cost.ToString();
        }
		else
		{
			_PartyCost.text = "[ff0000]" + cost.ToString() + "[ffffff]/" + stageParam.cost.ToString();
		}
    }

    /// <summary>
    /// Runs only when friendly forces are cached. It reads the PartySelect sort settings from
    /// GameOption into the sort fields and re-sorts PickupFriendlyForces through
    /// UnitListOrderManager. The sorted list is stored back and the friend view is refreshed.
    /// </summary>
    public void UpdateFriendList()
    {
        Debug.LogWarning("UpdateFriendList");

        if (MenuGameData.GetInstance().PickupFriendlyForces.Count != 0)
        {
            List<FriendQuest> friendQuests = new List<FriendQuest>();
            List<Unit> units = new List<Unit>();
            {
                _SortMaskUnit    = (SortMaskUnit)GameOptionManager.GetGameOption().GetSortMask(GameOption.SortMenuType.PartySelect);
                _SortOrder       = (SortOrder)GameOptionManager.GetGameOption().GetSortOrder(GameOption.SortMenuType.PartySelect);
                _SortType        = (SortType)GameOptionManager.GetGameOption().GetSortType(GameOption.SortMenuType.PartySelect);

				friendQuests = UnitListOrderManager.CreateFriendQuestList(MenuGameData.GetInstance().PickupFriendlyForces, _SortMaskUnit, _SortOrder, _SortType);
                Debug.Log("unitlist count:" + units.Count);
                Debug.Log("FriendList count:" + friendQuests.Count);
            }

            MenuGameData.GetInstance().InitPickupFriendlyForces( friendQuests );

            m_FriendsCameraListView.ResetScrollArea( MenuGameData.GetInstance().PickupFriendlyForces.Count );
            m_FriendsCameraListView.ContentUpdate();
        }
    }
    #region PartyBillboardAreaMethod

    /// <summary>
    /// The exchange sound plays only when the mode actually changes. Order and type are reset to
    /// descending rarity, but the mask is kept. The slide itself is done by Update.
    /// </summary>
    public void OnChangeUnitSelectMode()
    {
		print("OnChangeUnitSelectMode");
		if(MenuGameData.GetInstance().TroopsUnitSelect != TroopsMainListMode.Units)
				_Exchange.Play();
        _SortOrder = SortOrder.Desc;
        _SortType = SortType.Rarity;

        m_UnitSelectBtn.SetActive( false );
        m_FriendSelectBtn.SetActive( true );

        // 単にモードを切り替えただけ(描画内容は変わらないので、それぞれ遷移時にPickupListを作る)
        MenuGameData.GetInstance().TroopsUnitSelect = TroopsMainListMode.Units;

        m_Background.NextNormalType();
		// The display-switch button is enabled and set On in unit mode; friend mode disables it
		// and sets it Off.
		_Button_DisplaySwitch.GetComponent<BoxCollider>().enabled = true;
		_Button_DisplaySwitch.GetComponent<SwitchUI>().SwitchChange(SwitchUI.UITypeSwitch.On);
    }

    #endregion
    #region FriendMethod

    /// <summary>
    /// Switches to the friend list. When no friendly forces are cached, it requests them; the
    /// callback resizes the list, sorts it through UpdateFriendList and scrolls back to the top.
    /// </summary>
    public void OnChangeFriendSelectMode()
    {
		print("OnChangeFriendSelectMode");
		if(MenuGameData.GetInstance().TroopsUnitSelect != TroopsMainListMode.Billets )
				_Exchange.Play();
        m_UnitSelectBtn.SetActive( true );
        m_FriendSelectBtn.SetActive( false );

        // 単にモードを切り替えただけ(描画内容は変わらないので、それぞれ遷移時にPickupListを作る)
        MenuGameData.GetInstance().TroopsUnitSelect = TroopsMainListMode.Billets;
		m_Background.NextBarrackType(0);
		_Button_DisplaySwitch.GetComponent<BoxCollider>().enabled = false;
		_Button_DisplaySwitch.GetComponent<SwitchUI>().SwitchChange(SwitchUI.UITypeSwitch.Off);

        if ( MenuGameData.GetInstance().PickupFriendlyForces.Count == 0)
        {
            MenuNetworkManager.PostFriendlyForces(
                this.gameObject,
                (JsonRpc.FriendQuestRes res) =>
                {
                    m_FriendsCameraListView.ResetScrollArea(MenuGameData.GetInstance().PickupFriendlyForces.Count);
                    m_FriendsCameraListView.ContentUpdate();

                    UpdateFriendList();
                    m_FriendsCameraListView.draggableCamera.verticalScrollBar.value = 0.0f;
                    m_FriendsCameraListView.draggableCamera.OnScrollBar();
                }
            );
        }


    }

    #endregion
    /// <summary>
    /// Clears the icon references and unlinks each slot callback, so IconManager stops calling into
    /// this component after it is destroyed.
    /// </summary>
    void OnDestroy()
    {
        for (int count = 0; count < (_UnitIcons == null ? 0 : _UnitIcons.Length); count++)
        {
            _UnitIcons[count].IconDataRef = null;
        }

        for (int count = 0; count < (m_OnLoadCallbacks == null ? 0 : m_OnLoadCallbacks.Length); count++)
        {
            IconManager.GetInstance().DelegateUnlink(m_OnLoadCallbacks[count]);
        }
    }

    void Init()
    {
        //icon initalize
        for (int count = 0; count < (_UnitIcons == null ? 0 : _UnitIcons.Length); count++)
        {
            _UnitIcons[count].gameObject.SetActive(true);

            _UnitIcons[count].IconDataRef = null;
            _UnitIcons[count].SetEject(false);
        }

        for (int count = 0; count < (_UnitHPIndicators == null ? 0 : _UnitHPIndicators.Length); count++)
        {
            _UnitHPIndicators[count].SetUnit(null);
        }

        int stageID = MenuGameData.GetInstance().SelectStage;
        MstStage.Param stageParam = MstStage.instance.Search(stageID);

        // Each limit is clamped to 0..5, then the friend count is cut so the total is at most 5.
        // For example, maxPlayerUnit 4 and maxFriendUnit 3 give 4 own and 1 friend slot.
        int maxUnitCount = Mathf.Max(0, Mathf.Min(stageParam.maxPlayerUnit, 5));
        int maxFriendCount = Mathf.Max(0, Mathf.Min(stageParam.maxFriendUnit, 5));

        if (5 < maxUnitCount + maxFriendCount)
        {//Max5 <=
            maxFriendCount = 5 - maxUnitCount;
        }

        // Only the usable slots stay visible.
        for (int count = 0; count < _UnitIcons.Length; count++)
        {
            _UnitIcons[count].gameObject.SetActive((count < maxUnitCount + maxFriendCount));
        }
        for (int count = 0; count < _UnitHPIndicators.Length; count++)
        {
            _UnitHPIndicators[count].gameObject.SetActive(false);
        }
        for (int count = 0; count < _UnitHPIndicatorBases.Length; count++)
        {
            _UnitHPIndicatorBases[count].SetActive(false);
        }

        // Each callback forwards its fixed slot index to OnLoadIcon, so an asynchronous icon load
        // lands in the slot that asked for it.
        m_OnLoadCallbacks = new IconData.OnLoadIcon[]
            {
                OnLoadIcon0,
                OnLoadIcon1,
                OnLoadIcon2,
                OnLoadIcon3,
                OnLoadIcon4,
            }
            ;

        //data initalize
        m_UnitIDs = new long[maxUnitCount];
        m_FriendlyForceIDs = new long[maxFriendCount];

        // The history key combines both slot counts: own count in the low 8 bits and friend count
        // above them. For example, 4 own and 1 friend give 4 + (1 << 8) = 260.
        int hash = m_UnitIDs.Length + (m_FriendlyForceIDs.Length << 8);

        if (MenuGameData.GetInstance().TeamHistoris.ContainsKey(hash))
        {
            int index = MenuGameData.GetInstance().TeamHistoris[hash].index;

            // A stored record index out of range falls back to record 0.
            if (index < 0 || MenuGameData.GetInstance().TeamHistoris[hash].records.Count <= index)
            {
                index = 0;
            }

            // A remembered unit is restored only if it is still in PickupUnitIDs; otherwise the
            // slot stays 0. Select is called with the slot value either way.
            for (int count = 0; count < m_UnitIDs.Length; count++)
            {
                long unitId = MenuGameData.GetInstance().TeamHistoris[hash].records[index].units[count];

                m_UnitIDs[count] = 0;
                
                if( System.Array.Exists( MenuGameData.GetInstance().PickupUnitIDs.ToArray(), ( id ) => { return id == unitId; } ) )
                {
                    m_UnitIDs[count] = unitId;
                }
                MenuGameData.GetInstance().SelectionUnits.Select(m_UnitIDs[count]);
            }
        }

			// A snapshot taken before opening a unit detail view replaces the history team and its
			// selections. It is read by slot index, then cleared so it applies only once.
			if(m_Partytmp.Count != 0)
			{
                MenuGameData.GetInstance().SelectionUnits.ClearSelects();
				for (int count = 0; count < m_UnitIDs.Length; count++)
	            {
					m_UnitIDs[count] = m_Partytmp[count];
					MenuGameData.GetInstance().SelectionUnits.Select(m_UnitIDs[count]);
		    	}
			}
			m_Partytmp.Clear();
			// Iterates an array copy because out-of-range entries are removed from
			// _WorkFriendSelectData inside the loop.
			var forceIDs_tmp = _WorkFriendSelectData.ToArray();
		//データを取得する前にPingが飛ぶし、都合上IDを保存したままに弄る。よって毎回更新されてしまい削除できなかったためここに記入
            for (int count = 0; count < forceIDs_tmp.Length; count++)
            {
				// A saved friend whose IconIndex no longer fits the current friend slot count is
				// dropped. For example, with 1 friend slot, an entry at index 1 is removed.
				if(forceIDs_tmp[count].IconIndex >= m_FriendlyForceIDs.Length)
				{
					Debug.Log("BeginPageIn:Select:ID=" + forceIDs_tmp[count].FriendQuestData.id + " |index=" + forceIDs_tmp[count].IconIndex);
					_WorkFriendSelectData.Remove(forceIDs_tmp[count]);
				}
				else
				{
		            int index_tmp = forceIDs_tmp[count].IconIndex;
		            m_FriendlyForceIDs[index_tmp] = forceIDs_tmp[count].FriendQuestData.id;
				}
            }
            // Only friends that are present in the cached PickupFriendlyForces are marked as
            // selected.
            for (int count = 0; count < m_FriendlyForceIDs.Length; count++)
            {
		        foreach (FriendQuest friendlyForce in MenuGameData.GetInstance().PickupFriendlyForces)
		        {
		            if (m_FriendlyForceIDs[count] == friendlyForce.id)
		            {
		            	Debug.Log("FroceID:FriendID="+m_FriendlyForceIDs[count] + " |index=" + count);
		                MenuGameData.GetInstance().SelectionFriendlyForces.Select(m_FriendlyForceIDs[count]);
		                break;
		            }
		        }
            }

        //unit
        for (int count = 0; count < m_UnitIDs.Length; count++)
        {
            // Each own slot shows the empty icon until its icon load finishes.
            int index = count;
            _UnitIcons[index].IconData = m_EmptyOwnIcon;
			_UnitHPIndicators[index].SetUnit(null);

            if (m_UnitIDs[count] != 0 && index < 5)
            {
                Unit unit = Player.SearchUnit(m_UnitIDs[count]);

				_UnitHPIndicators[index].SetUnit(unit);

                IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(unit.mst_id), "own", m_OnLoadCallbacks[index] );
                _UnitIcons[index].SetEject(true);
                _UnitHPIndicators[index].gameObject.SetActive(true);
                _UnitHPIndicatorBases[index].SetActive(true);
            }
        }

        //friend
        for (int count = 0; count < m_FriendlyForceIDs.Length; count++)
        {
			// Friend slots follow the own slots, so with 3 own slots, friend slot 0 is overall
			// index 3.
			int index = m_UnitIDs.Length + count;
			_UnitIcons[index].IconData = m_EmptyFriendIcon;
			_UnitHPIndicators[index].SetFriend(null);
        }

        // Friend icons and HP indicators are filled from the working list, not from
        // m_FriendlyForceIDs. Each FriendQuest is converted to a Friend for the indicator.
        foreach (MenuGameData.QuestFriendSelect friendQuest in _WorkFriendSelectData)
        {
            Friend friend = FriendQuestToFriend( friendQuest.FriendQuestData );
			int index = m_UnitIDs.Length + friendQuest.IconIndex;

			if(index < 5)
			{
	            _UnitHPIndicators[index].SetFriend(friend);
	            IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(friend.leader_unit.mst_id), "friend", m_OnLoadCallbacks[index] );
	            _UnitIcons[index].SetEject( true );
	            _UnitHPIndicators[index].gameObject.SetActive(true);
	            _UnitHPIndicatorBases[index].SetActive(true);
	        }
		}

        // Slots below the own limit are Player, those up to the total are Friend, and the rest are
        // marked as entry impossible.
        for (int count = 0; count < _UnitIcons.Length; count++)
        {
            if (count < maxUnitCount)
            {
                _UnitIcons[count].SetDefault(UnitIconType.Player);
            }
            else if (count < maxUnitCount + maxFriendCount)
            {
                _UnitIcons[count].SetDefault(UnitIconType.Friend);
            }
            else
            {
                _UnitIcons[count].SetDefault(UnitIconType.EntryImpossibility);
                _UnitHPIndicators[count].SetUnit(null);
            }
        }
		UpdatePartyFolder();
    }

    /// <summary>
    /// Copies the profile fields of a FriendQuest into a new Friend, which is the form SetFriend
    /// takes.
    /// </summary>
    public static Friend FriendQuestToFriend( FriendQuest friendQuest )
    {
        Friend friend = new Friend();
        friend.id = friendQuest.id;
        friend.name = friendQuest.name;
        friend.comment = friendQuest.comment;
        friend.level = friendQuest.level;
        friend.exp = friendQuest.exp;
        friend.active_point = friendQuest.active_point;
        friend.leader_unit = friendQuest.leader_unit;
        friend.friend_count = friendQuest.friend_count;
        friend.friend_max = friendQuest.friend_max;
        friend.logged_in_at = friendQuest.logged_in_at;
        friend.code = friendQuest.code;
        return friend;
    }

    /// <summary>
    /// index is the overall slot index. The icon is applied only if the slot still holds an ID, so
    /// a load that finishes after the slot was emptied leaves the empty icon in place.
    /// </summary>
    private void OnLoadIcon(IconDataRef icon, int index)
	{
        if (index < m_UnitIDs.Length)
		{//own
            int dataIndex = index;
            int iconIndex = index;

			if (m_UnitIDs[dataIndex] != 0 && icon != null)
			{
				_UnitIcons[iconIndex].IconDataRef = icon;
			}
        }
        else
        {//friend
            // For example, with 3 own slots, slot 4 maps to friend data index 1.
            int dataIndex = index - m_UnitIDs.Length;
            int iconIndex = index;

			if (m_FriendlyForceIDs[dataIndex] != 0 && icon != null)
			{
                // Friend icons are given frame index 3.
                icon.Data.FrameIndex = 3;//friend sample
				_UnitIcons[iconIndex].IconDataRef = icon;
			}
        }
	}

    #region OnLoadIconMethod
    private void OnLoadIcon0(IconDataRef icon){
        OnLoadIcon(icon,0);
    }
    private void OnLoadIcon1(IconDataRef icon){
        OnLoadIcon(icon,1);
    }
    private void OnLoadIcon2(IconDataRef icon){
        OnLoadIcon(icon,2);
    }
    private void OnLoadIcon3(IconDataRef icon){
        OnLoadIcon(icon,3);
    }
    private void OnLoadIcon4(IconDataRef icon){
        OnLoadIcon(icon,4);
    }
    #endregion
    /// <summary>
    /// Empties one overall slot. It deselects the ID, zeroes it, shows the empty icon, refreshes
    /// the matching list so its checkbox updates, and hides the HP display.
    /// </summary>
    private void UnloadIcon( int index )
    {
        Debug.Log("UnloadIcon:index=" + index );
        if( index < m_UnitIDs.Length )
        {
            int dataIndex = index;
            int iconIndex = index;

            MenuGameData.GetInstance().SelectionUnits.Unselect( m_UnitIDs[dataIndex] );
            m_UnitIDs[dataIndex] = 0;

            _UnitIcons[iconIndex].IconData = m_EmptyOwnIcon;

            m_UnitsCameraListView.ContentUpdate();

            _UnitHPIndicators[iconIndex].SetUnit(null);
            _UnitIcons[iconIndex].SetEject(false);
            _UnitHPIndicators[iconIndex].gameObject.SetActive(false);
            _UnitHPIndicatorBases[iconIndex].SetActive(false);
        }
        else
        {
            int dataIndex = index - m_UnitIDs.Length;
            int iconIndex = index;
        Debug.Log("UnloadIcon:Friendid=" + m_FriendlyForceIDs[dataIndex] );

            MenuGameData.GetInstance().SelectionFriendlyForces.Unselect( m_FriendlyForceIDs[dataIndex] );
            m_FriendlyForceIDs[dataIndex] = 0;

            _UnitIcons[iconIndex].IconData = m_EmptyFriendIcon;

            m_FriendsCameraListView.ContentUpdate();

            _UnitHPIndicators[iconIndex].SetUnit(null);
            _UnitIcons[iconIndex].SetEject(false);
            _UnitHPIndicators[iconIndex].gameObject.SetActive(false);
            _UnitHPIndicatorBases[iconIndex].SetActive(false);

            // The friend branch also drops the working entry at this friend slot. The break right
            // after Remove stops the enumeration before the changed list is advanced.
            foreach( MenuGameData.QuestFriendSelect friendSelect in _WorkFriendSelectData)
            {
                if( friendSelect.IconIndex == dataIndex )
                {
			        Debug.Log("Select:Remove:ID=" + friendSelect.FriendQuestData.id + " |index=" + friendSelect.IconIndex);
                    _WorkFriendSelectData.Remove( friendSelect );
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Switches the list to the side that the slot belongs to, then empties the slot and recomputes
    /// the cost. An empty slot goes through the same path with an ID that is already 0.
    /// </summary>
    private void OnIconClick(int index)
    {
        if (index < m_UnitIDs.Length)
        {
            OnChangeUnitSelectMode();
        }
        else
        {
            OnChangeFriendSelectMode();
        }

        UnloadIcon(index);
		UpdatePartyFolder();
    }
    #region OnIconClickMethod
    private void OnIconClick0()
    {
        // The eject sound plays only for an occupied slot.
        if (_UnitIcons[0].IsEject())
        {
            GetComponent< SEAudioClip >().Play();
        }
        OnIconClick(0);
    }
    private void OnIconClick1()
    {
        if (_UnitIcons[1].IsEject())
        {
            GetComponent< SEAudioClip >().Play();
        }
        OnIconClick(1);
    }
    private void OnIconClick2()
    {
        if (_UnitIcons[2].IsEject())
        {
            GetComponent< SEAudioClip >().Play();
        }
        OnIconClick(2);
    }
    private void OnIconClick3()
    {
        if (_UnitIcons[3].IsEject())
        {
            GetComponent< SEAudioClip >().Play();
        }
        OnIconClick(3);
    }
    private void OnIconClick4()
    {
        if (_UnitIcons[4].IsEject())
        {
            GetComponent< SEAudioClip >().Play();
        }
        OnIconClick(4);
    }
    #endregion


    /// <summary>
    /// Toggles a pickup row. If the unit is selected, its slot is emptied. Otherwise, only
    /// Player-type units go into the first empty own slot; when every slot is full, nothing
    /// changes, and the checkbox still reflects the final state.
    /// </summary>
    private void OnContentSelectClick( UnitListContent sender )
    {
        Unit unit = Player.SearchUnit( MenuGameData.GetInstance().PickupUnitIDs[sender.Index] );
        MonoBehaviour.print( "OnUnitSelectClick : " + unit.id );
        MstUnit.Param param = MstUnit.instance.Search( unit.mst_id );

        if( MenuGameData.GetInstance().SelectionUnits.IsSelected( unit.id ) )
        {
            // 選択済み解除
            for( int count = 0; count < m_UnitIDs.Length ; count++ )
            {
                if( m_UnitIDs[count] != 0 && m_UnitIDs[count] == unit.id )
                {
                    UnloadIcon( count );
                    break;
                }
            }
        }
        else
        {
            if( param.type == UnitType.Player )
            {
                for( int count = 0; count < m_UnitIDs.Length ; count++ )
                {
                    if( m_UnitIDs[count] == 0 )
                    {
                        m_UnitIDs[count] = unit.id;

                        int index = count;

                        _UnitIcons[index].IconData = m_EmptyOwnIcon;
                        _UnitHPIndicators[index].SetUnit(unit);

                        IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(unit.mst_id), "own", m_OnLoadCallbacks[index] );
                        _UnitIcons[index].SetEject(true);
                        _UnitHPIndicators[index].gameObject.SetActive(true);
                        _UnitHPIndicatorBases[index].SetActive(true);

                        MenuGameData.GetInstance().SelectionUnits.Select( unit.id );

                        m_UnitsCameraListView.ContentUpdate();

                        break;
                    }
                }
            }
        }

        sender.SetCheckBox( MenuGameData.GetInstance().SelectionUnits.IsSelected( unit.id ) );
		UpdatePartyFolder();
    }

	private void OnContentIconClick(UnitListContent sender)
	{
		// Opens the unit detail view for this unit and snapshots the current slots into
		// m_Partytmp, so Init restores the same party when this page is entered again.
		MenuGameData.GetInstance().FocusUnitID = sender.UnitID;
		m_MyRoomTop.OnTroopsUnitSimpleViewClick(_ThisMoniker);

		for (int count = 0; count < m_UnitIDs.Length; count++)
		{
			m_Partytmp.Add(m_UnitIDs[count]);
		}
	}

    private void OnContentIconClick( FriendUnitListContent sender )
    {
        // フレンドのユニット詳細を、どの画面から開かれているかで表示を変える必要があるので保留
        MonoBehaviour.print( "friend ContentIcon" );
    }

    /// <summary>
    /// Toggles a friend row. Deselecting empties its slot and removes every working entry with that
    /// friend id, iterating an array copy because entries are removed. Selecting fills the first
    /// empty friend slot and records the friend with its friend-slot index.
    /// </summary>
    private void OnContentSelectClick( FriendUnitListContent sender )
    {
        MonoBehaviour.print( "friend ContentSelect : " + sender.Index );
        FriendQuest friend = MenuGameData.GetInstance().PickupFriendlyForces[sender.Index];

        if( MenuGameData.GetInstance().SelectionFriendlyForces.IsSelected( friend.id ) )
        {
            // 選択済み解除
            for( int count = 0; count < m_FriendlyForceIDs.Length; count++ )
            {
                if( m_FriendlyForceIDs[count] != 0 && m_FriendlyForceIDs[count] == friend.id )
                {
                    UnloadIcon( m_UnitIDs.Length + count );
                    foreach( MenuGameData.QuestFriendSelect friendSelect in _WorkFriendSelectData.ToArray())
                    {
                        if( friendSelect.FriendQuestData.id == friend.id )
                        {
					        Debug.Log("Select:Remove:ID=" + friendSelect.FriendQuestData.id + " |index=" + friendSelect.IconIndex);
                            _WorkFriendSelectData.Remove( friendSelect );
                        }
                    }
                    break;
                }
            }
        }
        else
        {
            // 新規選択
            for( int count = 0; count < m_FriendlyForceIDs.Length ; count++ )
            {
                if( m_FriendlyForceIDs[count] == 0 )
                {

                    m_FriendlyForceIDs[count] = friend.id;
            UnityEngine.MonoBehaviour.print("friend.id : " + friend.id);
            UnityEngine.MonoBehaviour.print("friend.friend_flag" + friend.friend_flag);
                    int index = m_UnitIDs.Length + count;

                    _UnitIcons[index].IconData = m_EmptyFriendIcon;
                    _UnitHPIndicators[index].SetFriend(FriendQuestToFriend(friend));

                    IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(friend.leader_unit.mst_id), "friend", m_OnLoadCallbacks[index] );
                    _UnitIcons[index].SetEject(true);
                    _UnitHPIndicators[index].gameObject.SetActive(true);
                    _UnitHPIndicatorBases[index].SetActive(true);

                    MenuGameData.QuestFriendSelect friendSelect;
                    friendSelect = new MenuGameData.QuestFriendSelect();
                    friendSelect.FriendQuestData = friend;
                    // IconIndex counts within the friend slots, which is the index Init adds to
                    // m_UnitIDs.Length.
                    friendSelect.IconIndex = count;
			        Debug.Log("Select:Add:ID=" + friendSelect.FriendQuestData.id + " |index=" + friendSelect.IconIndex);
                    _WorkFriendSelectData.Add( friendSelect );

                    MenuGameData.GetInstance().SelectionFriendlyForces.Select( friend.id );

                    m_FriendsCameraListView.ContentUpdate();

                    break;
                }
            }
        }

        sender.SetCheckBox( MenuGameData.GetInstance().SelectionFriendlyForces.IsSelected( friend.id ) );
		UpdatePartyFolder();
    }

    #region PartyBillboardEventMethod

    /// <summary>
    /// Commits the working friend list to MenuGameData and saves the current slots as team history
    /// for the selected party, then moves on to map selection.
    /// </summary>
    public void OnPartyDecide()
    {
        MonoBehaviour.print("OnPartyDecide");

        foreach (MenuGameData.QuestFriendSelect friendSelect in _WorkFriendSelectData)
        {
		    Debug.Log("OnPartyDecide:ID=" + friendSelect.FriendQuestData.id + " |index=" + friendSelect.IconIndex);
        }
        MenuGameData.GetInstance()._NowSelectFriendQuest.Clear();
        MenuGameData.GetInstance()._NowSelectFriendQuest = new List<MenuGameData.QuestFriendSelect>(_WorkFriendSelectData);
        MenuGameData.GetInstance().SetTeamHistory(m_UnitIDs, m_FriendlyForceIDs, MenuGameData.GetInstance().SelectParty);

		m_MyRoomTop.OnAdvanceMapSelectClick();
    }
    #endregion

    #region OrderMethod

    public void OnCloseOrderPanel( UnitListOrderPanel order )
    {

    }

    /// <summary>
    /// Applies a sort chosen in the order panel. The cover is shown when GameOption.CheckSortMask
    /// accepts the mask. The unit list is rebuilt at once, while the friend list is fetched again
    /// and sorted in the callback.
    /// </summary>
    private void OnEnterOrderPanel( UnitListOrderPanel order )
    {
		//表示切替オブジェクト
		GameOption gameOption = GameOptionManager.GetGameOption();
		//合致したらTrue（表示切替コライダーです。）
		if(gameOption.CheckSortMask(order.GetMask()))
		{
			_SortButtonCover.SetActive(true);
		}else{
			_SortButtonCover.SetActive(false);
		}

		_SortMaskUnit = order.GetMask();
		_SortOrder = order.GetSortOrder();
		_SortType = order.GetSortType();


        switch ( MenuGameData.GetInstance().TroopsUnitSelect )
        {
            case TroopsMainListMode.Units:
                UpdatePartyPickupList(order);

                // The scroll bar is refreshed only when the unit list has rows.
                if ( 0 < m_UnitsCameraListView.lists.Count)
                {
                    m_UnitsCameraListView.draggableCamera.OnScrollBar();
                }
                break;

            case TroopsMainListMode.Billets:
                MenuNetworkManager.PostFriendlyForces(
                    this.gameObject,
                    (JsonRpc.FriendQuestRes res) =>
                    {
                        m_FriendsCameraListView.ResetScrollArea(MenuGameData.GetInstance().PickupFriendlyForces.Count);
                        m_FriendsCameraListView.ContentUpdate();

                        // UpdateFriendList sorts with the values stored in GameOption for
                        // PartySelect, not with these fields directly.
                        UpdateFriendList();
                        m_FriendsCameraListView.draggableCamera.verticalScrollBar.value = 0.0f;
                        m_FriendsCameraListView.draggableCamera.OnScrollBar();
                    }
                );
                break;
        }

        // The chosen sort is saved for PartySelect, so later UpdateFriendList calls use it.
        GameOptionManager.GetGameOption().SetSortMenuData(GameOption.SortMenuType.PartySelect , (int)_SortMaskUnit, (int)_SortOrder, (int)_SortType);
    }

    #endregion

    public void OnChangeListViewMode()
    {
        // Toggles between 0 and 1, and any positive value becomes 0. Only the unit list is
        // redrawn.
        MenuGameData.GetInstance().ContentViewMode = MenuGameData.GetInstance().ContentViewMode > 0 ? 0 : 1;
        m_UnitsCameraListView.ContentUpdate();

        MonoBehaviour.print( "+++++ OnChangeViewMode : " + MenuGameData.GetInstance().ContentViewMode );
    }
}
