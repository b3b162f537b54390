/*
 * Keeps menu-side game state alive across scene loads as a single shared instance. It holds ID and
 * item lists for units, billets, friends, items, equipment, presents and battle data, either built
 * from Player and the master tables or taken from callers. It also holds focus and selection
 * values whose setters raise change events only when the value really changes, and a set of
 * list-filter flags. Team, stage, world and owned-content histories are kept in memory and written
 * back to PlayerPrefs as JSON after each change. Awake claims the singleton, Start loads data in a
 * fixed order, and later Init*, Push* and Sync* calls refresh it.
 */
using UnityEngine;
using System.Text;
using LitJson;

public class MenuGameData : MonoBehaviour {
	/// <summary>
	/// Set by GetInstanceBeforeStart on the first Awake; cleared again by DestroyManager or by
	/// Suicide on the owning instance.
	/// </summary>
	static private MenuGameData _Instance = null;

	/// <summary>
	/// Bit flags for list filtering. SELECT_EQUIP_ALL (0x0F) is the four equipment bits together,
	/// and SELECT_UNIT_ALL (0x170) is UNIT, SUMMON, MATERIAL and UNITUNLIMIT together.
	/// </summary>
	[System.Flags]
		public enum LISTOPTION {
			SELECT_WEAPON	= 0x0001,
			SELECT_UPPER	= 0x0002,
			SELECT_DOWNER	= 0x0004,
			SELECT_HEAD		= 0x0008,
			SELECT_EQUIP_ALL = 0x000F,
			SELECT_UNIT		= 0x0010,
			SELECT_SUMMON	= 0x0020,
			SELECT_MATERIAL = 0x0040,
			SELECT_UNITUNLIMIT = 0x0100,
			SELECT_UNIT_ALL	= 0x0170,
			/// <summary>
			/// 0x7F covers bits 0 through 6, so SELECT_UNITUNLIMIT (0x100) is not part of
			/// SELECT_ALL.
			/// </summary>
			SELECT_ALL		= 0x007F,
		}

	public enum UNITSELECTTYPE {
		UNITS,
		BILLETS,
		FRIENDS,
	}

	/// <summary>
	/// Parameterless handler shared by all the change events below; each event is raised by the
	/// matching setter or list-option method only when its value changes.
	/// </summary>
	public delegate void OnChangeEventDelegate();
	public event OnChangeEventDelegate OnForcusUnitUpdated = null;
	public event OnChangeEventDelegate OnForcusMasterUnitUpdated = null;
	public event OnChangeEventDelegate OnForcusProfileUpdated = null;
	public event OnChangeEventDelegate OnForcusWeaponUpdated = null;
	public event OnChangeEventDelegate OnForcusClothUpdated = null;
	public event OnChangeEventDelegate OnForcusPresentUpdated = null;
	public event OnChangeEventDelegate OnForcusWorldUpdated = null;
	public event OnChangeEventDelegate OnTroopsUnitSelectUpdated = null;
	public event OnChangeEventDelegate OnBaseUnitUpdated = null;
	public event OnChangeEventDelegate OnListOptionUpdated = null;

	/// <summary>
	/// Unit IDs are split between m_UnitIDs (party_id not zero) and m_BilletIDs (party_id zero) by
	/// the Init and sort methods further down.
	/// </summary>
	System.Collections.Generic.List<long>					m_UnitIDs				= new System.Collections.Generic.List<long>();
	System.Collections.Generic.List<long>					m_BilletIDs				= new System.Collections.Generic.List<long>();
	System.Collections.Generic.List<long>					m_FriendIDs				= new System.Collections.Generic.List<long>();
	System.Collections.Generic.List<long>					m_ItemIDs				= new System.Collections.Generic.List<long>();
	System.Collections.Generic.List<long>					m_WeaponIDs				= new System.Collections.Generic.List<long>();
	System.Collections.Generic.List<long>					m_ClothIDs				= new System.Collections.Generic.List<long>();
	System.Collections.Generic.List<long>					m_PresentIDs			= new System.Collections.Generic.List<long>();
	System.Collections.Generic.List<long>					m_PickupUnitIDs			= new System.Collections.Generic.List<long>();
	/// <summary>
	/// Holds whole Friend objects despite the IDs suffix; it is replaced wholesale by
	/// InitPickupFriendList.
	/// </summary>
	System.Collections.Generic.List<Friend>					m_PickupFriendIDs		= new System.Collections.Generic.List<Friend>();
	System.Collections.Generic.List<MatchingBattleList>		m_MatchingBattleOpponents= new System.Collections.Generic.List<MatchingBattleList>();
	/// <summary>
	/// Updated field by field in InitEventBattleInfo, so this instance stays the same object while
	/// its values change.
	/// </summary>
	EventBattleInfo											m_EventBattleInfo		= new EventBattleInfo();
	EventRewardData											m_EventReward			= new EventRewardData();
	System.Collections.Generic.List<MatchingBattleList>		m_EventBattleOpponents	= new System.Collections.Generic.List<MatchingBattleList>();
	System.Collections.Generic.List<CaptureStage>			m_CaptureStages		= new System.Collections.Generic.List<CaptureStage>();
	BattleStatus											_DailyBattleStatus		= new BattleStatus();
	BattleStatus											_WeeklyBattleStatus		= new BattleStatus();
	/// <summary>
	/// The PickupFriendBBS property exposes only this object's list, and InitPickupFriendBBS swaps
	/// the whole object for a new one.
	/// </summary>
	BbsListData												m_PickupFriendBBS		= new BbsListData();
	System.Collections.Generic.List<FriendQuest>			m_PickupFriendlyForces	= new System.Collections.Generic.List<FriendQuest>();
	System.Collections.Generic.List<EquipmentListItem>		m_PickupEquipIDs		= new System.Collections.Generic.List<EquipmentListItem>();
	System.Collections.Generic.List<EnhanceMaterialListItem>m_EnhanceMaterialListItems = new System.Collections.Generic.List<EnhanceMaterialListItem>();
	System.Collections.Generic.List<EvolutionUnit>			m_EvolutionUnits		= new System.Collections.Generic.List<EvolutionUnit>();
	System.Collections.Generic.List<EvolutionUnit>			m_EvolutionBillets		= new System.Collections.Generic.List<EvolutionUnit>();
	System.Collections.Generic.List<EvolutionMaterialListItem> m_EvolutionMaterialItemIDs	= new System.Collections.Generic.List<EvolutionMaterialListItem>();
	System.Collections.Generic.List<UnitCollection>			m_UnitCollectionIDs	= new System.Collections.Generic.List<UnitCollection>();
	System.Collections.Generic.List<PartySkillData>			m_PartySkills			= new System.Collections.Generic.List<PartySkillData>();
	System.Collections.Generic.List<GachaResultListItem>	m_PickupGachaItemIDs	= new System.Collections.Generic.List<GachaResultListItem>();
	System.Collections.Generic.List<ExchangeShopList>		m_ExchangeItems			= new System.Collections.Generic.List<ExchangeShopList>();
	System.Collections.Generic.List<NoticeBoardMessage>		m_ElectricNoticeMessages= new System.Collections.Generic.List<NoticeBoardMessage>();
	System.Collections.Generic.List<BannerList>				m_BannerList			= new System.Collections.Generic.List<BannerList>();

	/// <summary>
	/// One selection state per list. SelectionClearSelectsAll resets only the unit, billet, weapon
	/// and cloth selections.
	/// </summary>
	SelectionList						m_SelectionUnits			= new SelectionList();
	SelectionList						m_SelectionPickupUnits		= new SelectionList();
	SelectionList						m_SelectionBillets			= new SelectionList();
	SelectionList						m_SelectionFriends			= new SelectionList();
	SelectionList						m_SelectionFriendlyForces	= new SelectionList();
	SelectionList						m_SelectionWeapons			= new SelectionList();
	SelectionList						m_SelectionCloths			= new SelectionList();
	SelectionList						m_SelectionPickupEquips		= new SelectionList();
	SelectionList						m_SelectionPresents			= new SelectionList();
	SelectionList						m_SelectionItems			= new SelectionList();

