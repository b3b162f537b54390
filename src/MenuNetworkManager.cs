/*
 * Wraps the menu's server requests in static methods that share one pattern. Each method checks
 * connectivity, shows the connecting indicator, and forwards its arguments to a request method on
 * Player or JsonRpc. It then hides the indicator in whichever of the success or error callbacks
 * runs. On success, many wrappers update shared state in the MenuGameData singleton before the
 * caller's callback, so that callback sees refreshed player data or cached lists. On failure, most
 * wrappers look the numeric code up in the MstErrorWord table and open an OK dialog that sends a
 * code-specific message to the owner object; some also or instead pass the code to a
 * caller-supplied error callback. When offline, each wrapper returns null and sends nothing, so
 * callers must handle a null packet.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuNetworkManager
{
	//----------------------
	//■Onlineチェック
	//ネットワークが繋がっているのかのチェック
	//JsonRpcがまだ生成されていなくてもオフラインと見なす
	public static bool IsOnline
	{
		// Checks only local state and sends nothing. The && short-circuits, so a missing JsonRpc
		// singleton counts as offline whatever Player.offline holds. When both checks pass, later
		// code can call JsonRpc.instance without a null check.
		get { return JsonRpc.instance != null && Player.offline == false; }
	}

	//----------------------
	//■NetworkErrorチェック
	public static bool CheckOnline
	{
		get
		{
			// Same result as IsOnline, plus a log line when offline. Every Post wrapper below uses
			// this as its first guard and returns null when it is false.
			if (IsOnline)
				return true;

			Debug.Log("----- offline -----");
			return false;

		}
		
	}

	//----------------------
	//■符号:error_code から  word と retry を コレクション MstErrorWord.「Params」 から読み込む
	/// <summary>
	/// error_codeが符号である,mst_error_wordsから
	/// word を文字列に取得/
	/// retry 1の場合true / 0の場合false (default)
	/// </summary>
	/// <returns>error code. Search by mst_error_words</returns>
	public static MstErrorWord.Param GetErrorWord(int errorCode)
	{
		// Zero and negative codes return null without touching the table, so callers must handle
		// null here. CreateNetworkErrorDialog also treats a null result as an unknown code,
		// whether it comes from this branch or from a failed table search.
		if (errorCode > 0)
		{
			return MstErrorWord.instance.Search(errorCode);
		}
		else
		{
			return null;
		}
	}

	//─────────────────────────────
	//■【Network関数】
	///define.cs の ErrorCode でリトライできるかどうかを判定する関数
	private static bool CheckRetry( int errorCode)
	{
		MstErrorWord.Param mewp = GetErrorWord(errorCode);//WordとRetryだけで良い
		// True only when the stored retry value is exactly 1; any other value gives false.
		return mewp.retry == 1;
	}

	//─────────
	//エラーコードに対応する文言でエラーダイアログを開く
	//retry 1の場合 OnNetworkError_(コード) / それ以外は OnNetworkError(コード) をownerに返す
	private static void CreateNetworkErrorDialog(GameObject owner, int errorCode)
	{
		MstErrorWord.Param mewp = GetErrorWord(errorCode);//WordとRetryだけで良い

		// An unknown code only logs a warning and opens no dialog, so the owner receives no
		// message at all for that failure.
		if (mewp == null)
		{
			Debug.LogWarning("error code : " + errorCode + " | データに無いエラーコードです。mst_error_wordsを確認してください。");
		}
		else
		{
			Debug.Log("error code : " + errorCode + " word : " + mewp.word + " retry : " + mewp.retry);

			// The message name sent to the owner encodes both the code and the retry flag. For
			// example, code 102 with retry 1 yields "OnNetworkError_102", and with retry 0 yields
			// "OnNetworkError102". The owner needs a method with the matching name to react.
			if (mewp.retry == 1)
			{
				MessageDialogSimple.OpenOK("エラー", mewp.word, 0.2f, owner, "OnNetworkError_" + errorCode.ToString());
			}
			else
			{
				MessageDialogSimple.OpenOK("エラー", mewp.word, 0.2f, owner, "OnNetworkError" + errorCode.ToString());
			}
		}
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostUnitProtect(GameObject owner, Protect[] protects, JsonRpc.OnUnitProtect onSuccess)
	{
		// Guard shared by every wrapper: offline means no request, no indicator and a null return
		// value instead of a packet.
		if (!CheckOnline)
			return null;

		// The indicator goes on before the request is issued, and each callback below turns it off
		// again, so it covers the whole round trip.
		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.UnitProtect
			(
				  protects
				, (JsonRpc.UnitProtectRes res) =>
				{
					// The indicator is cleared before onSuccess runs, so the caller's handler
					// starts with it already off.
					WaitingAnimation.instance.SetConnecting(false);
					onSuccess(res);
				}
				,
				  (int error_code) =>
				  { 
					// On failure onSuccess is never called; the caller learns of the error only
					// through the dialog message sent to owner.
					WaitingAnimation.instance.SetConnecting(false);
					CreateNetworkErrorDialog(owner, error_code);
				  }
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	//リーダー
	public static JsonRpcPacket PostUnitLeader(GameObject owner, long unitID, JsonRpc.OnUnitLeader onSuccess)
	{
		if (!CheckOnline)
			return null;

		// Same shape as PostUnitProtect: the unit id is forwarded unchanged and the response goes
		// straight to onSuccess, with no cache update.
		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.UnitLeader
			(
				unitID
				, (JsonRpc.UnitLeaderRes res) =>
				{
					WaitingAnimation.instance.SetConnecting(false);
					onSuccess(res);
				}
				,
				  (int error_code) =>
				  { 
					WaitingAnimation.instance.SetConnecting(false);
					CreateNetworkErrorDialog(owner, error_code);
				  }
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	//リカバリ アイテム/AP
	public static JsonRpcPacket PostUnitRecovery(GameObject owner, long[] items, long[] vels, JsonRpc.OnUnitRecovery onSuccess)
	{
		if (!CheckOnline)
			return null;

		// The indicator stays on until one of the two callbacks below runs.
		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.UnitRecovery
			(
				  items
				, vels
				, (JsonRpc.UnitRecoveryRes res) =>
				  {
					  WaitingAnimation.instance.SetConnecting(false);
					  // Player data is synced before onSuccess, so the caller's handler reads the
					  // values after the recovery.
					  MenuGameData.GetInstance().SyncPlayerData();
					  onSuccess(res);
				  },
				(int error_code) => 
				{
					WaitingAnimation.instance.SetConnecting(false);
					CreateNetworkErrorDialog(owner,error_code);
				}
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	//リカバリ アイテム/AP
	/// <summary>
	///  エラーダイアログを出さずに、エラーコードを文字列でonErrorに渡す。
	/// </summary>
	/// <returns>The unit recovery no error dialog.</returns>
	/// <param name="owner">Owner.</param>
	/// <param name="items">Item.</param>
	/// <param name="vels">recovery Ap</param>
	/// <param name="onSuccess">On success.</param>
	/// <param name="onError">On error.</param>
	public static JsonRpcPacket PostUnitRecoveryNoErrorDialog(GameObject owner, long[] items, long[] vels, JsonRpc.OnUnitRecovery onSuccess, JsonRpc.OnErrorCallback onError)
	{
		if (!CheckOnline)
			return null;
		// Logs a warning on every call, which also marks in the log which recovery variant was
		// used.
		Debug.LogWarning("PostUnitRecoveryNoErrorDialog");
		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.UnitRecovery
			(
				items,
				vels,
				(JsonRpc.UnitRecoveryRes res) =>
				{
					WaitingAnimation.instance.SetConnecting(false);
					// Success path matches PostUnitRecovery: hide the indicator, sync player data,
					// then call onSuccess.
					MenuGameData.GetInstance().SyncPlayerData();
					onSuccess(res);
				},
				(int error_code) => 
				{
					WaitingAnimation.instance.SetConnecting(false);
					// No table lookup and no dialog here: the numeric code is turned into a
					// decimal string and passed on, so 102 arrives as "102". The caller is
					// responsible for any message shown.
					onError(error_code.ToString());
				}
			);
	}
	//----------------------
	//■NetworkManagerの「Post」をラップ
	//リカバリAP (Ap\th\jhを選択可能)
	public static JsonRpcPacket PostActionPointRecovery(GameObject owner, CurrencyType currency ,JsonRpc.OnUserRecovery onSuccess)
	{
		if (!CheckOnline)
			return null;

		// The currency value picks what the recovery is paid with; it is forwarded as given.
		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.UserRecovery
			(
				currency
				, (JsonRpc.UserRecoveryRes res) =>
				  {
					  WaitingAnimation.instance.SetConnecting(false);
					  onSuccess(res);
				  }
				, (int error_code) => 
				  {
					WaitingAnimation.instance.SetConnecting(false);
					CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}
	//----------------------
	//■NetworkManagerの「Post」をラップ
    //強化可能数チェック
	public static JsonRpcPacket PostUnitFusionCheck(GameObject owner, long baseUnitID, long[] unitIDs, long[]equipIDs, UseItemlist[]itemIDs ,UnitFusionType type, JsonRpc.OnFusion_unitCheck onSuccess)
	{
		if (!CheckOnline)
			return null;

		// Item ids go as UseItemlist entries, unlike the long arrays used for units and equipment,
		// and the fusion type is forwarded unchanged.
		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.UnitFusionCheck
			(
				  baseUnitID
				, unitIDs
				, equipIDs
				, itemIDs
				, type
				, (JsonRpc.Fusion_unitCheckRes res) =>
				  {

					   WaitingAnimation.instance.SetConnecting(false);
					   // Player data is synced even for this check call, before onSuccess runs.
					   MenuGameData.GetInstance().SyncPlayerData();
					   onSuccess(res);
				 }
				, (int error_code) => 
				  {
					WaitingAnimation.instance.SetConnecting(false);
					CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	//ユニット強化
	public static JsonRpcPacket PostUnitFusionStart(GameObject owner, long baseUnitID, long[] unitIDs, long[]equipIDs, UseItemlist[] itemIDs,UnitFusionType type, JsonRpc.OnFusion_unitStart onSuccess)
	{
		if (!CheckOnline)
			return null;

		// Takes the same arguments as PostUnitFusionCheck, so a caller can send the checked
		// selection unchanged.
		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.UnitFusionStart
			(
				  baseUnitID
				, unitIDs
				, equipIDs
				, itemIDs
				, type
				, (JsonRpc.Fusion_unitStartRes res) =>
				  {
					
					  WaitingAnimation.instance.SetConnecting(false);

					  // Syncing here lets the caller's handler see the fused unit's new values.
					  MenuGameData.GetInstance().SyncPlayerData();
					  onSuccess(res);
				  
				}
				, (int error_code) => 
				  {
					WaitingAnimation.instance.SetConnecting(false);
					CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}





	//----------------------
	//■NetworkManagerの「Post」をラップ
	//ユニット進化確認
	public static JsonRpcPacket PostUnitEvolutionList(GameObject owner, JsonRpc.OnFusion_unitEvolution onSuccess)
	{
		if (!CheckOnline)
			return null;

		// No arguments besides the callbacks; the list comes back in the response.
		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.UnitEvolutionList
			(
				 (JsonRpc.Fusion_unitEvolutionRes res) =>
			{
				WaitingAnimation.instance.SetConnecting(false);

				// Every reply replaces the cached evolution list, an empty one too (a null array
				// leaves it as it was).
				MenuGameData.GetInstance().InitEvolutionUnits(res.units);
				       // The caller's handler runs after the cache update.
				       onSuccess(res);
			}
			, (int error_code) => 
				{
					WaitingAnimation.instance.SetConnecting(false);
					CreateNetworkErrorDialog(owner,error_code);
				}
			);
	}


	//----------------------
	//■NetworkManagerの「Post」をラップ
	//強化装備
	public static JsonRpcPacket PostEquipFusionCheck(GameObject owner, long baseUnitID, long[] fusionIDs, JsonRpc.OnFusion_equipmentCheck onSuccess)
	{
		// Base unit and the ids to consume are forwarded; the response is only passed through
		// after a player data sync.
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.EquipmentFusionCheck
			(
				 baseUnitID
				, fusionIDs
				, (JsonRpc.Fusion_equipmentCheckRes res) =>
				  {
					   WaitingAnimation.instance.SetConnecting(false);
					   MenuGameData.GetInstance().SyncPlayerData();
					   onSuccess(res);
				  }
				, (int error_code) => 
				  {
					WaitingAnimation.instance.SetConnecting(false);
					CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	//装備強化
	public static JsonRpcPacket PostEquipFusionStart(GameObject owner, long baseUnitID, long[] fusionIDs, JsonRpc.OnFusion_equipmentStart onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.EquipmentFusionStart
			(
				  baseUnitID
				, fusionIDs
				, (JsonRpc.Fusion_equipmentStartRes res) =>
				  {
					   // The order differs from the other wrappers (sync first, then indicator
					   // off), but both steps still finish before onSuccess is called.
					   MenuGameData.GetInstance().SyncPlayerData();
					   WaitingAnimation.instance.SetConnecting(false);
	
					   onSuccess(res);
				  }
				, (int error_code) => 
				  {
					WaitingAnimation.instance.SetConnecting(false);
					CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	//装備着脱
	public static JsonRpcPacket PostEquipmentEquip(GameObject owner, EquipmentList[] equipment_list, JsonRpc.OnEquipmentEquip onSuccess, JsonRpc.OnErrorCode onError)
	{
		if (!CheckOnline)
			return null;

		// The caller supplies onError here, so failures are reported twice: once by dialog and
		// once by callback.
		WaitingAnimation.instance.SetConnecting(true);

		// One shared error delegate opens the dialog first and then calls onError with the same
		// code. The caller therefore gets the code even when the table has no entry and no dialog
		// opens.
		JsonRpc.OnErrorCode ErrorCode = (error_code) =>
		{
			WaitingAnimation.instance.SetConnecting(false);
			CreateNetworkErrorDialog(owner,error_code);
			onError(error_code);
		};

		return
			Player.EquipmentEquip
			(
				equipment_list,
				(JsonRpc.EquipmentEquipRes res) =>
			  	{
					 WaitingAnimation.instance.SetConnecting(false);

					 // Equipping changes player data, so the sync comes before onSuccess.
					 MenuGameData.GetInstance().SyncPlayerData();
					 onSuccess(res);
				},
				ErrorCode
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostCollectionUnit(GameObject owner, JsonRpc.OnCollectionUnit onSuccess)
	{
		if (!CheckOnline)
			return null;

		// Read-only request: the response is passed through with no cache or player data change.
		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.CollectionUnit
			(
				 (JsonRpc.CollectionUnitRes res) =>
			{
				WaitingAnimation.instance.SetConnecting(false);
				onSuccess(res);
			}
			, (int error_code) => { WaitingAnimation.instance.SetConnecting(false); CreateNetworkErrorDialog(owner, error_code); }
			);

	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostPresentList(GameObject owner, int page_id, PresentSort sort, PresentCategory[] categories, PresentRarity[] rarities, JsonRpc.OnPresent onSuccess)
	{
		if (!CheckOnline)
			return null;

		// Page number, sort order and the category and rarity filter arrays are forwarded
		// unchanged. Nothing is cached, so the caller keeps its own page state.
		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.Pressent
			(
				page_id
				, sort
				, categories
				, rarities
				,
				 (JsonRpc.PresentRes res) =>
			  {
				  WaitingAnimation.instance.SetConnecting(false);
				  onSuccess(res);
			  }
			, (int error_code) => 
				  {
					WaitingAnimation.instance.SetConnecting(false);
					CreateNetworkErrorDialog(owner,error_code);
				  })
			;
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostPresentReceive(GameObject owner, long[] ids, int page, PresentSort sort, PresentCategory[] categories, PresentRarity[] rarities, JsonRpc.OnPresentReceive onSuccess)
	{
		if (!CheckOnline)
			return null;

		// The paging and filter arguments travel with the received ids, in the same order as in
		// PostPresentList.
		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.PresentReceive
			(
				  ids
				, page
				, sort
				, categories
				, rarities
				,
				(JsonRpc.PresentReceiveRes res) =>
					{
						WaitingAnimation.instance.SetConnecting(false);
						// Received presents change player data, so the sync runs before onSuccess.
						MenuGameData.GetInstance().SyncPlayerData();
						onSuccess(res);
					}
				, (int error_code) => 
						{
							WaitingAnimation.instance.SetConnecting(false);
							CreateNetworkErrorDialog(owner,error_code);
						}
			);
	}


	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostEquipmentSale(GameObject owner, long[] equipmentIDs, JsonRpc.OnEquipmentSale onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.EquipmentSale
			(
				 equipmentIDs
				,(JsonRpc.EquipmentSaleRes res) =>
			  {
				  WaitingAnimation.instance.SetConnecting(false);
				  MenuGameData.GetInstance().SyncPlayerData();
				  // After the sync, the pickup equipment list is reinitialised with null rather
				  // than with data from the response. What null means is decided by
				  // InitPickupEquipList.
				  MenuGameData.GetInstance().InitPickupEquipList(null);
				  onSuccess(res);
			  }

			, (int error_code) => 
				{
					WaitingAnimation.instance.SetConnecting(false);
					CreateNetworkErrorDialog(owner,error_code);
				}
			);
	}
	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostEquipmentProtect(GameObject owner, Protect[] equipment, JsonRpc.OnEquipmentProtect onSuccess)
	{//ロックを１つ or 複数つけたりはずしたりできる
		if (!CheckOnline)
			return null;

		// The Protect array is forwarded as built by the caller.
		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.EquipmentProtect
			(
				 equipment
				,(JsonRpc.EquipmentProtectRes res) =>
				  {
		  			  WaitingAnimation.instance.SetConnecting(false);
		  			  // Protection state is part of player data, so it is synced before onSuccess.
		  			  MenuGameData.GetInstance().SyncPlayerData();
		  			  onSuccess(res);
		  		  }
			, (int error_code) => 
					{
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
					}
			);
	}
	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostUnitSale(GameObject owner, long[] unitIDs, JsonRpc.OnUnitSale onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.UnitSale
			(
				 unitIDs
				,(JsonRpc.UnitSaleRes res) =>
			  {
		 		  WaitingAnimation.instance.SetConnecting(false);
		 		  MenuGameData.GetInstance().SyncPlayerData();
				  // Mirrors PostEquipmentSale: sync, then the pickup unit list is reinitialised
				  // with null before onSuccess.
				  MenuGameData.GetInstance().InitPickupUnitList(null);
				  onSuccess(res);
			  }
			, (int error_code) => 
					{
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
					}
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostSquadDefected(GameObject owner, long[] unitIDs, JsonRpc.OnPartyRelease onSuccess, JsonRpc.OnErrorCode onError)
	{
		if (!CheckOnline)
			return null;

		// Like PostEquipmentEquip, the error path both opens the dialog and calls the caller's
		// onError.
		WaitingAnimation.instance.SetConnecting(true);

		JsonRpc.OnErrorCode ErrorCode = (error_code) =>
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
						onError(error_code);
				  };

		return
			Player.SquadDefected
			(
				 unitIDs
				,(JsonRpc.PartyReleaseRes res) =>
			  {
	 		  		WaitingAnimation.instance.SetConnecting(false);
	 		  		// Removing units from the squad changes player data, so the sync comes before
	 		  		// onSuccess.
	 		  		MenuGameData.GetInstance().SyncPlayerData();
					onSuccess(res);
			  }
			,ErrorCode
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostSquadJoined(GameObject owner, long[] billetIDs, JsonRpc.OnPartyEntry onSuccess, JsonRpc.OnErrorCode onError)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);

		// The shared error delegate opens the dialog, then passes the code to onError.
		JsonRpc.OnErrorCode ErrorCode = (error_code) =>
		{
			WaitingAnimation.instance.SetConnecting(false);
			CreateNetworkErrorDialog(owner,error_code);
			onError(error_code);
		};

		return
			Player.SquadJoined
			(
				 billetIDs
				,(JsonRpc.PartyEntryRes res) =>
			  {
	 		  		WaitingAnimation.instance.SetConnecting(false);
	 		  		// Joining a squad changes player data, so the sync comes before onSuccess.
	 		  		MenuGameData.GetInstance().SyncPlayerData();
					onSuccess(res);
			  }
			,ErrorCode
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	//友軍
	public static JsonRpcPacket PostFriendlyForces(GameObject owner, JsonRpc.OnFriendQuest onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.FriendQuest
			(
				 (JsonRpc.FriendQuestRes res) =>
			  {
		  			// A null response or a null friends array becomes an empty list, so
		  			// InitPickupFriendlyForces never receives null. The List constructor copies
		  			// the array, so the cache does not share storage with the response.
		  			List<FriendQuest> friends = (res != null && res.friends != null) ? new List<FriendQuest>(res.friends) : new List<FriendQuest>();

		  			MenuGameData.GetInstance().InitPickupFriendlyForces(friends);
					// Unlike most wrappers, the cache is filled before the indicator is hidden;
					// both still happen before onSuccess.
					WaitingAnimation.instance.SetConnecting(false);
				  onSuccess(res);
			  }
			, (int error_code) =>
			  {
					WaitingAnimation.instance.SetConnecting(false);
					CreateNetworkErrorDialog(owner,error_code);
			  }
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	//Quest専用 QuestTimecrunchReqが有る。補充ゲーム 魔力
	public static JsonRpcPacket PostQuestTimecrunch(CurrencyType use, int mst_stage_id, GameObject owner, JsonRpc.OnQuestTimecrunch onSuccess)
	{
		if (!CheckOnline)
			return null;

		// The currency to spend and the stage id are forwarded unchanged; no player data sync
		// follows the response.
		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.QuestTimecrunch
			(
				 use
				,mst_stage_id
				,(JsonRpc.QuestTimecrunchRes res) =>
				  {
					WaitingAnimation.instance.SetConnecting(false);
					onSuccess(res);
				  }
			,(int error_code) =>
				  {
					WaitingAnimation.instance.SetConnecting(false);
					CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	//Raid専用 RaidTimecrunchReq
	public static JsonRpcPacket PostRaidTimecrunch(CurrencyType use, long raid_stage_id, GameObject owner, JsonRpc.OnRaidTimecrunch onSuccess)
	{
		if (!CheckOnline)
			return null;

		// Same shape as PostQuestTimecrunch, but the raid stage id is a long where the quest stage
		// id is an int.
		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.RaidTimecrunch
			(
				use
				,raid_stage_id
				,(JsonRpc.RaidTimecrunchRes res) =>
			  {
					WaitingAnimation.instance.SetConnecting(false);
					onSuccess(res);
			  }
			,(int error_code) =>
			  {
					WaitingAnimation.instance.SetConnecting(false);
					CreateNetworkErrorDialog(owner,error_code);
			  }
			);
	}


	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostEventcapture(GameObject owner, int event_id, JsonRpc.OnEventcapture onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.Eventcapture
			(
				 event_id
				,(JsonRpc.EventcaptureRes res) =>
			  	{

					// The capture stage list is cached from the response before the indicator is
					// hidden and before onSuccess runs.
					MenuGameData.GetInstance().InitCaptureBattleStageList(res.capture_stages);
					WaitingAnimation.instance.SetConnecting(false);
					onSuccess(res);
		  		}
			, (int error_code) => 
				  {
					WaitingAnimation.instance.SetConnecting(false);
					CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}
	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostEventcaptureStatus(GameObject owner, int event_id, long stage_id, JsonRpc.OnEventcaptureStatus onSuccess)
	{
		if (!CheckOnline)
			return null;

		// Status for one stage of one event; the response is passed through without caching.
		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.EventcaptureStatus
			(
				 event_id
				,stage_id
				,(JsonRpc.EventcaptureStatusRes res) =>
  				{
      				WaitingAnimation.instance.SetConnecting(false);
		  			onSuccess(res);
		  		}

			,(int error_code) => 
				  {
					WaitingAnimation.instance.SetConnecting(false);
					CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}
	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostEventcaptureGiveup(GameObject owner, int event_id, long stage_id, JsonRpc.OnEventcaptureGiveup onSuccess)
	{
		if (!CheckOnline)
			return null;

		// The event and stage ids are forwarded; no cache or player data is touched on success.
		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.EventcaptureGiveup
			(
				  event_id
				, stage_id
				,( JsonRpc.EventcaptureGiveupRes res) =>
			  	{
					WaitingAnimation.instance.SetConnecting(false);
					onSuccess(res);
				}
			,(int error_code) => 
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostReadBBS(GameObject owner, long view_uid, JsonRpc.OnBbs onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.ReadBBS
			(
				 view_uid
				,(JsonRpc.BbsRes res) =>
			  {
				WaitingAnimation.instance.SetConnecting(false);

				// The friend board cache is filled only for another user's board. Example:
				// view_uid 0 or the player's own id leaves the cache untouched, while any other
				// positive id stores res.bbs.
				if (view_uid > 0 && view_uid != Player.user.id)
				{
					MenuGameData.GetInstance().InitPickupFriendBBS(res.bbs);
				}
				onSuccess(res);
			  }
			,(int error_code) => 
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostWriteBBS(GameObject owner, long target_uid, string text, JsonRpc.OnBbsWrite onSuccess)
	{
		if (!CheckOnline)
			return null;

		// Text is sent as given; length and content checks are not done here.
		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.WriteBBS
			(
				 target_uid
				,text
				,(JsonRpc.BbsWriteRes res) =>
  				{
					WaitingAnimation.instance.SetConnecting(false);
				    // There is no positivity test here, unlike PostReadBBS: any target other than
				    // the player's own id stores the returned board in the friend board cache.
				    if(target_uid != Player.user.id)
					{
						MenuGameData.GetInstance().InitPickupFriendBBS(res.bbs);
					}
					onSuccess(res);
				}
			,(int error_code) => 
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostWriteProfile(GameObject owner, ProfileWordsType wordsType, string text, JsonRpc.OnProfileWords onSuccess)
	{
		if (!CheckOnline)
			return null;

		// The profile field type selects which text is being replaced; the response is passed
		// through unchanged.
		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.WriteProfile
			(
				 wordsType
				,text
				,(JsonRpc.ProfileWordsRes res) =>
			  	{
					WaitingAnimation.instance.SetConnecting(false);
					onSuccess(res);
				}
			, (int error_code) => 
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}


	//----------------------
	//■NetworkManagerの「Post」をラップ
	//ログインボーナス
	public static JsonRpcPacket PostLoginBonus(GameObject owner, JsonRpc.OnLogin onSuccess)
	{
		if (!CheckOnline)
			return null;

		// Issues Player.Login and passes its response straight to the caller.
		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.Login
			(
				 (JsonRpc.LoginRes res) =>
			  	{
					WaitingAnimation.instance.SetConnecting(false);
					onSuccess(res);
				}

			, (int error_code) => 
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}


	//----------------------
	//■NetworkManagerの「Post」をラップ
	//ミッションリスト
	public static JsonRpcPacket PostMissionList(GameObject owner, JsonRpc.OnMission onSuccess)
	{
		if (!CheckOnline)
			return null;

		// The mission list is passed through without caching.
		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.Mission
			(
				 (JsonRpc.MissionRes res) =>
			  	{
					WaitingAnimation.instance.SetConnecting(false);
				  	onSuccess(res);
				}
			, (int error_code) => 
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}


	//----------------------
	//■NetworkManagerの「Post」をラップ
	//ミッションリワード
	public static JsonRpcPacket PostMissionClear(GameObject owner, long mid,JsonRpc.OnMissionClear onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.MissionClear
			(
				 mid
				,(JsonRpc.MissionClearRes res) =>
			  {
					WaitingAnimation.instance.SetConnecting(false);
					// Claiming a mission reward changes player data, so the sync comes before
					// onSuccess.
					MenuGameData.GetInstance().SyncPlayerData();
					onSuccess(res);
			  }
			, (int error_code) => 
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}


	//----------------------
	//■NetworkManagerの「Post」をラップ
	//交換所リスト
	public static JsonRpcPacket PostExchangeShopList(GameObject owner, JsonRpc.OnExchangeshop onSuccess)
	{
		if (!CheckOnline)
			return null;

		// The exchange list is cached on success before the response goes to onSuccess.
		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.GetExchangeShoplist
			(
				 (JsonRpc.ExchangeshopRes res) =>
			  	{
					WaitingAnimation.instance.SetConnecting(false);
		  			// The cache is replaced with exchange_list from each successful response.
		  			MenuGameData.GetInstance().InitExchangeShopList(res.exchange_list);
					onSuccess(res);
		  		}
			, (int error_code) => 
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	//交換所交換
	public static JsonRpcPacket PostExchangeItem(GameObject owner, int list_id,int amount, JsonRpc.OnExchangeshopExchange onSuccess)
	{
		if (!CheckOnline)
			return null;

		// The list entry id and amount are forwarded; no sync follows, so any player data refresh
		// is up to the caller.
		WaitingAnimation.instance.SetConnecting(true);
		return Player.ExchangeItem(list_id,amount,
			(JsonRpc.ExchangeshopExchangeRes res) =>
		  	{
				WaitingAnimation.instance.SetConnecting(false);

		  		onSuccess(res);
			}
			, (error_code) => { WaitingAnimation.instance.SetConnecting(false); CreateNetworkErrorDialog(owner, error_code); });
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	//ガシャ
	public static JsonRpcPacket PostGachaDraw(GameObject owner, int gacha_id, int count, JsonRpc.OnGachaDraw onSuccess, JsonRpc.OnErrorCode onError)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		// The result list is cleared before the request is sent. After a failed draw it stays
		// empty instead of holding the previous draw.
		MenuGameData.GetInstance().PickupGachaResults.Clear();
		return
			Player.GachaDraw
			(
				 gacha_id
				,count
				,(JsonRpc.GachaDrawRes res) =>
			  {
					// Player data is synced before the results are walked, so it already reflects
					// the draw when onSuccess runs.
					MenuGameData.GetInstance().SyncPlayerData();

					// Each result is checked against the unit, weapon or avatar history. When the
					// id is not yet there it is pushed and isHistory becomes true. The push
					// happens before the next result is checked, so later lookups in the same loop
					// use the updated history. Other reward types always keep isHistory false.
					foreach (Gacharesult gr in res.gacha_result)
					{
						bool isHistory = false;

						Debug.Log("res :" + gr.gacha_type + "/" + gr.target_id + "/" + gr.type_id + "/" + gr.name);

						if (gr.type_id == RewardType.Unit)
						{
							if (MenuGameData.GetInstance().FindUnitHistory(gr.target_id) == false)
							{
								MenuGameData.GetInstance().PushUnitHistory(gr.target_id);
								isHistory = true;
							}
						}
						else if (gr.type_id == RewardType.Weapon)
						{
							if (MenuGameData.GetInstance().FindWeaponHistory(gr.target_id) == false)
							{
								MenuGameData.GetInstance().PushWeaponHistory(gr.target_id);
								isHistory = true;
							}
						}
						else if (gr.type_id == RewardType.Avatar)
						{
							if (MenuGameData.GetInstance().FindAvatarHistory(gr.target_id) == false)
							{
								MenuGameData.GetInstance().PushAvatarHistory(gr.target_id);
								isHistory = true;
							}
						}

						// The fifth argument is false for draw results, and event_flag is turned
						// into a bool by testing for non-zero. Example: event_flag 2 gives true,
						// and 0 gives false.
						MenuGameData.GetInstance().PickupGachaResults.Add(new GachaResultListItem(gr.type_id, gr.gacha_type, gr.target_id, isHistory, false, gr.event_flag != 0));
					}

					// Bonuses are handled after all draw results, so in PickupGachaResults every
					// draw result comes before every bonus.
					foreach (Gachabonus gb in res.bonus)
					{
						Debug.Log("bonus :" + gb.target_id + "/" + gb.type_id + "/" + gb.name);

						bool isHistory = false;

						if (gb.type_id == RewardType.Unit)
						{
							if (MenuGameData.GetInstance().FindUnitHistory(gb.target_id) == false)
							{
								MenuGameData.GetInstance().PushUnitHistory(gb.target_id);
								isHistory = true;
							}
						}
						else if (gb.type_id == RewardType.Weapon)
						{
							if (MenuGameData.GetInstance().FindWeaponHistory(gb.target_id) == false)
							{
								MenuGameData.GetInstance().PushWeaponHistory(gb.target_id);
								isHistory = true;
							}
						}
						else if (gb.type_id == RewardType.Avatar)
						{
							if (MenuGameData.GetInstance().FindAvatarHistory(gb.target_id) == false)
							{
								MenuGameData.GetInstance().PushAvatarHistory(gb.target_id);
								isHistory = true;
							}
						}

						// Bonuses are always recorded as GachaResultType.Normal with the fifth
						// argument true, which sets them apart from draw results in the list.
						MenuGameData.GetInstance().PickupGachaResults.Add(new GachaResultListItem(gb.type_id, GachaResultType.Normal, gb.target_id, isHistory, true, gb.event_flag != 0));
					}

					// The indicator is cleared only after both loops have filled
					// PickupGachaResults.
					WaitingAnimation.instance.SetConnecting(false);
					onSuccess(res);
				}
			, (int error_code) =>
					{ CreateNetworkErrorDialog(owner,error_code); WaitingAnimation.instance.SetConnecting(false); onError(error_code); });
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	//ガシャ情報取得
	public static JsonRpcPacket PostGachaInfo(GameObject owner, JsonRpc.OnGacha onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		// Gacha info is passed through without caching.
		return Player.GachaInfo(
			(JsonRpc.GachaRes res) =>
				{
					WaitingAnimation.instance.SetConnecting(false);
					onSuccess(res);
				}
			, (error_code) => { WaitingAnimation.instance.SetConnecting(false); CreateNetworkErrorDialog(owner, error_code); });
	}
	//----------------------
	//■NetworkManagerの「Post」をラップ
	//バナー
	public static JsonRpcPacket PostBannerTop(GameObject owner, JsonRpc.OnBannerTop onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		return Player.BannerTop(
			(JsonRpc.BannerTopRes res) =>
		  	{
				WaitingAnimation.instance.SetConnecting(false);
				// The icon URL and the banner list are both stored in MenuGameData before
				// onSuccess.
				MenuGameData.GetInstance().GachaIconURL = res.gacha_icon_url;
				MenuGameData.GetInstance().InitBannerList(res.banner_list);
				onSuccess(res);
			}
			, (error_code) => { WaitingAnimation.instance.SetConnecting(false); CreateNetworkErrorDialog(owner,error_code);}
		);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	//ユーザー名変更
	public static JsonRpcPacket PostChangename(GameObject owner, JsonRpc.OnChangename onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		// Takes no arguments besides the callbacks; the execute call below sends the new name.
		return Player.Changename(
			(JsonRpc.ChangenameRes res) =>
		  {
				WaitingAnimation.instance.SetConnecting(false);
				onSuccess(res);
		  }
			, (int error_code) => { WaitingAnimation.instance.SetConnecting(false); CreateNetworkErrorDialog(owner, error_code); });
	}
	//----------------------
	//■NetworkManagerの「Post」をラップ
	//ユーザー名変更
	public static JsonRpcPacket PostChangenameExecute(GameObject owner, int use_vel, string new_username, JsonRpc.OnChangenameExecute onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		// The amount to spend and the new name are forwarded unchanged; player data is not synced
		// here.
		return Player.ChangenameExecute(use_vel, new_username,
			(JsonRpc.ChangenameExecuteRes res) =>
		  {
				WaitingAnimation.instance.SetConnecting(false);
				onSuccess(res);
		  }
			, (int error_code) => { WaitingAnimation.instance.SetConnecting(false); CreateNetworkErrorDialog(owner, error_code); });
	}
	//----------------------
	//■NetworkManagerの「Post」をラップ
	//シリアルコード
	public static JsonRpcPacket PostSerialCode(GameObject owner, string serial_code, JsonRpc.OnSerial onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		// The serial string is forwarded as entered; the response goes straight to onSuccess.
		return Player.PostSerialCode(serial_code,
			(JsonRpc.SerialRes res) =>
			{
				WaitingAnimation.instance.SetConnecting(false);
				onSuccess(res);
			}
			, (int error_code) => { WaitingAnimation.instance.SetConnecting(false); CreateNetworkErrorDialog(owner, error_code); });
	}
	
	
	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostFriendList(long friendID, JsonRpc.OnFriend onSuccess, JsonRpc.OnErrorCode onError)
	{
		// Takes no owner and never opens a dialog; errors go only to onError.
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.GetFriendInfo
			(
				   friendID
				, (JsonRpc.FriendRes res) =>
				  {
						// Player data is synced before onSuccess.
						MenuGameData.GetInstance().SyncPlayerData();
						WaitingAnimation.instance.SetConnecting(false);
						onSuccess(res);
				  }
				, (string error) => { WaitingAnimation.instance.SetConnecting(false); onError(10000); }
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostFriendSearch(FriendSearchType list_type, long target_id, GameObject owner, JsonRpc.OnFriendSearch onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.FriendSearch
			(
				   list_type
				,target_id
				,(JsonRpc.FriendSearchRes res) =>
					{
						// The returned friends array is copied into a new list that replaces the
						// pickup friend list.
						MenuGameData.GetInstance().InitPickupFriendList(new List<Friend>(res.friends));
						WaitingAnimation.instance.SetConnecting(false);
						onSuccess(res);
					}
				,(int error_code) =>
					{
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner, error_code);
					}
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostFriendOffer(long target_userid,GameObject owner,JsonRpc.OnFriendOffer onSuccess, JsonRpc.OnErrorCode onError)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.FriendOffer
			(
				  target_userid
				,(JsonRpc.FriendOfferRes res) =>
				  {
						// On success the pickup friend list is rebuilt without the target user.
						WaitingAnimation.instance.SetConnecting(false);
						List<Friend> friendData = new List<Friend>();
						// Every entry whose id equals target_userid is left out. Example: ids [3,
						// 7, 9] with target 7 become [3, 9]; a target not in the list leaves the
						// contents unchanged.
						foreach (var search in MenuGameData.GetInstance().PickupFriendIDs)
						{
							if (target_userid != search.id)
							{
								friendData.Add(search);
							}
						}
						MenuGameData.GetInstance().InitPickupFriendList(friendData);

						onSuccess(res);
				  }
				, (int error_code) => { WaitingAnimation.instance.SetConnecting(false);
										Debug.Log("error_code = " + error_code);
										// Code 102 is only logged, with no dialog; any other code
										// opens the dialog. onError runs in both cases.
										switch (error_code)
										{
										case(102):
											Debug.Log("既に友軍リクエストを送った相手です:id=" + target_userid);
											break;
										default:
											CreateNetworkErrorDialog(owner, error_code);
											break;
										}
										onError(error_code);
		  		}
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostFriendRequestAccept(long target_userid, int accept, GameObject owner,  JsonRpc.OnFriendAccept onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.FriendAccept
			(
				target_userid
				,accept
				,(JsonRpc.FriendAcceptRes res) =>
				  {
						// Player data is synced first, then the answered user is removed from the
						// pickup friend list with the same filter as PostFriendOffer.
						MenuGameData.GetInstance().SyncPlayerData();

						List<Friend> friendData = new List<Friend>();
						foreach (var search in MenuGameData.GetInstance().PickupFriendIDs)
						{
							if (target_userid != search.id)
							{
								friendData.Add(search);
							}
						}
						MenuGameData.GetInstance().InitPickupFriendList(friendData);
						

						WaitingAnimation.instance.SetConnecting(false);
						onSuccess(res);
				  }
				,(int error_code) => 
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostFriendCancel(long target_userid, GameObject owner, JsonRpc.OnFriendCancel onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.FriendCancel
			(
				 target_userid
				,( JsonRpc.FriendCancelRes res) =>
				  {
						// A cancelled request drops the target from the pickup friend list; unlike
						// the accept path, player data is not synced.
						List<Friend> friendData = new List<Friend>();
						foreach (var search in MenuGameData.GetInstance().PickupFriendIDs)
						{
							if (target_userid != search.id)
							{
								friendData.Add(search);
							}
						}
						MenuGameData.GetInstance().InitPickupFriendList(friendData);
						WaitingAnimation.instance.SetConnecting(false);
						onSuccess(res);

				  }
				,(int error_code) => 
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostFriendDiscord(long target_userid, GameObject owner, JsonRpc.OnFriendDiscord onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.FriendDiscord
			(
				 target_userid
				,(JsonRpc.FriendDiscordRes res) =>
				  {
						// Player data is synced, but the pickup friend list is not filtered here.
						MenuGameData.GetInstance().SyncPlayerData();
						WaitingAnimation.instance.SetConnecting(false);
						onSuccess(res);
				  }
				,(int error_code) => 
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostFriendInvite(GameObject owner, JsonRpc.OnInvite onSuccess)
	{
		if (!CheckOnline)
			return null;

		// Unlike the other wrappers, every indicator call here is null-checked, so this request
		// also works when no WaitingAnimation instance exists.
		if (WaitingAnimation.instance != null)
		{
			WaitingAnimation.instance.SetConnecting(true);
		}

		return
			Player.Friend_Invite
			(
				  (JsonRpc.InviteRes res) =>
				  {
						if (WaitingAnimation.instance != null)
						{
							WaitingAnimation.instance.SetConnecting(false);
						}
						onSuccess(res);
				  }
				, (int error_code) =>
				  {
						if (WaitingAnimation.instance != null)
						{
							WaitingAnimation.instance.SetConnecting(false);
						}
						// The dialog opens whether or not an indicator was present.
						CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}
	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostFriendInviteInput(string target_serial, GameObject owner, JsonRpc.OnInvitePost onSuccess)
	{
		if (!CheckOnline)
			return null;

		// The serial is forwarded as given; the response is passed through without caching.
		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.Friend_InviteInput
			(
				target_serial
				,(JsonRpc.InvitePostRes res) =>
				  {
						WaitingAnimation.instance.SetConnecting(false);
						onSuccess(res);
				  }
				,(int error_code) => 
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostMatchingVSList(GameObject owner, JsonRpc.OnMatchingbattle onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.Matchingbattle
			(
				  (JsonRpc.MatchingbattleRes res) =>
					{
						WaitingAnimation.instance.SetConnecting(false);
						// The matching list and the daily and weekly status are cached together
						// from one response, before onSuccess.
						MenuGameData.GetInstance().InitMatchingBattleList(res.matching_list, res.daily_status, res.weekly_status);
						onSuccess(res);
					}

				,(int error_code) => 
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}


	//----------------------
	//■NetworkManagerの「Post」をラップ
	//チーム対戦デバッグ
	public static JsonRpcPacket PostMatchingVSDebug(GameObject owner, JsonRpc.OnMatchingbattleDebug onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.MatchingbattleDebug
			(
				  (JsonRpc.MatchingbattleDebugRes res) =>
				  {
					  WaitingAnimation.instance.SetConnecting(false);
					  // Same shape as the list call, plus a log line on success; nothing is
					  // cached.
					  Debug.Log("+++++ PostMatchingBattleDebug Success");
					  onSuccess(res);
				  }
				, (int error_code) =>
				  {
					  WaitingAnimation.instance.SetConnecting(false);
					  CreateNetworkErrorDialog(owner, error_code);
				  }
			);
	}


	//----------------------
	//■NetworkManagerの「Post」をラップ
	//チーム対戦リセット
	public static JsonRpcPacket PostMatchingVSReset(CurrencyType use , GameObject owner, JsonRpc.OnMatchingbattleReset onSuccess)
	{
		if (!CheckOnline)
			return null;

		// The currency value chooses how the reset is paid; the response is passed through without
		// a player data sync.
		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.MatchingbattleReset
			(
				use
				,(JsonRpc.MatchingbattleResetRes res) =>
				  {
						WaitingAnimation.instance.SetConnecting(false);
						Debug.Log("+++++ PostMatchingBattleReset Success");
						onSuccess(res);
				  }
				,(int error_code) => 
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostEventVSList(int event_id, GameObject owner, JsonRpc.OnEventbattle onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.Eventbattle
			(
				 event_id
				,(JsonRpc.EventbattleRes res) =>
				  {
						WaitingAnimation.instance.SetConnecting(false);
						// The whole response object is handed to InitEventBattleInfo, not single
						// fields.
						MenuGameData.GetInstance().InitEventBattleInfo(res);
						onSuccess(res);
				  }
				,(int error_code) => 
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}
	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostEventVSReset(int eventID, CurrencyType use , GameObject owner, JsonRpc.OnEventbattleReset onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		// Event id and currency are forwarded; the response only adds a log line before onSuccess.
		return 
			Player.EventbattleReset
			(
				  eventID
				, use
				,(JsonRpc.EventbattleResetRes res) =>
				  {
						WaitingAnimation.instance.SetConnecting(false);
						Debug.Log("+++++ PostEventVSReset Success");
						onSuccess(res);
				  }
				,(int error_code) => 
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}

	//─────────
	//GetRaidInfo:
	//MenuRaidEventTopSceneから呼ばれ、再読み込み出来ない情報をここからとってくる。
	//通常のEvent_idを引数に渡す
	public static JsonRpcPacket PostRaidInfo(int eventID, GameObject owner, JsonRpc.OnRaid onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		return Player.GetRaidInfo(
			eventID,
			(JsonRpc.RaidRes res) =>
			{
				WaitingAnimation.instance.SetConnecting(false);
				Debug.Log("+++++ RaidStatusRes Success");
				onSuccess(res);
			}
		,(string error) => 
				{
				 WaitingAnimation.instance.SetConnecting(false);
				 CreateNetworkErrorDialog(owner, 10000);//10000＝APIエラー
				});

	}

	//--idが->RaidバトルデータのId（全く違う値ですが、これを渡さないとバトル開始のAPI打てないので共通で使用）
	public static JsonRpcPacket PostRaidStatus(int eventID, GameObject owner, JsonRpc.OnRaidStatus onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		// Calls JsonRpc.instance directly instead of going through Player. CheckOnline has just
		// confirmed that the instance is not null.
		return JsonRpc.instance.RaidStatus(
			eventID
			,(JsonRpc.RaidStatusRes res) =>
  				{
					WaitingAnimation.instance.SetConnecting(false);
					Debug.Log("+++++ RaidStatusRes Success");
					onSuccess(res);
				}
					,(string error) => 
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,10000);//10000＝APIエラー
				  }
			);
	}

	//──────────────────────
	//送信.
	public static JsonRpcPacket PostCustomerReview(int starNum, GameObject owner, JsonRpc.OnCustomerReview onSuccess)
	{
		if (!CheckOnline)
			return null;

		// The star count is forwarded as given; no range check happens here.
		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.CustomerReview
			(
				 starNum
				,(JsonRpc.CustomerReviewRes res) =>
				  {
						WaitingAnimation.instance.SetConnecting(false);
						onSuccess(res);
				  }
				,(int error_code) =>
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}

	//──────────────────────
	//受信
	public static JsonRpcPacket PostCustomerAccept(GameObject owner, JsonRpc.OnCustomerAccept onSuccess)
	{
		if (!CheckOnline)
			return null;

		// Passes the response through with no cache update.
		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.CustomerAccept
			(
			 	(JsonRpc.CustomerAcceptRes res) =>
			  	{
					WaitingAnimation.instance.SetConnecting(false);
					onSuccess(res);

			  	}
			, (int error_code) =>
			  	{
					WaitingAnimation.instance.SetConnecting(false);
					CreateNetworkErrorDialog(owner,error_code);
			  	}
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostPartySkill(GameObject owner,JsonRpc.OnPartySkill onSuccess)
	{
		if (!CheckOnline)
			return null;

		WaitingAnimation.instance.SetConnecting(true);
		return Player.PartySkill(
			(JsonRpc.PartySkillRes res) =>
			{
				// The party skill cache is filled from the whole response before the indicator is
				// hidden.
				MenuGameData.GetInstance().InitPartySkills(res);
				WaitingAnimation.instance.SetConnecting(false);
				onSuccess(res);
			}
			, (int error_code) => { WaitingAnimation.instance.SetConnecting(false); CreateNetworkErrorDialog(owner, error_code); }
		);
	}

	//=====
	//#22
	//拡張確認<<-枠拡張
	public static JsonRpcPacket PostUserBarrack_ext_confirm(GameObject owner, JsonRpc.OnUserBarrack_ext_confirm onSuccess)
	{
		if (!CheckOnline)
			return null;

		// Confirmation step of the barrack extension; nothing is cached from the response.
		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.UserBarrack_ext_confirm
			(
				(JsonRpc.UserBarrack_ext_confirmRes res) =>
			  		{
			  			WaitingAnimation.instance.SetConnecting(false);
						onSuccess(res);
			  		}
			,(int error_code) =>
			  		{
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
			  		}
			);
	}
	
	
	//=====
	//#23
	//<<-枠拡張
	public static JsonRpcPacket PostUserBarrack_extension(GameObject owner, JsonRpc.OnUserBarrack_extension onSuccess)
	{
		if (!CheckOnline)
			return null;

		// The extension itself; no player data sync happens here, so any refresh is left to the
		// caller.
		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.UserBarrack_extension
			(
				(JsonRpc.UserBarrack_extensionRes res) =>
			  		{
						WaitingAnimation.instance.SetConnecting(false);
						onSuccess(res);
			  		}
			,(int error_code) =>
			  		{
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
			  		}
			);
	}
	
	
	//=====
	//#20
	//拡張確認<<-枠拡張
	public static JsonRpcPacket PostUserEquip_ext_confirm(GameObject owner, JsonRpc.OnUserEquip_ext_confirm onSuccess)
	{
		if (!CheckOnline)
			return null;

		// Equipment-side twin of the barrack confirmation, with the same pass-through handling.
		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.UserEquip_ext_confirm
			(
				(JsonRpc.UserEquip_ext_confirmRes res) =>
			  		{
						WaitingAnimation.instance.SetConnecting(false);
						onSuccess(res);
			  		}
			,(int error_code) =>
					  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
					  }
			);
	}
	
	
	//=====
	//#21
	//<<-枠拡張
	public static JsonRpcPacket PostUserEquip_extension(GameObject owner, JsonRpc.OnUserEquip_extension onSuccess)
	{
		if (!CheckOnline)
			return null;

		// The extension call is passed through without a sync.
		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.UserEquip_extension
			(
				(JsonRpc.UserEquip_extensionRes res) =>
			  		{
						WaitingAnimation.instance.SetConnecting(false);
						onSuccess(res);
			  		}
			,(int error_code) =>
					{
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
			  		}
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	//イベントクエスト補充
	public static JsonRpcPacket PostUserEvent_recovery(GameObject owner, CurrencyType useType,int event_id , JsonRpc.OnUserEvent_recovery onSuccess)
	{
		if (!CheckOnline)
			return null;

		// The currency type and event id are forwarded unchanged; the response is passed through.
		WaitingAnimation.instance.SetConnecting(true);
		return
			Player.UserEvent_recovery
			(
				  useType
				, event_id
				,(JsonRpc.UserEvent_recoveryRes res) =>
			  		{
						WaitingAnimation.instance.SetConnecting(false);
						onSuccess(res);
			  		}
			,(int error_code) => 
				  {
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner,error_code);
				  }
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	//報酬チェック
	public static JsonRpcPacket PostAutoworkCheck_reward(GameObject owner, JsonRpc.OnAutoworkCheck_reward onSuccess, bool isConnectingView = true)
	{
		if (!CheckOnline)
			return null;

		// Passing false skips showing the indicator, but both callbacks still call
		// SetConnecting(false) regardless.
		if (isConnectingView)
		{
			WaitingAnimation.instance.SetConnecting(true);
		}

		return
			Player.AutoworkCheck_reward
			(
				(JsonRpc.AutoworkCheck_rewardRes res) =>
			  	{
					WaitingAnimation.instance.SetConnecting(false);
					onSuccess(res);
			  	}
			, (int error_code) =>
			  	{
                    // The code is logged before the dialog opens, so it appears in the log even
                    // when the table has no entry.
                    Debug.Log("PostAutoworkCheck_reward:ErrorCode=" + error_code);
					WaitingAnimation.instance.SetConnecting(false);
					CreateNetworkErrorDialog(owner,error_code);
			  	}
			);
	}
	//----------------------
	//■NetworkManagerの「Post」をラップ
	//報酬ユニット
	public static JsonRpcPacket PostAutoworkGet_worker(GameObject owner,JsonRpc.OnAutoworkGet_worker onSuccess)
	{
		if (!CheckOnline)
			return null;

		// Like the other Autowork wrappers, this logs the code on failure before opening the
		// dialog.
		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.AutoworkGet_worker
			(
				(JsonRpc.AutoworkGet_workerRes res) =>
					  	{
							WaitingAnimation.instance.SetConnecting(false);
							onSuccess(res);
					  	}
			, (int error_code) =>
					  	{
                            Debug.Log("PostAutoworkGet_worker:ErrorCode=" + error_code);
							WaitingAnimation.instance.SetConnecting(false);
							CreateNetworkErrorDialog(owner , error_code);
					  	}
			);
	}
	//----------------------
	//■NetworkManagerの「Post」をラップ
	//報酬ユニット
	public static JsonRpcPacket PostAutoworkSet_worker(GameObject owner, long[] workerUnitID, JsonRpc.OnAutoworkSet_worker onSuccess)
	{
		if (!CheckOnline)
			return null;

		// The worker unit ids are forwarded as given; nothing is cached on success.
		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.AutoworkSet_worker
			(
				  workerUnitID
				,(JsonRpc.AutoworkSet_workerRes res) =>
					  	{
							WaitingAnimation.instance.SetConnecting(false);
							onSuccess(res);
					  	}
			, (int error_code) =>
					  	{
                            Debug.Log("PostAutoworkSet_worker:ErrorCode=" + error_code);
							WaitingAnimation.instance.SetConnecting(false);
							CreateNetworkErrorDialog(owner , error_code);
					  	}
			);
	}
	//----------------------
	//■NetworkManagerの「Post」をラップ
	//出撃取消
	public static JsonRpcPacket PostAutoworkCancel_expedition(GameObject owner, JsonRpc.OnAutoworkCancel_expedition onSuccess)
	{
		if (!CheckOnline)
			return null;

		// No arguments; the response is passed straight to onSuccess.
		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.AutoworkCancel_expedition
			(
				(JsonRpc.AutoworkCancel_expeditionRes res) =>
				  	{
						WaitingAnimation.instance.SetConnecting(false);
						onSuccess(res);
				  	}
			, (int error_code) =>
				  	{
                        Debug.Log("PostAutoworkGet_reward:ErrorCode=" + error_code);
						WaitingAnimation.instance.SetConnecting(false);
						CreateNetworkErrorDialog(owner , error_code);
				  	}
			);
	}
//----------------------
	//■NetworkManagerの「Post」をラップ
	//報酬ユニット
	public static JsonRpcPacket PostAutoworkGet_reward(GameObject owner, JsonRpc.OnAutoworkGet_reward onSuccess)
	{
		if (!CheckOnline)
			return null;

		// Rewards are not synced into player data here; the caller's handler receives the raw
		// response.
		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.AutoworkGet_reward
			(
				(JsonRpc.AutoworkGet_rewardRes res) =>
					  	{
							WaitingAnimation.instance.SetConnecting(false);
							onSuccess(res);
					  	}
			, (int error_code) =>
					  	{
							Debug.Log("PostAutoworkGet_reward:ErrorCode=" + error_code);
							WaitingAnimation.instance.SetConnecting(false);
							CreateNetworkErrorDialog(owner, error_code);
					  	}
			);
	}

	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostAutoworkGet_max_reward_num(GameObject owner,JsonRpc.OnAutoworkGet_max_reward_num onSuccess)
	{
		if (!CheckOnline)
			return null;

		// The response goes through unchanged; any limit it reports is left for the caller to use.
		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.AutoworkGet_max_reward_num
			(
				(JsonRpc.AutoworkGet_max_reward_numRes res) =>
					  	{
							WaitingAnimation.instance.SetConnecting(false);
							onSuccess(res);
					  	}
			, (int error_code) =>
					  	{
							Debug.Log("PostAutoworkGet_reward:ErrorCode=" + error_code);
							WaitingAnimation.instance.SetConnecting(false);
							CreateNetworkErrorDialog(owner , error_code);
					  	}
			);
	}
	
	//----------------------
	//■NetworkManagerの「Post」をラップ
	public static JsonRpcPacket PostAutoworkGet_reward_num(GameObject owner , JsonRpc.OnAutoworkGet_reward_num onSuccess)
	{
		if (!CheckOnline)
			return null;

		// Same pass-through shape as the max-count request, with the same logging and dialog on
		// error.
		WaitingAnimation.instance.SetConnecting(true);

		return
			Player.AutoworkGet_reward_num
			(
				(JsonRpc.AutoworkGet_reward_numRes res) =>
					  	{
							WaitingAnimation.instance.SetConnecting(false);
							onSuccess(res);
					  	}
			, (int error_code) =>
					  	{
							Debug.Log("PostAutoworkGet_reward:ErrorCode=" + error_code);
							WaitingAnimation.instance.SetConnecting(false);
							CreateNetworkErrorDialog(owner , error_code);
					  }
			);
	}
}
