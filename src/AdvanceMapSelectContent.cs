/*
 * Builds the party-selection screen shown before entering a stage. Init reads the stage master and
 * caps own and friend slots so they total at most five. It then resets the shared starter ID
 * arrays in MenuGameData and derives a team-history key from the two caps. TeamInit fills those
 * arrays from the stored history for that key and from the picked friend quests, and requests each
 * slot's icon asynchronously; results come back through the five per-slot callbacks built in
 * Awake. Init then uses the main map type to set the counts, title, footers, party rank, recovery
 * buttons and cost views, and the prev/next handlers move the history index and rebuild the
 * screen.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// パーティ選択表示コンポーネント（View層）
/// </summary>
public class AdvanceMapSelectContent : SubPageContent
{
	//===========================
	// Inspectorで設定
	//===========================

	[SerializeField]
	private MyRoomTop m_MyRoomTop;
    // コスト表示（通常・スカウト）
    [SerializeField]
    private ActiveCostIndicator _ActiveCost;
    [SerializeField]
	private UnitIcon[] _UnitIcons;
	[SerializeField]
	private UnitHPIndicator[] _UnitHPIndicators;
	[SerializeField]
	private GameObject[] _UnitHPIndicatorBases;
	[SerializeField]
	private UIIconData m_EmptyOwnIcon;
	[SerializeField]
	private UIIconData m_EmptyFriendIcon;
	[SerializeField]
	private UILabel _PartyMessageL;
	[SerializeField]
	private UILabel _PartyMessageR;
	[SerializeField]
	private GameObject _PartyRecovery;
	[SerializeField]
	private GameObject _TroopsFooter;
	[SerializeField]
	private GameObject _PartyFooter;
	[SerializeField]
	private PartyRank	_PartyRank;	//パーティランク表示

	[SerializeField]
	private UILabel		_TeamLabel;
	[SerializeField]
	private UILabel		_TitleLabel;
	[SerializeField]
	private GameObject	_TeamSelect;

	/// <summary>
	/// One fixed delegate per icon slot 0–4, so each asynchronous load is routed back to its slot
	/// and the same delegate instances can be unlinked in OnDestroy.
	/// </summary>
	private IconData.OnLoadIcon[] m_OnLoadCallbacks;
	/// <summary>
	/// Team-history key built in Init from the slot caps; for example 3 own and 2 friend slots give
	/// 3 | (2 &lt;&lt; 8) = 515.
	/// </summary>
	private int m_TeamType = 0;
    /// <summary>
    /// Friend slot cap for the current stage, set in Init to 0–5 and reduced so own plus friend
    /// never exceeds five.
    /// </summary>
    private int _MaxFriendUnit;
    // 現在・最大ProvisionCost表示(設定手段)
    [SerializeField] GameObject _CostViewParent;
    [SerializeField] GameObject _FreeCostViewParent;
    // ユニット療養ボタンの表示切り替え
    [SerializeField] private GameObject _UnitRecoveryButton;
    // デフォルトの最大ユニット数
    private int _MaxPlayerUnit = 5;

	private void Awake()	//OnDestroyイベントハンドラを設定するためにAwake
	{
		// Entry order matches the slot index passed to OnLoadIcon, so OnLoadIcon2 must sit at
		// position 2.
		m_OnLoadCallbacks = new IconData.OnLoadIcon[]{
			OnLoadIcon0,OnLoadIcon1,OnLoadIcon2,OnLoadIcon3,OnLoadIcon4,
		};
	}

	/// <summary>
	/// The whole screen is rebuilt from MenuGameData each time this page begins to appear.
	/// </summary>
	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		//キーからパーティ構築
		Init();
	}
	public override void EndPageIn(WinMoniker thisMoniker)
	{
	}
	public override void BeginPageOut(WinMoniker thisMoniker)
	{
	}
	public override void EndPageOut(WinMoniker thisMoniker)
	{
	}

	void OnDestroy()
	{
		// Unlinking uses the same delegate instances that TeamInit passed to LoadIcon.
		for (int i = 0, iMax = _UnitIcons == null ? 0 : _UnitIcons.Length; i < iMax; i++)
		{
			_UnitIcons[i].IconDataRef = null;
		}
		for (int i = 0; i < m_OnLoadCallbacks.Length; i++)
		{
			IconManager.GetInstance().DelegateUnlink(m_OnLoadCallbacks[i]);
		}
	}

	private void TeamInit()
	{
		//選択してるパーティを表示
		if(MenuGameData.GetInstance().TeamHistoris.ContainsKey(m_TeamType))
		{
			// A stored index outside the record list falls back to the first record; with 3
			// records, index 3 or -1 becomes 0.
			var index = MenuGameData.GetInstance().TeamHistoris[m_TeamType].index;
			if( index < 0 || MenuGameData.GetInstance().TeamHistoris[m_TeamType].records.Count <= index)
			{
				index = 0;
			}
			//キー受け取りシミュレート
			for(int i = 0; i < MenuGameData.GetInstance().StartersUnitIDs.Length; ++i)
			{
				// Each starter slot is cleared first and keeps the history ID only if that ID is
				// in UnitIDs and Player.SearchUnit finds it, so 0 marks an empty slot.
				MenuGameData.GetInstance().StartersUnitIDs[i] = 0;
				
				// Reads one history entry per starter slot, so the chosen record is expected to
				// hold at least as many unit IDs as StartersUnitIDs has slots.
				var teamId = MenuGameData.GetInstance().TeamHistoris[m_TeamType].records[index].units[i];
				foreach(var id in MenuGameData.GetInstance().UnitIDs)
				{
					if(id == teamId)
					{
						MenuGameData.GetInstance().StartersUnitIDs[i] = (Player.SearchUnit(teamId) != null) ? teamId : 0;
					}		
				}
			}
			//パーティ名インデックス代入
			_TeamLabel.text = (MenuGameData.GetInstance().TeamHistoris[m_TeamType].index+1).ToString() + "/" + MenuGameData.GetInstance().TeamHistoris[m_TeamType].records.Count.ToString();
			//一つでも登録されていたらセレクトを表示
			_TeamSelect.SetActive(true);
		}
		
		//表示アイコン初期化
		for (int i = 0; i < _MaxPlayerUnit; ++i)
		{
			// Every own and friend slot is reset to its empty icon and empty gauge before the
			// filled slots are drawn over it.
			_UnitIcons[i].IconData = m_EmptyOwnIcon;
			_UnitHPIndicators[i].SetUnit(null);
		}
		// Friend slots follow the own slots; with 3 own and 2 friend slots they are indices 3 and
		// 4.
		for (int i = _MaxPlayerUnit; i < _MaxPlayerUnit + _MaxFriendUnit; ++i)
		{
			_UnitIcons[i].IconData = m_EmptyFriendIcon;
			_UnitHPIndicators[i].SetFriend(null);
		}
		
		for (int i = 0; i < MenuGameData.GetInstance().StartersUnitIDs.Length; ++i)
		{
			var uiIdx = i;
			// The bound of 5 keeps uiIdx within the five load callbacks and icon slots.
			if (0 != MenuGameData.GetInstance().StartersUnitIDs[i] && uiIdx < 5)
			{
				Unit unit = Player.SearchUnit(MenuGameData.GetInstance().StartersUnitIDs[i]);
				_UnitHPIndicators[uiIdx].SetUnit(unit);
				// The icon is loaded asynchronously; OnLoadIcon assigns it later, and only if the
				// slot still holds a unit.
				IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(unit.mst_id), "own", m_OnLoadCallbacks[uiIdx]);
				_UnitHPIndicators[uiIdx].gameObject.SetActive(true);
				_UnitHPIndicatorBases[uiIdx].SetActive(true);
			}
		}

		//ピックアップフレンドパーティ選択が入っていたら
		for (int i = 0; i < MenuGameData.GetInstance().StartersFriendIDs.Length; ++i)
		{
			foreach (var friendQuestSelect in MenuGameData.GetInstance()._NowSelectFriendQuest)
			{
				if (i == friendQuestSelect.IconIndex)
				{
					// The friend's slot is offset by the own slot count; with 3 own slots, a
					// selection with IconIndex 1 lands in slot 4.
					var uiIdx = MenuGameData.GetInstance().StartersUnitIDs.Length + i;
					var friendId = friendQuestSelect.FriendQuestData.id;
					Debug.Log("TeamInit:Friend:iconIdx=" + uiIdx + " |friendId=" + friendId);
					if (uiIdx < 5)
					{
						MenuGameData.GetInstance().StartersFriendIDs[i] = friendId;
						var friend = PartySelectListView.FriendQuestToFriend(friendQuestSelect.FriendQuestData);
						_UnitHPIndicators[uiIdx].SetFriend(friend);
						IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(friend.leader_unit.mst_id), "friend", m_OnLoadCallbacks[uiIdx]);
						_UnitHPIndicators[uiIdx].gameObject.SetActive(true);
						_UnitHPIndicatorBases[uiIdx].SetActive(true);
					}
					// Only the first picked friend quest matching this friend index is used.
					break;
				}
			}
		}

        _ActiveCost.Initialize();
    }

	//キーからパーティ構築
	private void Init()
	{
		//アイコンリセット
		for (int i = 0, iMax = _UnitIcons == null ? 0 : _UnitIcons.Length; i < iMax; i++)
		{
			// All icons start active and empty; the loop below then hides those beyond the
			// combined slot cap.
			_UnitIcons[i].gameObject.SetActive(true);
			_UnitIcons[i].IconDataRef = null;
		}
		//ゲージリセット
		for (int i = 0, iMax = _UnitHPIndicators == null ? 0 : _UnitHPIndicators.Length; i < iMax; i++)
		{
			_UnitHPIndicators[i].SetUnit(null);
		}

		int mapId = MenuGameData.GetInstance().SelectStage;
		MstStage.Param mstStage = MstStage.instance.Search(mapId);

		// Each cap is clamped to 0–5, and friends give way when the sum exceeds five; for example
		// 4 own and 3 friend become 4 and 1.
		_MaxPlayerUnit = Mathf.Max (0, Mathf.Min (mstStage.maxPlayerUnit, 5));
		_MaxFriendUnit = Mathf.Max(0, Mathf.Min(mstStage.maxFriendUnit, 5));
		if (5 < _MaxPlayerUnit + _MaxFriendUnit)
		{
			_MaxFriendUnit = 5 - _MaxPlayerUnit;
		}
		for (int i = 0; i < _UnitIcons.Length; i++)
		{
			_UnitIcons[i].gameObject.SetActive(i < _MaxPlayerUnit + _MaxFriendUnit);
		}
		for (int i = 0; i < _UnitHPIndicators.Length; i++)
		{
			_UnitHPIndicators[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < _UnitHPIndicatorBases.Length; i++)
		{
			_UnitHPIndicatorBases[i].SetActive(false);
		}

		//スターター確保
		MenuGameData.GetInstance().StartersUnitIDs = new long[_MaxPlayerUnit];
		// Both starter arrays are replaced with zero-filled arrays sized by the caps, and TeamInit
		// fills them next.
		MenuGameData.GetInstance().StartersFriendIDs = new long[_MaxFriendUnit];

		//現在のマップタイプをキーに持ってくる
		m_TeamType = _MaxPlayerUnit | (_MaxFriendUnit << 8);

		//履歴にスターターがあればロード
		MenuGameData.GetInstance().PushTeamHistoryIndex(m_TeamType, MenuGameData.GetInstance().SelectParty);
		
		// TeamInit runs only after the history index for this key has been set from SelectParty.
		TeamInit();

		for (int i = 0; i < _UnitIcons.Length; i++)
		{
			if (i < _MaxPlayerUnit)
			{
				_UnitIcons[i].SetDefault(UnitIconType.Player);
			}
			else if (i < _MaxPlayerUnit + _MaxFriendUnit)
			{
				_UnitIcons[i].SetDefault(UnitIconType.Friend);
			}
			else
			{
				// Slots beyond the combined cap are marked as unavailable and have their gauges
				// cleared.
				_UnitIcons[i].SetDefault(UnitIconType.EntryImpossibility);
				_UnitHPIndicators[i].SetUnit(null);
			}
		}

		//ポイント表示設定
		int unitCount = 0;
		int summonCount = 0;
		// Counts every owned unit with a nonzero party_id, splitting summons from other types; a
		// unit with no master record is counted in neither.
		foreach (Unit unit in Player.units)
		{
			if (0 != unit.party_id)
			{
				MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);
				if (null != mstUnit)
				{
					if (mstUnit.type != UnitType.Summon)
					{
						++unitCount;
					}
					else
					{
						++summonCount;
					}
				}
			}
		}

		MstMap.Param mstMainMap = GameInfo.StageMainMap (mstStage);

		// The left and right labels pair line by line: sortie count on the first line, summon
		// count on the second.
		_PartyMessageL.text = "出撃\n召喚";
		_PartyMessageR.text = unitCount.ToString() + "ユニット\n" + summonCount.ToString() + "ユニット";

		// パーティ
		if (MapType.Normal == mstMainMap.mapType
		 || MapType.BattleRoyal == mstMainMap.mapType
		 || MapType.Boss == mstMainMap.mapType
		 || MapType.Movie == mstMainMap.mapType
		 || MapType.NormalRaid == mstMainMap.mapType
		 || MapType.MultiRaid == mstMainMap.mapType
		 || MapType.TeamBattle == mstMainMap.mapType
		)
		{
			// Listed map types use the party footer, and their rank is computed from the chosen
			// starters and friends.
			_TitleLabel.text = "パーティ出撃";
			_TroopsFooter.SetActive(false);
			_PartyFooter.SetActive(true);
			SetPartyRank(true);
		}
		// 部隊
		else
		{
			// Any other map type uses the troop footer, and its rank is computed from
			// UnitManager's party units.
			_TitleLabel.text = "部隊出撃";
			_TroopsFooter.SetActive(true);
			_PartyFooter.SetActive(false);
			SetPartyRank(false);
		}
		//回復ボタンを有効にするかの判定
		var healTargets = UnitManager.GetRecoveryTargetUnits(new List<long>(MenuGameData.GetInstance().StartersUnitIDs));
		// Party recovery is offered when at least one chosen starter needs recovery.
		_PartyRecovery.SetActive(0 < healTargets.Count);
        // The unit recovery button stays hidden unless the defense cases below find a target.
        _UnitRecoveryButton.SetActive(false);

        // 現在・最大ProvisionCost表示(設定手段を変更)
        print("+++++ mstMainMap.mapType : " + mstMainMap.mapType);
        print("mstStage.cost : " + mstStage.cost);
        RaidStage raidStage = null;
        var raidId = MenuGameData.GetInstance().SelectRaid;
        {
            string restart_at = string.Empty;
            // A raid is looked up only when a raid is selected and the player has raid stages;
            // otherwise restart_at stays empty.
            if (0 < raidId && Player.raidstages != null && 0 < Player.raidstages.Length)
            {
                print("Player.raidstages : " + Player.raidstages.Length);
                print("raidId : " + raidId);
                raidStage = System.Array.Find(Player.raidstages, (RaidStage it) => { return it.id == raidId; });
                // Find returns null when no raid matches raidId, and restart_at then stays empty.
                if (raidStage != null)
                {
                    restart_at = raidStage.restart_at;
                    print("raidStage.restart_at : " + raidStage.restart_at);
                }
            }
            {
                // The active point is only logged here.
                int consumePoint = _ActiveCost.GetActivePoint();
                // Both cost views are hidden first, so the switch below shows at most one of them.
                _CostViewParent.SetActive(false);
                _FreeCostViewParent.SetActive(false);
                print("***** consumePoint : " + consumePoint);
                print("(0 != string.Compare(PlayerUtils.ZeroTime, restart_at)) : " + (0 != string.Compare(PlayerUtils.ZeroTime, restart_at)));
                switch (mstMainMap.mapType)
                {
                    case MapType.MultiRaid:
                        // A multi-raid shows the free-cost view when restart_at is empty or equals
                        // PlayerUtils.ZeroTime; any other restart time shows the normal cost view.
                        if (string.IsNullOrEmpty(restart_at) || 0 == string.Compare(PlayerUtils.ZeroTime, restart_at))
                        {
                            _FreeCostViewParent.SetActive(true);
                        }
                        else
                        {
                            _CostViewParent.SetActive(true);
                        }
                        break;
                    case MapType.LineDefense:
                    case MapType.TowerDefense:
                        // 療養対象ユニットがいたらボタンを表示する
                        healTargets = UnitManager.GetRecoveryTargetUnits(new List<long>(MenuGameData.GetInstance().UnitIDs));
                        _UnitRecoveryButton.SetActive(0 < healTargets.Count);
                        break;
                    // Movie maps show neither cost view.
                    case MapType.Movie:
                        break;
                    default:
                        _CostViewParent.SetActive(true);
                        break;
                }
            }
        }
    }

	//パーティランクの表示設定
	private void SetPartyRank( bool isTeam )
	{
		// In team mode the rank list is built from the chosen starters, followed by friends.
		if ( isTeam )
		{
			List<Unit> usedUnits = new List<Unit>();
			foreach( long unitId in MenuGameData.GetInstance().StartersUnitIDs )
			{
				// Starter IDs are narrowed to int for the lookup; slots where no unit is found are
				// skipped.
				var tmpUnitId = (int)unitId;
				Unit tmpUnit = Player.SearchUnit(tmpUnitId);
				if ( tmpUnit != null )
				{
					usedUnits.Add( tmpUnit );
				}
			}
			foreach( long friendId in MenuGameData.GetInstance().StartersFriendIDs )
			{
				var tmpFriendId = (int)friendId;
				foreach (FriendQuest friend in MenuGameData.GetInstance().PickupFriendlyForces)
				{
					if (friend.id == tmpFriendId)
					{
						// Each friend is represented by a temporary Unit that has only the
						// leader's id and mst_id set.
						Unit tmpUnit = new Unit();
						tmpUnit.id = friend.leader_unit.id;
						tmpUnit.mst_id = friend.leader_unit.mst_id;
						usedUnits.Add(tmpUnit);
						break;
					}
				}
			}

			_PartyRank.SetRank( usedUnits.ToArray(), isTeam );
		}else{
			_PartyRank.SetRank( UnitManager.GetPartyUnits().ToArray(), isTeam );
		}
	}
	//update巡回
	public void OnTeamSelectPrev()
	{
		if(MenuGameData.GetInstance().TeamHistoris.ContainsKey(m_TeamType))
		{
			int index = 0;
			//戻る
			if(MenuGameData.GetInstance().TeamHistoris[m_TeamType].index <= 0)
			{
				// Stepping back from the first record wraps to the last; with 4 records, index 0
				// becomes 3.
				index = MenuGameData.GetInstance().TeamHistoris[m_TeamType].records.Count - 1;
			}
			else
			{
				index = MenuGameData.GetInstance().TeamHistoris[m_TeamType].index-1;
			}
			
			// The new index is written both to the history and to SelectParty, because Init pushes
			// SelectParty back into the history when it rebuilds.
			MenuGameData.GetInstance().PushTeamHistoryIndex( m_TeamType, index );
			MenuGameData.GetInstance().SelectParty = index;
			Init();
			TeamInit();
			SetPartyRank(true);
			
		}
	}

	public void OnTeamSelectNext()
	{
		if(MenuGameData.GetInstance().TeamHistoris.ContainsKey(m_TeamType))
		{
			int index = 0;
			// Stepping forward from the last record wraps to 0.
			if(MenuGameData.GetInstance().TeamHistoris[m_TeamType].records.Count-1  <= MenuGameData.GetInstance().TeamHistoris[m_TeamType].index )
			{
				index = 0;
			}
			else
			{
				index = MenuGameData.GetInstance().TeamHistoris[m_TeamType].index+1;
			}
			
			MenuGameData.GetInstance().PushTeamHistoryIndex( m_TeamType, index );
			MenuGameData.GetInstance().SelectParty = index;
			Init();
			TeamInit();
			SetPartyRank(true);
		}
	}

	private void OnLoadIcon(IconDataRef icon, int index)
	{
		// Indices below the starter count are own slots, and the rest are friend slots; a load is
		// ignored when the icon is null or the slot has been emptied since the request.
		if (index < MenuGameData.GetInstance().StartersUnitIDs.Length)
		{
			var uiIdx = index;
			var startIdx = index;
			if (0 != MenuGameData.GetInstance().StartersUnitIDs[startIdx] && null != icon)
			{
				_UnitIcons[uiIdx].IconDataRef = icon;
			}
		}
		else
		{
			// With 3 own slots, a load for slot 4 maps to friend index 1.
			var friendIdx = index - MenuGameData.GetInstance().StartersUnitIDs.Length;
			var uiIdx = index;
			if (0 != MenuGameData.GetInstance().StartersFriendIDs[friendIdx] && null != icon)
			{
				// Friend icons are drawn with frame index 3.
				icon.Data.FrameIndex = 3;
				_UnitIcons[uiIdx].IconDataRef = icon;
			}
		}
	}
	/// <summary>
	/// Each wrapper fixes its slot index, giving IconManager a separate delegate per slot.
	/// </summary>
	private void OnLoadIcon0(IconDataRef icon)
	{
		OnLoadIcon(icon, 0);
	}
	private void OnLoadIcon1(IconDataRef icon)
	{
		OnLoadIcon(icon, 1);
	}
	private void OnLoadIcon2(IconDataRef icon)
	{
		OnLoadIcon(icon, 2);
	}
	private void OnLoadIcon3(IconDataRef icon)
	{
		OnLoadIcon(icon, 3);
	}
	private void OnLoadIcon4(IconDataRef icon)
	{
		OnLoadIcon(icon, 4);
	}

	//部隊変更表示
	public void OnGotoUnitList()
	{
		// The unit-list mode is set before asking MyRoomTop to open the troops screen.
		MenuGameData.GetInstance().TroopsUnitSelect = TroopsMainListMode.Units;
		m_MyRoomTop.OnTroopsUnitListClick();
	}
}
