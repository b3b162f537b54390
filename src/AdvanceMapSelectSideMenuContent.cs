/*
 * Drives the map-select side menu and turns the chosen stage into a sortie. BeginPageIn builds the
 * map selection panel and requests the friend list, and BeginPageOut and EndPageOut tear both
 * down. GameStart checks the party, stage restrictions, the required item and the cooldown, then
 * calls PrepareStep1DoGameStart, PrepareStep2DoGameStart and DoGameStart. Between these steps the
 * player confirms in dialogs, and each dialog is given the string name of the handler that resumes
 * the chain. DoGameStartExtension checks cost and action points, builds a GameInfo, fills friend
 * slots and recovers units, then sends the start request that matches the world type and hands the
 * result to StageLoader. _PrepareItemID, _OfferFriendID and _FriendSelect_Old carry state across
 * those callbacks, and the MenuGameData singleton holds the current selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class AdvanceMapSelectSideMenuContent : SubPageContent 
{
	/// <summary>
	/// Lets this menu hand off to other screens: unit recovery, the gacha and the event VS
	/// transition.
	/// </summary>
	[SerializeField]
	MyRoomTop _MyRoomTop;				//=== マイルーム上へのポインタ ===

	/// <summary>
	/// Cost indicator. OnAdvanceRecovery uses its GetActivePoint value as a minimum required cost,
	/// and WaitingLoadMap uses it to choose how the start effect spawns; it is also passed to the
	/// panel in Init.
	/// </summary>
	[SerializeField]
	ActiveCostIndicator _ActiveCost;
	/// <summary>
	/// Action point display. DoGameStartExtension freezes its updates for some map types and
	/// records the value before the start request. OnStartError lets it update again, and
	/// WaitingLoadMap plays its drop animation.
	/// </summary>
	[SerializeField]
	ActivePointIndicator _ActivePoint;

	/// <summary>
	/// Dimming sprite over the map; StartBgFilter fades it in when the page opens and out when it
	/// closes.
	/// </summary>
	[SerializeField]
	UISprite _MapFilter;


	/// <summary>
	/// Prefab spawned under _StartEffectAnchor when a map starts loading. The two From transforms
	/// are its spawn sources when the cost indicator is above zero.
	/// </summary>
	[SerializeField]
	GameObject _StartEffectPrefab;
	[SerializeField]
	GameObject _StartEffectAnchor;
	[SerializeField]
	Transform _StartEffectFromA;
	[SerializeField]
	Transform _StartEffectFromB;

	/// <summary>
	/// Start effect owned by this component; EndPageOut destroys it.
	/// </summary>
	GameObject _EffectInstance = null;
	
	/// <summary>
	/// Map selection panel. Init fills it, BeginPageOut releases its elements and WaitingLoadMap
	/// locks it during loading.
	/// </summary>
	[SerializeField]
	MapSelectScrollPanel _MapSelectPanel;

	/// <summary>
	/// Friend id chosen by PrepareStep2DoGameStart for a friend offer and read later by
	/// OnFriendOfferOK; 0 means no offer.
	/// </summary>
	long _OfferFriendID = 0;
	/// <summary>
	/// Item id carried through confirmation dialogs, whose handlers take no arguments, until
	/// DoGameStart receives it; 0 means no item.
	/// </summary>
	int _PrepareItemID = 0;
	/// <summary>
	/// Friend selection as it stood before automatic selection, used to put it back when a start
	/// request fails; null when automatic selection is off.
	/// </summary>
	List<MenuGameData.QuestFriendSelect> _FriendSelect_Old;
	/// <summary>
	/// True while an automatic unit recovery request is pending; DoGameStartExtension waits a frame
	/// at a time until it is false.
	/// </summary>
	bool _AutoRecoveryWait = false;
	
	/// <summary>
	/// Currency chosen by SetMessage_UserActionPointUseItem, then sent by OnAdvanceRecovery when
	/// the player confirms action point recovery.
	/// </summary>
	CurrencyType _CurrencyType = CurrencyType.Item;
	/// <summary>
	/// Currency chosen in GameStart's cooldown branch and sent by OnTimeCrunchRecovery.
	/// </summary>
	CurrencyType _TimeCurrencyType = CurrencyType.Item;

	/// <summary>
	/// Reusable buffers for the equipped cloth ids and levels of a friend leader, filled just
	/// before each GetCost call.
	/// </summary>
	static List<int> g_ClothIds = new List<int>();
	static List<int> g_ClothLevels = new List<int>();

	/// <summary>
	/// Runs as the page opens: it builds the panel for the current stage, fades in the dimming
	/// filter and starts loading friends.
	/// </summary>
	public override void BeginPageIn(WinMoniker thisMoniker) 
	{
		Init();

		StartBgFilter(true);

		// Started by name so that BeginPageOut can stop it with the same string.
		StartCoroutine("GetFriendList");
	}
	public override void EndPageIn(WinMoniker thisMoniker)
	{
	}
	
	public override void BeginPageOut(WinMoniker thisMoniker)
	{
		// Records this page as the previous one before it leaves.
		MenuGameData.GetInstance().PrevMoniker = thisMoniker;

		// Releases the panel elements created by Init; the next BeginPageIn rebuilds them.
		_MapSelectPanel.ReleaseElements();		

		StartBgFilter(false);

		/// フレンドリスト取得を中止
		StopCoroutine("GetFriendList");
		/// ゲーム開始処理を中止
		StopCoroutine("DoGameStartExtension");
	}
	public override void EndPageOut(WinMoniker thisMoniker)
	{
		// Setting the field back to null lets a later page-out skip the destroy, and lets
		// WaitingLoadMap set a fresh instance.
		if (_EffectInstance != null)
		{
			Destroy(_EffectInstance);
			_EffectInstance = null;
		}
	}


	/// <summary>
	/// Fades _MapFilter with NGUI's TweenAlpha. true tweens alpha to 0.5 over 0.35 seconds; false
	/// tweens it to 0 over 0.25 seconds, and only when the sprite is not already fully transparent.
	/// </summary>
	void StartBgFilter(bool filter)
	{
		if (filter)
		{
			TweenAlpha	t = TweenAlpha.Begin(_MapFilter.gameObject, 0.35f, 0.5f);
		}
		else if (0.0f < _MapFilter.alpha)
		{
			TweenAlpha	t = TweenAlpha.Begin(_MapFilter.gameObject, 0.25f, 0.0f);
		}
	}

	/// <summary>
	/// Picks the panel type from the selected stage's world type, builds the panel and fires the
	/// tutorial event. A stage missing from master data returns early, leaving the panel unbuilt.
	/// Without a world record the type stays Normal.
	/// </summary>
	void Init()
	{
		int	stageID =  MenuGameData.GetInstance().SelectStage;
		
		// ステージのマスターデータを取り出し
		MstStage.Param	mstStage = MstStage.instance.Search(stageID);
		if (mstStage == null)
		{
			return;
		}
		
		//ステージからワールドを取り出し
		MstWorld.Param	mstWorld = MstWorld.instance.Search(mstStage.worldId);
		
		
		MapSelectType	data = MapSelectType.Normal;
		
		// The flag is forced to false here; in the code below only a hard or very hard status on
		// the player's quest sets it to true.
		bool	hardEnabled = true;
		hardEnabled = false;
		
		if (mstWorld != null)
		{
			if (mstWorld.worldType == WorldType.MatchingBattle)
			{
				data = MapSelectType.MachingBattle;
			}
			else if (mstWorld.worldType == WorldType.FriendBattle)
			{
				data = MapSelectType.VSBattle;
			}
			else if (mstWorld.worldType == WorldType.VersusEvent)
			{
				data = MapSelectType.EventBattle;
			}
			else if (mstWorld.worldType == WorldType.CaptureBattle)
			{
				data = MapSelectType.OccupationBattle;
			}
			else if (mstWorld.worldType == WorldType.Normal)
			{
				// Only Normal worlds with a non-zero stage difficulty look at quest status. A
				// non-zero very hard status wins over hard status, so a quest with both set gets
				// MapSelectType.Max.
				if (mstStage.difficulty != 0)
				{
					foreach (Quest quest in Player.quests)
					{
						if (quest.mst_id == stageID)
						{
							if (0 != quest.veryhard_status)
							{
								hardEnabled = true;
								
								data = MapSelectType.Max;
							}
							else if (0 != quest.hard_status)
							{
								hardEnabled = true;
								
								data = MapSelectType.Hard;
							}
							// Stops at the first quest for this stage, even when neither status is
							// set.
							break;
						}
					}
				}
			}
		}

		// The current difficulty selection and the hard flag are passed through so the panel can
		// show the difficulty choices.
		_MapSelectPanel.CreateElements(data, _ActiveCost, MenuGameData.GetInstance().SelectDifficulty, hardEnabled);

		TutorialController.instance.EventFire("AdvanceMapSelectSideMenuContent/Init");
	}

	/// <summary>
	/// Sums the cost of the starting party. Own units are found by id and priced by
	/// UnitManager.GetCost. Friend ids are matched against PickupFriendlyForces and priced from the
	/// leader unit, its weapon and its cloths. Unknown ids add nothing, and a null id array adds
	/// nothing. For example, own units costing 5 and 7, a friend leader with friend_flag 0 costing
	/// 4 and one with friend_flag 1 give 16.
	/// </summary>
	public static int GetStarterUnitsAndPickupFriendlyForcesCost()
	{
		int totalCost = 0;

		if (MenuGameData.GetInstance().StartersUnitIDs != null)
		{
			foreach (long unitID in MenuGameData.GetInstance().StartersUnitIDs)
			{
				// 1.
				Unit	unit = Player.SearchUnit(unitID);
				
				if (unit != null)
				{
					totalCost += UnitManager.GetCost(unit);
				}
			}
		}

		if (MenuGameData.GetInstance().StartersFriendIDs != null)
		{
			// 2.
			foreach (long friendID in MenuGameData.GetInstance().StartersFriendIDs)
			{
				FriendQuest	friendData = MenuGameData.GetInstance().PickupFriendlyForces.Find(
				delegate( FriendQuest it) { return it.id == friendID; } );
				
				if (friendData != null)
				{
					FriendUnit	unit = friendData.leader_unit;
					
					// g_ClothIds and g_ClothLevels are static buffers shared by every call, so they must
					// be cleared before each friend. Each cloth adds one entry to both lists,
					// keeping the ids and levels index-aligned for GetCost.
					g_ClothIds.Clear();
					g_ClothLevels.Clear();
					foreach (FriendCloth cloth in unit.cloths)
					{
						g_ClothIds.Add(cloth.mst_id);
						g_ClothLevels.Add(cloth.level);
					}
					int		equip_weapon_id;
					// A leader without a weapon is priced with weapon id 0 and level 0.
					if (unit.weapon == null) equip_weapon_id = 0; else equip_weapon_id = unit.weapon.mst_id;
					int		equip_weapon_level;
					if (unit.weapon == null) equip_weapon_level = 0; else equip_weapon_level = unit.weapon.level;
					// Friends whose friend_flag is 1 add nothing to the total; any other flag
					// value adds the leader's full cost.
					totalCost += (friendData.friend_flag != 1) ? UnitManager.GetCost(unit.mst_id, equip_weapon_id, equip_weapon_level, g_ClothIds, g_ClothLevels) : 0;
				}
			}
		}

		return totalCost;
	}

	/// <summary>
	/// Sends the action point recovery request with the chosen currency. Its success dialog leads
	/// to OnStartErrorActionPointRecovery, which runs DoGameStart again with the stored item id.
	/// </summary>
	private void PostActionPointRecovery(CurrencyType currency)
	{
		print("PostUserActionPointRecovery : " + currency);
		MenuNetworkManager.PostActionPointRecovery(gameObject, currency, 
			delegate(JsonRpc.UserRecoveryRes res)
			{
				MessageDialog.OpenOK(MessageManager.GetTitle(10013), MessageManager.GetMessage(10013), 
				                     1.0f, gameObject, "OnStartErrorActionPointRecovery");
			});

	}
	public void OnAdvanceRecovery()
	{
		print("OnAdvanceRecovery");
		// The required cost is the larger of the party cost and the indicator's value. For
		// example, with party cost 12 and indicator 15, 20 points needs no recovery, while 10
		// points sends the request.
		int		nowActionPoint = Player.ActivePoint(Player.user);
		int		unitsCost = GetStarterUnitsAndPickupFriendlyForcesCost();
		int		totalCost = Mathf.Max(unitsCost, _ActiveCost.GetActivePoint());
		
		if (totalCost <= nowActionPoint)
		{
			MessageDialogSimple.OpenOK("エラー","回復する必要はありません。",0.15f,null,string.Empty);
			return;
		}
		PostActionPointRecovery(_CurrencyType);
	}
	public void OnPartyRecovery()
	{
		// Gathers the starting party's non-zero slot ids, since 0 marks an empty slot, and opens
		// the troops recovery screen with them as the pickup list.
		List<long> recoveryList = new List<long>();
		foreach (long unitID in MenuGameData.GetInstance().StartersUnitIDs)
		{
			if (0 < unitID)
			{
				recoveryList.Add(unitID);
			}
		}
		MenuGameData.GetInstance().InitPickupUnitList(recoveryList);
		_MyRoomTop.OnTroopsUnitRecoveryClick();
	}
	public void OnUnitRecovery()
	{
		List<long> recoveryList = new List<long>();
		// Unlike OnPartyRecovery, this starts from all of MenuGameData.UnitIDs and keeps only the
		// units GetRecoveryTargetUnits returns.
		foreach (Unit unit in UnitManager.GetRecoveryTargetUnits(new List<long>(MenuGameData.GetInstance().UnitIDs)))
		{
			if (0 < unit.id)
			{
				recoveryList.Add(unit.id);
			}
		}
		MenuGameData.GetInstance().InitPickupUnitList(recoveryList);
		_MyRoomTop.OnTroopsUnitRecoveryClick();
	}

	//===============================================================
	//=== ボタンの「使用」押下 ===

	Itemlist GetEventItem()
	{
		// Returns the first held item whose master type is Event, whose param equals the selected
		// event's id and whose amount is above zero. Returns null when no event is selected or
		// nothing matches.
		if (0 < MenuGameData.GetInstance().SelectEvent)
		{
			MstEvent.Param	mstEvent = MstEvent.instance.Search(MenuGameData.GetInstance().SelectEvent);
			foreach (Itemlist item in Player.items)
			{
				MstItem.Param		param = MstItem.instance.Search(item.mst_item_id);
				if (param != null && param.type == ItemType.Event && param.param == mstEvent.id && 0 < item.amount)
				{
					return item;
				}
			}
		}
		return null;
	}

	public void OnUseItem()
	{
		// Without an event item, the dialog offers the gacha through OnItemGetOk. With one, it
		// confirms using it and shows the amount before and after, where after is amount minus
		// one; OK leads to OnOkUseItem.
		Itemlist	item = GetEventItem();

		if (item == null)
		{
			MessageDialog.Open("エラー", "アイテムは\nガチャのおまけで\n入手できます。", 1.0f, gameObject, "OnItemGetOk", "OnItemGetCancel");		
		}
		else
		{
			MstItem.Param	mstItem = MstItem.instance.Search(item.mst_item_id);
			string	title = MessageManager.GetTitle(10020);
			string	msg = MessageManager.GetMessage(10020, new Dictionary<string, string> {
				{"ItemName", mstItem.name},
				{"ItemDamage", mstItem.param3.ToString()},
				{"ItemPoint", mstItem.param2.ToString()},
				{"ItemBefore", item.amount.ToString()},
				{"ItemAfter", (item.amount - 1).ToString()}
			});
			MessageDialog.Open(title, msg, 1.0f, gameObject, "OnOkUseItem", "OnItemGetCancel");
		}
	}
	void OnItemGetOk()
	{
		_MyRoomTop.OnBarracksGachaClick();
	}
	void OnItemGetCancel()
	{
	}
		
	void OnOkUseItem()
	{
		// Looks the item up again when OK is pressed instead of keeping the one found in
		// OnUseItem, then starts the prepare chain with its master id.
		Itemlist eventItem = GetEventItem();
		PrepareStep1DoGameStart(eventItem.mst_item_id);
	}
	/// <summary>
	/// First prepare step, for stages that consume an item. When RequireStageItem reports a
	/// requirement, enough stock opens a confirmation whose OK runs step 2, and too little shows a
	/// notice that ends the chain. Stages with no requirement go straight to step 2. For example,
	/// needing 3 with 5 held shows an after-count of 2, while holding 2 shows the shortage notice.
	/// </summary>
	void PrepareStep1DoGameStart(int item_id)
	{
		MstItem.Param		requireItem;
		int					requireItemCount;
		int					hasItemCount;
		
		if (RequireStageItem(out requireItem, out requireItemCount, out hasItemCount))
		{
			// Stored because OnRequireStageItemOK takes no arguments and must pass this id on to
			// step 2.
			_PrepareItemID = item_id;
			
			if (requireItemCount <= hasItemCount)
			{
				int messageID = 10080;

				string title = MessageManager.GetTitle(messageID);
				string msg = MessageManager.GetMessage(messageID,new Dictionary<string, string>{
					{"ItemName",requireItem.name},
					{"UseCount",requireItemCount.ToString()},
					{"NowCount",hasItemCount.ToString()},
					{"AfterCount",(hasItemCount-requireItemCount).ToString()}
				});

				MessageDialog.Open(title, msg, 0.2f, gameObject, "OnRequireStageItemOK", "OnRequireStageItemCancel");
			}
			else
			{
				int messageID = 10081;

				string	title = MessageManager.GetTitle(messageID);
				string	msg = MessageManager.GetMessage(messageID,new Dictionary<string, string>{
					{"ItemName",requireItem.name},
					{"UseCount",requireItemCount.ToString()},
					{"NowCount",hasItemCount.ToString()},
				});
				
				MessageDialog.OpenOK(title, msg, 0.2f, null, string.Empty);
			}
		}
		else
		{
			PrepareStep2DoGameStart(item_id);
		}
	}
	void OnRequireStageItemOK()
	{
		PrepareStep2DoGameStart(_PrepareItemID);
	}
	
	void OnRequireStageItemCancel()
	{
	}

	/// <summary>
	/// Second prepare step: it may offer a friend request before the start. The search runs only
	/// when the friend array exists and has fewer than 30 entries. It takes the first starting
	/// friend whose pickup entry has friend_flag 0. OK and Cancel both go on to DoGameStart;
	/// without a candidate DoGameStart runs at once.
	/// </summary>
	void PrepareStep2DoGameStart(int item_id)
	{
		_PrepareItemID = item_id;

		/// *** フレンド申請 *** ///
		string offerFriendName = string.Empty;
		// Reset on each pass so an offer from an earlier attempt is not repeated.
		_OfferFriendID = 0;
		if (Player.friends != null && Player.friends.Length < 30)
		{
			foreach (long unitFriendID in MenuGameData.GetInstance().StartersFriendIDs)
			{
				// The id is narrowed to int before it is compared with the pickup entries' ids.
				int friendID = (int)unitFriendID;
				foreach (FriendQuest data in MenuGameData.GetInstance().PickupFriendlyForces)
				{
					if (data.friend_flag == 0 && data.id == friendID)
					{
						_OfferFriendID = friendID;
						offerFriendName = data.name;
						break;
					}
				}
				// Leaves the outer loop once a candidate is found, so at most one offer is made.
				if (0 < _OfferFriendID)
				{
					break;
				}
			}
		}
		
		if (0 < _OfferFriendID)
		{
			MessageDialog.Open("友軍申請", offerFriendName + "さんに友軍申請を送りますか？",
			                   0.2f, gameObject, "OnFriendOfferOK", "OnFriendOfferCancel");		
		}
		else
		{
			DoGameStart(_PrepareItemID);
		}
	}

	//================================================================
	private void OnFriendOfferOK()
	{
		// Sends the friend offer. Success starts the game with the stored item id. Error code 102
		// also starts it, while other error codes do not start it from this callback.
		print("PostFriendOffer");
		MenuNetworkManager.PostFriendOffer(_OfferFriendID, gameObject, 
			delegate(JsonRpc.FriendOfferRes res)
			{
				DoGameStart(_PrepareItemID);
			},
			delegate(int error_code)
			{
				//102の友軍申請失敗を確認した場合はエラーダイアログを出さずにゲームスタートをしても良い。
				if (error_code == 102)
				{
					DoGameStart(_PrepareItemID);
				}
			});
	}
	private void OnNetworkError_102()
	{
		// Continues the start with the stored item id, the same as the offer's success path.
		DoGameStart(_PrepareItemID);
	}
	
	private void OnFriendOfferCancel()
	{
		// Declining the offer still starts the game.
		DoGameStart(_PrepareItemID);
	}

	//================================================================
	private void DoGameStart(int item_id)
	{
		// Starts the start coroutine through its IEnumerator.
		StartCoroutine(DoGameStartExtension(item_id));
	}
	/// <summary>
	/// Sortie effect and map load. It shows the connecting indicator, plays the point drop
	/// animation, locks the panel and spawns the start effect, then waits before loading. Callers
	/// start it by name with the first map id.
	/// </summary>
	private IEnumerator WaitingLoadMap(int mapID)
	{
		WaitingAnimation.instance.SetConnecting(true);

		_ActivePoint.DropAminaton(0.5f);
		_MapSelectPanel.Lock();
		_EffectInstance = Util.Instantiate(_StartEffectPrefab, _StartEffectAnchor.transform);

		// A positive cost spawns the effect between the two source transforms; otherwise both ends
		// are the anchor.
		if (0 < _ActiveCost.GetActivePoint())
		{
			_EffectInstance.GetComponent<AdvanceStartEffect>().Spawn(_StartEffectFromA, _StartEffectFromB);
		}
		else
		{
			_EffectInstance.GetComponent<AdvanceStartEffect>().Spawn(_StartEffectAnchor.transform, _StartEffectAnchor.transform);
		}
		// The 0.8 second wait lets the effect play before LoadMap takes over.
		yield return new WaitForSeconds(0.8f);

		LoadingController.currentInstance.LoadMap(mapID,false);
	}
	//============================================================================
	// ショップコイン購入への誘導
	//		
#region SHOP
	private void OnPurchaseCoin()
	{
		// チュートリアルによるリトライ
		TutorialController.instance.EventFire("AdvanceMapSelectSideMenuContent/Error");

		// Reached from the dialogs shown when neither items nor Vel cover a cooldown or an action
		// point shortage.
		ShopDialog.CreateDialog(null);
	}

	private void OnPurchaseCancel()
	{
	}
#endregion

	private void OnStartError()
	{
		// チュートリアルによるリトライ
		TutorialController.instance.EventFire("AdvanceMapSelectSideMenuContent/Retry");
		// Lets the action point display update again after DoGameStartExtension froze it for some
		// map types.
		_ActivePoint._UpdateStop = false;
	}

	private void OnEventBattleStartError()
	{
		// Failed event battle starts leave through the event VS transition rather than staying on
		// this page.
		_MyRoomTop.OnAdvanceEventVSSkipTransition();
	}

	void OnEventBattleStartError_PointRecoveryOK()
	{
		// Finds the held item with master id 7 and subtype EventAction, then sends an event
		// recovery request paying with Item. The amount recovered is that item's master param2.
		// The success dialog leads to OnEventBattleStartError_PointRecoveryFinish, which retries
		// the start.
		int						itemID = 7;
		Itemlist				itemdata = GetItemAmount(itemID, ItemSubType.EventAction);
		MstItem.Param	mstItem = MstItem.instance.Search(itemdata.mst_item_id);
		CurrencyType	currency = CurrencyType.Item;
		int						recoveryNum = mstItem.param2;

		MenuNetworkManager.PostUserEvent_recovery(gameObject, currency, recoveryNum, 
		    delegate(JsonRpc.UserEvent_recoveryRes onSuccess)
		    {
				int messageID = 10092;

				string	title = MessageManager.GetTitle(messageID);
		        string	msg = MessageManager.GetMessage(messageID,new Dictionary<string, string>());
		        
				MessageDialog.OpenOK(title, msg, 0.15f, gameObject, "OnEventBattleStartError_PointRecoveryFinish");
		    }
		);
	}

	void OnEventBattleStartError_PointRecoveryFinish()
	{
		// Retries the start with the item id stored before the failed attempt.
		DoGameStart(_PrepareItemID);	
	}
	
	private void OnStartErrorActionPointRecovery()
	{
		// Retries the start after action point recovery, keeping the stored item id.
		DoGameStart(_PrepareItemID);
	}

	/// <summary>
	/// Returns "title name" for each starting unit that fails GameInfo.StageRegulationCheck against
	/// the stage limit; an empty list means all pass. Ids that do not resolve to a unit are
	/// skipped. The third argument is whether the unit's weapon value equals 0.
	/// </summary>
	public static List<string> StageRegulationPartyMemberCheck(MstStage.Param mstStage, long[] ids)
	{
		List<string>	limitPartyMemberNames = new List<string>();
		
		int index = 0;
		foreach (long unitId in ids)
		{
			Unit unit = Player.SearchUnit(unitId);
			if(null == unit) continue;
			MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);
			
			Debug.Log("StageRegulationPartyMemberCheck:index=" + index + ", name=" + mstUnit.name);
			Debug.Log("StageLimit:"+mstStage.limit);
			switch(mstStage.limit)
			{
			case StageLimitType.ChiefWeaponSword:
			case StageLimitType.ChiefWeaponKnife:
			case StageLimitType.ChiefWeaponClub:
			case StageLimitType.ChiefWeaponBow:
			case StageLimitType.ChiefWeaponWand:
			case StageLimitType.ChiefWeaponGun:
			case StageLimitType.ChiefWeaponSpear:
			case StageLimitType.ChiefWeaponLargeSword:
			case StageLimitType.ChiefWeaponLongBow:
			case StageLimitType.ChiefWeaponHand:
				// For chief-weapon limits, index is raised only here, so only the first unit that
				// resolves is checked and the rest are ignored.
				if (index == 0)
				{
					index++;
					if (!GameInfo.StageRegulationCheck(mstStage, mstUnit, 0L == unit.weapon))
					{
						limitPartyMemberNames.Add(mstUnit.title + " " + mstUnit.name);
					}
				}
				break;

			case StageLimitType.WeaponSword:
			case StageLimitType.WeaponKnife:
			case StageLimitType.WeaponClub:
			case StageLimitType.WeaponBow:
			case StageLimitType.WeaponWand:
			case StageLimitType.WeaponGun:
			case StageLimitType.WeaponSpear:
			case StageLimitType.WeaponLargeSword:
			case StageLimitType.WeaponLongBow:
			case StageLimitType.WeaponHand:
				// Weapon limits check every resolved unit, exactly as the default case does.
				if (!GameInfo.StageRegulationCheck(mstStage, mstUnit, 0L == unit.weapon))
				{
					limitPartyMemberNames.Add(mstUnit.title + " " + mstUnit.name);
				}
				break;

			default:
				if (!GameInfo.StageRegulationCheck(mstStage, mstUnit, 0L == unit.weapon))
				{
					limitPartyMemberNames.Add(mstUnit.title + " " + mstUnit.name);
				}
				break;
			}
		}

		return limitPartyMemberNames;
	}
	/// <summary>
	/// Applies the stage limit to friend leaders and returns their "title name" for each one that
	/// fails. Ids not found in PickupFriendlyForces are skipped. Chief-weapon limits add nothing
	/// for friends. FriendAutoSelectProcess also calls this with a one-element array to screen a
	/// single candidate.
	/// </summary>
	public static List<string> StageRegulationPartyFriendCheck(MstStage.Param mstStage, long[] ids)
	{
		List<string>	limitPartyMemberNames = new List<string>();
		
		foreach (long friendId in ids)
		{
			FriendQuest friendData = MenuGameData.GetInstance().PickupFriendlyForces.Find(
				delegate(FriendQuest it ){ return it.id == friendId; } );
			if (friendData == null) continue;
			
			switch(mstStage.limit)
			{
			case StageLimitType.ChiefWeaponSword:
			case StageLimitType.ChiefWeaponKnife:
			case StageLimitType.ChiefWeaponClub:
			case StageLimitType.ChiefWeaponBow:
			case StageLimitType.ChiefWeaponWand:
			case StageLimitType.ChiefWeaponGun:
			case StageLimitType.ChiefWeaponSpear:
			case StageLimitType.ChiefWeaponLargeSword:
			case StageLimitType.ChiefWeaponLongBow:
			case StageLimitType.ChiefWeaponHand:
				break;
				
			case StageLimitType.WeaponSword:
			case StageLimitType.WeaponKnife:
			case StageLimitType.WeaponClub:
			case StageLimitType.WeaponBow:
			case StageLimitType.WeaponWand:
			case StageLimitType.WeaponGun:
			case StageLimitType.WeaponSpear:
			case StageLimitType.WeaponLargeSword:
			case StageLimitType.WeaponLongBow:
			case StageLimitType.WeaponHand:

				MstUnit.Param leaderUnitData = MstUnit.instance.Search(friendData.leader_unit.mst_id);
				// Friend leaders carry a weapon object, so weaponless here means that object is
				// null.
				bool isWeaponless = (null == friendData.leader_unit.weapon); //リーダーの武器が無しかどうか

				if (!GameInfo.StageRegulationCheck(mstStage, leaderUnitData, isWeaponless))
				{
					limitPartyMemberNames.Add(leaderUnitData.title + " " + leaderUnitData.name);
				}

				break;
				
			default:

				MstUnit.Param leaderUnitData2 = MstUnit.instance.Search(friendData.leader_unit.mst_id);

				if (!GameInfo.StageRegulationCheck(mstStage, leaderUnitData2, (null == friendData.leader_unit.weapon)))
				{
					limitPartyMemberNames.Add(leaderUnitData2.title + " " + leaderUnitData2.name);
				}

				break;
			}
		}
		
		return limitPartyMemberNames;
	}

	/// <summary>
	/// Returns each unit name that occurs more than once among the starting units. Zero ids,
	/// unknown units, units whose type is not Normal and units with an empty title are not counted.
	/// For example, two Normal units both named "A" and titled give ["A"].
	/// </summary>
	public static List<string> PartyMemberCheck(long[] ids)
	{
		Dictionary<string, int> targetTable = new Dictionary<string, int>();
		foreach (long unitId in ids)
		{
			if (unitId == 0) continue;
			
			Unit unit = Player.SearchUnit(unitId);
			if (unit == null) continue;
			
			MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);
			if (mstUnit.type != UnitType.Normal) continue;
			if (string.IsNullOrEmpty(mstUnit.title)) continue;
			
			if (targetTable.ContainsKey(mstUnit.name))
			{
				targetTable[mstUnit.name]++;
			}
			else
			{
				targetTable.Add(mstUnit.name, 1);
			}
		}

		List<string>	overLapNames = new List<string>();
		foreach (KeyValuePair<string, int> target in targetTable)
		{
			if (1 < target.Value)
			{
				overLapNames.Add(target.Key);
			}
		}
		
		return overLapNames;
	}
	
	//==============================================================================================================
	//=====ここからはじまる

	public void GameStart()
	{
		// Entry point for the start button. Checks run in this order: party members deployed,
		// stage restrictions, duplicate names, required item and cooldown. Each failure shows a
		// dialog and returns. Only when all pass does it call PrepareStep1DoGameStart with item 0.
		int					selectStageId = MenuGameData.GetInstance().SelectStage;

		print("Enter GameStart");		
		int			numUnit = 0;
		// Counts party members of Normal or Summon type across all of Player.units, not the
		// starting slots.
		foreach (Unit unit in Player.units)
		{
			if (0 != unit.party_id)	//パーティに居るなら
			{
				//ユニットのタイプの確認
				MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);
				if (mstUnit != null)
				{
					if ((mstUnit.type == UnitType.Normal) || (mstUnit.type == UnitType.Summon))
					{
						//プレイヤーユニットであるならカウント
						numUnit ++;
					}
				}
			}
		}
		//エラー処理zeroなら
		if (0 == numUnit)
		{
			MessageDialog.OpenOK("エラー", "ユニットが全て兵舎にいます", 0.15f);
			return;
		}

		/// === ステージ制限による編成条件のチェック === ///
		MstStage.Param	mstStage = MstStage.instance.Search(selectStageId);
		MstMap.Param	mstMainMap = GameInfo.StageMainMap(mstStage);
		// Restriction and duplicate-name checks apply only to these map types; the others skip
		// straight to the item check.
		if (mstMainMap.mapType == MapType.Normal ||
		    mstMainMap.mapType == MapType.BattleRoyal ||
		    mstMainMap.mapType == MapType.Boss ||
		    mstMainMap.mapType == MapType.Movie ||
		    mstMainMap.mapType == MapType.NormalRaid ||
		    mstMainMap.mapType == MapType.MultiRaid ||
			mstMainMap.mapType == MapType.TeamBattle)
		{
			//=== 条件制限 ===
			//パーティメンバー
			List<string>	limitPartyNames = StageRegulationPartyMemberCheck(mstStage, MenuGameData.GetInstance().StartersUnitIDs);
			//フレンド
			limitPartyNames.AddRange(AdvanceMapSelectSideMenuContent.StageRegulationPartyFriendCheck(mstStage, MenuGameData.GetInstance().StartersFriendIDs));

			string	limitPartyNamesText = string.Empty;
			foreach (string limitPartyName in limitPartyNames)
			{
				limitPartyNamesText += limitPartyName + "\n";
			}
			// A non-empty joined text means at least one member failed.
			if (!string.IsNullOrEmpty(limitPartyNamesText))
			{
				
				var	message_id = 0;
				message_id = StageLimitMessageID(mstStage);
				
				// A dedicated master message, when it exists, is shown without the list of names.
				// An id that has no master entry is logged and falls back to the generic list, and
				// so does id 0.
				if (0 < message_id)
				{
					if (MstMessage.instance.Search(message_id) != null)
					{
						string title = MstMessage.instance.Search(message_id).title;
						string message = MstMessage.instance.Search(message_id).message;	
						
						MessageDialog.OpenOK(title, message, 0.25f, gameObject, string.Empty);
					}
					else
					{
						Debug.LogWarning("MstMessages未設定ID=" + message_id);
						MessageDialog.OpenOK("ユニット選択エラー", "次のユニットがステージ制限にかかっています。\n\n" + limitPartyNamesText, 0.15f);
					}
				}
				else
				{
					MessageDialog.OpenOK("ユニット選択エラー", "次のユニットがステージ制限にかかっています。\n\n" + limitPartyNamesText, 0.15f);
				}
				return;
			}
			//===名前被りチェック
			List<string>	markedPartyNames = PartyMemberCheck(MenuGameData.GetInstance().StartersUnitIDs);
			string	markedPartyNamesText = string.Empty;
			foreach (string markedPartyName in markedPartyNames)
			{
				markedPartyNamesText += markedPartyName + "\n";
			}
			// Duplicate names are checked only after restrictions pass, so only one of the two
			// errors is shown per press.
			if (!string.IsNullOrEmpty(markedPartyNamesText))
			{
				MessageDialog.OpenOK("ユニット選択エラー", "同じ名前のユニットでパーティを組むことはできません。\n\n" + markedPartyNamesText, 0.15f);
				return;
			}
		}

		//=== アイテムチェック ===
		//must be IsUseGameStartItem and !IsUseItemCountCheck

		if (IsUseGameStartItem() && (!IsUseItemCountCheck()))
		{
			int needItemCount = 0;
			int possessItemCount = 0;

			int stageId =  MenuGameData.GetInstance().SelectStage;

			// ステージのマスターデータを取り出し
			MstStage.Param	stageData = MstStage.instance.Search(stageId);

			if (stageData != null)
			{
				needItemCount = stageData.requireItemNum;
				MstItem.Param stageItem = MstItem.instance.Search (stageData.requireItem);

				foreach (Itemlist item in Player.items)
				{
					// Held count comes from the first inventory entry with the required item id
					// and stays 0 when there is none.
					if(item.mst_item_id == mstStage.requireItem)
					{
						possessItemCount = item.amount;
						break;
					}
				}

				int	messageID = 10081;

				string	title = MessageManager.GetTitle(messageID);
				string	msg = MessageManager.GetMessage(messageID,new Dictionary<string, string>{
					{"ItemName",stageItem.name},
					{"UseCount", needItemCount.ToString()},
					{"NowCount", possessItemCount.ToString()},
				});
				
				MessageDialog.OpenOK(title, msg, 0.2f, null, string.Empty);
				return;
			}
		}
		
		//=== 低ポイント ===
		//時間が足りない時
		UseItemData timeQuestCrunchUseItem;
		// A positive QuestInterval means the stage is still cooling down, so the player is offered
		// a time crunch instead of a start. Every branch here returns, so the start waits for
		// OnTimeCrunchRecovery.
		if (QuestInterval() > 0)
		{
			TutorialController.instance.EventFire("AdvanceMapSelectSideMenuContent/InsufficientCooling");

			timeQuestCrunchUseItem = ItemUseManager.GetQuestTimeCrunchUseItemData();
			// Items take priority: Item and Ticket currencies each show their own confirmation,
			// while any other currency type shows nothing. With no items but Vel the Vel
			// confirmation is shown; with neither the shop is offered.
			if (0 < timeQuestCrunchUseItem.UseItemCount)
			{
				_TimeCurrencyType = timeQuestCrunchUseItem.nCurrecyType;
				switch(_TimeCurrencyType)
				{
					case CurrencyType.Item:
						int	messageID = 10015;
						
						string title = MessageManager.GetTitle(messageID);
						string msg = MessageManager.GetMessage(messageID, new Dictionary<string, string> {
							{"WaitTime",_MapSelectPanel.WaitTime},
							{"BeforeItem",timeQuestCrunchUseItem.BeforeItem.ToString()},
							{"AfterItem",timeQuestCrunchUseItem.AfterItem.ToString()}
						});
						
						MessageDialog.Open(title, msg, 0.15f, gameObject, "OnTimeCrunchRecovery");

						break;

					case CurrencyType.Ticket:
						int	messageID2 = 10036;

						string title2 = MessageManager.GetTitle(messageID2);
						string msg2 = MessageManager.GetMessage(messageID2, new Dictionary<string, string> {
							{"WaitTime",_MapSelectPanel.WaitTime},
							{"BeforeItem",timeQuestCrunchUseItem.BeforeItem.ToString()},
							{"AfterItem",timeQuestCrunchUseItem.AfterItem.ToString()}
						});
						
						MessageDialog.Open(title2, msg2, 0.15f, gameObject, "OnTimeCrunchRecovery");
						
						break;
				}
			}
			else if (0 < timeQuestCrunchUseItem.UseStoneCount)	//ベルが入っていたら
			{
				_TimeCurrencyType = CurrencyType.Vel;

				int	messageID = 10016;
				
				string	title = MessageManager.GetTitle(messageID);
		        string	msg = MessageManager.GetMessage(messageID,new Dictionary<string, string>{
		        	{ "WaitTime", _MapSelectPanel.WaitTime},
		        	{ "BeforeItem", timeQuestCrunchUseItem.BeforeStone.ToString()},
		        	{ "AfterItem", timeQuestCrunchUseItem.AfterStone.ToString()},
					{"VelUse",timeQuestCrunchUseItem.UseStoneCount.ToString()}
		        	});
		        
				MessageDialog.Open(title, msg, 0.15f, gameObject, "OnTimeCrunchRecovery");
			}
			else	//ベルも足りなかったら
			{
				int	messageID = 10017;

				string	title = MessageManager.GetTitle(messageID);
		        string	msg = MessageManager.GetMessage(messageID,new Dictionary<string, string>{
		        	{ "WaitTime", _MapSelectPanel.WaitTime}
		        	});

				MessageDialog.Open(title, msg, 0.15f, gameObject, "OnPurchaseCoin", "OnPurchaseCancel");
			}
			return;
		}
		
		//足りなかったらこの中で行動力回復するかどうか聞いてる。
		PrepareStep1DoGameStart(0);
	}
	
	private int RequireUnit()
	{
		// Returns the stage's required unit master id only when the player has a quest for the
		// selected stage and the value is positive; otherwise 0.
		int	stageID =  MenuGameData.GetInstance().SelectStage;
		foreach (Quest quest in Player.quests)
		{
			if (quest.mst_id == stageID)
			{
				MstStage.Param	mstStage = MstStage.instance.Search(stageID);
				if (mstStage != null && 0 < mstStage.requireUnit)
				{
					return mstStage.requireUnit;
				}
			}
		}
		return 0;
	}

	private int RequireItem()
	{
		// Same lookup as RequireUnit, for the stage's required item id.
		int	stageID =  MenuGameData.GetInstance().SelectStage;
		foreach (Quest quest in Player.quests)
		{
			if (quest.mst_id == stageID)
			{
				MstStage.Param	mstStage = MstStage.instance.Search(stageID);
				if (mstStage != null && 0 < mstStage.requireItem)
				{
					return mstStage.requireItem;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Reports whether the selected stage consumes an item, and fills the outputs. Returns false
	/// for raids, a missing stage, a required count of 0 or less, or an item missing from master
	/// data. The count output keeps the stage value even when the item lookup fails. When true,
	/// hasItemCount is the first matching inventory amount, or 0.
	/// </summary>
	private bool RequireStageItem(out MstItem.Param mstItem, out int requireItemCount, out int hasItemCount)
	{
		mstItem = null;
		requireItemCount = 0;
		hasItemCount = 0;

		//マルチレイドは除く。

		if (0 < MenuGameData.GetInstance().SelectRaid)
		{
			return false;
		}
		
		int stageId =  MenuGameData.GetInstance().SelectStage;

		// ステージのマスターデータを取り出し
		MstStage.Param	mstStage = MstStage.instance.Search(stageId);
		if (mstStage == null)
		{
			return false;
		}

		requireItemCount = mstStage.requireItemNum;
		if (requireItemCount <= 0)
		{
			return false;
		}

		mstItem = MstItem.instance.Search (mstStage.requireItem);

		if (mstItem == null)
		{
			return false;
		}

		foreach (Itemlist item in Player.items)
		{
			if(item.mst_item_id == mstStage.requireItem)
			{
				hasItemCount = item.amount;
				break;
			}
		}

		return true;
	}

	/// <summary>
	/// Returns the remaining cooldown as a positive number, or 0 or a negative value when the stage
	/// can be played; callers treat only values above 0 as cooling. Raids use the raid's restart
	/// time. Quests use restart_at only for LineDefense, TowerDefense and TeamBattle stages whose
	/// wait is positive.
	/// </summary>
	private double QuestInterval()
	{
		long raidId =  MenuGameData.GetInstance().SelectRaid;
		
		if (0 < raidId)
		{
			RaidStage data = System.Array.Find(Player.raidstages, it => it.id == raidId);
			if (data != null)
			{
				System.DateTimeOffset		now = System.DateTimeOffset.UtcNow;
				// ServerTimeSpan is negated so that a restart time still in the future gives a
				// positive interval.
				double						interval = -PlayerUtils.ServerTimeSpan(data.restart_at, now);
				
				if (0.0 < interval)
				{
					return interval;
				}
			}
		} else
		{
			int	stageId =  MenuGameData.GetInstance().SelectStage;

			// 前回プレイ時間から必要な時間が経過しているかを判断
			foreach (Quest quest in Player.quests)
			{
				if (quest.mst_id == stageId)
				{
					System.DateTimeOffset	nowTime = System.DateTimeOffset.UtcNow;
					
					// ステージのマスターデータを取り出し
		 			MstStage.Param	mstStage = MstStage.instance.Search(stageId);
					
					if (mstStage != null && 0 < mstStage.wait)
					{
						MstMap.Param	mstMainMap = GameInfo.StageMainMap(mstStage);
						
						if (mstMainMap.mapType == MapType.LineDefense ||
					    mstMainMap.mapType == MapType.TowerDefense || mstMainMap.mapType == MapType.TeamBattle)
						{
							// A quest never started, or one whose restart time has passed, returns
							// the negated wait, which reads as not cooling.
							if (false == PlayerUtils.IsNullOrEmptyDateTime(quest.last_start_at))
							{
								double		interval = -PlayerUtils.ServerTimeSpan(quest.restart_at, nowTime) ;
								if (0.0 < interval)
								{
									return interval;
								}
								return -mstStage.wait;
							}
							return -mstStage.wait;
						}
					}
					// Only the first quest for the stage is considered.
					break;
				}
			}
		}
		return 0.0;
	}
	
	//=========================
	//=== タイムクランチ ===
	void OnTimeCrunchRecovery()
	{
		// Spends the chosen currency to skip the cooldown. Raids post a raid time crunch, and when
		// the raid stage is not found nothing is sent. Quests post a quest time crunch, then
		// refresh quest info for the stage's world. Every completion path shows the same dialog,
		// which leads to OnQuestTimecrounchToQuestStart.
		long raidId =  MenuGameData.GetInstance().SelectRaid;

		if (0 < raidId)
		{
			RaidStage data = System.Array.Find(Player.raidstages, it => it.id == raidId);
			if (data != null)
			{
				MenuNetworkManager.PostRaidTimecrunch(_TimeCurrencyType, raidId, gameObject, 
					delegate(JsonRpc.RaidTimecrunchRes res)
					{
						string	title = MessageManager.GetTitle(10018);
					    string	msg = MessageManager.GetMessage(10018);
					    
						MessageDialog.OpenOK(title, msg, 0.15f, gameObject, "OnQuestTimecrounchToQuestStart");
					});
			}
		}
		else
		{
			MstStage.Param mstStage = MstStage.instance.Search(MenuGameData.GetInstance().SelectStage);

			MenuNetworkManager.PostQuestTimecrunch(
				_TimeCurrencyType, 
				mstStage.id, 
				gameObject, 
				delegate(JsonRpc.QuestTimecrunchRes res)
				{
					MstWorld.Param mstWorld = MstWorld.instance.Search(mstStage.worldId);
					// Without a world record the quest info refresh is skipped and the dialog is
					// shown at once.
					if (mstWorld == null)
					{
						string	title = MessageManager.GetTitle(10018);
						string	msg = MessageManager.GetMessage(10018);
						
						MessageDialog.OpenOK(title, msg, 0.15f, gameObject, "OnQuestTimecrounchToQuestStart");
						return;
					}

					Player.GetQuestInfo(
						mstWorld.worldType, 
						mstStage.worldId, 
						delegate(JsonRpc.QuestRes qr)
						{
							// The stage interface may not exist on this screen, so its connecting
							// state is cleared only when an instance is present.
							if (StageInterfaceController.instance)
							{
								StageInterfaceController.instance.SetConnecting(false);
							}
							
							string	title = MessageManager.GetTitle(10018);
							string	msg = MessageManager.GetMessage(10018);
							
							MessageDialog.OpenOK(title, msg, 0.15f, gameObject, "OnQuestTimecrounchToQuestStart");
						}, 
						delegate(string error)
						{
							Debug.LogWarning("クエスト情報の更新に失敗しています");
							if (StageInterfaceController.instance)
							{
								StageInterfaceController.instance.SetConnecting(false);
							}
							
							string	title = MessageManager.GetTitle(10018);
							string	msg = MessageManager.GetMessage(10018);
							
							MessageDialog.OpenOK(title, msg, 0.15f, gameObject, "OnQuestTimecrounchToQuestStart");
						});
				});
		}
	}
	
	void OnQuestTimecrounchToQuestStart()
	{
		// Restarts from step 1 with no item, so the required-item confirmation and the friend
		// offer run again.
		PrepareStep1DoGameStart(0);
	}
	
	void SetMessage_UserActionPointUseItem(UseItemData useItem)
	{
		// Picks one of three dialogs for an action point shortage. Recovery items set the currency
		// to Item and show the recovery value from master item 4. Otherwise a non-negative Vel
		// balance after use sets the currency to Vel. A negative balance offers the shop. Both
		// confirmations lead to OnAdvanceRecovery.
		int	messageID = 0;

		if (0 < useItem.UseItemCount)
		{
			messageID = 10010;

			_CurrencyType = CurrencyType.Item;
        
			MstItem.Param	mstItem = MstItem.instance.Search(4);

			string	title = MessageManager.GetTitle(messageID);
        	string	msg = MessageManager.GetMessage(messageID,new Dictionary<string, string>{
	    		{"Value", mstItem.param.ToString()},
		    	{"BeforeItem", useItem.BeforeItem.ToString()},
				{"AfterItem", useItem.AfterItem.ToString()}
			    });

			MessageDialogSimple.Open(title,msg,0.15f, gameObject, "OnAdvanceRecovery");

		}
		else
		{
			if (0 <= useItem.AfterStone)
			{
				messageID = 10011;
				_CurrencyType = CurrencyType.Vel;
				
				string	title = MessageManager.GetTitle(messageID);
				string	msg = MessageManager.GetMessage(messageID,new Dictionary<string, string>{
					{"Value", Player.user.active_point_recovery_vel.ToString()},
					{"BeforeItem", useItem.BeforeStone.ToString()},
					{"AfterItem", useItem.AfterStone.ToString()},
					{"VelUse",useItem.UseStoneCount.ToString()}
				});

				MessageDialogSimple.Open(title,msg,0.15f,gameObject,"OnAdvanceRecovery");
			}
			else
			{
				messageID = 10012;

				// The shortage is what the Vel cost exceeds the balance by; for example, a cost of
				// 5 with 3 held gives 2.
				int	velShortage = useItem.UseStoneCount - useItem.BeforeStone;
				
				int	messageID2 = 10012;
				
				Dictionary<string, string> data = new Dictionary<string, string>();
				data.Add ("VelShortage", velShortage.ToString());
				    
				string	msg = MessageManager.GetMessage(messageID2, data);
				MessageDialogSimple.Open(MessageManager.GetTitle(messageID), msg, 0.15f, gameObject, "OnPurchaseCoin", "OnPurchaseCancel");
			}

		}
	}

    void OnPrevDifficulty()
    {
	}
	void OnNextDifficulty()
	{
	}

	/// <summary>
	/// Builds and sends the start request. It ends early with yield break on a cost overrun, an
	/// action point shortage, no units, a missing unit or friend, or a missing required unit.
	/// Successful requests hand a filled GameInfo to StageLoader and load the first map, sometimes
	/// through the supporters scene.
	/// </summary>
	public IEnumerator DoGameStartExtension(int item_id)
	{
		Debug.Log("DoGameStartExtension");
		
		UnityEngine.MonoBehaviour.print("++++++++++ Do GameStart | ItemID = " + item_id);

		//---行動力
		int	nowActionPoint = Player.ActivePoint(Player.user);
		int	unitsCost = GetStarterUnitsAndPickupFriendlyForcesCost();
		
		//---クエスト条件
		int	requireUnit = RequireUnit();
		
		//=== バトル情報作成 ===
		GameInfo	gameInfo = new GameInfo();
		gameInfo.targetId = MenuGameData.GetInstance().SelectTarget;
		gameInfo.raidId = MenuGameData.GetInstance().SelectRaid;
		gameInfo.stageId = MenuGameData.GetInstance().SelectStage;
        gameInfo.updateMissionClearedAt = Player.user_update_mission_cleared_at();
		//レイドクエスト
		RaidStage	raidStage = null;
		// With no raid array the raid id is forced to 0. A null raidStage sends the request down
		// the quest path below.
		if (Player.raidstages != null)
		{
			raidStage = System.Array.Find(Player.raidstages, it => it.id == gameInfo.raidId);
		} else
		{
			gameInfo.raidId = 0;
		}
		
		//ステージを取り出し
		MstStage.Param		mstStage = MstStage.instance.Search(gameInfo.stageId);
		
		MstMap.Param		mstMainMap = GameInfo.StageMainMap(mstStage);
		
		//ワールドを取り出し
		MstWorld.Param		mstWorld = MstWorld.instance.Search(mstStage.worldId);

		
		print("-- stage : " + mstStage.mapId + "/ name : " + mstStage.name + "/ maxFriendUnit :" + mstStage.maxFriendUnit);
		print("-- map : " + mstMainMap.id + " / type : " + mstMainMap.mapType);
		if (mstWorld != null)
		{
			print("-- world : " + mstWorld.id + " / type : " + mstWorld.worldType + " / name : " + mstWorld.name);
		} else
		{
			Debug.Log("-- world : 該当無し(レイドボスの可能性があります)");
		}
		print("-- target : " + MenuGameData.GetInstance().SelectTarget + " / raid : " + MenuGameData.GetInstance().SelectRaid + " / stage : " + MenuGameData.GetInstance().SelectStage);
		
		
		//=== クエストの難易度
		switch (MenuGameData.GetInstance().SelectDifficulty)
		{
		case (int)StageDifficulty.VeryHard:	//VERY HARD
			gameInfo.difficulty = StageDifficulty.VeryHard;
			unitsCost = Mathf.Max(unitsCost, mstStage.veryHardLeastCost);
			break;
		case (int)StageDifficulty.Hard:	//HARD
			gameInfo.difficulty = StageDifficulty.Hard;
			unitsCost = Mathf.Max(unitsCost, mstStage.hardLeastCost);
			break;
		default:	//NORMAL
			gameInfo.difficulty = StageDifficulty.Normal;
			unitsCost = Mathf.Max(unitsCost, mstStage.leastCost);
			break;
		}
		
		//クエストにおける行動力の確認
		if (mstMainMap.mapType == MapType.LineDefense ||
		    mstMainMap.mapType == MapType.TowerDefense ||
			mstMainMap.mapType == MapType.TeamBattle)
		{
			//TD or LD 
			//do not check action point for ld, td.
		}
		else if (mstMainMap.mapType == MapType.NormalRaid)
		{
			//do not check action point for normal raid.
		}
		else if (mstMainMap.mapType == MapType.MultiRaid)
		{
			//multi raid
			//check unit cost only.
			if (mstStage.cost < unitsCost)
			{
				MessageDialogSimple.OpenOK("エラー", "コストオーバーです。", 0.15f, null, string.Empty);
				yield break;
			}
			
			// For multi raids, action points are checked only when no item is used. The check is
			// skipped when the raid stage exists and its restart_at equals the literal zero
			// timestamp, since string.Compare returns 0 for equal strings.
			if (item_id == 0)
			{
				//indicate action point recovery dialog.
				if (raidStage == null || 0 != string.Compare("0000-00-00 00:00:00", raidStage.restart_at))
				{
					if (nowActionPoint < unitsCost)
					{
						TutorialController.instance.EventFire("AdvanceMapSelectSideMenuContent/ActivePointShort");
						UseItemData useItem = ItemUseManager.GetUserActionPointUseItemData();
						// Shows the recovery dialog and ends this attempt; a confirmed recovery
						// leads back to DoGameStart.
						SetMessage_UserActionPointUseItem(useItem);
						yield break;
					}
				}
			}
		}
		else if (mstMainMap.mapType == MapType.Movie)
		{
			//movie can be skipped. 
			//do not check cost and action point. 
		}
		else
		{
			if (mstStage.cost < unitsCost)
			{
				MessageDialogSimple.OpenOK("エラー", "コストオーバーです。", 0.15f, null, string.Empty);
				yield break;
			}
			if (nowActionPoint < unitsCost)
			{
				TutorialController.instance.EventFire("AdvanceMapSelectSideMenuContent/ActivePointShort");
				UseItemData useItem = ItemUseManager.GetUserActionPointUseItemData();
				SetMessage_UserActionPointUseItem(useItem);
				yield break;
			}
		}
		
		//=== パーティ編成を反映 ===
		List<long> unitIds = new List<long>();
		List<Friend> friends = new List<Friend>();


		foreach (long id in MenuGameData.GetInstance().StartersUnitIDs)
		{
			if (0 != id)	//unit == 0 means EMPTY SLOT.
			{
				//パーティにいる
				Unit	unit = Player.SearchUnit(id);
				// An id that no longer resolves ends the start with only a log entry and no
				// dialog.
				if (unit == null)
				{
					Debug.LogError("unit not found.:" + id);
					yield break;
				}
				Debug.Log("自軍:id[ " + unit.id + " ] name[ " + MstUnit.instance.Search(unit.mst_id).name +" ]");
				unitIds.Add(id);
			}
		}

		// These map types send the chosen starting units and friends; all other types use every
		// Normal or Summon party member and no friends.
		if (mstMainMap.mapType == MapType.Normal ||
		    mstMainMap.mapType == MapType.BattleRoyal ||
			mstMainMap.mapType == MapType.Boss ||
			mstMainMap.mapType == MapType.Movie ||
			mstMainMap.mapType == MapType.NormalRaid || 
		    mstMainMap.mapType == MapType.MultiRaid ||
			mstMainMap.mapType == MapType.TeamBattle)
		{
			if (0 == unitIds.Count)
			{
				MessageDialog.OpenOK("エラー","ユニットが選択されていません",0.15f,null,string.Empty);
				yield break;
			}

			//===フレンドの自動選択=== ===ココから===
			while(!FriendAutoSelectProcess(MenuGameData.GetInstance().StartersFriendIDs.Length))
			{
				yield return new WaitForEndOfFrame();
			}
			//===ここまで===

			foreach (long unit_id in MenuGameData.GetInstance().StartersFriendIDs)
			{
				int	id = (int)unit_id;
				Debug.Log("StartersFriendID="+id);
				foreach (MenuGameData.QuestFriendSelect selected in MenuGameData.GetInstance()._NowSelectFriendQuest)
				{
					Debug.Log("SelectFriendID="+selected.FriendQuestData.id);
					if (id == selected.FriendQuestData.id)
					{				
						Friend		friend = AdvancePartySelectView.FriendQuestToFriend(selected.FriendQuestData);
						if (friend == null)
						{
							Debug.LogError("friend not found.:" + id);
							yield break; //エラー発生
						} 
						friends.Add(friend);
						Debug.Log("友軍:id[ " + selected.FriendQuestData.leader_unit.id + " ] name[ " + MstUnit.instance.Search(selected.FriendQuestData.leader_unit.mst_id).name + " ]");
						break;
					}
				}
			}
		}
		else
		{
			unitIds.Clear();
			friends.Clear();

			foreach(Unit unit in Player.units)
			{
				if(0 != unit.party_id)	//パーティメンバーであるかを判定
				{
					MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);
					//プレイヤーのユニットのみ（ユニットとサモンユニット）
					if (mstUnit != null && ((mstUnit.type == UnitType.Normal || mstUnit.type == UnitType.Summon)))
					{
						unitIds.Add(unit.id);		//対象ユニットのIDを格納
					}
				}
			}
		}
		
		//===クエスト条件のユニットが自軍にいるか===
		if (0 < requireUnit)
		{
			// Moves the required unit to the front of the list. For example, ids [21, 34, 55] with
			// 34 required become [34, 21, 55]; when it is absent the start stops with an error.
			int		idx = unitIds.FindIndex(it => {
				Unit unit = Player.SearchUnit(it);
				return unit.mst_id == requireUnit;
			});
			if (0 <= idx)
			{
				long	id = unitIds[idx];
				unitIds.RemoveAt(idx);
				unitIds.Insert(0, id);
			} else 
			{
				MessageDialog.OpenOK("エラー", "出撃には必須ユニットが必要です。", 0.15f);
				yield break;
			}
		}
		
		gameInfo.units = unitIds.ToArray();
		gameInfo.friends = friends.ToArray();
		
		// Action point updates are frozen for these map types until OnStartError lets them run
		// again.
		if (mstMainMap.mapType == MapType.LineDefense ||
		    mstMainMap.mapType == MapType.TowerDefense ||
		    mstMainMap.mapType == MapType.Movie ||
		    mstMainMap.mapType == MapType.NormalRaid ||
			mstMainMap.mapType == MapType.TeamBattle)
		{
			_ActivePoint._UpdateStop = true;
		}
		
		// Stores the pre-start action points so the display can show the drop later.
		_ActivePoint.BeforeActivePoint = Player.user.active_point;
		
		//クエストの情報を持ってくる
		gameInfo.questId = 0;
		// questId stays 0 when the player has no quest for the stage, which selects the branch
		// that starts without a server request.
		foreach (Quest quest in Player.quests)
		{
			if (quest.mst_id == gameInfo.stageId)
			{
				gameInfo.questId = quest.id;
				gameInfo.questCleared = quest.cleared;
				gameInfo.questNormalStatus = quest.normal_status;
				gameInfo.questHardStatus = quest.hard_status;
				gameInfo.questVeryHardStatus = quest.veryhard_status;
			}
		}

		// AutoRecoveryProcess may send a recovery request; the loop below holds the start until
		// that request finishes.
		AutoRecoveryProcess();

		while(_AutoRecoveryWait)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// Every server callback below turns the connecting indicator off again.
		WaitingAnimation.instance.SetConnecting(true);
		
		if (raidStage != null)
		{
			// Raid start. On success it records history, clears the pickup list, copies the
			// server's stage, friends, treasures, helpers, party skill and quest code into
			// GameInfo, and builds game info before unit state. It then publishes everything to
			// StageLoader at map order 0.
			Player.RaidStart(
				gameInfo.raidId, raidStage.mst_stage_id, 
				gameInfo.units, gameInfo.friends, item_id, 
				delegate(JsonRpc.RaidStartRes res, JsonRpc.OnErrorCallback cascadeOnError)
				{
					// チュートリアルによるリトライ
					TutorialController.instance.EventFire("AdvanceMapSelectSideMenuContent/GameStart");

						//プレイした過去の履歴に登録
						MenuGameData.GetInstance().PushStageHistory(mstStage.worldId, mstStage.id);
						
						MenuGameData.GetInstance().PickupFriendlyForces.Clear();
						
						//出撃要求からのサーバーから返されたゲーム情報の作成 ===ココから===
						gameInfo.raidStage = res.raid_stage;
						gameInfo.friends = res.friends;
						gameInfo.treasures = res.treasures;
						gameInfo.helpUsers = res.help_users;
						
						//パーティスキル
						gameInfo.partySkill = res.party_skill;
						
						gameInfo.questCode = res.quest_code;
						
						//パーティ情報の反映
						gameInfo.BuildGameInfo();
						//ステージユニットステータス情報の構築
						gameInfo.BuildUnitState();
						
						//画面読み込みで使用する情報 ===ココから===
						StageLoader.mstStage = mstStage;
						StageLoader.mapOrder = gameInfo.mapOrder = 0;	//0がスタート番号
						StageLoader.gameInfo = gameInfo;				//ゲーム関係の情報
						//画面読み込みで使用する情報 ===ココマデ===

						gameInfo.raid_item_mst_id = item_id;
						gameInfo.item_damage = res.item_damage;
						gameInfo.raid_event_id = MenuGameData.GetInstance().SelectEvent;
						
						//出撃要求からのサーバーから返されたゲーム情報の作成 ===ココマデ===
						
						MenuGameData.GetInstance()._NowSelectFriendQuest.Clear();
						
						//復帰用の記録をするか判定 ===ココから===
						string	backupRawData = null;
						// A backup is saved only for noContinue 0 or 1; otherwise a null backup is
						// sent to SavestateActivate.
						if (mstStage.noContinue == 0 || mstStage.noContinue == 1)
						{
							GameStateSave.SaveState(	LoginController.authid,
							                        	LoginController.melratorUserID, 
							                        	ServerAddress.MaintenanceID.ToString(), 
							                        	ServerAddress.ContinueID.ToString(), 
							                        	string.Empty,
							                        	gameInfo, 
							                        	out backupRawData);
						}
						//復帰用の記録をするか判定 ===ココまで===

						Player.SavestateActivate(mstStage.id, gameInfo.questCode, backupRawData,
							delegate(JsonRpc.SavestateActivateRes res_sa)
							{
								// Raids with helper users go through the supporters scene;
								// otherwise the first map loads here.
								if (gameInfo.helpUsers != null && 0 < gameInfo.helpUsers.Length)
								{
									WaitingAnimation.instance.SetConnecting(false);

									SceneFade.instance.ChangeScene("RaidSupporters");
                        		}
                            	else
								{
									WaitingAnimation.instance.SetConnecting(false);
									StartCoroutine("WaitingLoadMap", gameInfo.maps[StageLoader.mapOrder].mapId);

									SoundManager.PlayBGM(mstStage.bgmId);
								}
							},cascadeOnError);
				},
				delegate(string error)
				{
					// On failure, the error is shown, the friend selection from before the
					// automatic fill is restored and Init rebuilds the panel for another try.
					WaitingAnimation.instance.SetConnecting(false);
					MessageDialog.OpenOK("エラー", error, 0.15f, gameObject, "OnStartError");
					
					if (_FriendSelect_Old != null)
					{
						MenuGameData.GetInstance()._NowSelectFriendQuest.Clear();
						foreach (MenuGameData.QuestFriendSelect data in _FriendSelect_Old)
						{
							Debug.Log("friend:" + data.FriendQuestData.id);
							MenuGameData.GetInstance()._NowSelectFriendQuest.Add(data);
						}
					}
					
					Init();
				}
			);
		}
		else
		{
			Debug.LogWarning("DoGameStart  QuestID=" + gameInfo.questId + " |WorldType=" + (mstWorld != null ? mstWorld.worldType.ToString() : "null"));
			
			if (gameInfo.questId != 0)
			{
				// A missing world is treated like a Normal world.
				if(mstWorld == null || 
				   mstWorld.worldType == WorldType.Normal || 
				   mstWorld.worldType == WorldType.SpecialMission || 
				   mstWorld.worldType == WorldType.EventWorld)
		       {
		          print("***** QuestStart : " + (mstWorld != null ? mstWorld.worldType.ToString() : "null"));
		          print("gameInfo.questId : " + gameInfo.questId);
		          print("gameInfo.difficulty : " + gameInfo.difficulty);
		           
		          // Normal, SpecialMission and EventWorld quests send units, friends and
		          // difficulty. Unlike the other paths, this save state records the server's last
		          // quest start time.
		          Player.QuestStart(gameInfo.questId,gameInfo.units,gameInfo.friends,gameInfo.difficulty,
		                            delegate(JsonRpc.QuestStartRes res, JsonRpc.OnErrorCallback cascadeOnError) {
			                        // チュートリアルによるリトライ
			                        TutorialController.instance.EventFire("AdvanceMapSelectSideMenuContent/GameStart");
			                        
			                        WaitingAnimation.instance.SetConnecting(false);
			                        
			                        //プレイした過去の履歴に登録
			                        MenuGameData.GetInstance().PushStageHistory(mstStage.worldId, mstStage.id);
			                        
			                        MenuGameData.GetInstance().PickupFriendlyForces.Clear();
			                        
			                        //出撃要求からのサーバーから返されたゲーム情報の作成 ===ココから=== 
				                    gameInfo.raidStage = null;       //undef
				                    gameInfo.friends = res.friends;
				                    gameInfo.treasures = res.treasures;
				                    gameInfo.raid_mst_stage_id = res.raid_mst_stage_id;
				                   		gameInfo.raid_boss_lv = res.raid_boss_lv;
			                        
			                        //パーティスキルの反映
			                        gameInfo.partySkill = res.party_skill;
			                        
									gameInfo.questCode = res.quest_code;
			                        
			                        gameInfo.BuildGameInfo();
			                        //ステージユニットステータス情報の構築
			                        gameInfo.BuildUnitState();
			                        
			                        //画面読み込みで使用する情報 ===ココから===
			                        StageLoader.mstStage = mstStage;
			                        StageLoader.mapOrder = gameInfo.mapOrder = 0;	//0がスタート番号
			                        StageLoader.gameInfo = gameInfo;				//ゲーム関係の情報
			                        //画面読み込みで使用する情報 ===ココマデ===

									gameInfo.raid_item_mst_id = item_id;
									gameInfo.raid_event_id = MenuGameData.GetInstance().SelectEvent;

			                        //出撃要求からのサーバーから返されたゲーム情報の作成 ===ココマデ=== 	
			                        
			                        MenuGameData.GetInstance()._NowSelectFriendQuest.Clear();
			                        
			                        SoundManager.PlayBGM(mstStage.bgmId);

			                        //復帰用の記録をするか判定 ===ココから===
			                        string backupRawData = null;
									if (mstStage.noContinue == 0 || mstStage.noContinue == 1)
									{
										GameStateSave.SaveState(	LoginController.authid,
										                        	LoginController.melratorUserID, 
										                        	ServerAddress.MaintenanceID.ToString(), 
										                        	ServerAddress.ContinueID.ToString(), 
										                        	res.last_quest_start_at,
										                        	gameInfo, 
										                        	out backupRawData);
									}
			                        //復帰用の記録をするか判定 ===ココまで===
									
									Player.SavestateActivate(mstStage.id, gameInfo.questCode, backupRawData,
										delegate(JsonRpc.SavestateActivateRes res_sa)
										{
											Debug.Log("Friends = " + gameInfo.friends.Length);
											// Quests that return friends go through the supporters
											// scene before the map.
											if (0 < gameInfo.friends.Length)
											{
												SceneFade.instance.ChangeScene("RaidSupporters");
											}
											else
											{
												StartCoroutine("WaitingLoadMap", gameInfo.maps[StageLoader.mapOrder].mapId);
											}
										},cascadeOnError);
								},
		                        delegate(string error) {
			                        WaitingAnimation.instance.SetConnecting(false);
			                        MessageDialog.OpenOK("エラー", error, 0.15f, gameObject, "OnStartError");
			                        
			                        if (_FriendSelect_Old != null)
			                        {
					                    MenuGameData.GetInstance()._NowSelectFriendQuest.Clear();
			                            foreach (MenuGameData.QuestFriendSelect data in _FriendSelect_Old)
			                            {
			                                Debug.Log("friend:" + data.FriendQuestData.id);
			                                MenuGameData.GetInstance()._NowSelectFriendQuest.Add(data);
			                            }
			                        }
			                        
			                        Init();
		                        });
		       }
		       else if (mstWorld.worldType == WorldType.FriendBattle)
		       {
		          print("***** FriendbattleStart : " + mstWorld.worldType);
		          print("gameInfo.questId : " + gameInfo.questId);
				  print("gameInfo.difficulty : " + gameInfo.difficulty);
			                
		          // Friend battles send units with the target id; the server returns enemies
		          // instead of friends, and no party skill is set.
		          Player.FriendbattleStart(gameInfo.units,gameInfo.targetId,gameInfo.questId,
		                                   delegate(JsonRpc.FriendbattleStartRes res, JsonRpc.OnErrorCallback cascadeOnError){
			                        // チュートリアルによるリトライ
			                        TutorialController.instance.EventFire("AdvanceMapSelectSideMenuContent/GameStart");
			                        
			                        WaitingAnimation.instance.SetConnecting(false);
			                        
			                        //プレイした過去の履歴に登録
			                        MenuGameData.GetInstance().PushStageHistory(mstStage.worldId, mstStage.id);
			                        
			                        MenuGameData.GetInstance().PickupFriendlyForces.Clear();
			                        
			                        //出撃要求からのサーバーから返されたゲーム情報の作成 ===ココから===
			                        gameInfo.raidStage = null;       //undef
			                        gameInfo.vsenemies = res.enemies;
			                        
									gameInfo.questCode = res.quest_code;

			                        //パーティスキル未使用
			                        
			                        gameInfo.BuildGameInfo();
			                        //ステージユニットステータス情報の構築
			                        gameInfo.BuildUnitState();
			                        
			                        //画面読み込みで使用する情報 ===ココから===
			                        StageLoader.mstStage = mstStage;
			                        StageLoader.mapOrder = gameInfo.mapOrder = 0;	//0がスタート番号
			                        StageLoader.gameInfo = gameInfo;				//ゲーム関係の情報
			                        //画面読み込みで使用する情報 ===ココマデ===

									gameInfo.raid_item_mst_id = item_id;
									gameInfo.raid_event_id = MenuGameData.GetInstance().SelectEvent;
			                        
			                        //出撃要求からのサーバーから返されたゲーム情報の作成 ===ココマデ=== 	
			                        
			                        MenuGameData.GetInstance()._NowSelectFriendQuest.Clear();
			                                                
			                        //復帰用の記録をするか判定 ===ココから===
			                        string backupRawData = null;
									if (mstStage.noContinue == 0 || mstStage.noContinue == 1)
									{

										GameStateSave.SaveState(	LoginController.authid,
										                        	LoginController.melratorUserID, 
										                        	ServerAddress.MaintenanceID.ToString(), 
										                        	ServerAddress.ContinueID.ToString(), 
										                        	string.Empty,
										                        	gameInfo, 
										                        	out backupRawData);
									}
			                        //復帰用の記録をするか判定 ===ココまで===

									Player.SavestateActivate(mstStage.id, gameInfo.questCode, backupRawData,
										delegate(JsonRpc.SavestateActivateRes res_sa)
										{
											SoundManager.PlayBGM(mstStage.bgmId);
											
											StartCoroutine("WaitingLoadMap", gameInfo.maps[StageLoader.mapOrder].mapId);
										},cascadeOnError);
									},
		                        delegate(string error) {
			                        WaitingAnimation.instance.SetConnecting(false);
			                        MessageDialog.OpenOK("エラー", error, 0.15f, gameObject, "OnStartError");
			                        
			                        if (_FriendSelect_Old != null)
			                        {
					                    MenuGameData.GetInstance()._NowSelectFriendQuest.Clear();
			                            foreach (MenuGameData.QuestFriendSelect data in _FriendSelect_Old)
			                            {
			                                Debug.Log("friend:" + data.FriendQuestData.id);
			                                MenuGameData.GetInstance()._NowSelectFriendQuest.Add(data);
			                            }
			                        }
			                        
			                        Init();
		    				});
        		   }
    			   else if (mstWorld.worldType == WorldType.VersusEvent)
    			   {
    			   
      			 		  print("***** VersusEventBattleStart : " + mstWorld.worldType);
	                
		    		  // Versus events start like friend battles. The failure callback
		    		  // distinguishes an error text that contains "1145".
		    		  Player.EventbattleStart(	gameInfo.units, 
										    		gameInfo.targetId, 
										    		gameInfo.questId, 
													delegate(JsonRpc.EventbattleStartRes res, JsonRpc.OnErrorCallback cascadeOnError)
														{
									                        TutorialController.instance.EventFire("AdvanceMapSelectSideMenuContent/GameStart");
									                        
									                        WaitingAnimation.instance.SetConnecting(false);
									                        
									                        //プレイした過去の履歴に登録
									                        MenuGameData.GetInstance().PushStageHistory(mstStage.worldId, mstStage.id);
									                        
									                        MenuGameData.GetInstance().PickupFriendlyForces.Clear();
									                        
								                        	//出撃要求からのサーバーから返されたゲーム情報の作成 ===ココから===
							                        		gameInfo.raidStage = null;       //undef
							                        		gameInfo.vsenemies = res.enemies;
															gameInfo.questCode = res.quest_code;
									
									                        //パーティスキル未使用
									                        
									                        gameInfo.BuildGameInfo();
									                        //ステージユニットステータス情報の構築
									                        gameInfo.BuildUnitState();
									                        
									                        //画面読み込みで使用する情報 ===ココから===
									                        StageLoader.mstStage = mstStage;
									                        StageLoader.mapOrder = gameInfo.mapOrder = 0;	//0がスタート番号
									                        StageLoader.gameInfo = gameInfo;				//ゲーム関係の情報
									                        //画面読み込みで使用する情報 ===ココマデ===

															gameInfo.raid_item_mst_id = item_id;
															gameInfo.raid_event_id = MenuGameData.GetInstance().SelectEvent;
									                        
									                        //出撃要求からのサーバーから返されたゲーム情報の作成 ===ココマデ=== 	
									                        
									                        MenuGameData.GetInstance()._NowSelectFriendQuest.Clear();
									                                                
									                        //復帰用の記録をするか判定 ===ココから===
									                        string backupRawData = null;
															if (mstStage.noContinue == 0 || mstStage.noContinue == 1)
															{
																GameStateSave.SaveState(	LoginController.authid,
								                        											LoginController.melratorUserID, 
								                        											ServerAddress.MaintenanceID.ToString(), 
								                        											ServerAddress.ContinueID.ToString(), 
								                        											string.Empty,
								                        											gameInfo, 
								                        											out backupRawData);
															}
									                        //復帰用の記録をするか判定 ===ココまで===

															Player.SavestateActivate(mstStage.id, gameInfo.questCode, backupRawData, 
											                    delegate(JsonRpc.SavestateActivateRes res_sa) 
																{ 
																	SoundManager.PlayBGM(mstStage.bgmId);
																	
																	StartCoroutine("WaitingLoadMap", gameInfo.maps[StageLoader.mapOrder].mapId);
																	
										                        },cascadeOnError);
													},
													delegate(string error){
									                        WaitingAnimation.instance.SetConnecting(false);
															
															// An error text containing "1145" leads to the
															// action point item offer instead of the plain
															// error.
															if (error.IndexOf("1145") < 0)
															{
									                        	MessageDialog.OpenOK("エラー", error, 0.15f, gameObject, "OnEventBattleStartError");
															}
															else
															{
								                            	int	itemID = 7;
								                            	
																Itemlist	itemdata = GetItemAmount(itemID, ItemSubType.EventAction);
																
																//行動力を回復
																MstItem.Param	mstItem = MstItem.instance.Search(itemID);			//バトルイベントの行動力回復アイテムのマスター情報
																
																//行動力が無い場合は購入に踏み込む
																if (itemdata == null || itemdata.amount <= 0)
																{
																	int	messageID = 10091;
		
																	string	title = MessageManager.GetTitle(messageID);
																	string	msg = MessageManager.GetMessage(messageID,new Dictionary<string, string>{
																		{"ItemName",mstItem.name},
																		});
																	
									                            	MessageDialog.OpenOK("エラー", error, 0.15f, gameObject, "OnEventBattleStartError");
																}
																else
																//行動力を持っているなら
																{
																	// With the item, the player is asked to use it; OK
																	// recovers points and retries, and Cancel leaves
																	// through the event VS transition.
																	int	messageID = 10090;
		
																	string	title = MessageManager.GetTitle(messageID);
																	string	msg = MessageManager.GetMessage(messageID,new Dictionary<string, string>{
																		{"ItemName",mstItem.name},
																		{"RecoveryPoint",mstItem.param.ToString()},
																		{"ItemAmount",itemdata.amount.ToString()},
																	});

																	MessageDialog.Open(title, msg, 0.15f, gameObject, 	"OnEventBattleStartError_PointRecoveryOK",
								                           												"OnEventBattleStartError");
																}
															}
														});
        		   }
    			   else if (mstWorld.worldType == WorldType.CaptureBattle)
    			   {
      			 		  print("***** CaptureBattleStart : " + mstWorld.worldType + "/" + MenuGameData.GetInstance().SelectStage);
						
      					  long	stage_id = 0;
			              // Capture battles need the capture stage record for the selected master
			              // id; when none matches, no request is sent.
			              foreach (CaptureStage stage in MenuGameData.GetInstance().CaptureBattleStages)
            			  {
                		    if (stage.mst_id == MenuGameData.GetInstance().SelectStage)
		                    {
        		              stage_id = stage.id;
                		      break;
		                    }
        			      }
			              if (0 < stage_id)
			              {
				              long[]	unit_ids = gameInfo.units;
				              
					          Player.EventcaptureStart(	stage_id, unit_ids,
													delegate(JsonRpc.EventcaptureStartRes res, JsonRpc.OnErrorCallback cascadeOnError)
														{
									                        TutorialController.instance.EventFire("AdvanceMapSelectSideMenuContent/GameStart");
									                        
									                        WaitingAnimation.instance.SetConnecting(false);
									                        
									                        //プレイした過去の履歴に登録
									                        MenuGameData.GetInstance().PushStageHistory(mstStage.worldId, mstStage.id);
									                        
									                        MenuGameData.GetInstance().PickupFriendlyForces.Clear();
									                        
								                        	//出撃要求からのサーバーから返されたゲーム情報の作成 ===ココから===
							                        		gameInfo.raidStage = null;       //undef
							                        		gameInfo.vsenemies = res.enemies;
															gameInfo.questCode = res.quest_code;
									
									                        //パーティスキル未使用
									                        
									                        gameInfo.BuildGameInfo();
									                        //ステージユニットステータス情報の構築
									                        gameInfo.BuildUnitState();
									                        
									                        //画面読み込みで使用する情報 ===ココから===
									                        StageLoader.mstStage = mstStage;
									                        StageLoader.mapOrder = gameInfo.mapOrder = 0;	//0がスタート番号
									                        StageLoader.gameInfo = gameInfo;				//ゲーム関係の情報
									                        //画面読み込みで使用する情報 ===ココマデ===

															gameInfo.raid_item_mst_id = item_id;
															gameInfo.raid_event_id = MenuGameData.GetInstance().SelectEvent;
									                        
									                        //出撃要求からのサーバーから返されたゲーム情報の作成 ===ココマデ=== 	
									                        
									                        MenuGameData.GetInstance()._NowSelectFriendQuest.Clear();
									                                                
									                        //復帰用の記録をするか判定 ===ココから===
									                        string backupRawData = null;
															if (mstStage.noContinue == 0 || mstStage.noContinue == 1)
															{
																GameStateSave.SaveState(	LoginController.authid,
								                        											LoginController.melratorUserID, 
								                        											ServerAddress.MaintenanceID.ToString(), 
								                        											ServerAddress.ContinueID.ToString(), 
								                        											string.Empty,
								                        											gameInfo, 
								                        											out backupRawData);
															}
									                        //復帰用の記録をするか判定 ===ココまで===
															Player.SavestateActivate(mstStage.id, gameInfo.questCode, backupRawData, 
											                    delegate(JsonRpc.SavestateActivateRes res_sa) 
																{ 
																	SoundManager.PlayBGM(mstStage.bgmId);

																	StartCoroutine("WaitingLoadMap", gameInfo.maps[StageLoader.mapOrder].mapId);
																	
										                        },cascadeOnError);
				     						              },
			                        					delegate(string error) {
							                        		WaitingAnimation.instance.SetConnecting(false);
							                        		MessageDialog.OpenOK("エラー", error, 0.15f, gameObject, "OnStartError");
														  }
											             );
			              
    					  }
    			   }
    			   else //if (mstWorld.worldType == WorldType.MatchingBattle)
    			   {
    			      print("***** MatchingBattleStart : " + mstWorld.worldType);
	                
		    		  Player.MatchingbattleStart(	gameInfo.units, 
										    		gameInfo.targetId, 
										    		gameInfo.questId, 
													delegate(JsonRpc.MatchingbattleStartRes res, JsonRpc.OnErrorCallback cascadeOnError){
									                        // チュートリアルによるリトライ
									                        TutorialController.instance.EventFire("AdvanceMapSelectSideMenuContent/GameStart");
									                        
									                        WaitingAnimation.instance.SetConnecting(false);
									                        
									                        //プレイした過去の履歴に登録
									                        MenuGameData.GetInstance().PushStageHistory(mstStage.worldId, mstStage.id);
									                        
									                        MenuGameData.GetInstance().PickupFriendlyForces.Clear();
									                        
								                        	//出撃要求からのサーバーから返されたゲーム情報の作成 ===ココから===
							                        		gameInfo.raidStage = null;       //undef
							                        		gameInfo.vsenemies = res.enemies;
															gameInfo.questCode = res.quest_code;
									
									                        //パーティスキル未使用
									                        
									                        gameInfo.BuildGameInfo();
									                        //ステージユニットステータス情報の構築
									                        gameInfo.BuildUnitState();
									                        
									                        //画面読み込みで使用する情報 ===ココから===
									                        StageLoader.mstStage = mstStage;
									                        StageLoader.mapOrder = gameInfo.mapOrder = 0;	//0がスタート番号
									                        StageLoader.gameInfo = gameInfo;				//ゲーム関係の情報
									                        //画面読み込みで使用する情報 ===ココマデ===

															gameInfo.raid_item_mst_id = item_id;
															gameInfo.raid_event_id = MenuGameData.GetInstance().SelectEvent;
									                        
									                        //出撃要求からのサーバーから返されたゲーム情報の作成 ===ココマデ=== 	
									                        
									                        MenuGameData.GetInstance()._NowSelectFriendQuest.Clear();
									                                                
									                        //復帰用の記録をするか判定 ===ココから===
									                        string backupRawData = null;
															if (mstStage.noContinue == 0 || mstStage.noContinue == 1)
															{
																GameStateSave.SaveState(	LoginController.authid,
								                        											LoginController.melratorUserID, 
								                        											ServerAddress.MaintenanceID.ToString(), 
								                        											ServerAddress.ContinueID.ToString(), 
								                        											string.Empty,
								                        											gameInfo, 
								                        											out backupRawData);
															}
									                        //復帰用の記録をするか判定 ===ココまで===

															Player.SavestateActivate(mstStage.id, gameInfo.questCode, backupRawData, 
											                    delegate(JsonRpc.SavestateActivateRes res_sa) 
																{ 

																	SoundManager.PlayBGM(mstStage.bgmId);
																	
																	StartCoroutine("WaitingLoadMap", gameInfo.maps[StageLoader.mapOrder].mapId);
																	
										                        },cascadeOnError);
													},
													delegate(string error){
									                        WaitingAnimation.instance.SetConnecting(false);
									                        MessageDialog.OpenOK("エラー", error, 0.15f, gameObject, "OnStartError");
														});
				}  
			}
			else
			{
				// With no player quest there is no server request: treasures are empty, the info
				// is built locally and the stage's own map id is loaded.
				TutorialController.instance.EventFire("AdvanceMapSelectSideMenuContent/GameStart");
				
				//プレイした過去の履歴に登録
				MenuGameData.GetInstance().PushStageHistory(mstStage.worldId, mstStage.id);
								
				//宝箱
				gameInfo.treasures = new Treasure[0] { } ;
				
				gameInfo.BuildGameInfo();
				//ステージユニットステータス情報の構築
				gameInfo.BuildUnitState();
				
				//画面読み込みで使用する情報 ===ココから===
				StageLoader.mstStage = mstStage;
				StageLoader.mapOrder = gameInfo.mapOrder = 0;			//0がスタート番号
				StageLoader.gameInfo = gameInfo;						//ゲーム関係の情報
				//画面読み込みで使用する情報 ===ココマデ===
				
                StartCoroutine("WaitingLoadMap", mstStage.mapId);
				//BGMの再生
                SoundManager.PlayBGM(mstStage.bgmId);
			}
		}
		yield return null;
	}
	
	//=== フレンドの自動選択処理 ===
	bool FriendAutoSelectProcess(int limit)
	{
		// Fills empty friend slots automatically when the game option allows it. Before filling,
		// the current selection is snapshotted into _FriendSelect_Old. Candidates must be real
		// friends, pass the stage limit and not be selected yet. If they fit in the open slots all
		// are added; otherwise distinct ones are picked at random. Every return is true.
		_FriendSelect_Old = null;
		//選択されている友軍を一度退避させておき、失敗時に元に戻す
		if (!GameOptionManager.GetGameOption()._FriendUnitAutoSelect) 
		{
			Debug.LogWarning("フレンドの自動選択の状態:無効");
			return true;
		}
		_FriendSelect_Old = new List<MenuGameData.QuestFriendSelect>();
		foreach (MenuGameData.QuestFriendSelect data in MenuGameData.GetInstance()._NowSelectFriendQuest)
		{
			Debug.Log("【古】FriendSelect:" + data.FriendQuestData.id);
			_FriendSelect_Old.Add(data);
		}
		

		Debug.LogWarning("フレンドの自動選択の状態:有効");
		Debug.LogWarning("FriendAutoSelectProcess:Limit="+limit);
		//枠が無ければスルー
		if (limit == 0)
		{
			Debug.LogWarning("フレンド枠がありません");
			return true;
		}
		//フレンド情報が無いなら
		if (MenuGameData.GetInstance().PickupFriendlyForces.Count == 0)
		{
			Debug.LogWarning("フレンドリストが無いので選択不可");
			return true;
		}
		
		int		nowCount = MenuGameData.GetInstance()._NowSelectFriendQuest.Count;
		
		//既に選択されている友軍が上限に達しているなら
		if (limit <= nowCount) return true;
		
		/**
		 * 現在選択されている友軍は除外しておく
		 */
		List<FriendQuest>	candidateFriends = new List<FriendQuest>();
		foreach (FriendQuest data in MenuGameData.GetInstance().PickupFriendlyForces)
		{
			bool	skip = false;
			if (Player.SearchFriend(data.id) == null)
				continue; //存在しないので無視
			//=ステージ制限の確認=
			//ステージマスター
			MstStage.Param	mstStage = MstStage.instance.Search(MenuGameData.GetInstance().SelectStage);
			long[] limitCheck = new long[]{data.id}; //単体のIDに対応する為に配列にしておく。
			List<string> limitList = StageRegulationPartyFriendCheck(mstStage, limitCheck);
			//制限リストに存在するなら
			if(0 < limitList.Count)
			{
				Debug.LogWarning("入場制限:"+data.name);
				continue;//入場制限に引っかかるので追加しない。
			}

			//選択リストに入っているなら次へ
			foreach (MenuGameData.QuestFriendSelect selected in MenuGameData.GetInstance()._NowSelectFriendQuest)
			{
				if (selected.FriendQuestData.id == data.id)
				{
					skip = true;
					break;
				}
			}
			if (skip) continue;

			candidateFriends.Add(data);
		}
		
		// Open slots are the limit minus the current selection; for example, a limit of 3 with 1
		// selected leaves 2.
		int		remain = limit - nowCount;
		if (remain <= 0) return true;

		//リストにいるフレンドの数が空きマス一に対し足りない分だけ詰める
		if (candidateFriends.Count <= remain)
		{
			foreach (FriendQuest data in candidateFriends)
			{
				MenuGameData.QuestFriendSelect	selection = new MenuGameData.QuestFriendSelect();
				selection.FriendQuestData = data; //フレンド情報
				// New entries go to the next index after the current selection, in both the icon
				// index and StartersFriendIDs.
				int id = MenuGameData.GetInstance()._NowSelectFriendQuest.Count;					//空いている場所
				selection.IconIndex = id;//フレンド枠(アイコン)に表示する。
				MenuGameData.GetInstance().StartersFriendIDs[id] = data.id; //フレンドIDの代入
				MenuGameData.GetInstance()._NowSelectFriendQuest.Add(selection);
			}
			
			candidateFriends.Clear();
			return true;
		}

		/**
		 * リストにいるフレンドの数が空きマスより多いので、候補者を選出する
		 */
		int[]	candidates = new int[remain];
		
		int 	maxCandi = candidateFriends.Count;
		for (int i = 0; i < remain; i++)
		{
			// Picks random candidates with a bounded probe loop. A pick already chosen moves to
			// the next index, wrapping modulo maxCandi, so the results do not repeat.
			int		pick = Random.Range(0, maxCandi); //整数0以上、maxCandi未満を返す。
			// For example, with 4 candidates and 2 already taken, a pick of 2 steps to 3; at most
			// maxCandi steps are tried.
			for (int j = 0; j < maxCandi; j++)
			{
				bool	unique = true;
				for (int k = 0; k < i; k++)
				{
					if (candidates[k] == pick)
					{
						pick = (pick + 1) % maxCandi;
						unique = false;
						break;
					}
				}
				if (false == unique)
					continue; //もう一回回す
				break;
			}
			
			candidates[i] = pick;
		}
		
		//選出された候補者をフレンド枠に参加させる
		{
			// The random picks are indexes into the candidate list, converted to an array here.
			FriendQuest[]			data = candidateFriends.ToArray();
			foreach (int id in candidates)
			{
				FriendQuest			friend = data[id];
				
				{
					MenuGameData.QuestFriendSelect		selection = new MenuGameData.QuestFriendSelect();
					selection.FriendQuestData = friend; //フレンド情報を確定
					int idx = MenuGameData.GetInstance()._NowSelectFriendQuest.Count;					//目的の場所を検索
					selection.IconIndex = idx;
					MenuGameData.GetInstance().StartersFriendIDs[idx] = friend.id;//フレンドIDを格納
					MenuGameData.GetInstance()._NowSelectFriendQuest.Add(selection);	//現在選択されているリストに追加
				}
			}
		}
		
		candidateFriends.Clear();
		return true;
	}

	public IEnumerator GetFriendList()
	{
		// Requests friendly forces only when the pickup list is empty. The response handler only
		// logs, and the coroutine ends the next frame without waiting for it.
		if (MenuGameData.GetInstance().PickupFriendlyForces.Count==0)
		{
			MenuNetworkManager.PostFriendlyForces(gameObject,
				delegate(JsonRpc.FriendQuestRes res)
				{
					Debug.Log("フレンドリスト取得完了");
				});
		}
		yield return null;
	}

	public bool IsRecoveryTarget()
	{
		// Reports whether any unit needs recovery. LineDefense and TowerDefense check all of
		// MenuGameData.UnitIDs, Movie always reports false, and every other type checks the
		// starting slots.
		int				stageID =  MenuGameData.GetInstance().SelectStage;
		
		//ステージからマップを取り出し
		MstStage.Param	mstStage = MstStage.instance.Search(stageID);
		MstMap.Param	mstMainMap = GameInfo.StageMainMap(mstStage);
		
		List<Unit> targetUnits = null;

		switch (mstMainMap.mapType)
		{
			case MapType.LineDefense:
			case MapType.TowerDefense:
				targetUnits = UnitManager.GetRecoveryTargetUnits(new List<long>(MenuGameData.GetInstance().UnitIDs));
			break;
            case MapType.Movie:
			{
				return(false);
			}

			case MapType.BattleRoyal:
			case MapType.Boss:
			default:
				targetUnits = UnitManager.GetRecoveryTargetUnits(new List<long>(MenuGameData.GetInstance().StartersUnitIDs));
			break;
		}
		return ((0 < targetUnits.Count));
	}

	public bool AutoRecoveryProcess()
	{
		//回復待機設定の無効化
		_AutoRecoveryWait = false;
		
		//自動回復の指定がされているか
		if (!GameOptionManager.GetGameOption()._RecoveryAutoUse) 
		{
			Debug.LogWarning("自動回復を行わない設定をしています");
			return true;
		}
		
		//回復対象が無いならスルー
		if (false == (IsRecoveryTarget()))
		{
			Debug.LogWarning("回復をする必要のあるユニットがいません");
			return true;
		}
		
		int				stageID =  MenuGameData.GetInstance().SelectStage;
		
		//ステージからマップを取り出し
		MstStage.Param	mstStage = MstStage.instance.Search(stageID);
		MstMap.Param	mstMainMap = GameInfo.StageMainMap(mstStage);
		
		List<Unit> targetUnits = null;
		
		switch (mstMainMap.mapType)
		{
		case MapType.LineDefense:
		case MapType.TowerDefense:
			targetUnits = UnitManager.GetRecoveryTargetUnits(new List<long>(MenuGameData.GetInstance().UnitIDs));
			break;
        case MapType.Movie:
		{
			return(true);
		}
		case MapType.BattleRoyal:
		case MapType.Boss:
		default:
			targetUnits = UnitManager.GetRecoveryTargetUnits(new List<long>(MenuGameData.GetInstance().StartersUnitIDs));
			break;
		}
		
		//持ち物からもチェック．アイテム数0なら処理不要
		int	itemAmount = 0;
		foreach (Itemlist item in Player.items)
		{
			if (item.mst_item_id == UseItemData.MstUnitRecoveryItemID)
			{
				itemAmount = item.amount;
				break;
			}
		}
		//該当アイテムが無いなら
		if (itemAmount == 0)
		{
			Debug.LogWarning("回復アイテムがありません");
			return true;
		}
		
		// Recovery is capped at one unit per held item. For example, 5 targets with 3 items
		// recover the first 3 in the list order.
		if (targetUnits.Count > itemAmount)
		{
			List<Unit> newTargets = new List<Unit>();
			
			//アイテム数まで挿入していく
			for (int i = 0; i < itemAmount; i++)
			{
				newTargets.Add(targetUnits[i]);
			}
			targetUnits = newTargets;
		}
		
		foreach (Unit data in targetUnits)
		{
			MstUnit.Param unitData = MstUnit.instance.Search(data.mst_id);
			Debug.LogWarning("回復対象:" + unitData.name);
		}
		PostUnitRecovery(targetUnits.ToArray());
		return true;
	}
	//ユニット回復系統は別処理として分離
	private void PostUnitRecovery(Unit[] _TargetUnits)
	{
		// Every target goes in the item recovery list; the Vel list is sent empty.
		List<long> itemRecovery = new List<long>();
		List<long> velRecovery = new List<long>();
		foreach (Unit unit in _TargetUnits)
		{
			itemRecovery.Add(unit.id);
		}
		
		print("itemRecovery" + itemRecovery.Count);
		print("velRecovery" + velRecovery.Count);

		//回復待機設定の有効化
		_AutoRecoveryWait = true;
		MenuNetworkManager.PostUnitRecoveryNoErrorDialog(gameObject, itemRecovery.ToArray(), velRecovery.ToArray(), 
			delegate(JsonRpc.UnitRecoveryRes res)
			{
				_AutoRecoveryWait = false;
				Debug.Log("自動回復完了");
			},
			delegate(string error)
			{
				_AutoRecoveryWait = false;
				Debug.Log("自動回復完了:errorCode=" + error);
			}
		);
	}
	//ステージでクエスト攻略時に使用するアイテムがあるかを判別。
	private bool IsUseGameStartItem()
	{
		// True when the selected stage is not a raid, exists, needs a positive item count and
		// names an item in master data. Unlike RequireStageItem it does not count held items.
		MstItem.Param	requireItem = null;
		int				requireItemCount = 0;

		//マルチレイドは除く。
		
		if (0 < MenuGameData.GetInstance().SelectRaid)
		{
			return false;
		}

		int	stageId =  MenuGameData.GetInstance().SelectStage;

		// ステージのマスターデータを取り出し
		MstStage.Param	mstStage = MstStage.instance.Search(stageId);
		if (mstStage == null)
		{
			return false;
		}
		
		requireItemCount = mstStage.requireItemNum;
		if (requireItemCount <= 0)
		{
			return false;
		}
		
		requireItem = MstItem.instance.Search (mstStage.requireItem);
		
		if (requireItem == null)
		{
			return false;
		}
		
		Debug.LogWarning("アイテムを使う必要のあるステージです");
		return true;
	}
	//アイテム使用数が現在所持数を超えているか
	private bool IsUseItemCountCheck()
	{
		MstItem.Param	requireItem;
		int				requireItemCount;
		int				hasItemCount;
		
		// False only when the stage needs an item and fewer are held than required; for example,
		// needing 2 while holding 1 gives false.
		if (RequireStageItem(out requireItem, out requireItemCount, out hasItemCount) && 
		    (requireItemCount > hasItemCount))
		{
			return false;                   
		}

		return true;
	}

	private Itemlist GetItemAmount(int targetItem_MstID, ItemSubType targetItem_ItemSubType = ItemSubType.None)
	{
		// Returns the first held item with the given master id, and with the given subtype when
		// one is passed; None disables the subtype test. Items missing from master data are logged
		// and skipped. Returns null when nothing matches.
		foreach (Itemlist item in Player.items)
		{
			MstItem.Param	itemdata = MstItem.instance.Search(item.mst_item_id);
			if (null == itemdata) {
				Debug.LogError( "マスターデータに定義されていないアイテムIDです:ID=" + item.mst_item_id );
			}
			else if (ItemSubType.None != targetItem_ItemSubType) {
				if ((item.mst_item_id == targetItem_MstID) && (itemdata.subType == targetItem_ItemSubType) ) {
					Debug.LogWarning("該当アイテムを発見:Name=" + itemdata.name + " |残数:" + item.amount);
					return item;
				}
			}
			else {
				if ((item.mst_item_id == targetItem_MstID)) {
					Debug.LogWarning("該当アイテムを発見:Name=" + itemdata.name + " |残数:" + item.amount);
					return item;
				}
			}
		}
		
		Debug.LogWarning("該当アイテムを所持していません:ID=" + targetItem_MstID);
		return null;
	}
	// 制限ステージメッセージ
	private int StageLimitMessageID(MstStage.Param mstStage)
	{
		// Maps each chief-weapon and weapon limit type to a master message id. Any other limit
		// returns 0, which GameStart reads as no dedicated message.
		switch(mstStage.limit)
		{
		case StageLimitType.ChiefWeaponBow:
			return 10304;

		case StageLimitType.ChiefWeaponClub:
			return 10303;

		case StageLimitType.ChiefWeaponGun:
			return 10306;

		case StageLimitType.ChiefWeaponHand:
			return 10310;

		case StageLimitType.ChiefWeaponKnife:
			return 10302;

		case StageLimitType.ChiefWeaponLargeSword:
			return 10308;

		case StageLimitType.ChiefWeaponLongBow:
			return 10309;

		case StageLimitType.ChiefWeaponSpear:
			return 10307;

		case StageLimitType.ChiefWeaponSword:
			return 10301;

		case StageLimitType.ChiefWeaponWand:
			return 10305;

		case StageLimitType.WeaponBow:
			return 10315;
			
		case StageLimitType.WeaponClub:
			return 10314;
			
		case StageLimitType.WeaponGun:
			return 10317;
			
		case StageLimitType.WeaponHand:
			return 10321;
			
		case StageLimitType.WeaponKnife:
			return 10313;
			
		case StageLimitType.WeaponLargeSword:
			return 10319;
			
		case StageLimitType.WeaponLongBow:
			return 10320;
			
		case StageLimitType.WeaponSpear:
			return 10318;
			
		case StageLimitType.WeaponSword:
			return 10312;
			
		case StageLimitType.WeaponWand:
			return 10316;
			
		default:
			return 0;
		}
	}

}