	/// <summary>
	/// These getters return the live lists. Several Init methods assign a new list or the caller's
	/// list to the field, so a reference read here earlier may no longer be the one in use.
	/// </summary>
	public System.Collections.Generic.List<long> UnitIDs { get { return m_UnitIDs; } }
	public System.Collections.Generic.List<long> BilletIDs { get { return m_BilletIDs; } }
	public System.Collections.Generic.List<long> FriendIDs { get { return m_FriendIDs; } }
	public System.Collections.Generic.List<long> ItemIDs { get { return m_ItemIDs; } }
	public System.Collections.Generic.List<long> WeaponIDs { get { return m_WeaponIDs; } }
	public System.Collections.Generic.List<long> ClothIDs { get { return m_ClothIDs; } }
	public System.Collections.Generic.List<long> PresentIDs { get { return m_PresentIDs; } }
	public System.Collections.Generic.List<long> PickupUnitIDs { get { return m_PickupUnitIDs; } }
	public System.Collections.Generic.List<Friend> PickupFriendIDs { get { return m_PickupFriendIDs; } }
	public System.Collections.Generic.List<MatchingBattleList> MatchingBattleOpponents { get { return m_MatchingBattleOpponents; } }
	public  System.Collections.Generic.List<CaptureStage> CaptureBattleStages{ get{return m_CaptureStages;} }
	public EventBattleInfo EventBattleInfo { get { return m_EventBattleInfo; } }
	public EventRewardData EventReward { get { return m_EventReward; } }
	public System.Collections.Generic.List<MatchingBattleList> EventBattleOpponents { get { return m_EventBattleOpponents; } }
	public BattleStatus DailyBattleStatus { get { return _DailyBattleStatus; } }
	public BattleStatus WeeklyBattleStatus { get { return _WeeklyBattleStatus; } }
	public System.Collections.Generic.List<Bbs> PickupFriendBBS { get { return m_PickupFriendBBS.list; } }
	public System.Collections.Generic.List<FriendQuest> PickupFriendlyForces { get { return m_PickupFriendlyForces; } }
	public System.Collections.Generic.List<EquipmentListItem> PickupEquipmentItems { get { return m_PickupEquipIDs; } }
	public System.Collections.Generic.List<EnhanceMaterialListItem> EnhanceMaterialItems { get { return m_EnhanceMaterialListItems; } }
	public System.Collections.Generic.List<EvolutionUnit> EvolutionUnits { get { return m_EvolutionUnits; } }
	public System.Collections.Generic.List<EvolutionUnit> EvolutionBillets { get { return m_EvolutionBillets; } }
	public System.Collections.Generic.List<EvolutionMaterialListItem> EvolutionMaterialItems { get { return m_EvolutionMaterialItemIDs; } }
	public System.Collections.Generic.List<UnitCollection> UnitCollectionIDs { get { return m_UnitCollectionIDs; } }
	public System.Collections.Generic.List<PartySkillData> PartySkills { get { return m_PartySkills; } }
	public System.Collections.Generic.List<GachaResultListItem> PickupGachaResults { get { return m_PickupGachaItemIDs; } }
	public System.Collections.Generic.List<ExchangeShopList> ExchangeItems { get { return m_ExchangeItems; } }
	public System.Collections.Generic.List<NoticeBoardMessage> ElectricNoticeMessages { get { return m_ElectricNoticeMessages; } }
	public System.Collections.Generic.List<BannerList> BannerList { get { return m_BannerList; } }

