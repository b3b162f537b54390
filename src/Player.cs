/*
 * Holds the signed-in player's state in static fields and wraps each server request so that a
 * successful reply updates that state before the caller's onSuccess runs. Lookups by id use
 * Array.BinarySearch, so the unit, weapon, cloth, friend, quest and item arrays are re-sorted each
 * time a reply or a local edit replaces them. Update stores the login name that `initialized`
 * checks, GetUserInfo fills units, equipment and items, and the search, count and equip helpers
 * need that data to be loaded first. When DummySetup has switched on offline mode, the wrappers
 * skip the network, return a null packet and call onSuccess with a null reply. A few of them first
 * apply the same local edit that a successful reply would trigger. Failures reach callers either
 * as a string (OnErrorCallback) or as an int code (OnErrorCode), depending on the wrapper.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// All state is static, so it lasts for the whole process. DummySetup fills it only while m_name is
/// still null, and nothing in this class sets m_name back to null.
/// </summary>
public static class Player
{
	//////////////////////////////////////////////////////////////////////
	// 定数値
	//////////////////////////////////////////////////////////////////////
	public const int DEFAULTFRAMERATE = 30;
	public const int GAMEFRAMERATE = 60;

	/// <summary>
	/// DoneDistributesRewardItems starts its free-slot count from this value. It subtracts one for
	/// each owned unit whose party_id is not 0 and one for each rewarded unit.
	/// </summary>
	public const int MAXUNITS = 30;          // 兵舎にいるユニットの最大数
	
	/// <summary>
	/// DummySetup copies these two values into the offline user's recover intervals. ActivePoint
	/// and UnitHP divide elapsed time by those intervals, so an interval of 20 gives one point for
	/// every 20 units of elapsed time.
	/// </summary>
	public const int DEF_RECOVER_HP_INTERVAL = 1;
	public const int DEF_RECOVER_ACTIVEPOINT_INTERVAL = 20;		// ハート回復間隔
	public const int RECOVER_TIREDNESS_INTERVAL = 60;
	public const int MAX_TIREDNESS = 100;                       // [回復限界値]
	
	
	//////////////////////////////////////////////////////////////////////
	// メンバ変数
	//////////////////////////////////////////////////////////////////////
	private static bool m_offline;    // オフラインモードであるか否か
	/// <summary>
	/// Set by Update after login, by ChangenameExecute, and to a fixed value by DummySetup.
	/// `initialized` and the DummySetup guard test only whether this is non-null.
	/// </summary>
	private static string m_name;
	private static long m_cuid;
	/// <summary>
	/// Most replies replace this whole object rather than patching fields. Code that keeps a
	/// reference to the previous User object will not see later changes.
	/// </summary>
	private static User m_user;
	/// <summary>
	/// Kept sorted so that SearchUnit's binary search works. GetUserInfo, UnitRecovery and
	/// AutoworkGet_reward replace it. DoneUnitSell and DoneDistributesRewardItems rebuild it as a
	/// new array.
	/// </summary>
	private static Unit[] m_units;
    /// <summary>
    /// Holds separate weapons and cloths arrays, and both are searched by binary search.
    /// Whole-object replacements come from GetUserInfo, UnitSale, EquipmentSale, EquipmentProtect
    /// and UnitFusionStart.
    /// </summary>
    private static Equipment m_equipments;
    /// <summary>
    /// m_friends and m_offerees are loaded only when GetFriendInfo is called with user_id 0.
    /// FriendAccept and FriendDiscord then edit m_friends locally.
    /// </summary>
    private static Friend[] m_friends;
    private static Friend[] m_offerees;
    /// <summary>
    /// GetQuestInfo merges into this list for a requested range, and QuestReload replaces it
    /// outright. QuestStart needs the started stage to be present here.
    /// </summary>
    private static Quest[] m_quests;
    /// <summary>
    /// Read by RaidTimecrunch through Array.Find, a linear scan, so it is stored as received and
    /// never sorted.
    /// </summary>
    private static RaidStage[] m_raidstages;
    private static EventRanking[] m_eventUpperUserRankings;
    private static EventRanking[] m_eventNearUserRankings;
    private static Expedition[] m_expedition;
    /// <summary>
    /// SearchPresent scans this array linearly, so lookups do not depend on its order.
    /// SetPresentData stores replies unsorted, and only reward distribution sorts it.
    /// </summary>
    private static Present[] m_presents;
    private static Itemlist[] m_items;
    /// <summary>
    /// Starts as an empty instance so that ReadBBS and WriteBBS can read request_time before any
    /// board has been loaded.
    /// </summary>
    private static BbsListData m_bbsData = new BbsListData();
    /// <summary>
    /// Mission and MissionClear clear and refill this same List object. A reference taken from
    /// `missions` therefore stays current.
    /// </summary>
    private static List<MissionList> m_missions = new List<MissionList>();
    /// <summary>
    /// CollectionUnit assigns a new List here. A reference taken from unitCollections before that
    /// call keeps showing the old contents.
    /// </summary>
    private static List<UnitCollection> m_unitCollections = new List<UnitCollection>();
	/// <summary>
	/// Only DummySetup sets this, from PlayerPrefs; the online paths leave it at its default of 0.
	/// </summary>
	private static int m_tutorial_progress;
    private static string m_update_news_at;        // お知らせ更新日時
    /// <summary>
    /// Copied from the GetUserInfo reply and handed out by save_hash(), which turns null into an
    /// empty string.
    /// </summary>
    private static string m_save_hash;
    private static int m_present_count;            // プレゼントの数
    private static int m_event_shop;            // イベントショップ 0非公開,1公開＆学園チケット, 2公開＆レディオチケット
    private static int m_fusion_unit_evolution; // ユニット進化（0非公開、1強化、2進化）
    private static int m_event_panel;           // ランキング画面のイベントパネル（0非公開、1レディオ版、2学園版
    private static int m_fusion_avater;         // ユニット専用武器（0非公開、1強化、2パワーアップ）
    private static int m_use_autowork;          // おつかい
    /// <summary>
    /// These three thresholds come from active_levels in the GetUserInfo reply. The IsUseMask_
    /// properties compare them against user.level.
    /// </summary>
    private static int m_fusion_unit_evolution_level;   // ユニット進化レベル
    private static int m_fusion_avater_level;           // ユニット専用武器レベル
    private static int m_auto_work_level;               // おつかいレベル

    // バトル開始時の成功コールバック型
    public delegate void OnQuestStart(JsonRpc.QuestStartRes res, JsonRpc.OnErrorCallback cascadeOnError);
    public delegate void OnRaidStart(JsonRpc.RaidStartRes res, JsonRpc.OnErrorCallback cascadeOnError);
    public delegate void OnEventcaptureStart(JsonRpc.EventcaptureStartRes res, JsonRpc.OnErrorCallback cascadeOnError);
    public delegate void OnFriendbattleStart(JsonRpc.FriendbattleStartRes res, JsonRpc.OnErrorCallback cascadeOnError);
    public delegate void OnMatchingbattleStart(JsonRpc.MatchingbattleStartRes res, JsonRpc.OnErrorCallback cascadeOnError);
    public delegate void OnEventbattleStart(JsonRpc.EventbattleStartRes res, JsonRpc.OnErrorCallback cascadeOnError);
    
	//////////////////////////////////////////////////////////////////////
	// ゲッター
	//////////////////////////////////////////////////////////////////////
	public static bool initialized { get { return m_name != null; } }
	public static bool offline { get { return m_offline; } }
	public static string name { get { return m_name; } }
	public static long cuid { get { return m_cuid; } }
	public static User user { get { return m_user; } }
	public static Unit[] units { get { return m_units; } }
    public static Equipment equipments { get { return m_equipments; } }
    public static Friend[] friends { get { return m_friends; } }
    public static Friend[] offerees { get { return m_offerees; } }
    public static Quest[] quests { get { return m_quests; } }
    public static RaidStage[] raidstages { get { return m_raidstages; } }
    public static EventRanking[] eventUpperUserRankings { get { return m_eventUpperUserRankings; } }
    public static EventRanking[] eventNearUserRankings { get { return m_eventNearUserRankings; } }
    public static Expedition[] expedition { get { return m_expedition; } }
    public static Present[] presents { get { return m_presents; } }
    public static Itemlist[] items { get { return m_items; } }
    public static BbsListData bbsData { get { return m_bbsData; } }
    public static List<MissionList> missions { get { return m_missions;	} }
    public static List<UnitCollection> unitCollections { get { return m_unitCollections;	} }
	public static int tutorialProgress { get { return m_tutorial_progress; } }
	
	
	//////////////////////////////////////////////////////////////////////
	// メソッド
	//////////////////////////////////////////////////////////////////////
    /// <summary>ユニットをID検索して返す</summary>
    public static Unit SearchUnit(long id)
    {
        // BinarySearch compares the probe from Unit.SearchThunk against the elements, which is
        // only correct while m_units is sorted. A missing id gives a negative index and therefore
        // null. m_units must already be loaded.
        int index = System.Array.BinarySearch(m_units, Unit.SearchThunk(id));
        return (0 <= index) ? m_units[index] : null;
    }

    /// <summary>武器をID検索して返す</summary>
    public static Weapon SearchWeapon(long id)
    {
        // Same pattern as SearchUnit over m_equipments.weapons. DoneEquipmentEquip uses a null
        // result from this lookup to decide that an equipment id is a cloth rather than a weapon.
        int index = System.Array.BinarySearch(m_equipments.weapons, Weapon.SearchThunk(id));
        return (0 <= index) ? m_equipments.weapons[index] : null;
    }

    /// <summary>衣装をID検索して返す</summary>
    public static Cloth SearchCloth(long id)
    {
        // Cloth ids are looked up only in the cloths array. An id that exists only among the
        // weapons returns null here.
        int index = System.Array.BinarySearch(m_equipments.cloths, Cloth.SearchThunk(id));
        return (0 <= index) ? m_equipments.cloths[index] : null;
    }

    /// <summary>フレンドをID検索して返す</summary>
    public static Friend SearchFriend(long id)
    {
        // m_friends must have been loaded by GetFriendInfo(0) or DummySetup and kept sorted.
        // FriendDiscord uses the same probe to find the entry it removes.
        int index = System.Array.BinarySearch(m_friends, Friend.SearchThunk(id));
        return (0 <= index) ? m_friends[index] : null;
    }

    /// <summary>クエストをID検索して返す</summary>
    public static Quest SearchQuest(long id)
    {
        // QuestStart relies on this lookup to find the stage's master id. GetQuestInfo and
        // QuestReload both sort m_quests so that the lookup works.
        int index = System.Array.BinarySearch(m_quests, Quest.SearchThunk(id));
        return (0 <= index) ? m_quests[index] : null;
    }

    /// <summary>プレゼントをID検索して返す</summary>
    public static Present SearchPresent(long id)
    {
        // Linear scan where index ends either at the match or at the last element. The final check
        // on the id separates the two cases. For ids [5, 8, 9], searching 8 stops at index 1 and
        // returns it, while searching 7 ends at index 2 whose id is 9, so the result is null. An
        // empty array leaves index at -1 and also returns null.
        int index = -1;
        foreach (var it in m_presents) {
            ++index;
            if (it.id == id) {
                break;
            }
        }
        return (0 <= index && m_presents[index].id == id) ? m_presents[index] : null;
    }

    /// <summary>ユニットコレクションをID検索して返す</summary>
    public static UnitCollection SearchUnitCollection(long id)
    {
        // Matches on mst_unit_id, the master unit id, not on an owned unit's id. As in
        // SearchPresent, the trailing id check turns "ran off the end" into null.
        int index = -1;
        foreach (var it in Player.m_unitCollections) {
            ++index;
            if (it.mst_unit_id == id) {
                break;
            }
        }
        return (0 <= index && m_unitCollections[index].mst_unit_id == id) ? m_unitCollections[index] : null;
    }

    /// <summary>アイテムをID検索して返す</summary>
    public static Itemlist SearchItemlist(long id)
    {
        // m_items is sorted after every assignment in this class, which keeps this binary search
        // valid.
        int index = System.Array.BinarySearch(m_items, Itemlist.SearchThunk(id));
        return (0 <= index) ? m_items[index] : null;
    }

	/// <summary> active_point を取得 </summary>
    public static int ActivePoint(User _user)
    {
    	// A stock already above the maximum is returned unchanged, with no time-based recovery
    	// added or capped.
    	if(_user.max_active_point < _user.active_point){
    		return _user.active_point;
    	}
        // Recovery adds one point per recover interval elapsed since last_active_point_at, clamps
        // negative spans to zero, floors, and caps at the maximum. With active_point 10, an
        // elapsed span of 100 and an interval of 20, the result is 10 + 5 = 15, capped at 999 to
        // give 15. The interval is read from the stored Player.user, not from the _user argument.
        return Mathf.Max(0, Mathf.Min(Mathf.FloorToInt(_user.active_point + Mathf.Max(0.0f, (float)PlayerUtils.ServerTimeSpan(_user.last_active_point_at) / user.active_point_recover_interval)), _user.max_active_point));
    }
	/// <summary> remaiining_time を取得 </summary>
    public static int RemainingTime(User _user)
    {
		return 0;
    }

	/// <summary> HP を取得 </summary>
	public static int UnitHP(Unit unit,int maxHp)
	{
        // Works like ActivePoint, using unit.last_hp_at and user.unit_hp_recover_interval. With hp
        // 50, an elapsed span of 30 and an interval of 1, the sum is 80, and the cap of maxHp 60
        // gives 60. The outer Max keeps the result at 0 or above.
        return Mathf.Max(0, Mathf.Min(Mathf.FloorToInt(unit.hp + Mathf.Max(0.0f, (float)PlayerUtils.ServerTimeSpan(unit.last_hp_at) / user.unit_hp_recover_interval)), maxHp));
	}

    public static string user_update_mission_cleared_at() {
        // Returns an empty string both before a user is loaded and when the field is null, so
        // callers can compare strings without null checks.
        return (user != null && user.update_mission_cleared_at != null) ? user.update_mission_cleared_at : string.Empty;
    }

    public static string update_news_at() {
        // Null from the GetUserInfo reply becomes an empty string here.
        return (m_update_news_at != null) ? m_update_news_at : string.Empty;
    }

    // セーブデータのハッシュ値
    public static string save_hash() {
        return (m_save_hash != null) ? m_save_hash : string.Empty;
    }

    /// <summary>プレゼントの数</summary>
    public static int present_count {
        // Loaded from the GetUserInfo reply. The public setter also lets other code change the
        // count locally without a request.
        get { return m_present_count; }
        set { m_present_count = value; }
    }

    /// <summary>イベントショップ公開（0非公開、1学園公開、2レディオ公開</summary>
    public static int event_shop {
        get { return m_event_shop; }
        set { m_event_shop = value; }
    }
    public static bool is_open_event_shop {
        // Both 1 and 2 count as open. Any other value, including 0 and values not listed, counts
        // as closed.
        get { return (m_event_shop == 1) || (m_event_shop == 2); }
    }

    /// <summary>ユニット進化公開（0非公開、1強化、2進化）</summary>
    public static int fusion_unit_evolution {
        get { return m_fusion_unit_evolution; }
    }
    public static bool is_open_unit_evolution {
        // Open for 1 and 2. The value itself still tells the caller which of the two modes
        // applies.
        get { return (m_fusion_unit_evolution == 1) || (m_fusion_unit_evolution == 2); }
    }
    // ユニット進化マスク
    public static bool IsUseMask_Evolution
    {
        // True while the player's level is below the unlock level from GetUserInfo. At level 9
        // with a threshold of 10 the feature is masked, and at level 10 it is not. Requires user
        // to be loaded.
        get { return user.level < m_fusion_unit_evolution_level; }
    }
    public static int GetUseMask_Evolution_LimitRank
    {
        get { return m_fusion_unit_evolution_level; }
    }

    /// <summary>イベントパネル（0非公開、1学園公開、2レディオ公開</summary>
    public static int event_reward {
        // The value comes from the event_panel field of the GetUserInfo reply. The setter lets it
        // be changed locally.
        get { return m_event_panel; }
        set { m_event_panel = value; }
    }
    public static bool is_open_event_reward {
        // Same 1-or-2 test as the event shop, applied to the event panel value.
        get { return (m_event_panel == 1) || (m_event_panel == 2); }
    }

    // ユニット専用武器（0非公開、1強化、2パワーアップ）
    public static int fusion_avater {
        get { return m_fusion_avater; }
    }

    public static bool is_open_fusion_avater {
        // Open for 1 and 2; 0 and any other value mean closed.
        get { return (m_fusion_avater == 1) || (m_fusion_avater == 2); }
    }
    // ユニット専用武器マスク
    public static bool IsUseMask_FusionAvatar
    {
        // Masked while user.level is below the fusion_avater_level that GetUserInfo received.
        // Requires user to be loaded.
        get { return user.level < m_fusion_avater_level; }
    }
    public static int GetUseMask_FusionAvatar_LimitRank
    {
        get { return m_fusion_avater_level; }
    }


    // おつかい公開＆制限解除
    public static bool IsOpen_AutoWork
    {
        // The value is taken from autoWork_valid in the GetUserInfo reply.
        get { return (m_use_autowork == 1) || m_use_autowork == 2; }
    }
    // おつかいマスク
    public static bool IsUseMask_AutoWork
    {
        // Masked while user.level is below auto_work_level from GetUserInfo. Requires user to be
        // loaded.
        get { return user.level < m_auto_work_level; }
    }
    public static int GetUseMask_AutoWork_LimitRank
    {
        get { return m_auto_work_level; }
    }
    /// <summary>編成済みのユニット数</summary>
    public static int GetUnitTroopsNum()
    {
        // Counts units in any party, meaning party_id is not 0, and skips fairies. A unit whose
        // master entry is missing is skipped, as in GetUnitBilletNum.
        int ret = 0;
        foreach (var it in units)
        {
            if (it.party_id != 0)
            {
                // Units are classified through their master entry, so MstUnit must be loaded
                // before this count is taken.
                var param = MstUnit.instance.Search(it.mst_id);
                if(param == null)
                {
                    continue;
                }
                
                //精霊は数に加算しない
                if(param.type == UnitType.Fairy)
                {
                    continue;
                }
                
                ++ret;
            }
        }
        return ret;
    }

    /// <summary>兵舎にいるユニット数</summary>
    public static int GetUnitBilletNum()
    {
        // Counts units with party_id 0, skipping fairies. An unknown master id is logged as a
        // warning and left out of the count.
        int ret = 0;
        foreach (var it in units)
        {
            if (it.party_id == 0)
            {
                var param = MstUnit.instance.Search(it.mst_id);
                if(param == null)
                {
                    Debug.LogWarning("不明なIDのユニットです。MasterID=" + it.mst_id);
                    continue;
                }
                
                //精霊は数に加算しない
                if(param.type == UnitType.Fairy)
                {
                    continue;
                }
                
                ++ret;
            }
        }

        return ret;
    }

    /// <summary>所持装備数を取得する(武器＋衣装)</summary>
    public static int GetEquipmentNum()
    {
        // Both arrays must exist. GetUserInfo and DummySetup set them, and the sale and reward
        // helpers rebuild them as non-null arrays.
        return equipments.weapons.Length + equipments.cloths.Length;
    }

    /// <summary>所持武器数を取得する</summary>
    public static int GetEquipmentWeaponNum()
    {
        return equipments.weapons.Length;
    }

    /// <summary>所持衣装数を取得する</summary>
    public static int GetEquipmentClothNum()
    {
        return equipments.cloths.Length;
    }

	/// <summary>
	/// システムエラーコードを作る。
	/// </summary>
	private static int system_error(string error)
	{
		return 10000;
	}

    /// <summary>
    /// 認証結果の更新
    /// </summary>
    public static void Update(JsonRpc.AuthLoginRes data)
    {
        // Only the name and cuid come from the auth reply. The player's data stays empty until
        // GetUserInfo succeeds.
        m_name = data.name;
        m_cuid = data.cuid;
    }

	static void DoneGetUserInfo()
	{
		// Replaces a null cloths array with an empty one, so that SetNude and DoneEquipmentSell
		// can read cloths.Length on every unit. GetUserInfo and AutoworkGet_reward call it right
		// after taking units from a reply.
		for( int idx = 0; idx < m_units.Length; idx++){
			if( m_units[idx].cloths == null) m_units[idx].cloths = new long[0];
		}
	}

    public static JsonRpcPacket GetUserInfo(JsonRpc.OnUser onSuccess, JsonRpc.OnErrorCallback onError)
    {
        // Offline mode has no reply to copy. DummySetup has already filled the state, so the
        // callback just receives null.
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.User(
            (JsonRpc.UserRes res) =>
            {
                if (res.res == 0)
                {
                    // On result 0 the reply replaces the user, units, equipment and items, along
                    // with the feature flags and their unlock levels.
                    m_user = res.user;
                    m_units = res.units;
                    m_equipments = res.equipments;
                    m_items = res.items;
                    m_update_news_at = res.update_news_at;
                    m_present_count = res.present_count;
                    m_event_shop = res.event_shop;
                    m_fusion_unit_evolution = res.fusion_unit_evolution;
                    m_event_panel = res.event_panel;
                    m_fusion_avater = res.fusion_avater;
                    m_use_autowork = res.autoWork_valid;

                    m_fusion_unit_evolution_level = res.active_levels.fusion_unit_evolution_level;  // ユニット進化レベル
                    m_fusion_avater_level = res.active_levels.fusion_avater_level;      // ユニット専用武器レベル
                    m_auto_work_level = res.active_levels.auto_work_level;              // おつかいレベル

                    m_save_hash = res.save_hash;    // セーブデータのハッシュ
                    
                    // Cloths are normalized and the four searchable arrays are sorted before
                    // onSuccess. The callback can therefore already use SearchUnit, SearchWeapon,
                    // SearchCloth and SearchItemlist.
                    DoneGetUserInfo();
                    System.Array.Sort(m_units);
                    System.Array.Sort(m_equipments.weapons);
                    System.Array.Sort(m_equipments.cloths);
                    System.Array.Sort(m_items);

                    onSuccess(res);
                }
                else
                {
                    // Non-zero results reach the caller as "code: errmsg". Transport failures go
                    // straight to the same onError.
                    onError(res.res + ": " + res.errmsg);
                }
            }, onError);
    }

    /// <summary>
    /// Marks each listed unit as in party 1, whichever party the server put it in. Each id must
    /// belong to an owned unit, because the result of SearchUnit is used without a null check.
    /// </summary>
    static void DoneSquadJoined(long[] unitIDs)
    {
        foreach (var it in unitIDs) {
            var unit = SearchUnit(it);
            unit.party_id = 1;
        }
    }

	/// <summary>
	/// Squadは編成。
	/// </summary>
    public static JsonRpcPacket SquadJoined(long[] unitIDs, JsonRpc.OnPartyEntry onSuccess, JsonRpc.OnErrorCode onError)
    {
        // Offline, the party change is applied locally before the null reply is delivered, so
        // counts such as GetUnitTroopsNum reflect it.
        if (m_offline) {
            DoneSquadJoined(unitIDs);
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.PartyEntry(unitIDs,
            (JsonRpc.PartyEntryRes res) => {
                if (res.res == 0) {
                    // Online, local party flags change only after the server accepts, so a failed
                    // request leaves them untouched.
                    DoneSquadJoined(unitIDs);
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            },
            (string error) => {
                // Transport failures are turned into an int through system_error, so OnErrorCode
                // handlers get a code in both failure paths.
                onError(system_error(error));
            });
    }

    /// <summary>
    /// Setting party_id to 0 moves each listed unit into the barracks count used by
    /// GetUnitBilletNum. As with joining, every id must be an owned unit.
    /// </summary>
    static void DoneSquadDefected(long[] unitIDs)
    {
        foreach (var it in unitIDs) {
            var unit = SearchUnit(it);
            unit.party_id = 0;
        }
    }
	/// <summary>
	/// Squadは編成。
	/// </summary>
    public static JsonRpcPacket SquadDefected(long[] unitIDs, JsonRpc.OnPartyRelease onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            DoneSquadDefected(unitIDs);
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.PartyRelease(unitIDs,
            (JsonRpc.PartyReleaseRes res) => {
                if (res.res == 0) {
                    DoneSquadDefected(unitIDs);
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            },
            (string error) => {
                onError(system_error(error));
            });
    }

    /// <summary>
    /// Keeps every unit whose id is not in unitIDs and builds a new array. Selling ids {2, 7} from
    /// units [1, 2, 5, 7] leaves [1, 5]. Ids that are not owned are simply ignored.
    /// </summary>
    static void DoneUnitSell(long[] unitIDs)
    {
        var list = new List<Unit>();
        for (int i = 0; i < m_units.Length; ++i) {
            if (!Array.Exists(unitIDs, l => l == m_units[i].id)) {
                list.Add(m_units[i]);
            }
        }
        m_units = list.ToArray();
        // The filtered list keeps its order, and sorting again keeps the array ready for
        // SearchUnit.
        System.Array.Sort(m_units);
    }
	/// <summary>
	/// ユニット売却。
	/// </summary>
    public static JsonRpcPacket UnitSale(long[] unitIDs, JsonRpc.OnUnitSale onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            DoneUnitSell(unitIDs);
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.UnitSale(unitIDs,
            (JsonRpc.UnitSaleRes res) => {
                if (res.res == 0) {
                    // The reply's user and equipment are taken first. The sold units are then
                    // removed locally, because this reply does not carry a unit list.
                    m_user = res.user;
                    m_equipments = res.equipments;
                    DoneUnitSell(unitIDs);

                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            },
            (string error) => {
                onError(system_error(error));
            });
    }

    #region 装備系API
    //-------------------------------------------------
    // 装備系API
    //-------------------------------------------------
    public static void SetNude(long unit_id)
    {
        Debug.Log("SetNude:unitID=" + unit_id);
        var unit = SearchUnit(unit_id);
        
		{
			var weapon = SearchWeapon(unit.weapon);
			
			if (weapon != null) {// 元々武器を持っていた
				
				// The owner check is what allows the same item to be moved to another unit. The
				// other unit's claim on the item stays, and only the stale link held by this unit
				// is cleared.
				if (unit_id != weapon.unit_id && weapon.unit_id != 0) {
					// 他のユニットが装備中の武器なので、このユニットから外すだけ
					Debug.Log("付け替え処理");
					unit.weapon = 0;
				} else {
					// 武器を外す
					Debug.Log("装備外し処理");
					weapon.unit_id = 0;
					unit.weapon = 0;
				}
			}
		}

        // Cloth slots are set to 0 in place, so the array keeps its length. DoneEquipmentEquip
        // replaces the whole array afterwards anyway.
        for (int i = 0; i < unit.cloths.Length; ++i) {
			var id = unit.cloths[i];
			var cloth = SearchCloth(id);
            
			if (cloth != null) {// 元々服を持っていた
				
				if (cloth.unit_id != unit_id && cloth.unit_id != 0) {
					// 他のユニットが装備中の服なので、このユニットから外すだけ
					Debug.Log("付け替え処理");
					unit.cloths[i] = 0;
				} else {
					// 服を外す
					Debug.Log("装備外し処理");
					unit.cloths[i] = 0;
					cloth.unit_id = 0;
				}
			}
		}
    }

    /// <summary>
    /// For each entry, any id found among the weapons becomes the weapon, with the last one winning
    /// if several are listed. Every other id is treated as a cloth, whether or not it exists. The
    /// unit is stripped first, then the new gear is linked in both directions.
    /// </summary>
    public static void DoneEquipmentEquip(EquipmentList[] equipment_list)
    {
        Debug.Log("DoneEquipmentEquip : " + equipment_list.Length);
        foreach (var it in equipment_list) {
            long weapon_id = 0;
            var cloth_list = new List<long>();
            // An id is classified only by the weapon lookup. DummySetup numbers weapons and cloths
            // from one shared counter, so an id cannot be both a weapon and a cloth there.
            foreach (var eq_id in it.equipment_ids) {
                var weapon = SearchWeapon(eq_id);
                if (weapon != null) {
                    weapon_id = eq_id;
                } else {
                    cloth_list.Add(eq_id);
                }
            }
            // Stripping before linking releases the unit's previous gear. An item kept across the
            // change is re-linked straight away by the steps below.
            SetNude(it.unit_id);
            {
                //set equipment
                // 武器
                var weapon = SearchWeapon(weapon_id);
                if (weapon != null) {
                    weapon.unit_id = it.unit_id; // 装備するユニットIDで更新する
                }

                // 衣装
                foreach (var id in cloth_list) {
                    // A listed id that is not found as a cloth is still stored in unit.cloths, but
                    // no Cloth object gets its owner set.
                    var cloth = SearchCloth(id);
                    if (cloth != null) {
                        cloth.unit_id = it.unit_id;     // 装備するユニットIDで更新する
                    }
                }

                // ユニット
                var unit = SearchUnit(it.unit_id);
                unit.weapon = weapon_id;    // 武器をセット(0なら装備を外したことになる)
                unit.cloths = cloth_list.ToArray();  // 衣装をセット(空の配列なら衣装を全部外したことになる)
            }
        }
    }
	/// <summary>
	/// ユニット装備。
	/// </summary>
    public static JsonRpcPacket EquipmentEquip(EquipmentList[] equipment_list, JsonRpc.OnEquipmentEquip onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            DoneEquipmentEquip(equipment_list);
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.EquipmentEquip(equipment_list,
            (JsonRpc.EquipmentEquipRes res) => {
                if (res.res == 0) {
                    // The request's own list is applied first. If the server returns an equipment
                    // list, it is applied on top, so the server's version wins for any unit it
                    // mentions.
                    DoneEquipmentEquip(equipment_list);
                    if(res.equipment_list != null){ // サーバーから返却されたら更新しとく
                        Debug.Log("+++++++++ DoneEquipmentEquip");
                        DoneEquipmentEquip(res.equipment_list);
                    }
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            },
            (string error) => {
                onError(system_error(error));
            });
    }
	/// <summary>
	/// 装備売却。
	/// </summary>
    public static JsonRpcPacket EquipmentSale(long[] equipmentIDs, JsonRpc.OnEquipmentSale onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            // Offline sales apply the same local removal as an accepted online sale, without
            // touching user or equipment from a reply.
            DoneEquipmentSell(equipmentIDs);
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.EquipmentSale(equipmentIDs,
            (JsonRpc.EquipmentSaleRes res) => {
                if (res.res == 0) {
                    // The reply's user and equipment replace the local ones first.
                    // DoneEquipmentSell then removes the sold ids from those new arrays, unlinks
                    // them from units, and re-sorts.
                    m_user = res.user;
                    m_equipments = res.equipments;
                    DoneEquipmentSell(equipmentIDs);
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            },
            (string error) => {
                onError(system_error(error));
            });
    }

	/// <summary>
	/// 装備キープ
	/// </summary>
    public static JsonRpcPacket EquipmentProtect(Protect[] equipments, JsonRpc.OnEquipmentProtect onSuccess, JsonRpc.OnErrorCode onError)
    {
        // Offline, protection changes are not applied locally; the callback just receives null.
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.EquipmentProtect(equipments,
            (JsonRpc.EquipmentProtectRes res) => {
                if (res.res == 0) {
					// The protect state comes back as a whole new equipment set. These arrays are
					// re-sorted here for the binary-search lookups.
					m_equipments = res.equipments;
					System.Array.Sort(m_equipments.weapons);
					System.Array.Sort(m_equipments.cloths);
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            },
            (string error) => {
                onError(system_error(error));
            });
    }
    #endregion
    
    #region フレンド系API
    //-------------------------------------------------
    // フレンド系API
    //-------------------------------------------------
	/// <summary>
	/// フレンド情報を取得。
	/// </summary>
    public static JsonRpcPacket GetFriendInfo(long user_id, JsonRpc.OnFriend onSuccess, JsonRpc.OnErrorCallback onError)
    {
        // Only a request for user_id 0 stores the friend and offeree lists. Other ids return
        // someone else's data to the caller without changing local state.
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Friend(user_id,
            (JsonRpc.FriendRes res) => {
                if (res.res == 0) {
                    // 自分のフレンドリストを受け取る場合
                    if (user_id == 0) {
                        m_friends = res.friends;
                        m_offerees = res.offerees;

                        // Both arrays are sorted so that SearchFriend and FriendDiscord can
                        // binary-search them.
                        System.Array.Sort(m_friends);
                        System.Array.Sort(m_offerees);
                    }

                    onSuccess(res);
                } else {
                    onError(res.errmsg);
                }
            }, onError);
    }
    #endregion

    #region セーブ/コンティニュー/名前変更API
    //-------------------------------------------------
    // セーブ/コンティニュー/名前変更API
    //-------------------------------------------------

    // セーブデータの有効化
    public static JsonRpcPacket SavestateActivate(int mst_stage_id, int quest_code, string savehash, JsonRpc.OnSavestateActivate onSuccess, JsonRpc.OnErrorCallback onError)
    {
        // Activating a save sends the stage id, quest code and hash and keeps nothing locally. Any
        // state change is left to the caller through the reply.
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.SavestateActivate(mst_stage_id, quest_code, savehash,
            (JsonRpc.SavestateActivateRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res + ": " + res.errmsg);
                }
            }, onError);
    }

    // コンティニュー情報
    public static JsonRpcPacket Continue(JsonRpc.OnContinue onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Continue(
            (JsonRpc.ContinueRes res) => {
                if (res.res == 0) {
                    // The continue-info reply carries a fresh user, which replaces the local one
                    // before the caller sees the reply.
                    m_user = res.user;
                    onSuccess(res);
                } else {
                    onError(res.res + ": " + res.errmsg);
                }
            }, onError);
    }

    // コンティニュー実行
    public static JsonRpcPacket ContinueExecute(int use_vel, int mst_stage_id, int quest_code, string savehash, JsonRpc.OnContinueExecute onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        // Like SavestateActivate, the continue itself stores nothing locally. A caller that needs
        // the new currency totals must refresh the user some other way.
        return JsonRpc.instance.ContinueExecute(use_vel, mst_stage_id, quest_code, savehash,
            (JsonRpc.ContinueExecuteRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res + ": " + res.errmsg);
                }
            }, onError);
    }

    // 名前変更情報
    public static JsonRpcPacket Changename(JsonRpc.OnChangename onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Changename(
            (JsonRpc.ChangenameRes res) => {
                if (res.res == 0) {
                    // Fetching name-change info also replaces the user, so the caller sees the
                    // current balance.
                    m_user = res.user;
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // 名前変更実行
    public static JsonRpcPacket ChangenameExecute(int use_vel, string username, JsonRpc.OnChangenameExecute onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.ChangenameExecute(use_vel, username,
            (JsonRpc.ChangenameExecuteRes res) => {
                if (res.res == 0) {
                    m_user = res.user;
                    // The new name is copied into m_name from the returned user, so `name` and
                    // `user.name` agree after the change.
                    m_name = res.user.name;
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion
    
    #region クエスト系API
    //-------------------------------------------------
    // クエスト系API
    //-------------------------------------------------
	/// <summary>
	/// クエスト一覧を取得。
	/// </summary>
    public static JsonRpcPacket GetQuestInfo(WorldType world_type, int world_id, JsonRpc.OnQuest onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Quest(world_type, world_id,
            (JsonRpc.QuestRes res) => {
                // When world_id is 0, the requested range is every world of world_type, so old
                // quests are kept only if their world has a different type. Otherwise only the
                // quests of that one world are dropped. With old quests in worlds 1 and 2 and a
                // request for world 2, the world-1 quests are kept and world 2 is rebuilt from the
                // reply.
                if (res.res == 0) {
                    //全部を更新しようとするとサーバーの差分が取りこぼされるので、
                    //リクエストの範囲以外はクライアント側の方を優先
                    var list = new List<Quest>();
                    if (m_quests != null) {
                        if (world_id == 0) {
                            foreach (var it in m_quests) {
                                // Both master lookups on old quests are used without null checks.
                                // Every stored quest must therefore still have its stage and world
                                // in MstStage and MstWorld.
                                var param = MstStage.instance.Search(it.mst_id);
                                var wparam = MstWorld.instance.Search(param.worldId);
                                if (wparam.worldType != world_type) {
                                    list.Add(it);
                                }
                            }
                        } else {
                            foreach (var it in m_quests) {
                                var param = MstStage.instance.Search(it.mst_id);
                                if (param.worldId != world_id) {
                                    list.Add(it);
                                }
                            }
                        }
                    }
                    // Reply stages are added only if both their stage and world master entries
                    // exist. Anything else is logged and dropped, so the merged list never holds
                    // quests that the checks above could not resolve.
                    foreach (var it in res.stages) {
                        var param = MstStage.instance.Search(it.mst_id);
                        if (param != null) {
                            var wparam = MstWorld.instance.Search(param.worldId);
                            if (wparam != null) {
                                list.Add(it);
                            } else {
                                Debug.Log("lost world: " + it.id + ", " + param.worldId);
                            }
                        } else {
                            Debug.Log("lost stage: " + it.id + ", " + it.mst_id);
                        }
                    }
                    // The merged list is sorted so that SearchQuest, which QuestStart uses, works
                    // on it.
                    m_quests = list.ToArray();
                    System.Array.Sort(m_quests);

                    onSuccess(res);
                } else {
                    onError(res.res + ": " + res.errmsg);
                }
            }, onError);
    }
	/// <summary>
	/// クエストの実施開始。
	/// </summary>
	public static JsonRpcPacket QuestStart(long stage_id, long[] unit_ids, Friend[] friend_data, StageDifficulty difficulty, OnQuestStart onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null, onError);
            return null;
        }
		return JsonRpc.instance.QuestStart(stage_id, unit_ids, friend_data, difficulty,
			(JsonRpc.QuestStartRes res) => {
			if (res.res == 0) {
				// The started stage must already be in m_quests, from GetQuestInfo or QuestReload.
				// Its master id selects the map id written into treasures that arrived with
				// mapmst_id 0.
				Quest questData = SearchQuest(stage_id);
				foreach (var it in res.treasures) {
					if (it.mapmst_id == 0) {
						var mstdata = MstStage.instance.Search(questData.mst_id);
						var mapdata = GameInfo.StageMainMap(mstdata);
						it.mapmst_id = mapdata.id;  // サーバはマップIDを返さないので、そのステージのマップIDを入れる
					}
				}
				// 担当ユニットの情報も更新しとく
				foreach (var it in res.units) {
					// Each unit in the reply overwrites the matching local unit field by field,
					// keeping the object and its position. Units missing locally are ignored.
					var ur = Player.SearchUnit(it.id);
					if (ur != null) {
						ur.mst_id = it.mst_id;
						ur.level = it.level;
						ur.exp = it.exp;
						ur.hp = it.hp;
						ur.last_hp_at = it.last_hp_at;
						ur.tiredness = it.tiredness;
						ur.last_tiredness_at = it.last_tiredness_at;
					}
				}
				// The point stock is set from the reply and the recovery clock is restarted. The
				// timestamp is UTC plus nine hours in "yyyy-MM-dd HH:mm:ss" form, and ActivePoint
				// measures elapsed recovery from it.
				user.active_point = res.active_point;
				var t = DateTime.UtcNow.Add(new TimeSpan(9, 0, 0));
				user.last_active_point_at = t.ToString("yyyy-MM-dd HH:mm:ss");

				onSuccess(res, onError); //バトル開始
			} else {
				// Start failures report the word that MstErrorWord holds for the result code, not
				// the server's errmsg.
				onError(MstErrorWord.instance.Search(res.res).word);
			}
		}, onError);
	}

	/// <summary>
	/// クエストの終了
	/// </summary>
    public static JsonRpcPacket QuestFinish(bool cleared, int[] enemy_ids, int[] mimic_ids, int[] treasure_ids, ParticipationUnit[] units, int raid_mst_stage_id, int base_hp_max, int base_hp_finish, int quest_code, int continue_count, string option, JsonRpc.OnQuestFinish onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        // The bool is sent as 1 or 0. The other arguments go to the server unchanged.
        return JsonRpc.instance.QuestFinish(cleared ? 1 : 0, enemy_ids, mimic_ids, treasure_ids, units, raid_mst_stage_id, base_hp_max, base_hp_finish, quest_code, continue_count, option,
            (JsonRpc.QuestFinishRes res) => {
                if (res.res == 0) {
                    // After the battle, the user is replaced and the returned units are patched in
                    // place. Nothing is added or removed, so m_units needs no re-sort.
                    m_user = res.user;
                    foreach (var it in res.units) {
                        var unit = SearchUnit(it.id);
                        if (unit != null) {
                            unit.mst_id = it.mst_id;
                            unit.level = it.level;
                            unit.exp = it.exp;
                            unit.hp = it.hp;
                            unit.last_hp_at = it.last_hp_at;
                            unit.tiredness = it.tiredness;
                            unit.last_tiredness_at = it.last_tiredness_at;
                        }
                    }

                    onSuccess(res); //バトル終了
                } else {
                    onError(res.res + ": " + res.errmsg);
                }
            }, onError);
    }

    // クエスト再取得
    public static JsonRpcPacket QuestReload(WorldType world_type, int world_id, JsonRpc.OnQuestReload onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        Debug.Log("QuestReload-0");
        return JsonRpc.instance.QuestReload(world_type, world_id,
            (JsonRpc.QuestReloadRes res) => {
                if (res.res == 0) {
                    Debug.Log("QuestReload-1");
                    // QuestReload takes the whole user from the reply as well as the quests,
                    // unlike GetQuestInfo, which leaves the user alone.
                    m_user = res.user;
                    // The reply replaces the whole quest list. Unlike GetQuestInfo, nothing is
                    // merged here, but the list is sorted so that SearchQuest works.
                    m_quests = res.stages;
                    System.Array.Sort(m_quests);
                    onSuccess(res);
                } else {
                    onError(res.res + ": " + res.errmsg);
                }
            }, onError);
    }

    // クエストの時短
    public static JsonRpcPacket QuestTimecrunch(CurrencyType use, int mst_stage_id, JsonRpc.OnQuestTimecrunch onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

    	return JsonRpc.instance.QuestTimecrunch(use, mst_stage_id,
            (JsonRpc.QuestTimecrunchRes res) => {
                if (res.res == 0) {
                    // Both the items and the user come from the reply, so currency and item counts
                    // reflect the time-crunch cost.
                    m_items = res.items;
                    m_user = res.user;
                    System.Array.Sort(m_items);
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

	/// <summary>
	/// シリアルコードを送信。
	/// </summary>
    public static JsonRpcPacket PostSerialCode(string serial_code, JsonRpc.OnSerial onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Serial(serial_code,
            (JsonRpc.SerialRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            },
            (string error) => {
                onError(system_error(error));
            });
    }
    #endregion    
    #region レイド系API
    //-------------------------------------------------
    // レイド系API
    //-------------------------------------------------
	/// <summary>
	/// レイド情報を取得。
	/// </summary>
    public static JsonRpcPacket GetRaidInfo(int event_id, JsonRpc.OnRaid onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Raid(event_id,
            (JsonRpc.RaidRes res) => {
                if (res.res == 0) {
                    // Raid stages are stored unsorted, because RaidTimecrunch looks them up with
                    // Array.Find. Each restart time is logged.
                    m_raidstages = res.raid_stages;
	            foreach (var it in m_raidstages) {
						Debug.Log(" time =" + it.restart_at);
	            }
                    
                    onSuccess(res);
                } else {
                    onError(res.res + ": " + res.errmsg);
                }
            }, onError);
    }

	/// <summary>
	/// レイドクエスト開始。
	/// </summary>
	public static JsonRpcPacket RaidStart(long raid_stage_id, int mst_stage_id,long[] unit_ids, Friend[] friend_data, int mst_item_id, OnRaidStart onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null, onError);
            return null;
        }

		// mst_stage_id is not sent to the server. It is used only to choose the map id for
		// treasures that come back with mapmst_id 0.
		return JsonRpc.instance.RaidStart(raid_stage_id, unit_ids, friend_data, mst_item_id,
			(JsonRpc.RaidStartRes res) => {
			if (res.res == 0) {
				// mapmst_id
				// ステージIDからマップIDを求める
				foreach (var it in res.treasures) {
					if (it.mapmst_id == 0) {
						var mstdata = MstStage.instance.Search(mst_stage_id);
						var mapdata = GameInfo.StageMainMap(mstdata);
						it.mapmst_id = mapdata.id;
					}
				}
				// 担当ユニットの情報も更新しとく
				foreach (var it in res.units) {
					var ur = Player.SearchUnit(it.id);
					if (ur != null) {
						ur.mst_id = it.mst_id;
						ur.level = it.level;
						ur.exp = it.exp;
						ur.hp = it.hp;
						ur.last_hp_at = it.last_hp_at;
						ur.tiredness = it.tiredness;
						ur.last_tiredness_at = it.last_tiredness_at;
					}
				}
				// As in QuestStart, the stock comes from the reply and the recovery clock restarts
				// at UTC plus nine hours.
				user.active_point = res.active_point;
				var t = DateTime.UtcNow.Add(new TimeSpan(9, 0, 0));	
				user.last_active_point_at = t.ToString("yyyy-MM-dd HH:mm:ss");

				onSuccess(res, onError);
			} else {
				onError(MstErrorWord.instance.Search(res.res).word);
			}
		}, onError);
	}

	/// <summary>
	/// クエストの終了
	/// </summary>
    public static JsonRpcPacket RaidFinish(bool cleared, int[] enemy_ids, ParticipationUnit[] units, RaidStageResult raid, int quest_code, int continue_count, string option, JsonRpc.OnRaidFinish onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.RaidFinish(
            cleared ? 1 : 0,
            enemy_ids, units, raid, quest_code, continue_count, option,
            (JsonRpc.RaidFinishRes res) => {
                if (res.res == 0) {
                    // Same after-battle update as QuestFinish: a new user, then returned units
                    // patched in place by id.
                    m_user = res.user;

                    foreach (var it in res.units) {
                        var unit = SearchUnit(it.id);
                        if (unit != null) {
                            unit.mst_id = it.mst_id;
                            unit.level = it.level;
                            unit.exp = it.exp;
                            unit.hp = it.hp;
                            unit.last_hp_at = it.last_hp_at;
                            unit.tiredness = it.tiredness;
                            unit.last_tiredness_at = it.last_tiredness_at;
                        }
                    }

                    onSuccess(res); //バトル終了
                } else {
                    onError(res.res + ": " + res.errmsg);
                }
            }, onError);
    }

	/// <summary>
	/// レイドクエストのクリア報酬請求
	/// </summary>
    public static JsonRpcPacket RaidReward(long raid_stage_id, JsonRpc.OnRaidReward onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.RaidReward(raid_stage_id,
            (JsonRpc.RaidRewardRes res) => {
                if (res.res == 0) {
                    // Claiming a raid reward changes nothing locally. The caller must refresh
                    // whatever the reward affects.
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, 
            (string error) => {
                onError(system_error(error));
            });
    }

    // レイド救援依頼
    public static JsonRpcPacket RaidRequest(long raid_stage_id, JsonRpc.OnRaidRequest onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.RaidRequest(raid_stage_id,
            (JsonRpc.RaidRequestRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res + ": " + res.errmsg);
                }
            }, onError);
    }

    // レイドクエストの時短
    public static JsonRpcPacket RaidTimecrunch(CurrencyType use, long raid_stage_id, JsonRpc.OnRaidTimecrunch onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

    	return JsonRpc.instance.RaidTimecrunch(use, raid_stage_id,
            (JsonRpc.RaidTimecrunchRes res) => {
                if (res.res == 0) {
                    m_items = res.items;
                    m_user = res.user;
                    System.Array.Sort(m_items);
                    
                    // 再挑戦時間を更新する
                    RaidStage raid = System.Array.Find(raidstages, it => it.id == raid_stage_id);
                    if(raid != null)
                    {
						// 時間処理をサーバーから返却が無いので、こちらで計算する必要が出る
                    	raid.restart_at = DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss zzz");
                    }

                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion    
    #region イベントキャプチャ系API
    //-------------------------------------------------
    // イベントキャプチャ系API
    //-------------------------------------------------
    
    // イベントキャプチャ情報を取得
    public static JsonRpcPacket Eventcapture(int event_id, JsonRpc.OnEventcapture onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Eventcapture(event_id,
            (JsonRpc.EventcaptureRes res) => {
                if (res.res == 0) {
                    // Event-capture information goes straight to the caller. Failures with a
                    // non-zero result are passed on as the raw code.
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // イベントキャプチャクエスト開始
    public static JsonRpcPacket EventcaptureStart(long stage_id, long[] unit_ids, OnEventcaptureStart onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null, onError);
            return null;
        }

        // Unlike QuestStart and RaidStart, this start patches only the participating units and
        // leaves active_point and its timestamp alone.
        return JsonRpc.instance.EventcaptureStart(stage_id, unit_ids,
            (JsonRpc.EventcaptureStartRes res) => {
                if (res.res == 0) {
					// 担当ユニットの情報も更新しとく
					foreach (var it in res.units) {
						var ur = Player.SearchUnit(it.id);
						if (ur != null) {
							ur.mst_id = it.mst_id;
							ur.level = it.level;
							ur.exp = it.exp;
							ur.hp = it.hp;
							ur.last_hp_at = it.last_hp_at;
							ur.tiredness = it.tiredness;
							ur.last_tiredness_at = it.last_tiredness_at;
						}
					}
					
                    onSuccess(res, onError);
                } else {
                    Debug.Log(res.res + ": " + res.errmsg);
                    onError(MstErrorWord.instance.Search(res.res).word);
                }
            }, onError);
    }

    // イベントキャプチャクエストの終了
    public static JsonRpcPacket EventcaptureFinish(int cleared, int[] enemy_ids, ParticipationUnit[] units, int quest_code, int continue_count, string option, JsonRpc.OnEventcaptureFinish onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        // cleared is already an int here and is passed through unchanged. A successful finish
        // stores neither user nor units locally.
        return JsonRpc.instance.EventcaptureFinish(
            cleared, enemy_ids, units, quest_code, continue_count, option,
            (JsonRpc.EventcaptureFinishRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // ポイントの争奪状況
    public static JsonRpcPacket EventcaptureStatus(int event_id, long stage_id, JsonRpc.OnEventcaptureStatus onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.EventcaptureStatus(event_id, stage_id,
            (JsonRpc.EventcaptureStatusRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // ポイントの放棄
    public static JsonRpcPacket EventcaptureGiveup(int event_id, long stage_id, JsonRpc.OnEventcaptureGiveup onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.EventcaptureGiveup(event_id, stage_id,
            (JsonRpc.EventcaptureGiveupRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion    
    #region アクティブ系API
    //-------------------------------------------------
    // アクティブ系API
    //-------------------------------------------------
    
    // アクティブイベントの情報の取得
	public static JsonRpcPacket GetEventAlive(int event_id, JsonRpc.OnEvent onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Event(event_id,
            (JsonRpc.EventRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res + ": " + res.errmsg);
                }
            }, onError);
    }

    // イベントランキング一覧の情報の取得
	public static JsonRpcPacket GetEventRanking(int event_id, JsonRpc.OnEventRanking onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.EventRanking(event_id,
            (JsonRpc.EventRankingRes res) => {
                if (res.res == 0) {
                    // The ranking lists are stored so other screens can read them from
                    // eventUpperUserRankings and eventNearUserRankings, then the reply is passed
                    // on.
                    m_eventUpperUserRankings = res.upper_users;
                	m_eventNearUserRankings = res.near_users;

                    onSuccess(res);
                } else {
                    onError(res.res + ": " + res.errmsg);
                }
            }, onError);
    }

    // イベント報酬の情報を取得
	public static JsonRpcPacket GetEventRewardlist(int event_id, JsonRpc.OnEventRewardlist onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.EventRewardlist(event_id,
            (JsonRpc.EventRewardlistRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res + ": " + res.errmsg);
                }
            }, onError);
    }
    #endregion
    #region イベント交換所
    //-------------------------------------------------
    // イベント交換所
    //-------------------------------------------------

    // 交換所リスト取得
	public static JsonRpcPacket GetExchangeShoplist(JsonRpc.OnExchangeshop onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Exchangeshop(
            (JsonRpc.ExchangeshopRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    // Server-side failures are also routed through system_error, so onError gets
                    // the same code it would get for a transport failure, not res.res.
                    onError(system_error(res.res + ": " + res.errmsg));
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // イベント交換
	public static JsonRpcPacket ExchangeItem(int list_id, int amount, JsonRpc.OnExchangeshopExchange onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.ExchangeshopExchange(list_id, amount,
            (JsonRpc.ExchangeshopExchangeRes res) => {
                if (res.res == 0) {
                    // After an exchange, the user and the sorted item list are taken from the
                    // reply. The exchanged goods therefore show in both.
                    m_user = res.user;
                    m_items = res.items;
                    System.Array.Sort(m_items);

                    onSuccess(res);
                } else {
                    onError(system_error(res.res + ": " + res.errmsg));
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion
    #region バトル系API
    //-------------------------------------------------
    // バトル系API
    //-------------------------------------------------
    
    // フレンドバトルのバトル開始
    public static JsonRpcPacket FriendbattleStart(long[] unit_ids, long target_user_id, long stage_id, OnFriendbattleStart onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null, onError);
            return null;
        }

		// Friend, matching and event battle starts patch the participating units the same way and
		// report failures through MstErrorWord. None of them touches active_point.
		return JsonRpc.instance.FriendbattleStart(unit_ids, target_user_id, stage_id,
			(JsonRpc.FriendbattleStartRes res) => {
			if (res.res == 0) {
				// 担当ユニットの情報も更新しとく
				foreach (var it in res.units) {
					var ur = Player.SearchUnit(it.id);
					if (ur != null) {
						ur.mst_id = it.mst_id;
						ur.level = it.level;
						ur.exp = it.exp;
						ur.hp = it.hp;
						ur.last_hp_at = it.last_hp_at;
						ur.tiredness = it.tiredness;
						ur.last_tiredness_at = it.last_tiredness_at;
					}
				}
				
                onSuccess(res, onError);
			} else {
				onError(MstErrorWord.instance.Search(res.res).word);
			}
		}, onError);
    }

    // フレンドバトルのバトル終了
    public static JsonRpcPacket FriendbattleFinish(bool cleared, int[] enemy_ids, ParticipationUnit[] units, int quest_code, int continue_count, string option, JsonRpc.OnFriendbattleFinish onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.FriendbattleFinish(cleared ? 1 : 0,
            enemy_ids, units, quest_code, continue_count, option,
            (JsonRpc.FriendbattleFinishRes res) => {
                if (res.res == 0) {
                    // Friend, matching and event battle finishes share the same update: a replaced
                    // user and the returned units patched in place.
                    m_user = res.user;
                    foreach (var it in res.units) {
                        var unit = SearchUnit(it.id);
                        if (unit != null) {
                            unit.mst_id = it.mst_id;
                            unit.level = it.level;
                            unit.exp = it.exp;
                            unit.hp = it.hp;
                            unit.last_hp_at = it.last_hp_at;
                            unit.tiredness = it.tiredness;
                            unit.last_tiredness_at = it.last_tiredness_at;
                        }
                    }

                    onSuccess(res); //バトル終了
                } else {
                    onError(res.res + ": " + res.errmsg);
                }
            }, onError);
    }

    // マッチングバトルのバトル開始
    public static JsonRpcPacket MatchingbattleStart(long[] unit_ids, long target_user_id, long stage_id, OnMatchingbattleStart onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null, onError);
            return null;
        }

        return JsonRpc.instance.MatchingbattleStart(unit_ids, target_user_id, stage_id,
            (JsonRpc.MatchingbattleStartRes res) => {
                if (res.res == 0) {
                    // 担当ユニットの情報も更新しとく
                    foreach (var it in res.units) {
                        var ur = Player.SearchUnit(it.id);
                        if (ur != null) {
                            ur.mst_id = it.mst_id;
                            ur.level = it.level;
                            ur.exp = it.exp;
                            ur.hp = it.hp;
                            ur.last_hp_at = it.last_hp_at;
                            ur.tiredness = it.tiredness;
                            ur.last_tiredness_at = it.last_tiredness_at;
                        }
                    }
                    
                    onSuccess(res, onError);
                } else {
                    Debug.Log(res.res + ": " + res.errmsg);
                    onError(MstErrorWord.instance.Search(res.res).word);
                }
            }, onError);
    }

    // マッチングバトルのバトル終了
    public static JsonRpcPacket MatchingbattleFinish(bool cleared, int[] enemy_ids, ParticipationUnit[] units, int quest_code, int continue_count, string option, JsonRpc.OnMatchingbattleFinish onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.MatchingbattleFinish(cleared ? 1 : 0,
            enemy_ids, units, quest_code, continue_count, option,
            (JsonRpc.MatchingbattleFinishRes res) => {
                if (res.res == 0) {
                    m_user = res.user;
                    foreach (var it in res.units) {
                        var unit = SearchUnit(it.id);
                        if (unit != null) {
                            unit.mst_id = it.mst_id;
                            unit.level = it.level;
                            unit.exp = it.exp;
                            unit.hp = it.hp;
                            unit.last_hp_at = it.last_hp_at;
                            unit.tiredness = it.tiredness;
                            unit.last_tiredness_at = it.last_tiredness_at;
                        }
                    }

                    onSuccess(res); //バトル終了
                } else {
                    onError(res.res + ": " + res.errmsg);
                }
            }, onError);
    }

    // イベントバトルのバトル開始
    public static JsonRpcPacket EventbattleStart(long[] unit_ids, long target_user_id, long stage_id, OnEventbattleStart onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null, onError);
            return null;
        }

        return JsonRpc.instance.EventbattleStart(unit_ids, target_user_id, stage_id,
            (JsonRpc.EventbattleStartRes res) => {
                if (res.res == 0) {
                    // 担当ユニットの情報も更新しとく
                    foreach (var it in res.units) {
                        var ur = Player.SearchUnit(it.id);
                        if (ur != null) {
                            ur.mst_id = it.mst_id;
                            ur.level = it.level;
                            ur.exp = it.exp;
                            ur.hp = it.hp;
                            ur.last_hp_at = it.last_hp_at;
                            ur.tiredness = it.tiredness;
                            ur.last_tiredness_at = it.last_tiredness_at;
                        }
                    }
                    
                    onSuccess(res, onError);
                } else {
                    Debug.Log(res.res + ": " + res.errmsg);
                    onError(MstErrorWord.instance.Search(res.res).word);
                }
            }, onError);
    }

    // イベントバトルのバトル終了
    public static JsonRpcPacket EventbattleFinish(bool cleared, int[] enemy_ids, ParticipationUnit[] units, int quest_code, int continue_count, string option, JsonRpc.OnEventbattleFinish onSuccess, JsonRpc.OnErrorCallback onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.EventbattleFinish(cleared ? 1 : 0,
            enemy_ids, units, quest_code, continue_count, option,
            (JsonRpc.EventbattleFinishRes res) => {
                if (res.res == 0) {
                    m_user = res.user;
                    foreach (var it in res.units) {
                        var unit = SearchUnit(it.id);
                        if (unit != null) {
                            unit.mst_id = it.mst_id;
                            unit.level = it.level;
                            unit.exp = it.exp;
                            unit.hp = it.hp;
                            unit.last_hp_at = it.last_hp_at;
                            unit.tiredness = it.tiredness;
                            unit.last_tiredness_at = it.last_tiredness_at;
                        }
                    }

                    onSuccess(res); //バトル終了
                } else {
                    onError(res.res + ": " + res.errmsg);
                }
            }, onError);
    }

    // イベントの回復
    public static JsonRpcPacket UserEvent_recovery(CurrencyType useType, int event_id, JsonRpc.OnUserEvent_recovery onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.UserEvent_recovery(useType, event_id,
            (JsonRpc.UserEvent_recoveryRes res) => {
                if (res.res == 0) {
                    // Recovery spends currency or items, so both the user and the item list are
                    // replaced and the items are re-sorted.
                    m_user = res.user;
                    m_items = res.items;
                    System.Array.Sort(m_items);
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion    
    #region プレゼント系API
    //-------------------------------------------------
    // プレゼント系API
    //-------------------------------------------------
    
    // プレゼント一覧
    public static JsonRpcPacket Pressent(int page_id,
                                         PresentSort sort,
                                         PresentCategory[] category,
                                         PresentRarity[] rarity,
                                         JsonRpc.OnPresent onSuccess,
                                         JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Present(page_id, sort, category, rarity,
            (JsonRpc.PresentRes res) => {
                if (res.res == 0) {
                    // The presents held locally are only the page and filter of the last request.
                    // Each call replaces them entirely.
                    SetPresentData(res.presents);
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    /// <summary>
    /// Stores the caller's array reference unsorted. SearchPresent works on it anyway because it
    /// scans linearly.
    /// </summary>
    public static void SetPresentData(Present[] presents)
    {
        m_presents = presents;
    }

    // プレゼント受取
    public static JsonRpcPacket PresentReceive(long[] ids,
                                               int page,
                                               PresentSort sort,
                                               PresentCategory[] categories,
                                               PresentRarity[] rarity,
                                               JsonRpc.OnPresentReceive onSuccess,
                                               JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.PresentReceive(ids, page, sort, categories, rarity,
            (JsonRpc.PresentReceiveRes res) => {
                if (res.res == 0) {
                    // A receive reply carries the refreshed list for the same page, sort and
                    // filters, so the claimed presents drop out of the stored page.
                    SetPresentData(res.presents);
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion    
    #region コレクション系API
    //-------------------------------------------------
    // コレクション系API
    //-------------------------------------------------
    
    // ユニット図鑑一覧
    public static JsonRpcPacket CollectionUnit(JsonRpc.OnCollectionUnit onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.CollectionUnit(
            (JsonRpc.CollectionUnitRes res) => {
                if (res.res == 0) {
                    // Builds one entry for each master unit whose collection flag is 1, in
                    // master-list order, defaulting to CollectionType.None and zero levels. The
                    // reply then fills in the units the player has recorded.
                    var mstlist = MstUnit.instance.list;
                    m_unitCollections = new List<UnitCollection>();
                    foreach (var it in mstlist) {
                        if (it.collection == 1) {
                            var unique = new UnitCollection();
                            unique.mst_unit_id = it.id;
                            unique.category = CollectionType.None;
                            unique.lv_max = 0;
                            unique.limit_break_max = 0;
                            unique.lv_limit_break_max = 0;
                            
                            foreach (var cit in res.units) {
                                if (cit.mst_unit_id == unique.mst_unit_id) {
                                    unique.category = cit.category;
                                    unique.lv_max = cit.lv_max;
                                    unique.limit_break_max = cit.limit_break_max;
                                    unique.lv_limit_break_max = cit.lv_limit_break_max;
                                    break;
                                } else if (cit.mst_unit_id > unique.mst_unit_id) {
                                    break;
                                }
                            }
                            
                            m_unitCollections.Add(unique);
                        }
                    }

                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion
    #region ユニット合成API
    //-------------------------------------------------
    // ユニット合成API
    //-------------------------------------------------
    
    // ユニット強化チェック
    public static JsonRpcPacket UnitFusionCheck(long base_id, long[] unitIDs, long[] equipIDs, UseItemlist[] itemIDs, UnitFusionType type, JsonRpc.OnFusion_unitCheck onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Fusion_unitCheck(base_id, unitIDs, equipIDs, itemIDs, type,
            (JsonRpc.Fusion_unitCheckRes res) => {
                if (res.res == 0) {
                    // The check stores the two zec coefficients on the local user so that the
                    // fusion screen can compute costs before UnitFusionStart.
                    user.coeficent_default_zec = res.coeficent_default_zec;
                    user.coeficent_setting_zec = res.coeficent_setting_zec;
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    
    // ユニット強化実行
    public static JsonRpcPacket UnitFusionStart(long base_id, long[] unitIDs, long[] equipIDs, UseItemlist[] itemIDs, UnitFusionType type, JsonRpc.OnFusion_unitStart onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Fusion_unitStart(base_id, unitIDs, equipIDs, itemIDs, type,
            (JsonRpc.Fusion_unitStartRes res) => {
                if (res.res == 0) {
                    // base_idを更新する
                    {
                        // The base unit is replaced in its current slot by the reply's unit
                        // object. If base_id is not owned, nothing is replaced.
                        int i = 0;
                        foreach (var it in m_units) {
                            if (it.id == base_id) {
                                m_units[i] = res.unit;
                                break;
                            }
                            ++i;
                        }
                    }

                    // Zec is subtracted locally by the amount the reply reports rather than by
                    // taking a new user.
                    user.zec -= res.use_zec;

                    // Order matters here. Equipment is replaced from the reply first, the consumed
                    // units are removed next, and the consumed equipment is then removed from the
                    // new arrays and unlinked from the units.
                    m_equipments = res.equipments;
                    DoneUnitSell(res.fusion_ids);
                    DoneEquipmentSell(res.equipment_ids);

                    // アイテムはサーバーの値で上書き
                    m_items = res.item_list;
                    System.Array.Sort(m_items);

                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // ユニット進化リスト
    public static JsonRpcPacket UnitEvolutionList(JsonRpc.OnFusion_unitEvolution onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Fusion_unitEvolution(
            (JsonRpc.Fusion_unitEvolutionRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion
    #region 装備強化API
    //-------------------------------------------------
    // 装備強化API
    //-------------------------------------------------
    
    // 装備売却
    static void DoneEquipmentSell(long[] equipmentIDs)
    {
        // An empty id list returns early, leaving arrays and links untouched, and skips the
        // re-sort.
        if (equipmentIDs.Length == 0) { return; }
        
        for (int i = 0; i < m_units.Length; ++i) {
            // A unit whose weapon was sold gets weapon 0. Sold cloth ids are removed from the
            // unit's cloths array, so it shrinks, unlike SetNude, which zeroes slots in place.
            if (System.Array.Exists(equipmentIDs, l => l == m_units[i].weapon)) {
                m_units[i].weapon = 0;
            }
            var list = new List<long>();
            for (int j = 0; j < m_units[i].cloths.Length; ++j) {
                if (!System.Array.Exists(equipmentIDs, l => l == m_units[i].cloths[j])) {
                    list.Add(m_units[i].cloths[j]);
                }
            }
            m_units[i].cloths = list.ToArray();
        }
        var weapons = new List<Weapon>();
        var cloths = new List<Cloth>();
        // Weapons and cloths are both filtered by the same id list and then re-sorted, so the
        // search helpers stay valid after the removal.
        for (int i = 0; i < m_equipments.weapons.Length; ++i) {
            if (!System.Array.Exists(equipmentIDs, l => l == m_equipments.weapons[i].id)) {
                weapons.Add(m_equipments.weapons[i]);
            }
        }
        for (int i = 0; i < m_equipments.cloths.Length; ++i) {
            if (!System.Array.Exists(equipmentIDs, l => l == m_equipments.cloths[i].id)) {
                cloths.Add(m_equipments.cloths[i]);
            }
        }
        m_equipments.weapons = weapons.ToArray();
        m_equipments.cloths = cloths.ToArray();
        System.Array.Sort(m_equipments.weapons);
        System.Array.Sort(m_equipments.cloths);
    }

    /// <summary>
    /// Checks weapons first, then cloths, and updates only the first item with a matching id. An
    /// unknown id leaves everything unchanged.
    /// </summary>
    private static void UpdateEquipment(long id, int level, int exp) {
        for (int i = 0; i < m_equipments.weapons.Length; ++i) {
            if (m_equipments.weapons[i].id == id) {
                m_equipments.weapons[i].level = level;
                m_equipments.weapons[i].exp = exp;
                Debug.Log("weapons.");
                return ;
            }
        }
        for (int i = 0; i < m_equipments.cloths.Length; ++i) {
            if (m_equipments.cloths[i].id == id) {
                m_equipments.cloths[i].level = level;
                m_equipments.cloths[i].exp = exp;
                Debug.Log("cloths.");
                return ;
            }
        }
    }

    // 装備強化チェック
    public static JsonRpcPacket EquipmentFusionCheck(long base_id, long[] fusion_ids, JsonRpc.OnFusion_equipmentCheck onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Fusion_equipmentCheck(base_id, fusion_ids,
            (JsonRpc.Fusion_equipmentCheckRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    
    // 装備強化実行
    public static JsonRpcPacket EquipmentFusionStart(long base_id, long[] fusion_ids, JsonRpc.OnFusion_equipmentStart onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Fusion_equipmentStart(base_id, fusion_ids,
            (JsonRpc.Fusion_equipmentStartRes res) => {
                if (res.res == 0) {
                    // base_idを更新する
                    UpdateEquipment(base_id, res.equipment.level, res.equipment.exp);
                    DoneEquipmentSell(res.fusion_ids);
                    user.zec -= res.use_zec;

                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion    
    #region アイテム
    //-------------------------------------------------
    // アイテム
    //-------------------------------------------------

    // アイテム一覧
    public static JsonRpcPacket Item(JsonRpc.OnItem onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Item(
            (JsonRpc.ItemRes res) => {
                if (res.res == 0) {
                    // The item list is sorted here, like every other place that assigns
                    // m_items.
                    m_items = res.item_list;
                    System.Array.Sort(m_items);

                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion
    #region ユニット復活/ プロテクト/リーダーAPI
    //-------------------------------------------------
    // ユニット復活/ プロテクト/リーダーAPI
    //-------------------------------------------------
    
    // ユニットプロテクト
    public static JsonRpcPacket UnitProtect(Protect[] protects, JsonRpc.OnUnitProtect onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.UnitProtect(protects,
            (JsonRpc.UnitProtectRes res) => {
                if (res.res == 0) {
                    // Copies the protect flag from each returned unit onto the local one. Every
                    // returned id must be an owned unit, because the result of SearchUnit is used
                    // without a null check.
                    foreach (var it in res.units) {
                        var unit = SearchUnit(it.id);
                        unit.protect = it.protect;
                    }
                    Debug.Log("onSuccess");
                    onSuccess(res);
                } else {
                    Debug.Log("onError");
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // リーダー変更
    public static JsonRpcPacket UnitLeader(long unitID, JsonRpc.OnUnitLeader onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.UnitLeader(unitID,
            (JsonRpc.UnitLeaderRes res) => {
                if (res.res == 0) {
                    // Changing the leader replaces the user, which holds leader_unit_id. It also
                    // copies the protect flag from each returned unit.
                    m_user = res.user;
                    foreach (var it in res.units) {
                        var unit = SearchUnit(it.id);
                        unit.protect = it.protect;
                    }

                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // ユニット復活
    public static JsonRpcPacket UnitRecovery(long[] items, long[] vels, JsonRpc.OnUnitRecovery onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.UnitRecovery(items, vels,
            (JsonRpc.UnitRecoveryRes res) => {
                // State is taken from the reply only when the result code is 0.
                if (res.res == 0) {
                    m_user = res.user;
                    // The whole unit list is replaced from the reply and re-sorted, so HP and
                    // other unit state match the server afterwards.
                    m_units = res.units;
                    m_items = res.items;
                    System.Array.Sort(m_units);
                    System.Array.Sort(m_items);
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // ユニット復活（通貨消費）
    public static JsonRpcPacket UserRecovery(CurrencyType currencyType, JsonRpc.OnUserRecovery onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.UserRecovery(currencyType,
            (JsonRpc.UserRecoveryRes res) => {
                // Same as UnitRecovery: the user and items are taken only when res is 0.
                if (res.res == 0) {
                    m_user = res.user;
                    m_items = res.items;
                    System.Array.Sort(m_items);
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion    
    #region 友達API
    //-------------------------------------------------
    // 友達API
    //-------------------------------------------------
    
    // フレンド検索
    public static JsonRpcPacket FriendSearch(FriendSearchType list_type, long target_id, JsonRpc.OnFriendSearch onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.FriendSearch(list_type, target_id,
            (JsonRpc.FriendSearchRes res) => {
                if (res.res == 0) {
                    // Search, offer, cancel and friend-quest replies go straight to the caller.
                    // Local friend lists change only through GetFriendInfo, FriendAccept and
                    // FriendDiscord.
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // フレンド申請
    public static JsonRpcPacket FriendOffer(long target_userid, JsonRpc.OnFriendOffer onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.FriendOffer(target_userid,
            (JsonRpc.FriendOfferRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    
    // フレンド申請 返事
    public static JsonRpcPacket FriendAccept(long target_userid, int accept, JsonRpc.OnFriendAccept onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.FriendAccept(target_userid, accept,
            (JsonRpc.FriendAcceptRes res) => {
                if (res.res == 0) {
                    // Only accept == 1 merges the returned friends into m_friends; any other value
                    // leaves the list alone. With 3 friends and 1 returned, a 4-element array is
                    // built, copied, and sorted for SearchFriend. m_friends must already be
                    // loaded.
                    if (accept == 1) {
                        Debug.Log("before:" + m_friends.Length);
                        Friend[] friends = new Friend[m_friends.Length + res.friends.Length];
                        System.Array.Copy(m_friends, friends, m_friends.Length);
                        System.Array.Copy(res.friends, 0, friends, m_friends.Length, res.friends.Length);
                        m_friends = friends;
                        System.Array.Sort(m_friends);
                        foreach (var it in m_friends) {
                            Debug.Log("end :" + it.id);
                        }

                        Debug.Log("after:" + m_friends.Length);
                    }
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // フレンド申請のキャンセル
    public static JsonRpcPacket FriendCancel(long target_userid, JsonRpc.OnFriendCancel onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.FriendCancel(target_userid,
            (JsonRpc.FriendCancelRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // 友達解除
    public static JsonRpcPacket FriendDiscord(long target_userid, JsonRpc.OnFriendDiscord onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.FriendDiscord(target_userid,
            (JsonRpc.FriendDiscordRes res) => {
                if (res.res == 0) {
                    var list = new List<Friend>(m_friends);
                    // BinarySearch finds the removed friend's position in the sorted array. The
                    // target must be present, because a negative index would be passed to
                    // RemoveAt.
                    int index = System.Array.BinarySearch(m_friends, Friend.SearchThunk(target_userid));
                    list.RemoveAt(index);
                    m_friends = list.ToArray();
                    System.Array.Sort(m_friends);
                    
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // 友達のクエスト状況
    public static JsonRpcPacket FriendQuest(JsonRpc.OnFriendQuest onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.FriendQuest(
            (JsonRpc.FriendQuestRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion
    #region 掲示板API
    //-------------------------------------------------
    // 掲示板API
    //-------------------------------------------------
    
    // 掲示板取得
    public static JsonRpcPacket ReadBBS(long view_uid, JsonRpc.OnBbs onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        // Only a read of the player's own board sends the stored request_time. isRequestTime
        // records, before sending, whether an earlier load exists, and the reply handler uses it
        // to choose between merging and replacing.
        string request_time = string.Empty;
        bool isRequestTime = false;
        if (user.id == view_uid) {
            request_time = m_bbsData.request_time;
            isRequestTime = m_bbsData.request_time != string.Empty ? true : false;
        }

        return JsonRpc.instance.Bbs(view_uid, request_time,
            (JsonRpc.BbsRes res) => {
                if (res.res == 0) {
                    if (user.id == view_uid) {
                        foreach (var it in res.bbs.list) {
                            Debug.Log("get bbs data :" + it.uid + ":" + it.text);
                        }

                        // With an earlier load, AddToTheLimit merges the reply into the stored
                        // board. Without one, a new BbsListData is built from the reply. Other
                        // players' boards are never stored.
                        if (isRequestTime) {
                            m_bbsData.AddToTheLimit(res.bbs);
                        } else {
                            m_bbsData = new BbsListData(res.bbs);
                        }
                    }
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // 掲示板投稿
    public static JsonRpcPacket WriteBBS(long target_uid, string text, JsonRpc.OnBbsWrite onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        string request_time = string.Empty;
        bool isRequestTime = false;
        // A target of 0 is treated the same as the player's own id, so a post to either refreshes
        // the stored board.
        if (target_uid == user.id || target_uid == 0) {
            request_time = m_bbsData.request_time;
            isRequestTime = m_bbsData.request_time != string.Empty ? true : false;
        }

        return JsonRpc.instance.BbsWrite(target_uid, text, request_time,
            (JsonRpc.BbsWriteRes res) => {
                if (res.res == 0) {
                    if (target_uid == user.id || target_uid == 0) {
                        foreach (var it in res.bbs.list) {
                            Debug.Log("get bbs data :" + it.uid + ":" + it.text);
                        }

                        if (isRequestTime) {
                            m_bbsData.AddToTheLimit(res.bbs);
                        } else {
                            m_bbsData = new BbsListData(res.bbs);
                        }
                    }
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion
    #region ユーザー情報API
    //-------------------------------------------------
    // ユーザー情報API
    //-------------------------------------------------
    
    // ユーザー情報コメントの編集
    public static JsonRpcPacket WriteProfile(ProfileWordsType wordsType, string text, JsonRpc.OnProfileWords onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.ProfileWords(wordsType, text,
            (JsonRpc.ProfileWordsRes res) => {
                if (res.res == 0) {
                    // After a successful reply, the posted text is copied into the matching user
                    // field. ProfileWordsType values not listed leave the user unchanged.
                    if (wordsType == ProfileWordsType.Comment) {
                        m_user.comment = text;  // 基本フリートーク
                    } else if (wordsType == ProfileWordsType.Entry) {
                        m_user.entry_words = text;  // おともだち募集
                    } else if (wordsType == ProfileWordsType.Skill) { 
                        m_user.skill_words = text;  // 戦闘自慢
                    } else if (wordsType == ProfileWordsType.Help) {
                        m_user.help_words = text;   // 救援お願い
                    } else if (wordsType == ProfileWordsType.Death) {
                        m_user.death_words = text;  // やられたときの一言
                    }
                    
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion
    #region ログインAPI
    //-------------------------------------------------
    // ログインAPI
    //-------------------------------------------------
    // ユーザーのログイン
    public static JsonRpcPacket Login(JsonRpc.OnLogin onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Login(
            (JsonRpc.LoginRes res) => {
                if (res.res == 0) {
                    // Login replaces and sorts the item list but leaves the user, units and
                    // equipment to GetUserInfo.
                    m_items = res.items;
		            System.Array.Sort(m_items);

                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion
    #region 任務Ａｐｉ
    //-------------------------------------------------
    // 任務Ａｐｉ
    //-------------------------------------------------
    public static JsonRpcPacket Mission(JsonRpc.OnMission onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Mission(
            (JsonRpc.MissionRes res) => {
                if (res.res == 0) {
	                // The missions are cleared and refilled. If any mission has mid 50000, only
	                // the missions with that mid are kept, otherwise all of them are. For example,
	                // [50000, 101, 102] keeps only 50000, and [101, 102] keeps both.
	                missions.Clear();
	                bool  is2013 = Array.Exists( res.mission, it => it.mid == 50000 );
	                foreach( var it in res.mission) {
							if( is2013){
								if( it.mid  == 50000) missions.Add(it);	// 他の任務表示させない
							}else{
		                    	missions.Add(it);
							}
	                }

                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    public static void DoneDistributesRewardItems(Rewardlist reward){
        // The gold, vel and respect amounts are added to the current user. m_user must already
        // exist.
        m_user.zec += reward.gold;
        m_user.vel += reward.vel;
        m_user.respect_point += reward.respect;                  // 名声値

        // 兵舎の空き数
        int barrackSpace = MAXUNITS;
        // Free space starts at MAXUNITS and drops by one for each owned unit whose party_id is not
        // 0. With 30 and 5 such units, the count is 25.
        foreach (var unt in m_units) {
            if (unt.party_id != 0) {
                --barrackSpace;
            }
        }

        // A null items field skips this step, and an empty array only logs a message.
        if( reward.items != null){
        if( reward.items.Length <= 0 ){
			Debug.Log("アイテム報酬無し");
        }else{
        	System.Collections.Generic.List<Itemlist> list = m_items == null ? new System.Collections.Generic.List<Itemlist>() : new System.Collections.Generic.List<Itemlist>(m_items);

	        foreach (var it in reward.items) {
	            bool is_new_item = true;    // find existing-item
	            // Rewards for an item the player already owns add to that Itemlist's amount in
	            // place. Other rewards are appended. Holding item 3 with amount 2 and receiving 4
	            // more gives 6, and the list is re-sorted for SearchItemlist.
	            foreach (var jt in list) {
	                if (jt.mst_item_id == it.mst_item_id) {	// 既存のアイテムであれば
	                    jt.amount += it.amount;	// 数を加算
	                    is_new_item = false;
	                    break;
	                }
	            }

	            if (is_new_item) {	// 新規のアイテムだったら
	                list.Add(it);	// 追加
	            }
	        }
	       	m_items = list.ToArray();
	        System.Array.Sort(m_items);
		}
		}
		
        if (reward.units != null && reward.units.Length > 0) {
            System.Collections.Generic.List<Unit> list = m_units == null ? new System.Collections.Generic.List<Unit>() : new System.Collections.Generic.List<Unit>(m_units);
            foreach (var it in reward.units) {
                // Each rewarded unit lowers the free count. The first time it goes below zero, the
                // SendToBarrack tutorial flag is set, if it is not set already. From 25 free
                // slots, the 26th rewarded unit sets it.
                --barrackSpace;
                if (barrackSpace < 0 && TutorialController.GetTutorialFlag("SendToBarrack") == 0) {
                    TutorialController.SetTutorialFlag("SendToBarrack", 1);
                }
				// The units are appended whether or not space remains. The new array is then
				// sorted for SearchUnit.
				list.Add(it);
            }
	        m_units = list.ToArray();
	        System.Array.Sort(m_units);
        }

        if (reward.presents != null && reward.presents.Length > 0) {
			System.Collections.Generic.List<Present> list = m_presents == null ? ( new System.Collections.Generic.List<Present>() ) : ( new System.Collections.Generic.List<Present>( m_presents ) ); 

            foreach (var it in reward.presents) {
                    // The first present whose type is Unit sets the SendToMailBox tutorial flag,
                    // if it is not already set. All presents are then appended and the list is
                    // sorted.
                    if (it.type_id == RewardType.Unit && TutorialController.GetTutorialFlag("SendToMailBox") == 0) {
                        TutorialController.SetTutorialFlag("SendToMailBox", 1);
                    }
                    
                    list.Add(it);
            }

            m_presents = list.ToArray();
            System.Array.Sort(m_presents);
        }

        if (reward.equipments != null) {
        
	        // Rewarded weapons and cloths are appended to m_equipments, which must exist, and each
	        // array is re-sorted for the binary-search lookups.
	        if (reward.equipments.weapons != null && reward.equipments.weapons.Length > 0) {
	            System.Collections.Generic.List<Weapon> list = m_equipments.weapons == null ? new System.Collections.Generic.List<Weapon>() : new System.Collections.Generic.List<Weapon>(m_equipments.weapons);
	            foreach (var it in reward.equipments.weapons) {
	                list.Add(it);
	                Debug.Log("new weapon :" + it.id + " name :" + it.mst_id);
	            }
	
	            m_equipments.weapons = list.ToArray();
	            System.Array.Sort(m_equipments.weapons);
	        }
	        if (reward.equipments.cloths != null && reward.equipments.cloths.Length > 0) {
	            System.Collections.Generic.List<Cloth> list = m_equipments.cloths == null ? new System.Collections.Generic.List<Cloth>() : new System.Collections.Generic.List<Cloth>(m_equipments.cloths);
	            foreach (var it in reward.equipments.cloths) {
	                list.Add(it);
	                Debug.Log("new cloth :" + it.id + " name :" + it.mst_id);
	            }
	
	            m_equipments.cloths = list.ToArray();
	            System.Array.Sort(m_equipments.cloths);
	        }
        }
    }
    #endregion


    public static JsonRpcPacket MissionClear(long mid, JsonRpc.OnMissionClear onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.MissionClear(mid,
            (JsonRpc.MissionClearRes res) => {
                if (res.res == 0) {
	                missions.Clear();
	                // Unlike Mission, the returned list is stored without the mid 50000 filter
	                // before the reward is applied.
	                foreach( var it in res.mission) {
	                    missions.Add(it);
	                }
	                
	                DoneDistributesRewardItems(res.reward);

                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // ガチャ　引く
    public static JsonRpcPacket GachaDraw(int gacha_id, int count, JsonRpc.OnGachaDraw onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.GachaDraw(gacha_id, count,
            (JsonRpc.GachaDrawRes res) => {
                if (res.res == 0)
                {
                    // The reward is applied first. The user and item list are then replaced from
                    // the reply, which drops the currency and item additions just made. Only the
                    // units, presents and equipment added by the reward remain as local changes.
                    DoneDistributesRewardItems(res.reward); // ガチャ引いた品目も報酬の一部として扱う

                    m_user = res.user;
                    m_items = res.item_list; // 品目を更新しとかないと、古い品目になってる
                    System.Array.Sort(m_items);

                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // ガチャ情報取得
    public static JsonRpcPacket GachaInfo(JsonRpc.OnGacha onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Gacha(
            (JsonRpc.GachaRes res) => {
                if (res.res == 0) {

                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // Tophotバナー情報
    public static JsonRpcPacket BannerTop(JsonRpc.OnBannerTop onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.BannerTop(
            (JsonRpc.BannerTopRes res) => {
                if (res.res == 0) {

                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // お知らせボード情報
    public static JsonRpcPacket Notice_board(JsonRpc.OnNotice_board onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Notice_board(
            (JsonRpc.Notice_boardRes res) => {
                if (res.res == 0) {
                    // Only respect_point is copied from the notice-board reply; the rest of the
                    // user stays as it was.
                    m_user.respect_point = res.respect_point;
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #region フレンド召喚
    //-------------------------------------------------
    //  フレンド召喚API
    //-------------------------------------------------

    // フレンド召喚
    public static JsonRpcPacket Friend_Invite(JsonRpc.OnInvite onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Invite(
            (JsonRpc.InviteRes res) => {
                if (res.res == 0) {

                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // フレンド召還 召還コード入力
    public static JsonRpcPacket Friend_InviteInput(string target_serial, JsonRpc.OnInvitePost onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.InvitePost(target_serial,
            (JsonRpc.InvitePostRes res) => {
                if (res.res == 0) {

                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion
    #region マッチングバトル
    // マッチングバトル
    // 対戦相手リスト取得
    public static JsonRpcPacket Matchingbattle(JsonRpc.OnMatchingbattle onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Matchingbattle(
            (JsonRpc.MatchingbattleRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    public static JsonRpcPacket MatchingbattleDebug(JsonRpc.OnMatchingbattleDebug onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.MatchingbattleDebug(
            (JsonRpc.MatchingbattleDebugRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // 時短
    public static JsonRpcPacket MatchingbattleReset(CurrencyType use, JsonRpc.OnMatchingbattleReset onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.MatchingbattleReset(use,
            (JsonRpc.MatchingbattleResetRes res) => {
                if (res.res == 0) {
                    m_items = res.items;
                    m_user = res.user;
                    System.Array.Sort(m_items);
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion
    #region イベントバトル
    // イベントバトル
    // 対戦相手リスト取得
    public static JsonRpcPacket Eventbattle(int event_id, JsonRpc.OnEventbattle onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.Eventbattle(event_id,
            (JsonRpc.EventbattleRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // 再発見
    public static JsonRpcPacket EventbattleReset(int eventID, CurrencyType use, JsonRpc.OnEventbattleReset onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.EventbattleReset(eventID, use,
            (JsonRpc.EventbattleResetRes res) => {
                if (res.res == 0) {
                    m_items = res.items;
                    m_user = res.user;
                    System.Array.Sort(m_items);
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion
    #region 課金/レビュー/スキル
    //-------------------------------------------------
    // 課金/レビュー/スキル
    //-------------------------------------------------
    
    // 課金
    public static JsonRpcPacket BillingOrder(string melratorUid, string melratorToken, string melratorAppId, string paymentId, string itemCode, JsonRpc.OnBillingOrder onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.BillingOrder(melratorUid, melratorToken, melratorAppId, paymentId, itemCode,
            (JsonRpc.BillingOrderRes res) => {
                if (res.res == 0) {
                    m_user = res.user;
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // カスタマーレビュー
    public static JsonRpcPacket CustomerReview(int star, JsonRpc.OnCustomerReview onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.CustomerReview(star,
            (JsonRpc.CustomerReviewRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // カスタマーレビュー
    public static JsonRpcPacket CustomerAccept(JsonRpc.OnCustomerAccept onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.CustomerAccept(
            (JsonRpc.CustomerAcceptRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

	// スキル
    public static JsonRpcPacket PartySkill(JsonRpc.OnPartySkill onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.PartySkill(
            (JsonRpc.PartySkillRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion    
    #region バラック拡張
    //-------------------------------------------------
    // バラック拡張
    //-------------------------------------------------
    
    // バラック拡張処理
    public static JsonRpcPacket UserBarrack_extension(JsonRpc.OnUserBarrack_extension onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.UserBarrack_extension(
            (JsonRpc.UserBarrack_extensionRes res) => {
                if (res.res == 0) {
                    m_user = res.user;
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // バラック拡張課金の確認
    public static JsonRpcPacket UserBarrack_ext_confirm(JsonRpc.OnUserBarrack_ext_confirm onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.UserBarrack_ext_confirm(
            (JsonRpc.UserBarrack_ext_confirmRes res) => {
                    // The reply goes to onSuccess without checking res, so the caller has to read
                    // the result code itself. Only transport failures reach onError.
                    onSuccess(res);
            }, (string error) => {
                Debug.Log("--" + error);
                onError(system_error(error));
            });
    }

    public static JsonRpcPacket UserEquip_ext_confirm(JsonRpc.OnUserEquip_ext_confirm onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.UserEquip_ext_confirm(
            (JsonRpc.UserEquip_ext_confirmRes res) => {
                // As with the barracks check, onSuccess receives any reply regardless of res, and
                // onError covers only transport failures.
                onSuccess(res);
            }, (string error) => {
                Debug.Log("【UserEquip_ext_confirm】 error:" + error);
                onError(system_error(error));
            });
    }

    /// <summary> アイテムスロット拡張(装備) </summary>
    public static JsonRpcPacket UserEquip_extension(JsonRpc.OnUserEquip_extension onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.UserEquip_extension(
            (JsonRpc.UserEquip_extensionRes res) => {
                if (res.res == 0) {
                    // The extension changes the user's capacity, so the user is replaced from the
                    // reply.
                    m_user = res.user;
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion    
    #region おつかい
    //-------------------------------------------------
    // おつかい
    //-------------------------------------------------
    
    // おつかい 一定時間経過してる？
    public static JsonRpcPacket AutoworkCheck_reward(JsonRpc.OnAutoworkCheck_reward onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.AutoworkCheck_reward(
            (JsonRpc.AutoworkCheck_rewardRes res) => {
                if (res.res == 0) {
                    // onSuccess gets the reply with res still set to 1901, so a caller can tell
                    // that case from 0 by reading res.
                    onSuccess(res);
                } else if (res.res == 1901) {
                    // 1901 は成功扱いにする
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // おつかい中のユニットを取得する
    public static JsonRpcPacket AutoworkGet_worker(JsonRpc.OnAutoworkGet_worker onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.AutoworkGet_worker(
            (JsonRpc.AutoworkGet_workerRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    
    // おつかいを設定する
    public static JsonRpcPacket AutoworkSet_worker(long[] workerUnitID,JsonRpc.OnAutoworkSet_worker onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.AutoworkSet_worker(workerUnitID,
            (JsonRpc.AutoworkSet_workerRes res) => {
                if (res.res == 0) {
                    // Setting, cancelling and querying workers store nothing locally. Local units
                    // change only when AutoworkGet_reward succeeds.
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // おつかい 取りやめ
    public static JsonRpcPacket AutoworkCancel_expedition(JsonRpc.OnAutoworkCancel_expedition onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.AutoworkCancel_expedition(
            (JsonRpc.AutoworkCancel_expeditionRes res) => {
                if (res.res == 0) {
                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // おつかいの報酬を受け取る
    public static JsonRpcPacket AutoworkGet_reward(JsonRpc.OnAutoworkGet_reward onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.AutoworkGet_reward(
            (JsonRpc.AutoworkGet_rewardRes res) => {
                if (res.res == 0) {
                    // Collecting the reward replaces the user and units. Cloths are normalized
                    // before the sort, just as in GetUserInfo.
                    m_user  = res.user;
                    m_units = res.units;
                    DoneGetUserInfo();
                    System.Array.Sort(m_units);

                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // おつかい マックス報酬
    public static JsonRpcPacket AutoworkGet_max_reward_num(JsonRpc.OnAutoworkGet_max_reward_num onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.AutoworkGet_max_reward_num(
            (JsonRpc.AutoworkGet_max_reward_numRes res) => {
                if (res.res == 0) {

                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }

    // おつかい 現在の報酬
    public static JsonRpcPacket AutoworkGet_reward_num(JsonRpc.OnAutoworkGet_reward_num onSuccess, JsonRpc.OnErrorCode onError)
    {
        if (m_offline) {
            onSuccess(null);
            return null;
        }

        return JsonRpc.instance.AutoworkGet_reward_num(
            (JsonRpc.AutoworkGet_reward_numRes res) => {
                if (res.res == 0) {

                    onSuccess(res);
                } else {
                    onError(res.res);
                }
            }, (string error) => {
                onError(system_error(error));
            });
    }
    #endregion



	//////////////////////////////////////////////////////////////////////
	// for offline mode
	//////////////////////////////////////////////////////////////////////
	public static void DummySetup()
	{
        //取得時に検索およびソートをしているので、リストは並び替えをしておくこと

        if (m_name != null) {
	        // Returns early once a name exists, so an online session is not replaced by dummy
	        // data, and a second call keeps the first dummy state.
	        return;
		}
	
	    m_name = "offline";
	    // One local timestamp serves for every last_*_at field, so recovery calculations start
	    // from the moment of setup.
	    var now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
	
	    m_offline = true;
	
	    m_user = new User();
	    m_user.id = 0;
	    m_user.exp = 0;
	    m_user.level = 1;
	    m_user.fairy_unit_id = -1;
	    m_user.last_active_point_at = now;
	    m_user.logged_in_at = now;
	    m_user.unit_hp_recover_interval = DEF_RECOVER_HP_INTERVAL;
	    m_user.active_point_recover_interval = DEF_RECOVER_ACTIVEPOINT_INTERVAL;
	    // The stock equals the maximum, so ActivePoint starts at 999.
	    m_user.active_point = 999;
	    m_user.max_active_point = 999;
	    m_user.leader_unit_id = 1;

	    var unitList = new System.Collections.Generic.List<Unit>();
	    for (int i = 0; i < MstUnit.instance.list.Count; ++i) {
	        // Looks up MstUnitLevel by the unit's rarity. With limitBreak 60 and maxLevel 50, the
	        // unit gets level 60 and additional_level 10. Without an entry it gets level 1 and
	        // additional_level 0.
	        var param = MstUnitLevel.instance.Search(MstUnit.instance.list[i].rarity);

	        var unit = new Unit();
	        // Each dummy unit's id equals its master id, so SearchUnit and MstUnit lookups use the
	        // same number.
	        unit.id = MstUnit.instance.list[i].id;
	        unit.hp = MstUnit.instance.list[i].maxHp;
	        unit.last_hp_at = now;
	        unit.level = param == null ? 1 : param.limitBreak;
	        unit.additional_level = param == null ? 0 : (param.limitBreak - param.maxLevel);
	        unit.mst_id = MstUnit.instance.list[i].id;
	        // Indices 0 through 28 give at most 29 units in party 1, and every unit after that
	        // starts in the barracks.
	        unit.party_id = i >= 29 ? 0 : 1;  // 29以後は兵舎にいるだけのユニット
    unit.cloths = new long[0];
	
	        // If several master units are fairies, the last one in the list ends up as the user's
	        // fairy. With none, fairy_unit_id stays -1.
	        if (MstUnit.instance.list[i].type == UnitType.Fairy) {
	            m_user.fairy_unit_id = unit.id;
	        }
	        
	        unitList.Add(unit);
	    }
	    m_units = unitList.ToArray();
	    
	    // One Itemlist per master item, with id equal to the master id and an amount of 5.
	    m_items = new Itemlist[MstItem.instance.list.Count];
	    for (int i = 0; i < MstItem.instance.list.Count; ++i) {
	        m_items[i] = new Itemlist();
	        m_items[i].id = MstItem.instance.list[i].id;
	        m_items[i].mst_item_id = MstItem.instance.list[i].id;
	        m_items[i].amount = 5;
	    }
	    
	    //装備データ
	    m_equipments = new Equipment();
	    //武器データ
	    long seq = 0;
	    var weaponList = new List<Weapon>();
	    foreach (var it in MstWeapon.instance.list) {
	        // Weapons of type None, HandUnit and HandMonster are skipped, and the rest get ids 1,
	        // 2, 3 and so on from seq.
	        if (it.weaponType == WeaponType.None || it.weaponType == WeaponType.HandUnit || it.weaponType == WeaponType.HandMonster) {
	            continue;
	        }
	        var weapon = new Weapon();
	        weapon.id = ++seq;
	        weapon.mst_id = it.id;
	        weapon.level = 1;
	        weapon.unit_id = -1;
	        weaponList.Add(weapon);
	    }
	    m_equipments.weapons = weaponList.ToArray();
	    //衣装データ
	    m_equipments.cloths = new Cloth[MstAvatar.instance.list.Count];
	    for (int i = 0; i < MstAvatar.instance.list.Count; ++i) {
	        m_equipments.cloths[i] = new Cloth();
	        // Cloth ids continue from the same seq counter. With 40 weapons, cloths start at 41,
	        // so no weapon and cloth share an id.
	        m_equipments.cloths[i].id = ++seq;
	        m_equipments.cloths[i].mst_id = MstAvatar.instance.list[i].id;
	        m_equipments.cloths[i].level = 1;
	        m_equipments.cloths[i].unit_id = -1;
    }
	
	    var friendList = new System.Collections.Generic.List<Friend>();
	    for (int i = 0; i < MstUnit.instance.list.Count; ++i) {
	        // Only Npc master units become offline friends. Each gets a leader unit at level 1,
	        // with no weapon and no cloths.
	        if (MstUnit.instance.list[i].type != UnitType.Npc) {
	            continue;
	        }
	        
	        var friend = new Friend();
	        friend.id = MstUnit.instance.list[i].id;
	        friend.leader_unit = new FriendUnit();
	        friend.leader_unit.id = MstUnit.instance.list[i].id;
	        friend.leader_unit.hp = MstUnit.instance.list[i].hp;
	        friend.leader_unit.last_hp_at = now;
	        friend.leader_unit.level = 1;
	        friend.leader_unit.mst_id = MstUnit.instance.list[i].id;
	        friend.leader_unit.weapon = null;
	        friend.leader_unit.cloths = new FriendCloth[0];
	        friendList.Add(friend);
	    }
	    m_friends = friendList.ToArray();
	    m_offerees = new Friend[0];
	    m_quests = new Quest[0];
        m_raidstages = new RaidStage[0];
	    
	    // The arrays are sorted last, after all of them have been built, which is the order the
	    // Japanese note above asks for, because the Search helpers binary-search them.
	    System.Array.Sort(m_units);
	    System.Array.Sort(m_equipments.weapons);
	    System.Array.Sort(m_equipments.cloths);
	    System.Array.Sort(m_friends);
	    System.Array.Sort(m_offerees);
	    System.Array.Sort(m_quests);
	    System.Array.Sort(m_items);
	
		// Offline tutorial progress is read from PlayerPrefs and defaults to 0 when the key is
		// missing.
		m_tutorial_progress = PlayerPrefs.GetInt("offline_tutorial_progress", 0 );
	}
}