	/// <summary>
	/// Filled by SyncWorldData, which Start calls, and m_NormalWorlds is refilled by
	/// InitNormalWorldList. The Search methods read Length, so they need one of these to have run
	/// first.
	/// </summary>
	WorldItem[] m_NormalWorlds;
	WorldItem[] m_SpecialWorlds;
	WorldItem[] m_EventWorlds;
	WorldItem[] m_FriendWorlds;
	public WorldItem[] NormalWorlds { get { return m_NormalWorlds; } }
	/// <summary>
	/// Linear scan by master ID. It returns the array position of the first match, or -1 when no
	/// world in the array has that ID.
	/// </summary>
	public int SearchNormalWorld (int world_mst_id)
	{
		for (int i = 0; i < m_NormalWorlds.Length; i++) {
			if (m_NormalWorlds [i].mst_id == world_mst_id) {
				return i;
			}
		}
		return -1;
	}
	public WorldItem[] SpecialWorlds { get { return m_SpecialWorlds; } }
	/// <summary>
	/// Same scan as SearchNormalWorld, over the special-mission worlds.
	/// </summary>
	public int SearchSpecialWorld (int world_mst_id)
	{
		for (int i = 0; i < m_SpecialWorlds.Length; i++) {
			if (m_SpecialWorlds [i].mst_id == world_mst_id) {
				return i;
			}
		}
		return -1;
	}
	public WorldItem[] EventWorlds { get { return m_EventWorlds; } }
	/// <summary>
	/// Same scan, over the event, versus-event and capture-battle worlds.
	/// </summary>
	public int SearchEventWorld (int world_mst_id)
	{
		for (int i = 0; i < m_EventWorlds.Length; i++) {
			if (m_EventWorlds [i].mst_id == world_mst_id) {
				return i;
			}
		}
		return -1;
	}
	public WorldItem[] FriendWorlds { get { return m_FriendWorlds; } }
	/// <summary>
	/// Same scan, over the friend-battle and matching-battle worlds.
	/// </summary>
	public int SearchFriendWorld (int world_mst_id)
	{
		for (int i = 0; i < m_FriendWorlds.Length; i++) {
			if (m_FriendWorlds [i].mst_id == world_mst_id) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Plain current-selection values; unlike the focus properties, their setters raise no events.
	/// </summary>
	int m_SelectEvent;
	long m_SelectRaid;
	int m_SelectWorld;
	int m_SelectStage;
	long m_SelectTarget;
	int m_SelectContentID;
	int m_SelectParty;
	int m_SelectDifficulty;

	long[] m_StartersUnitIDs;
	long[] m_StartersFriendIDs;

	public int SelectEvent { get { return m_SelectEvent; } set { m_SelectEvent = value; } }
	public long SelectRaid { get { return m_SelectRaid; } set { m_SelectRaid = value; } }
	public int SelectWorld { get { return m_SelectWorld; } set { m_SelectWorld = value; } }
	public int SelectStage { get { return m_SelectStage; } set { m_SelectStage = value; } }
	public long SelectTarget { get { return m_SelectTarget; } set { m_SelectTarget = value; } }
	public int SelectContentID { get { return m_SelectContentID; } set { m_SelectContentID = value; } }
	public int SelectParty { get { return m_SelectParty; } set { m_SelectParty = value; } }
	public int SelectDifficulty { get { return m_SelectDifficulty; } set { m_SelectDifficulty = value; } }
	public long[] StartersUnitIDs { get { return m_StartersUnitIDs; } set { m_StartersUnitIDs = value; } }
	public long[] StartersFriendIDs { get { return m_StartersFriendIDs; } set { m_StartersFriendIDs = value; } }
	public SelectionList SelectionUnits { get { return m_SelectionUnits; } }
	public SelectionList SelectionPickupUnits { get { return m_SelectionPickupUnits; } }
	public SelectionList SelectionBillets { get { return m_SelectionBillets; } }
	public SelectionList SelectionFriends { get { return m_SelectionFriends; } }
	public SelectionList SelectionFriendlyForces { get { return m_SelectionFriendlyForces; } }
	public SelectionList SelectionWeapons { get { return m_SelectionWeapons; } }
	public SelectionList SelectionCloths { get { return m_SelectionCloths; } }
	public SelectionList SelectionPickupEquips { get { return m_SelectionPickupEquips; } }
	public SelectionList SelectionItems { get { return m_SelectionItems; } }
	public SelectionList SelectionPresents { get { return m_SelectionPresents; } }
	
	/// <summary>
	/// Only four of the ten selection lists are reset here; pickup, friend, friendly-force,
	/// pickup-equip, item and present selections keep their state.
	/// </summary>
	public void SelectionClearSelectsAll ()
	{
		SelectionUnits.ClearSelects();
		SelectionBillets.ClearSelects();
		SelectionWeapons.ClearSelects();
		SelectionCloths.ClearSelects();
	}

	public enum CompositionSelectType
	{
		Enhance,
		LimitBreak,
		Evolution,
	};
	CompositionSelectType _CompositionSelect;
	public CompositionSelectType CompositionSelect
	{
		set{ 
			_CompositionSelect = value;
		}
		get
		{
			return _CompositionSelect;
		}
	}

	bool m_EquipEditStart = false;
	public bool EquipEditStart { get { return m_EquipEditStart; } set { m_EquipEditStart = value; } }

	/// <summary>
	/// Replaced as a whole by InitEquipmentList and by the weapon, upper, downer and head Init
	/// methods below.
	/// </summary>
	EquipmentListItem[] m_EquipmentListItems;
	public EquipmentListItem[] EquipmentListItems { get { return m_EquipmentListItems; } }

	/// <summary>
	/// The team key is unit count plus friend count shifted left by 8, so 3 units and 1 friend give
	/// 3 + 256 = 259. Stage history maps a world ID to a stage ID, and world history maps a world
	/// ID to a cleared flag.
	/// </summary>
	System.Collections.Generic.Dictionary<int, TeamHistory>	m_TeamHistoris = new System.Collections.Generic.Dictionary<int, TeamHistory>();
	System.Collections.Generic.Dictionary<int, int> m_StageHistoris = new System.Collections.Generic.Dictionary<int, int>();
	System.Collections.Generic.Dictionary<int, bool> m_WorldHistoris = new System.Collections.Generic.Dictionary<int, bool>();
	public System.Collections.Generic.Dictionary<int, TeamHistory> TeamHistoris { get { return m_TeamHistoris; } }
	public System.Collections.Generic.Dictionary<int, int> StageHistoris { get { return m_StageHistoris; } }
	public System.Collections.Generic.Dictionary<int, bool> WorldHistoris { get { return m_WorldHistoris; } }

	/// <summary>
	/// Loaded from the "LastNormalWorld" key with a default of 0, and written by
	/// PushLocalLastNormalWorld.
	/// </summary>
	int m_LocalLastNormalWorld = 0;
	public int LocalLastNormalWorld { get { return m_LocalLastNormalWorld; } }
	
	long m_FocusUnitID = 0;
	/// <summary>
	/// The setter decides whether to notify before it assigns, then assigns, then invokes the
	/// handler, so handlers read the new value. It does not notify when the value is unchanged (by
	/// !=) or when nobody is subscribed. The focus setters below follow the same pattern.
	/// </summary>
	public long FocusUnitID { get { return m_FocusUnitID; } set { var call = ((m_FocusUnitID != value) && OnForcusUnitUpdated != null); m_FocusUnitID = value; if (call) OnForcusUnitUpdated(); } }
	long m_ForcusMasterUnitID = 0;
	public long ForcusMasterUnitID { get { return m_ForcusMasterUnitID; } set { var call = ((m_ForcusMasterUnitID != value) && OnForcusMasterUnitUpdated != null); m_ForcusMasterUnitID = value; if (call) OnForcusMasterUnitUpdated(); } }

	Profile m_ForcusProfile = null;
	public Profile ForcusProfile { get { return m_ForcusProfile; } set { var call = ((m_ForcusProfile != value) && OnForcusProfileUpdated != null); m_ForcusProfile = value; if (call) OnForcusProfileUpdated(); } }

	long m_ForcusWeaponID = 0;
	public long ForcusWeaponID { get { return m_ForcusWeaponID; } set { var call = ((m_ForcusWeaponID != value) && OnForcusWeaponUpdated != null); m_ForcusWeaponID = value; if (call) OnForcusWeaponUpdated(); } }
	long m_ForcusClothID = 0;
	public long ForcusClothID { get { return m_ForcusClothID; } set { var call = ((m_ForcusClothID != value) && OnForcusClothUpdated != null); m_ForcusClothID = value; if (call) OnForcusClothUpdated(); } }
	long m_ForcusPresentID = 0;
	public long ForcusPresentID { get { return m_ForcusPresentID; } set { var call = ((m_ForcusPresentID != value) && OnForcusPresentUpdated != null); m_ForcusPresentID = value; if (call) OnForcusPresentUpdated(); } }
	WorldItem m_ForcusWorld = null;
	public WorldItem ForcusWorld { get { return m_ForcusWorld; } set { var call = ((m_ForcusWorld != value) && OnForcusWorldUpdated != null); m_ForcusWorld = value; if (call) OnForcusWorldUpdated(); } }

	TroopsMainListMode m_TroopsUnitSelect = TroopsMainListMode.Unit;
	public TroopsMainListMode TroopsUnitSelect { get { return m_TroopsUnitSelect; } set { var call = ((m_TroopsUnitSelect != value) && OnTroopsUnitSelectUpdated != null); m_TroopsUnitSelect = value; if (call) OnTroopsUnitSelectUpdated(); } }
	TroopsEnhanceListMode m_TroopsEnhanceSelect = TroopsEnhanceListMode.Unit;
	/// <summary>
	/// Unlike TroopsUnitSelect, this setter raises no event.
	/// </summary>
	public TroopsEnhanceListMode TroopsEnhanceSelect { get { return m_TroopsEnhanceSelect; } set { m_TroopsEnhanceSelect = value; } }

	long m_BaseUnitID = 0;
	public long BaseUnitID { get { return m_BaseUnitID; } set { var call = ((m_BaseUnitID != value) && OnBaseUnitUpdated != null); m_BaseUnitID = value; if (call) OnBaseUnitUpdated(); } }

	bool m_SimpleViewPage = false;
	public bool SimpleViewPage { get { return m_SimpleViewPage; } set { m_SimpleViewPage = value; } }

	int m_ContentViewMode = 0;
	public int ContentViewMode { get { return m_ContentViewMode; } set { m_ContentViewMode = value; } }

	int m_UnitDetailViewMode = 0;
	public int UnitDetailViewMode { get { return m_UnitDetailViewMode; } set { m_UnitDetailViewMode = value; } }

	int m_RankingViewMode = 0;
	public int RankingViewMode { get { return m_RankingViewMode; } set { m_RankingViewMode = value; } }
				
	string m_GachaIconURL = string.Empty;
	public string GachaIconURL { get { return m_GachaIconURL; } set { m_GachaIconURL = value; } }

	WinMoniker _PrevMoniker = new WinMoniker();
	/// <summary>
	/// The setter hands the value to Set on the held instance instead of replacing the field, so
	/// the getter keeps returning the same WinMoniker object.
	/// </summary>
	public WinMoniker PrevMoniker { get { return _PrevMoniker; } set { _PrevMoniker.Set(value); } }
	
	WinMoniker _PrevSubMoniker = new WinMoniker();
	public WinMoniker PrevSubMoniker { get { return _PrevSubMoniker; } set { _PrevSubMoniker.Set(value); } }
	
	/// <summary>
	/// Starts as SELECT_ALL, so every filter bit is on except SELECT_UNITUNLIMIT.
	/// </summary>
	LISTOPTION m_ListOption = LISTOPTION.SELECT_ALL;

	public System.Collections.Generic.List<QuestFriendSelect> _NowSelectFriendQuest = new System.Collections.Generic.List<QuestFriendSelect>();

	/// <summary>
	/// Both flags default to true and change only through SetAutoEquimentData.
	/// </summary>
	bool _GenderSelect = true;
	
	bool _EquipTargetNoEquipOnly = true;

	public struct QuestFriendSelect
	{
		public FriendQuest FriendQuestData;
		public int IconIndex;
	}

	/// <summary>
	/// True when any bit of flag is set. With the default 0x7F, ListOptionInclude(SELECT_UNIT_ALL)
	/// is true because 0x7F &amp; 0x170 = 0x70.
	/// </summary>
	public bool ListOptionInclude (LISTOPTION flag)
	{
		return (0 != (m_ListOption & flag));
	}

	/// <summary>
	/// True only when every bit of flag is set. With the default 0x7F,
	/// ListOptionEqual(SELECT_UNIT_ALL) is false because 0x70 differs from 0x170.
	/// </summary>
	public bool ListOptionEqual (LISTOPTION flag)
	{
		return (flag == (m_ListOption & flag));
	}

	/// <summary>
	/// ORs the bits in and raises OnListOptionUpdated only if the combined value actually changed,
	/// so enabling bits that are already set stays silent.
	/// </summary>
	public void ListOptionEnable (LISTOPTION flag)
	{
		LISTOPTION prev = m_ListOption;

		m_ListOption = m_ListOption | flag;

		if (prev != m_ListOption) {
			if (OnListOptionUpdated != null) {
				OnListOptionUpdated ();
			}
		}
	}
	
	/// <summary>
	/// Clears the bits with AND NOT and, as in ListOptionEnable, raises the event only when
	/// something was really cleared.
	/// </summary>
	public void ListOptionDisable (LISTOPTION flag)
	{
		LISTOPTION prev = m_ListOption;

		m_ListOption = m_ListOption & ~flag;

		if (prev != m_ListOption) {
			if (OnListOptionUpdated != null) {
				OnListOptionUpdated ();
			}
		}
	}

	public string _FriendCode = string.Empty;

	/// <summary>
	/// Five slots, all zero until a caller writes them; the setter can replace the array with one
	/// of any length.
	/// </summary>
	long[] m_WorkUnitID = new long[5];
	public long[] WorkUnitIDs { get { return m_WorkUnitID; } set { m_WorkUnitID = value; } }

	/// <summary>
	/// Static, so it removes the stored keys but leaves any live instance's in-memory histories as
	/// they are; the next SavePlayerPrefs writes those back. The 6 by 6 loop covers the same 36
	/// TeamHistory keys that SavePlayerPrefs writes.
	/// </summary>
	public static void DeleteAllPlayerPrefs ()
	{
		PlayerPrefs.DeleteKey ("LastNormalWorld");
		PlayerPrefs.DeleteKey ("AvatarHistory");
		PlayerPrefs.DeleteKey ("ItemHistory");
		PlayerPrefs.DeleteKey ("StageHistory");
		PlayerPrefs.DeleteKey ("UnitHistory");
		PlayerPrefs.DeleteKey ("UnitList");
		PlayerPrefs.DeleteKey ("WeaponHistory");
		PlayerPrefs.DeleteKey ("WorldHistory");
		PlayerPrefs.DeleteKey ("login_bonus_lastupdate");
		PlayerPrefs.DeleteKey ("notice_board_lastupdate");
		PlayerPrefs.DeleteKey ("update_mission_cleared_at");
		PlayerPrefs.DeleteKey ("update_mission_cleared_at_eff");
		PlayerPrefs.DeleteKey ("update_news_at");
		for (int i = 0; i <= 5; i++) {
			for (int j = 0; j <= 5; j++) {
				PlayerPrefs.DeleteKey("TeamHistory(" + i + "," + j + ")");
			}
		}
		PlayerPrefs.Save ();
	}


	/// <summary>
	/// Kept sorted ascending so the Push and Find methods can use BinarySearch; LoadPlayerPrefs
	/// sorts after loading, and Push inserts at the insertion point.
	/// </summary>
	System.Collections.Generic.List<int>	m_LocalUnitHistoris		= new System.Collections.Generic.List<int> ();
	System.Collections.Generic.List<int>	m_LocalAvatarHistoris	= new System.Collections.Generic.List<int> ();
	System.Collections.Generic.List<int>	m_LocalWeaponHistoris	= new System.Collections.Generic.List<int> ();
	System.Collections.Generic.List<int>	m_LocalItemHistoris		= new System.Collections.Generic.List<int> ();

	/// <summary>
	/// Flattens the dictionary into one JSON array of alternating key and value, in the
	/// dictionary's enumeration order, so {3:12, 5:7} becomes [3,12,5,7]. LoadPlayerPrefs reads it
	/// back in pairs.
	/// </summary>
	public static string SerializeStageHistory (System.Collections.Generic.Dictionary<int, int> stageHistoris)
	{
		StringBuilder sb = new StringBuilder ();
		JsonWriter w = new JsonWriter (sb);

		w.WriteArrayStart ();

		foreach (int key in stageHistoris.Keys) {
			w.Write (key);
			w.Write (stageHistoris [key]);
		}
		
		w.WriteArrayEnd ();

		return sb.ToString ();
	}
	
	/// <summary>
	/// Same pair layout as the stage history, with the bool stored as 1 for true and 0 for false.
	/// </summary>
	public static string SerializeWorldHistory (System.Collections.Generic.Dictionary<int, bool> worldHistoris)
	{
		StringBuilder sb = new StringBuilder ();
		JsonWriter w = new JsonWriter (sb);
		
		w.WriteArrayStart ();
		
		foreach (int key in worldHistoris.Keys) {
			w.Write (key);
			w.Write (!worldHistoris [key] ? 0 : 1);
		}
		
		w.WriteArrayEnd ();
		
		return sb.ToString ();
	}
	

	/// <summary>
	/// Writes the list as a plain JSON array of ints in list order.
	/// </summary>
	private static string SerializeIntList (System.Collections.Generic.List<int> lists)
	{
		StringBuilder sb = new StringBuilder ();
		JsonWriter w = new JsonWriter (sb);

		w.WriteArrayStart ();

		for (int i = 0; i < lists.Count; i ++) {
			w.Write (lists [i]);
		}

		w.WriteArrayEnd ();

		return sb.ToString ();
	}
	public static string SerializeUnitHistory (System.Collections.Generic.List<int> unitHistoris)
	{
		return SerializeIntList (unitHistoris);
	}
	public static string SerializeAvatarHistory (System.Collections.Generic.List<int> avatarHistoris)
	{
		return SerializeIntList (avatarHistoris);
	}
	public static string SerializeWeaponHistory (System.Collections.Generic.List<int> weaponHistoris)
	{
		return SerializeIntList (weaponHistoris);
	}
	public static string SerializeItemHistory (System.Collections.Generic.List<int> itemHistoris)
	{
		return SerializeIntList (itemHistoris);
	}

	/// <summary>
	/// Rewrites every history key on each call. For each team shape of 0–5 units and 0–5 friends,
	/// the key is computed as i + (j &lt;&lt; 8); shapes with a history are serialized through
	/// WriteObject, and the rest have their stored key deleted. Team shapes with more than five
	/// units or friends are never stored.
	/// </summary>
	private void SavePlayerPrefs ()
	{
		for (int i = 0; i <= 5; i++) {
			for (int j = 0; j <= 5; j++) {
				string key = "TeamHistory(" + i + "," + j + ")";
				int index = i + (j << 8);
				if (m_TeamHistoris.ContainsKey (index)) {
					StringBuilder sb = new StringBuilder ();
					JsonWriter w = new JsonWriter (sb);
					m_TeamHistoris [index].WriteObject (w, i, j);
					PlayerPrefs.SetString (key, sb.ToString ());
				} else {
					PlayerPrefs.DeleteKey (key);
				}
			}
		}
		PlayerPrefs.SetString ("StageHistory", SerializeStageHistory (m_StageHistoris));
		PlayerPrefs.SetString ("WorldHistory", SerializeWorldHistory (m_WorldHistoris));
		PlayerPrefs.SetString ("UnitHistory", SerializeUnitHistory (m_LocalUnitHistoris));
		PlayerPrefs.SetString ("AvatarHistory", SerializeAvatarHistory (m_LocalAvatarHistoris));
		PlayerPrefs.SetString ("WeaponHistory", SerializeWeaponHistory (m_LocalWeaponHistoris));
		PlayerPrefs.SetString ("ItemHistory", SerializeItemHistory (m_LocalItemHistoris));
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Clears only the in-memory lists; PlayerPrefs keeps the old arrays until the next
	/// SavePlayerPrefs writes empty ones.
	/// </summary>
	public void RecordHistoriesClear ()
	{
		m_LocalUnitHistoris.Clear ();
		m_LocalAvatarHistoris.Clear ();
		m_LocalWeaponHistoris.Clear ();
		m_LocalItemHistoris.Clear ();
	}

	/// <summary>
	/// Clears everything first, so what is in memory afterwards reflects only what is stored. Each
	/// key is parsed inside its own try block, so a corrupt entry is logged and skipped without
	/// blocking the others.
	/// </summary>
	private void LoadPlayerPrefs ()
	{
		m_TeamHistoris.Clear ();
		m_StageHistoris.Clear ();
		m_WorldHistoris.Clear ();
		
		RecordHistoriesClear ();

		for (int i = 0; i <= 5; i++) {
			for (int j = 0; j <= 5; j++) {
				string key = "TeamHistory(" + i + "," + j + ")";
				if (PlayerPrefs.HasKey (key)) {
					try {
						TeamHistory teamHistory = JsonMapper.ToObject<TeamHistory> (PlayerPrefs.GetString (key));
						// Forces every record's lists to match the key's shape, truncating or
						// padding with 0. For key (3,1), units [a,b,c,d] become [a,b,c] and
						// friends [] become [0]; PushTeamHistory relies on these lengths when it
						// compares records.
						for (int k = 0; k < teamHistory.records.Count; ++k) {
							if (i < teamHistory.records [k].units.Count) {
								teamHistory.records [k].units.RemoveRange (i, teamHistory.records [k].units.Count - i);
							}
							for (int l = teamHistory.records [k].units.Count; l < i; ++l) {
								teamHistory.records [k].units.Add (0);
							}
							if (j < teamHistory.records [k].friends.Count) {
								teamHistory.records [k].friends.RemoveRange (j, teamHistory.records [k].friends.Count - j);
							}
							for (int l = teamHistory.records [k].friends.Count; l < j; ++l) {
								teamHistory.records [k].friends.Add (0);
							}
						}
						// Same key formula as SetTeamHistory and PushTeamHistory, so loaded
						// histories line up with later pushes.
						m_TeamHistoris.Add (i + (j << 8), teamHistory);
					} catch (System.Exception ex) {
						Debug.Log ("ExceptionTrap: " + ex);
					}
				}
			}
		}
		if (PlayerPrefs.HasKey ("StageHistory")) {
			try {
				int[] stageHistory = JsonMapper.ToObject<int[]> (PlayerPrefs.GetString ("StageHistory"));
				// Reads key/value pairs and ignores a trailing odd element. A duplicate key makes
				// Add throw; the catch logs it and keeps the pairs added before it.
				for (int i = 0; i + 1 < stageHistory.Length; i += 2) {
					m_StageHistoris.Add (stageHistory [i], stageHistory [i + 1]);
				}
			} catch (System.Exception ex) {
				Debug.Log ("ExceptionTrap: " + ex);
			}
		}
		if (PlayerPrefs.HasKey ("WorldHistory")) {
			try {
				int[] worldHistory = JsonMapper.ToObject<int[]> (PlayerPrefs.GetString ("WorldHistory"));
				for (int i = 0; i + 1 < worldHistory.Length; i += 2) {
					m_WorldHistoris.Add (worldHistory [i], (worldHistory [i + 1] != 0));
				}
			} catch (System.Exception ex) {
				Debug.Log ("ExceptionTrap: " + ex);
			}
		}
		if (PlayerPrefs.HasKey ("UnitHistory")) {
			try {
				// Sorting after AddRange restores the ascending order that BinarySearch in the
				// Push and Find methods depends on.
				m_LocalUnitHistoris.AddRange (JsonMapper.ToObject<int[]> (PlayerPrefs.GetString ("UnitHistory")));
				m_LocalUnitHistoris.Sort ();
			} catch (System.Exception ex) {
				Debug.Log ("ExceptionTrap: " + ex);
			}
		}
		if (PlayerPrefs.HasKey ("AvatarHistory")) {
			try {
				m_LocalAvatarHistoris.AddRange (JsonMapper.ToObject<int[]> (PlayerPrefs.GetString ("AvatarHistory")));
				m_LocalAvatarHistoris.Sort ();
			} catch (System.Exception ex) {
				Debug.Log ("ExceptionTrap: " + ex);
			}
		}
		if (PlayerPrefs.HasKey ("WeaponHistory")) {
			try {
				m_LocalWeaponHistoris.AddRange (JsonMapper.ToObject<int[]> (PlayerPrefs.GetString ("WeaponHistory")));
				m_LocalWeaponHistoris.Sort ();
			} catch (System.Exception ex) {
				Debug.Log ("ExceptionTrap: " + ex);
			}
		}
		if (PlayerPrefs.HasKey ("ItemHistory")) {
			try {
				m_LocalItemHistoris.AddRange (JsonMapper.ToObject<int[]> (PlayerPrefs.GetString ("ItemHistory")));
				m_LocalItemHistoris.Sort ();
			} catch (System.Exception ex) {
				Debug.Log ("ExceptionTrap: " + ex);
			}
		}
		m_LocalLastNormalWorld = PlayerPrefs.GetInt ("LastNormalWorld", 0);
	}

	/// <summary>
	/// The order matters. SyncPlayerData pushes histories, and each new entry triggers a
	/// SavePlayerPrefs that rewrites every key, so the stored histories have to be loaded first or
	/// they would be overwritten with only the current content.
	/// </summary>
	void Start ()
	{
		JsonRpc.InitJson ();
		SyncWorldData ();
		LoadPlayerPrefs ();
		// When the tutorial flag "SaveFlag0" is 1, team histories are seeded around the first
		// non-Fairy unit the player owns.
		if (TutorialController.GetTutorialFlag ("SaveFlag0") == 1) {
			System.Collections.Generic.List<long> units = new System.Collections.Generic.List<long> (), friends = new System.Collections.Generic.List<long> ();
			// The break keeps only the first non-Fairy unit found; if there is none, units starts
			// empty.
			foreach (Unit unit in Player.units) {
				MstUnit.Param mstUnit = MstUnit.instance.Search (unit.mst_id);
				if(mstUnit.type != UnitType.Fairy){
					units.Add (unit.id);
					break;
				}
			}
			// Pushes every shape whose unit and friend counts total at most 5, with zeros as empty
			// slots. Starting from [u]: (1 unit, 0–4 friends), then (2, 0–3), and so on up to (5,
			// 0). Each push saves all prefs.
			while (units.Count <= 5) {
				friends.Clear ();
				while (units.Count + friends.Count <= 5) {
					PushTeamHistory (units.ToArray (), friends.ToArray ());
					friends.Add (0);
				}
				units.Add (0);
			}
		}
		SyncPlayerData ();
	}

	/// <summary>
	/// Rebuilds the four world arrays from the master world list in master order. EventWorld,
	/// VersusEvent and CaptureBattle share the event bucket, FriendBattle and MatchingBattle share
	/// the friend bucket, and any other type goes into none of them.
	/// </summary>
	public void SyncWorldData ()
	{
		System.Collections.Generic.List<WorldItem> lstNormal = new System.Collections.Generic.List<WorldItem> ();
		System.Collections.Generic.List<WorldItem> lstSpecial = new System.Collections.Generic.List<WorldItem> ();
		System.Collections.Generic.List<WorldItem> lstEvent = new System.Collections.Generic.List<WorldItem> ();
		System.Collections.Generic.List<WorldItem> lstFriend = new System.Collections.Generic.List<WorldItem> ();
		MstWorld.Param mst;
		foreach (var mst_it in MstWorld.instance.list) {
			mst = mst_it;
			WorldItem item = new WorldItem ();
			item.mst_id = mst.id;
			item.name = mst.name;
			item.worldType = mst.worldType;
			item.backgroundModel = mst.backgroundModel;
			item.bgmId = mst.bgmId;
			if (item.worldType == WorldType.NormalWorld) {
				lstNormal.Add (item);
			} else if (item.worldType == WorldType.SpecialMission) {
				lstSpecial.Add (item);
			} else if (item.worldType == WorldType.EventWorld || item.worldType == WorldType.VersusEvent || item.worldType == WorldType.CaptureBattle) {
				lstEvent.Add (item);
			} else if (item.worldType == WorldType.FriendBattle || item.worldType == WorldType.MatchingBattle) {
				lstFriend.Add (item);
			}
		}
		m_NormalWorlds = lstNormal.ToArray ();
		m_SpecialWorlds = lstSpecial.ToArray ();
		m_EventWorlds = lstEvent.ToArray ();
		m_FriendWorlds = lstFriend.ToArray ();
	}

	/// <summary>
	/// Rebuilds the unit/billet, friend, item, weapon and cloth lists from Player with no filters,
	/// then records every owned master ID in the local histories.
	/// </summary>
	public void SyncPlayerData ()
	{
		InitUnitAndBilletList ();
		InitFriendList ();
		InitItemList (null);

		m_WeaponIDs.Clear ();
		for (int i = 0; i < Player.equipments.weapons.Length; i++) {
			m_WeaponIDs.Add (Player.equipments.weapons [i].id);
		}

		m_ClothIDs.Clear ();
		for (int i = 0; i < Player.equipments.cloths.Length; i++) {
			m_ClothIDs.Add (Player.equipments.cloths [i].id);
		}

		UpdateUnitAvatarItemHistory ();
	}

	/// <summary>
	/// Keeps a normal world only when offline, or when some player quest's stage belongs to it.
	/// Because the array is replaced, indexes returned earlier by SearchNormalWorld may now point
	/// elsewhere.
	/// </summary>
	public void InitNormalWorldList ()
	{
		System.Collections.Generic.List<WorldItem> lst = new System.Collections.Generic.List<WorldItem> ();
		foreach (var mst_it in MstWorld.instance.list) {
			MstWorld.Param mst = mst_it;
			if(mst.worldType == WorldType.NormalWorld){
				Quest quest = System.Array.Find (
					Player.quests,
					delegate(Quest it) {
						MstStage.Param mstStage = MstStage.instance.Search (it.mst_id);
						return (mstStage != null) && (mstStage.worldId == mst.id);
					}
				);
				if (Player.offline || quest != null) {
					WorldItem item = new WorldItem ();
					item.mst_id = mst.id;
					item.name = mst.name;
					item.worldType = mst.worldType;
					item.backgroundModel = mst.backgroundModel;
					item.bgmId = mst.bgmId;
					lst.Add (item);
				}
			}

		}
		m_NormalWorlds  = lst.ToArray ();
	}

	/// <summary>
	/// Uses the given array as is. Otherwise it builds one slot per weapon and then per cloth, so 2
	/// weapons and 3 cloths give 5 items: slots 0–1 carry weaponID and slots 2–4 carry clothID.
	/// </summary>
	public void InitEquipmentList (EquipmentListItem[] equipmentListItems = null)
	{
		if (equipmentListItems != null) {
			m_EquipmentListItems = equipmentListItems;
		} else {

			m_EquipmentListItems = new EquipmentListItem[m_WeaponIDs.Count + m_ClothIDs.Count];

			int cnt = 0;
			for (int k = 0; k < m_WeaponIDs.Count; k++)
			{
				m_EquipmentListItems[cnt] = new EquipmentListItem();
				m_EquipmentListItems[cnt].weaponID = m_WeaponIDs[k];
				cnt++;
			}
			for (int k = 0; k < m_ClothIDs.Count; k++)
			{
				m_EquipmentListItems[cnt] = new EquipmentListItem();
				m_EquipmentListItems[cnt].clothID = m_ClothIDs[k];
				cnt++;
			}
		}
	}

	public void InitFriendList ()
	{
		m_FriendIDs.Clear ();

		foreach (Friend friend in Player.friends) {
			m_FriendIDs.Add (friend.id);
		}
	}

	/// <summary>
	/// A non-null argument becomes the list itself. Otherwise a -1 entry is put at the front when
	/// the player holds no item with master ID 2, followed by each owned item's ID.
	/// </summary>
	public void InitItemList (System.Collections.Generic.List<long> itemIDs)
	{
		m_ItemIDs.Clear ();

		if (itemIDs != null) {
			m_ItemIDs = itemIDs;
		} else {
			bool exist = false;
			foreach (Itemlist item in Player.items) {
				if (item.mst_item_id == 2) {
					exist = true;
				}
			}
			if (!exist) {
				m_ItemIDs.Add (-1);
			}
			for (int k = 0; k < Player.items.Length; k++) {
				m_ItemIDs.Add (Player.items [k].id);
			}
		}
	}

	/// <summary>
	/// This and the Init methods below that take a list either clear the current list on null, or
	/// adopt the caller's list as the field without copying it.
	/// </summary>
	public void InitPresentItemList (System.Collections.Generic.List<long> presentIDs)
	{
		if (presentIDs == null) {
			m_PresentIDs.Clear ();
		} else {
			m_PresentIDs = presentIDs;
		}
	}

	public void InitPickupUnitList (System.Collections.Generic.List<long> units)
	{
		if (units == null) {
			m_PickupUnitIDs.Clear ();
		} else {
			m_PickupUnitIDs = units;
		}
	}
	public void InitPickupEquipList ( System.Collections.Generic.List<EquipmentListItem> items)
	{
		if (items == null) {
			m_PickupEquipIDs.Clear ();
		} else {
			m_PickupEquipIDs = items;
		}
	}

	/// <summary>
	/// Passing both arguments as null just clears. Otherwise both are iterated, so each must be
	/// non-null. Units come first, then equipment: a positive weaponID makes a Weapon material, and
	/// anything else makes an Avatar material from clothID.
	/// </summary>
	public void InitEnhanceMaterialList (System.Collections.Generic.List<long> units, System.Collections.Generic.List<EquipmentListItem> items)
	{
		if (units == null && items == null) {
			m_EnhanceMaterialListItems.Clear ();
		} else {
			m_EnhanceMaterialListItems.Clear ();
			foreach (long unit_id in units) {
				m_EnhanceMaterialListItems.Add (new EnhanceMaterialListItem (EnhanceMaterialType.Unit, unit_id));
			}

			foreach (EquipmentListItem item in items) {
				if (item.weaponID > 0) {
					m_EnhanceMaterialListItems.Add (new EnhanceMaterialListItem (EnhanceMaterialType.Weapon, item.weaponID));
				} else {
					m_EnhanceMaterialListItems.Add (new EnhanceMaterialListItem (EnhanceMaterialType.Avatar, item.clothID));
				}
			}
		}
	}

	/// <summary>
	/// A null array leaves both lists as they are. Only party_id equal to 1 counts as a unit here;
	/// every other value, zero included, goes to billets.
	/// </summary>
	public void InitEvolutionUnits (EvolutionUnit[] units)
	{
		if (units != null) {
			m_EvolutionUnits.Clear ();
			m_EvolutionBillets.Clear ();
			foreach (EvolutionUnit unit in units) {
				if (unit.party_id == 1) {
					m_EvolutionUnits.Add (unit);
				} else {
					m_EvolutionBillets.Add (unit);
				}
			}
		}
	}
	public void InitPickupFriendList (System.Collections.Generic.List<Friend> friends)
	{
		if (friends == null) {
			m_PickupFriendIDs.Clear ();
		} else {
			m_PickupFriendIDs = friends;
		}
	}
	/// <summary>
	/// Copies the opponent array into a new list; the two status objects are stored as passed.
	/// </summary>
	public void InitMatchingBattleList (MatchingBattleList[] matchingList, BattleStatus daily, BattleStatus weekly)
	{
		m_MatchingBattleOpponents = new System.Collections.Generic.List<MatchingBattleList> (matchingList);
		_DailyBattleStatus = daily;
		_WeeklyBattleStatus = weekly;
	}
	/// <summary>
	/// A null response leaves the opponents and the info unchanged; otherwise every info field is
	/// overwritten from the response.
	/// </summary>
	public void InitEventBattleInfo (JsonRpc.EventbattleRes res)
	{
		if (res != null) {
			m_EventBattleOpponents = new System.Collections.Generic.List<MatchingBattleList> (res.matching_list);
			m_EventBattleInfo.EventPoint = res.event_point;
			m_EventBattleInfo.EventActivePoint = res.event_active_point;
			m_EventBattleInfo.MaxEventActivePoint = res.max_event_active_point;
			m_EventBattleInfo.LastEventActivePointAt = res.last_event_active_point_at;
			m_EventBattleInfo.EventActivePointRecoverInterval = res.event_active_point_recover_interval;
			m_EventBattleInfo.EndAt = res.end_at;
			m_EventBattleInfo.KeepWin = res.keep_win;
		}
	}
	/// <summary>
	/// A null array keeps the previous stage list.
	/// </summary>
	public void InitCaptureBattleStageList(CaptureStage[] stages)
	{
		if (stages != null) {
			m_CaptureStages = new System.Collections.Generic.List<CaptureStage> (stages);
		}
	}
	public void InitPickupFriendBBS (BbsData bbsdata)
	{
		m_PickupFriendBBS = new BbsListData (bbsdata);
	}
	public void InitPickupFriendlyForces (System.Collections.Generic.List<FriendQuest> forces)
	{
		if (forces == null) {
			m_PickupFriendlyForces.Clear ();
		} else {
			m_PickupFriendlyForces = forces;
		}
	}

	/// <summary>
	/// With no argument, it takes a fresh copy of Player.unitCollections; otherwise it adopts the
	/// caller's list.
	/// </summary>
	public void InitUnitCollectionList (System.Collections.Generic.List<UnitCollection> unitCollections = null)
	{
		if (unitCollections == null) {
			m_UnitCollectionIDs = new System.Collections.Generic.List<UnitCollection> (Player.unitCollections);
		} else {
			m_UnitCollectionIDs = unitCollections;
		}
	}

	/// <summary>
	/// Always yields seven entries in a fixed order: Growth, Bargain, Leader, Capacity, Action,
	/// Fortune, Learn.
	/// </summary>
	public void InitPartySkills (JsonRpc.PartySkillRes res)
	{
		m_PartySkills.Clear ();
		m_PartySkills.Add (new PartySkillData (res.growth_level, res.growth_maxlevel, res.growth_title, res.growth_message, PartySkillType.Growth));
		m_PartySkills.Add (new PartySkillData (res.bargain_level, res.bargain_maxlevel, res.bargain_title, res.bargain_message, PartySkillType.Bargain));
		m_PartySkills.Add (new PartySkillData (res.leader_level, res.leader_maxlevel, res.leader_title, res.leader_message, PartySkillType.Leader));
		m_PartySkills.Add (new PartySkillData (res.capacity_level, res.capacity_maxlevel, res.capacity_title, res.capacity_message, PartySkillType.Capacity));
		m_PartySkills.Add (new PartySkillData (res.action_level, res.action_maxlevel, res.action_title, res.action_message, PartySkillType.Action));
		m_PartySkills.Add (new PartySkillData (res.fortune_level, res.fortune_maxlevel, res.fortune_title, res.fortune_message, PartySkillType.Fortune));
		m_PartySkills.Add (new PartySkillData (res.learn_level, res.learn_maxlevel, res.learn_title, res.learn_message, PartySkillType.Learn));
	}

	/// <summary>
	/// Gets a filtered ID list from UnitManager, then sorts each unit found by Player.SearchUnit
	/// into units (party_id not zero) or billets; IDs with no unit are dropped.
	/// </summary>
	public void InitUnitAndBilletList (long[] enableMstIDs = null, long[] excludeUnitIDs = null)
	{
		m_UnitIDs.Clear ();
		m_BilletIDs.Clear ();
		System.Collections.Generic.List<long> IDs = UnitManager.GetLimitBreakMaterialUnitIDs(enableMstIDs,excludeUnitIDs);
		foreach (long unitID in IDs) {
			Unit unit = Player.SearchUnit (unitID);
			if (unit != null) {
				if (unit.party_id != 0) {
					m_UnitIDs.Add (unit.id);
				} else {
					m_BilletIDs.Add (unit.id);
				}
			}
		}
	}

	/// <summary>
	/// Takes the ordered list from UnitListOrderManager and keeps that order. It drops units with
	/// protect above zero, IDs in excludeIDs and Fairy units; a unit with no master entry is not
	/// treated as Fairy and is kept.
	/// </summary>
	public void UnitAndBilletListSort (SortOrder _order,SortType _sortType, SortMaskUnit _mask, long[] excludeIDs = null)
	{
		m_UnitIDs.Clear ();
		m_BilletIDs.Clear ();
		System.Collections.Generic.List<Unit> result = UnitListOrderManager.CreateUnits (_mask, _order,_sortType);

		foreach (Unit unit in result) {
			MstUnit.Param mstUnit = MstUnit.instance.Search (unit.mst_id);

			if (unit.protect > 0) {
				continue;
			}

			if ((excludeIDs != null) && (0 <= System.Array.IndexOf<long> (excludeIDs, unit.id))) {
				continue;
			}
			if(mstUnit != null){
				if(mstUnit.type == UnitType.Fairy){
					continue;
				}
			}
			if (unit.party_id != 0) {
				m_UnitIDs.Add (unit.id);
			} else {
				m_BilletIDs.Add (unit.id);
			}
		}
	}

	/// <summary>
	/// Keeps the caller's order. Unlike UnitAndBilletListSort, it applies no protect filter, and it
	/// reads mstUnit.type without a null check.
	/// </summary>
	public void InitUnitSortList (Unit[] sortUnits, long[] excludeIDs = null)
	{
		m_UnitIDs.Clear ();
		m_BilletIDs.Clear ();

		foreach (Unit unit in sortUnits) {

			MstUnit.Param mstUnit = MstUnit.instance.Search (unit.mst_id);

			if ((excludeIDs != null) && (0 <= System.Array.IndexOf<long> (excludeIDs, unit.id))) {
				continue;
			}
			if(mstUnit.type == UnitType.Fairy){
				continue;
			}

			if (unit.party_id != 0) {
				m_UnitIDs.Add (unit.id);
			} else {
				m_BilletIDs.Add (unit.id);
			}
		}

	}

	/// <summary>
	/// Within each of the unit and billet lists, puts Material units ahead of Unit and Summon units
	/// while keeping their relative order, so party units [S1, M1, S2] become [M1, S1, S2]. Fairy
	/// units and any type without a case are dropped.
	/// </summary>
	public void MaterialFrontSort (Unit[] sortUnits, long[] excludeIDs = null)
	{

		m_UnitIDs.Clear ();
		m_BilletIDs.Clear ();

		System.Collections.Generic.List<long> MaterialUnitIDs = new System.Collections.Generic.List<long> ();
		System.Collections.Generic.List<long> MaterialBilletIDs = new System.Collections.Generic.List<long> ();
		System.Collections.Generic.List<long> SummonUnitIDs = new System.Collections.Generic.List<long> ();
		System.Collections.Generic.List<long> SummonBilletIDs = new System.Collections.Generic.List<long> ();
		
		foreach (Unit unit in sortUnits) {

			MstUnit.Param mstUnit = MstUnit.instance.Search (unit.mst_id);

			if ((excludeIDs != null) && (0 <= System.Array.IndexOf<long> (excludeIDs, unit.id))) {
				continue;
			}
			if (unit.party_id != 0) {
				switch (mstUnit.type) {
					case UnitType.Fairy:
					{
					} break;
					case UnitType.Material:
					{
						MaterialUnitIDs.Add (unit.id);
					} break;
					case UnitType.Unit:
					case UnitType.Summon:
					{
						SummonUnitIDs.Add (unit.id);
					} break;
				}
			} else {
				switch (mstUnit.type) {
					case UnitType.Fairy:
					{
						continue;
					}
					case UnitType.Material:
					{
						MaterialBilletIDs.Add (unit.id);
						continue;
					}
					case UnitType.Unit:
					case UnitType.Summon:
					{
						SummonBilletIDs.Add (unit.id);
					} break;
				}
			}
		}
		m_UnitIDs.AddRange (MaterialUnitIDs);
		m_UnitIDs.AddRange (SummonUnitIDs);
		m_BilletIDs.AddRange (MaterialBilletIDs);
		m_BilletIDs.AddRange (SummonBilletIDs);
		
		MaterialUnitIDs.Clear ();
		MaterialBilletIDs.Clear ();
		SummonUnitIDs.Clear ();
		SummonBilletIDs.Clear ();
	}

	/// <summary>
	/// A null or empty array keeps the previous messages instead of clearing them.
	/// </summary>
	public void InitElectricNoticeBoard (NoticeBoardMessage[] messages)
	{
		if (messages != null && messages.Length > 0) {
			m_ElectricNoticeMessages = new System.Collections.Generic.List<NoticeBoardMessage> (messages);
		}
	}

	/// <summary>
	/// Same rule as the notice board: a null or empty array leaves the current list in place.
	/// </summary>
	public void InitExchangeShopList (ExchangeShopList[] items)
	{
		if (items != null && items.Length > 0) {
			m_ExchangeItems = new System.Collections.Generic.List<ExchangeShopList> (items);
		}
	}

	public void InitBannerList (BannerList[] banner_data)
	{
		m_BannerList = new System.Collections.Generic.List<BannerList> (banner_data);
	}

	/// <summary>
	/// Includes each owned weapon, in m_WeaponIDs order, whose master weaponType matches any entry.
	/// The break adds a weapon once even if the type is listed twice, and otherEquipped starts at
	/// -1.
	/// </summary>
	public System.Collections.Generic.List<EquipmentListItem> CreateWeaponEquipmentList (WeaponType[] weaponTypes)
	{
		System.Collections.Generic.List<EquipmentListItem> list = new System.Collections.Generic.List<EquipmentListItem> ();
								
		for (int i = 0; i < m_WeaponIDs.Count; i++) {
			long weaponID = m_WeaponIDs [i];
			Weapon weapon = Player.SearchWeapon (weaponID);
			MstWeapon.Param mstWeapon = MstWeapon.instance.Search (weapon.mst_id);
			for (int j = 0; j < weaponTypes.Length; j++) {
				if (mstWeapon.weaponType == weaponTypes [j]) {
					EquipmentListItem item = new EquipmentListItem ();
					item.weaponID = weaponID;
					item.otherEquipped = -1;
					list.Add (item);
					break;
				}
			}
		}
		return list;
	}

	public System.Collections.Generic.List<EquipmentListItem> CreateWeaponEquipmentList (WeaponType weaponType)
	{
		return CreateWeaponEquipmentList (new WeaponType[] {weaponType});
	}
	
	public void InitWeaponEquipmentList (WeaponType weaponType)
	{
		m_EquipmentListItems = CreateWeaponEquipmentList (weaponType).ToArray ();
	}

	/// <summary>
	/// armorTypes and types are paired by index. A cloth is taken when its avatarType equals
	/// types[j] and both its own armor and armorTypes[j] rank above None; the two armor values are
	/// not compared with each other.
	/// </summary>
	public System.Collections.Generic.List<EquipmentListItem> CreateClothEquipmentList (ArmorType[] armorTypes, AvatarType[] types)
	{
		System.Collections.Generic.List<EquipmentListItem> list = new System.Collections.Generic.List<EquipmentListItem> ();
		
		for (int i = 0; i < m_ClothIDs.Count; i++) {
			long clothID = m_ClothIDs [i];
			Cloth cloth = Player.SearchCloth (clothID);
			MstAvatar.Param mstAvatar = MstAvatar.instance.Search (cloth.mst_id);
			for (int j = 0; j < types.Length; j++) {
				if ((mstAvatar.avatarType == types [j]) && 
				    (ArmorType.None < mstAvatar.armorType) && 
				    (ArmorType.None < armorTypes [j])) {
					EquipmentListItem item = new EquipmentListItem ();
					item.clothID = clothID;
					item.otherEquipped = -1;
					list.Add (item);
					break;
				}
			}
		}
		
		return list;
	}

	/// <summary>
	/// Upper cloths are paired with the unit's upper armor, and Whole cloths with the lower of its
	/// upper and downer armor. If either of those is None or below, the minimum is too, and
	/// whole-body cloths are left out.
	/// </summary>
	public System.Collections.Generic.List<EquipmentListItem> CreateUpperEquipmentList (long unitId)
	{
		Unit unit = Player.SearchUnit (unitId);
		MstUnit.Param mstUnit = MstUnit.instance.Search (unit.mst_id);
		return CreateClothEquipmentList (
			new ArmorType[] {
				mstUnit.upperArmor, (ArmorType)Mathf.Min ((int)mstUnit.upperArmor, (int)mstUnit.downerArmor)
			}, new AvatarType[] {
				AvatarType.Upper, AvatarType.Whole
			});
	}
	
	public void InitUpperEquipmentList (long unitId)
	{
		m_EquipmentListItems = CreateUpperEquipmentList (unitId).ToArray ();
	}
	
	/// <summary>
	/// Mirror of the upper list: Downer cloths are paired with downerArmor, and Whole cloths again
	/// with the lower of the two.
	/// </summary>
	public System.Collections.Generic.List<EquipmentListItem> CreateDownerEquipmentList (long unitId)
	{
		Unit unit = Player.SearchUnit (unitId);
		MstUnit.Param mstUnit = MstUnit.instance.Search (unit.mst_id);
		return CreateClothEquipmentList (
			new ArmorType[] {
				mstUnit.downerArmor, (ArmorType)Mathf.Min ((int)mstUnit.upperArmor, (int)mstUnit.downerArmor)
			}, new AvatarType[] {
				AvatarType.Downer, AvatarType.Whole
			});
	}

	public void InitDownerEquipmentList (long unitId)
	{
		m_EquipmentListItems = CreateDownerEquipmentList (unitId).ToArray ();
	}
	
	/// <summary>
	/// Single pair: Head cloths, allowed only when the unit's headArmor ranks above None.
	/// </summary>
	public System.Collections.Generic.List<EquipmentListItem> CreateHeadEquipmentList (long unitId)
	{
		Unit unit = Player.SearchUnit (unitId);
		MstUnit.Param mstUnit = MstUnit.instance.Search (unit.mst_id);
		return CreateClothEquipmentList (new ArmorType[] {
			mstUnit.headArmor
		}, new AvatarType[] {AvatarType.Head});
	}
					
	public void InitHeadEquipmentList (long unitId)
	{
		m_EquipmentListItems = CreateHeadEquipmentList (unitId).ToArray ();
	}
	
	/// <summary>
	/// Ignores team shapes with no history. An index outside the record range falls back to 0, and
	/// prefs are saved only when the stored index actually changes.
	/// </summary>
	public void PushTeamHistoryIndex (int teamType, int index)
	{
		print ("////////// PushTeamHistoryIndex : " + teamType + " / index : " + index);
		if (m_TeamHistoris.ContainsKey (teamType)) {
			if (index < 0 || m_TeamHistoris [teamType].records.Count <= index) {
				index = 0;
			}
			if (m_TeamHistoris [teamType].index != index) {
				m_TeamHistoris [teamType].index = index;
				SavePlayerPrefs ();
			}
		}
	}
	/// <summary>
	/// Makes sure there are at least five records, pads the first five to the given lengths with
	/// zeros, then overwrites slot index; index must name an existing record. The stored current
	/// index is left unchanged.
	/// </summary>
	public void SetTeamHistory (long[] unitIDs, long[] friendIDs, int index)
	{
		print ("***** SetTeamHistory / index : " + index);
		int teamType = unitIDs.Length + (friendIDs.Length << 8);
		if (!m_TeamHistoris.ContainsKey (teamType)) {
			m_TeamHistoris.Add (teamType, new TeamHistory ());
		}
		for (int k = m_TeamHistoris [teamType].records.Count; k < 5; k++) {
			m_TeamHistoris [teamType].records.Add (new TeamHistoryRecord ());
		}
		for (int k = 0; k < 5; k++) {
			for (int l = m_TeamHistoris [teamType].records [k].units.Count; l < unitIDs.Length; l++) {
				m_TeamHistoris [teamType].records [k].units.Add (0);
			}
			for (int l = m_TeamHistoris [teamType].records [k].friends.Count; l < friendIDs.Length; l++) {
				m_TeamHistoris [teamType].records [k].friends.Add (0);
			}
		}
		for (int k = 0; k < unitIDs.Length; k++) {
			m_TeamHistoris [teamType].records [index].units [k] = unitIDs [k];
		}
		for (int k = 0; k < friendIDs.Length; k++) {
			m_TeamHistoris [teamType].records [index].friends [k] = friendIDs [k];
		}
		SavePlayerPrefs ();
	}
	/// <summary>
	/// Keeps a most-recent-first list of at most five records. A push that matches an existing
	/// record moves it to the front: [A,B,C,D,E] plus C gives [C,A,B,D,E]. A new F drops the tail
	/// first: [F,A,B,C,D]. The current index then resets to 0.
	/// </summary>
	public void PushTeamHistory (long[] unitIDs, long[] friendIDs)
	{
		int teamType = unitIDs.Length + (friendIDs.Length << 8);
		if (!m_TeamHistoris.ContainsKey (teamType)) {
			m_TeamHistoris.Add (teamType, new TeamHistory ());
		}
		int equal_id = -1;
		for (int k = 0; k < m_TeamHistoris[teamType].records.Count && equal_id < 0; k++) {
			bool equal = true;
			// The comparison reads one entry per position in the given arrays, which relies on
			// every record under this key having the key's lengths.
			for (int l = 0; l < unitIDs.Length; l++) {
				equal &= (m_TeamHistoris [teamType].records [k].units [l] == unitIDs [l]);
			}
			for (int l = 0; l < friendIDs.Length; l++) {
				equal &= (m_TeamHistoris [teamType].records [k].friends [l] == friendIDs [l]);
			}
			if (equal) {
				equal_id = k;
			}
		}
		if (0 <= equal_id) {
			m_TeamHistoris [teamType].records.RemoveAt (equal_id);
		} else if (5 <= m_TeamHistoris [teamType].records.Count) {
			for (int k = m_TeamHistoris [teamType].records.Count - 1; 4 <= k; k--) {
				m_TeamHistoris [teamType].records.RemoveAt (k);
			}
		}
		m_TeamHistoris [teamType].records.Insert (0, new TeamHistoryRecord ());
		m_TeamHistoris [teamType].records [0].units.AddRange (unitIDs);
		m_TeamHistoris [teamType].records [0].friends.AddRange (friendIDs);
		m_TeamHistoris [teamType].index = 0;
		SavePlayerPrefs ();
	}
	/// <summary>
	/// Insert or overwrite the last stage for the world, then save everything.
	/// </summary>
	public void PushStageHistory (int worldId, int stageId)
	{
		if (m_StageHistoris.ContainsKey (worldId)) {
			m_StageHistoris [worldId] = stageId;
		} else {
			m_StageHistoris.Add (worldId, stageId);
		}
		SavePlayerPrefs ();
	}
	public void PushWorldHistory (int worldId, bool cleard)
	{
		if (m_WorldHistoris.ContainsKey (worldId)) {
			m_WorldHistoris [worldId] = cleard;
		} else {
			m_WorldHistoris.Add (worldId, cleard);
		}
		SavePlayerPrefs ();
	}

	/// <summary>
	/// Writes only the single "LastNormalWorld" key instead of going through SavePlayerPrefs.
	/// </summary>
	public void PushLocalLastNormalWorld (int worldId)
	{
		m_LocalLastNormalWorld = worldId;
		PlayerPrefs.SetInt ("LastNormalWorld", worldId);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// When the ID is missing, BinarySearch returns the complement of its insertion point: pushing
	/// 10 into [3,8,15] returns ~2, so it is inserted at 2, giving [3,8,10,15]. Saving happens only
	/// for new IDs, and duplicates are never stored.
	/// </summary>
	public void PushUnitHistory (int mst_id)
	{
		int index = m_LocalUnitHistoris.BinarySearch (mst_id);
		if (index < 0) {
			m_LocalUnitHistoris.Insert (~index, mst_id);
			SavePlayerPrefs ();
		}
	}
	public bool FindUnitHistory (int mst_id)
	{ return (0 <= m_LocalUnitHistoris.BinarySearch (mst_id)); }
	
	public void PushAvatarHistory (int mst_id)
	{
		int index = m_LocalAvatarHistoris.BinarySearch (mst_id);
		if (index < 0) {
			m_LocalAvatarHistoris.Insert (~index, mst_id);
			SavePlayerPrefs ();
		}
	}
	public bool FindAvatarHistory (int mst_id)
	{ return (0 <= m_LocalAvatarHistoris.BinarySearch (mst_id)); }
	
	public void PushWeaponHistory (int mst_id)
	{
		int index = m_LocalWeaponHistoris.BinarySearch (mst_id);
		if (index < 0) {
			m_LocalWeaponHistoris.Insert (~index, mst_id);
			SavePlayerPrefs ();
		}
	}
	public bool FindWeaponHistory (int mst_id)
	{ return (0 <= m_LocalWeaponHistoris.BinarySearch (mst_id)); }
	
	public void PushItemHistory (int mst_id)
	{
		int index = m_LocalItemHistoris.BinarySearch (mst_id);
		if (index < 0) {
			m_LocalItemHistoris.Insert (~index, mst_id);
			SavePlayerPrefs ();
		}
	}
	public bool FindItemHistory (int mst_id)
	{ return (0 <= m_LocalItemHistoris.BinarySearch (mst_id)); }

	/// <summary>
	/// Each master ID not yet recorded triggers a full SavePlayerPrefs, so a first sync with many
	/// new IDs saves many times.
	/// </summary>
	public void UpdateUnitAvatarItemHistory ()
	{
		foreach (Unit unit in Player.units) {
			PushUnitHistory (unit.mst_id);
		}
		foreach (Cloth cloth in Player.equipments.cloths) {
			PushAvatarHistory (cloth.mst_id);
		}
		foreach (Weapon weapon in Player.equipments.weapons) {
			PushWeaponHistory (weapon.mst_id);
		}
		foreach (Itemlist item in Player.items) {
			PushItemHistory (item.mst_item_id);
		}
	}

	/// <summary>
	/// Destroys the singleton's GameObject and clears the static reference; it does nothing when no
	/// instance is registered.
	/// </summary>
	public static void DestroyManager ()
	{
		if (GetInstance () != null) {
			Destroy (GetInstance ().gameObject);
			_Instance = null;
		}
	}

	public bool GetGenderSelect ()
	{
		return _GenderSelect;
	}

	// 自動修正使用パラメータ
	private UnitEquipmentManager.AutoEquipParam _AutoEquipParam;
	/// <summary>
	/// Returns the parameters last stored by SetAutoEquimentData, or the type's default if none
	/// have been stored.
	/// </summary>
	public UnitEquipmentManager.AutoEquipParam GetAutoEquipParam ()
	{
		return _AutoEquipParam;
	}

	// 装備部隊を自動修正ウィンドウ用データ
	public bool GetEquipTargetSelect ()
	{
		// True by default; it holds the flag passed in the last SetAutoEquimentData call.
		return _EquipTargetNoEquipOnly;
	}

	/// <summary>
	/// Stores the three settings together; they are read back through GetAutoEquipParam,
	/// GetGenderSelect and GetEquipTargetSelect.
	/// </summary>
	public void SetAutoEquimentData (UnitEquipmentManager.AutoEquipParam _autoEquipParam, bool _genderSelect,bool _equipTargetNoEquipOnly)
	{
		_GenderSelect = _genderSelect;
		_AutoEquipParam = _autoEquipParam;
		_EquipTargetNoEquipOnly = _equipTargetNoEquipOnly;
	}

	// PickUpを開いているかどうか
	public bool _PickUpWebViewOpend = false;
	
	#region INSTANCE_MANAGERMENT
	/// <summary>
	/// The first instance to wake registers itself and survives scene loads; any later copy is
	/// renamed with "_destroy" and destroyed. Player.DummySetup still runs on every Awake,
	/// including for the copy being destroyed.
	/// </summary>
	private void Awake ()
	{
		if (this != GetInstanceBeforeStart ()) {
			gameObject.name = gameObject.name + "_destroy";
			Destroy (gameObject);
		}
		
		Player.DummySetup ();
	}
	
	/// <summary>
	/// Returns null before any instance has woken and after DestroyManager or Suicide on the
	/// registered instance.
	/// </summary>
	public static MenuGameData GetInstance ()
	{
		return _Instance;
	}
	
	/// <summary>
	/// Registers this object only when no instance exists yet, marks it DontDestroyOnLoad, and
	/// returns whichever instance is registered.
	/// </summary>
	public MenuGameData GetInstanceBeforeStart ()
	{
		if (_Instance == null) {
			_Instance = this;
			
			DontDestroyOnLoad (gameObject);
		}
		
		return _Instance;
	}
	
	/// <summary>
	/// Clears the static reference only if this object is the registered one, so destroying a stray
	/// copy leaves the real instance registered.
	/// </summary>
	public void Suicide ()
	{
		if (_Instance == this) {
			_Instance = null;
		}
		
		gameObject.name = gameObject.name + "_destroy";
		Destroy (gameObject);
	}
	#endregion
	
}
