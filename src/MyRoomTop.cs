/*
 * Routes the my-room menu between screens. A screen is a set of four window monikers, one each for
 * the main, title, header and footer WindowHost slots, and each handler that changes screens sends
 * one moniker to each slot. Some handlers first write selection or mode values on the MenuGameData
 * singleton, or change the background, before switching. The five footer-tab handlers highlight
 * their button and store its GameObject name in a static field, and Update reapplies the highlight
 * every frame from that name. The SkipTransition variants request the same monikers as their plain
 * counterparts but pass true as a second NextWindow argument.
 */
using UnityEngine;

/// <summary>
/// マイルーム用トップウィンドウ
/// </summary>
public class MyRoomTop : MonoBehaviour
{
	#region UIアタッチ

	/// <summary>
	/// The background controller and the four WindowHost slots are the only objects the handlers
	/// drive directly. The handlers read the serialized fields in this region without any null
	/// check, so each one a handler uses has to be assigned in the Inspector.
	/// </summary>
	[SerializeField]
	private MenuBackgroundController _MenuBackground;

	/// メインホストウィンドウ
	[SerializeField]
	private WindowHost m_MainHost;

	/// タイトルホストウィンドウ
	[SerializeField]
	private WindowHost m_TitleHost;

	/// ヘッダーホストウィンドウ
	[SerializeField]
	private WindowHost m_HeaderHost;

	/// フッターホストウィンドウ
	[SerializeField]
	private WindowHost m_FooterHost;

	/// ホーム
	[SerializeField]
	private WindowMoniker	m_TopHome;
	/// <summary>
	/// Home group. These Top fields go to m_MainHost, and the Title, Header and Footer fields
	/// declared further down are sent with them. Adding a screen therefore normally means adding a
	/// field in each of the four groups and wiring all four in one handler.
	/// </summary>
	[SerializeField]
	private WindowMoniker	m_TopHomeMission;
	[SerializeField]
	private WindowMoniker	m_TopHomeProfile;

	/// マップ
	[SerializeField]
	private WindowMoniker	m_TopAdvance;
	/// <summary>
	/// m_TopAdvanceMap is the main window for the plain map, the occupation battle, stage select
	/// and both VS confirmation handlers. Only the title, header and footer monikers tell those
	/// screens apart. m_TopAdvanceBoss is likewise shared by the normal and event boss handlers.
	/// </summary>
	[SerializeField]
	private WindowMoniker	m_TopAdvanceMap;
	[SerializeField]
	private WindowMoniker	m_TopAdvanceEventVS;	// イベントステージの対戦順序表示
	[SerializeField]
	private WindowMoniker	m_TopAdvancePanelEvent;
	[SerializeField]
	private WindowMoniker	m_TopAdvancePartySelect;
	[SerializeField]
	private WindowMoniker	m_TopAdvanceBoss;
	[SerializeField]
	private WindowMoniker	m_TopAdvanceRanking;
	[SerializeField]
	private WindowMoniker	m_TopAdvanceNormalVS;


	/// 編成
	[SerializeField]
	private WindowMoniker	m_TopTroops;
	/// <summary>
	/// m_TopTroops is the main window for OnTroopsClick. It is also sent first by
	/// OnTroopsUnitDetailChangeUnitClick, before that handler calls the detail view.
	/// </summary>
	[SerializeField]
	private WindowMoniker	m_TopTroopsUnitList;
	[SerializeField]
	private WindowMoniker	m_TopTroopsUnitDetailView;
	[SerializeField]
	private WindowMoniker	m_TopTroopsUnitSimpleView;
	[SerializeField]
	private WindowMoniker	m_TopTroopsUnitFittingRoom;
	[SerializeField]
	private WindowMoniker	m_TopTroopsUnitEnhanceView;
	[SerializeField]
	private WindowMoniker	m_TopTroopsUnitEnhanceConf;
	[SerializeField]
	private WindowMoniker	m_TopTroopsUnitEnhanceResult;
	[SerializeField]
	private WindowMoniker	m_TopTroopsUnitLimitBreakView;
	[SerializeField]
	private WindowMoniker	m_TopTroopsUnitLimitBreakConf;
	[SerializeField]
	private WindowMoniker	m_TopTroopsUnitLimitBreakResult;
	[SerializeField]
	private WindowMoniker	m_TopTroopsUnitEvolutionBase;
	[SerializeField]
	private WindowMoniker	m_TopTroopsUnitEvolutionMaterial;
	[SerializeField]
	private WindowMoniker	m_TopTroopsUnitEvolutionConf;
	[SerializeField]
	private WindowMoniker	m_TopTroopsUnitEvolutionResult;
	[SerializeField]
	private WindowMoniker	m_TopTroopsUnitHealing;
	[SerializeField]
	private WindowMoniker	m_TopTroopsUnitSelling;
	[SerializeField]
	private WindowMoniker	m_TopTroopsEquipmentList;
	/// <summary>
	/// One main window serves both the equipment detail view and the equipment simple view. The
	/// title group keeps separate detail and simple monikers for them, while the header and footer
	/// are the same in both handlers.
	/// </summary>
	[SerializeField]
	private WindowMoniker	m_TopTroopsEquipmentView;
	[SerializeField]
	private WindowMoniker	m_TopTroopsEquipmentSelling;
	[SerializeField]
	private WindowMoniker	m_TopTroopsEquipmentEnhanceSelect;
	[SerializeField]
	private WindowMoniker	m_TopTroopsEquipmentEnhanceView;
	[SerializeField]
	private WindowMoniker	m_TopTroopsEquipmentEnhanceConf;
	[SerializeField]
	private WindowMoniker	m_TopTroopsEquipmentEnhanceResult;
	[SerializeField]
	private WindowMoniker	m_TopTroopsStrengthenList;
	[SerializeField]
	private WindowMoniker	m_TopTroopsBuildupUnitList;
	[SerializeField]
	private WindowMoniker	m_TopTroopsSkillState;
	[SerializeField]
	private WindowMoniker	m_TopTroopsWorkingMenu;
	[SerializeField]
	private WindowMoniker	m_TopTroopsWorkPartySelect;

	/// フレンド
	[SerializeField]
	private WindowMoniker	m_TopFriends;
	[SerializeField]
	private WindowMoniker	m_TopFriendsProfile;
	[SerializeField]
	private WindowMoniker	m_TopFriendsSearch;
	[SerializeField]
	private WindowMoniker	m_TopFriendsListView;
	[SerializeField]
	private WindowMoniker	m_TopFriendsOfferView;
	[SerializeField]
	private WindowMoniker	m_TopFriendsRequestView;

	/// 集積所
	[SerializeField]
	private WindowMoniker	m_TopBarracks;
	[SerializeField]
	private WindowMoniker	m_TopBarracksBaggageRoom;
	[SerializeField]
	private WindowMoniker	m_TopBarracksSystem;
	[SerializeField]
	private WindowMoniker	m_TopBarracksOption;
	[SerializeField]
	private WindowMoniker	m_TopBarracksGacha;
	[SerializeField]
	private WindowMoniker	m_TopBarracksItemList;
	[SerializeField]
	private WindowMoniker	m_TopBarracksShopMenu;
	[SerializeField]
	private WindowMoniker	m_TopBarracksItemExchange;
	[SerializeField]
	private WindowMoniker	m_TopUnitCollectionList;

	/// タイトル用のウィンドウのモニカー

	/// ホーム
	[SerializeField]
	private WindowMoniker	m_TitleHome;
	/// <summary>
	/// Title-slot counterparts of the Top fields. Some Top windows pair with several titles; for
	/// example m_TopAdvanceMap is sent with m_TitleAdvanceMap, m_TitleAdvanceStageSelect,
	/// m_TitleAdvanceNormalVSConf or m_TitleAdvanceEventVSConf depending on the handler.
	/// </summary>
	[SerializeField]
	private WindowMoniker	m_TitleHomeMission;
	[SerializeField]
	private WindowMoniker	m_TitleHomeProfile;

	/// マップ
	[SerializeField]
	private WindowMoniker	m_TitleAdvance;
	[SerializeField]
	private WindowMoniker	m_TitleAdvanceMap;
	[SerializeField]
	private WindowMoniker	m_TitleAdvanceStageSelect;
	[SerializeField]
	private WindowMoniker	m_TitleAdvancePartySelect;
	/// <summary>
	/// OnAdvanceNormalBoss sends the normal boss title and OnAdvanceBoss sends the event boss
	/// title, both with the same m_TopAdvanceBoss main window.
	/// </summary>
	[SerializeField]
	private WindowMoniker	m_TitleAdvanceNormalBoss;
	[SerializeField]
	private WindowMoniker	m_TitleAdvanceEventBoss;
	[SerializeField]
	private WindowMoniker	m_TitleAdvanceEventRanking;
	[SerializeField]
	private WindowMoniker	m_TitleAdvanceNormalVS;
	[SerializeField]
	private WindowMoniker	m_TitleAdvanceEventVS;
	/// <summary>
	/// Sent by OnAdvanceMatchingVSConfClick, which OnAdvanceMapSelectClick reaches for FriendBattle
	/// and MatchingBattle worlds. m_TitleAdvanceEventVSConf is the VersusEvent counterpart.
	/// </summary>
	[SerializeField]
	private WindowMoniker	m_TitleAdvanceNormalVSConf;
	[SerializeField]
	private WindowMoniker	m_TitleAdvanceEventVSConf;
	[SerializeField]
	private WindowMoniker	m_TitleAdvancePanelEvent;

	/// 編成
	[SerializeField]
	private WindowMoniker	m_TitleTroops;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsUnitList;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsUnitDetailView;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsUnitSimpleView;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsUnitFittingRoom;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsUnitEnhanceView;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsUnitEnhanceConf;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsUnitEnhanceResult;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsUnitLimitBreakView;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsUnitLimitBreakConf;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsUnitLimitBreakResult;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsUnitEvolutionBase;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsUnitEvolutionMaterial;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsUnitEvolutionConf;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsUnitEvolutionResult;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsUnitHealing;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsUnitSelling;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsEquipmentList;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsEquipmentDetailView;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsEquipmentSimpleView;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsEquipmentSelling;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsEquipmentEnhanceSelect;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsEquipmentEnhanceView;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsEquipmentEnhanceConf;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsEquipmentEnhanceResult;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsStrengthenList;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsBuildupUnitsList;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsSkillState;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsWorkingMenu;
	[SerializeField]
	private WindowMoniker	m_TitleTroopsWorkPartySelect;

	/// フレンド
	[SerializeField]
	private WindowMoniker	m_TitleFriends;
	[SerializeField]
	private WindowMoniker	m_TitleFriendsProfile;
	[SerializeField]
	private WindowMoniker	m_TitleFriendsSearch;
	[SerializeField]
	private WindowMoniker	m_TitleFriendsListView;
	[SerializeField]
	private WindowMoniker	m_TitleFriendsOfferView;
	[SerializeField]
	private WindowMoniker	m_TitleFriendsRequestView;

	/// 集積所
	[SerializeField]
	private WindowMoniker	m_TitleBarracks;
	[SerializeField]
	private WindowMoniker	m_TitleBarracksBaggageRoom;
	[SerializeField]
	private WindowMoniker	m_TitleBarracksSystem;
	[SerializeField]
	private WindowMoniker	m_TitleBarracksOption;
	[SerializeField]
	private WindowMoniker	m_TitleBarracksGacha;
	[SerializeField]
	private WindowMoniker	m_TitleBarracksItemList;
	[SerializeField]
	private WindowMoniker	m_TitleBarracksShopMenu;
	[SerializeField]
	private WindowMoniker	m_TitleBarracksItemExchange;
	[SerializeField]
	private WindowMoniker	m_TitleUnitCollectionList;

	/// ヘッダー用のウィンドウのモニカー
	[SerializeField]
	private WindowMoniker	m_HeaderEmpty;	// 空(メニューを閉じる)
	[SerializeField]
	private WindowMoniker	m_HeaderBasic;	// 標準
	[SerializeField]
	private WindowMoniker	m_HeaderBasicShort;// 標準
	/// <summary>
	/// Every footer-tab top screen and the mission list use this header. Moving between those
	/// screens sends this same moniker to m_HeaderHost again.
	/// </summary>
	[SerializeField]
	private WindowMoniker	m_HeaderHomeMain;	// ホーム：メイン
	[SerializeField]
	private WindowMoniker	m_HeaderHomeMyProfile;	// ホーム：マイプロフィール

	/// マップ
	[SerializeField]
	private WindowMoniker	m_HeaderAdvance;
	/// <summary>
	/// Despite its name, this header is also sent for the plain map screen and the normal boss
	/// screen, not only for stage select.
	/// </summary>
	[SerializeField]
	private WindowMoniker	m_HeaderAdvanceStageSelect;
	/// <summary>
	/// Both VS confirmation handlers share this header, so the header alone does not show whether a
	/// normal or an event confirmation is open.
	/// </summary>
	[SerializeField]
	private WindowMoniker	m_HeaderAdvanceSortieVSConf;
	[SerializeField]
	private WindowMoniker	m_HeaderAdvancePartySelect;
	/// <summary>
	/// Shared by the event boss screen and the ranking screen.
	/// </summary>
	[SerializeField]
	private WindowMoniker	m_HeaderAdvanceRanking;
	[SerializeField]
	private WindowMoniker	m_HeaderAdvanceNormalVS;
	[SerializeField]
	private WindowMoniker	m_HeaderAdvanceEventVS;
	[SerializeField]
	private WindowMoniker	m_HeaderAdvancePanelEvent;
	/// <summary>
	/// This header is the only moniker that separates OnAdvanceOccupationBattleClick from the
	/// default map branch of OnAdvanceMapClick.
	/// </summary>
	[SerializeField]
	private WindowMoniker	m_HeaderAdvanceOccupationBattle;

	/// 編成
	[SerializeField]
	private WindowMoniker	m_HeaderTroops;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsUnitDetailView;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsUnitSimpleView;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsUnitFittingRoom;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsUnitSelling;
	/// <summary>
	/// OnTroopsUnitRecoveryClick pairs this header with the Healing monikers in the other three
	/// groups.
	/// </summary>
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsUnitRecovery;
	/// <summary>
	/// Only OnTroopsUnitEnhanceViewClick sends this header. The enhance back handler reopens the
	/// same main window with m_HeaderTroops instead.
	/// </summary>
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsUnitEnhance;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsUnitEnhanceConf;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsUnitLimitBreak;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsUnitLimitBreakConf;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsUnitEvolutionBase;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsUnitEvolutionMaterial;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsUnitEvolutionConf;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsEquipmentList;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsEquipmentView;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsEquipmentSelling;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsEquipmentEnhanceSelect;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsEquipmentEnhanceView;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsEquipmentEnhanceConf;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsStrengthen;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsBuildupUnitsList;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsSkillState;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsWorkingMenu;
	[SerializeField]
	private WindowMoniker	m_HeaderTroopsWorkPartySelect;

	/// フレンド
	[SerializeField]
	private WindowMoniker	m_HeaderFriends;
	[SerializeField]
	private WindowMoniker	m_HeaderFriendsProfile;

	/// 集積所
	[SerializeField]
	private WindowMoniker	m_HeaderBarracks;
	/// <summary>
	/// The baggage room screen is sent with this present-box header. The Header group has no
	/// baggage-room field.
	/// </summary>
	[SerializeField]
	private WindowMoniker	m_HeaderBarracksPresentBox;
	[SerializeField]
	private WindowMoniker	m_HeaderBarracksUnitCollectionList;
	[SerializeField]
	private WindowMoniker	m_HeaderBarracksItemList;
	[SerializeField]
	private WindowMoniker	m_HeaderBarracksShopMenu;
	[SerializeField]
	private WindowMoniker	m_HeaderBarracksItemExchange;
	[SerializeField]
	private WindowMoniker	m_HeaderBarracksGacha;

	/// フッター用のウィンドウモニカー
	[SerializeField]
	private WindowMoniker	m_FooterMain;
	/// <summary>
	/// m_FooterMain is sent with every footer-tab top screen and with the mission list.
	/// m_FooterProfile is used only by the my-profile screen.
	/// </summary>
	[SerializeField]
	private WindowMoniker	m_FooterProfile;
	   
	/// マップ
	[SerializeField]
	private WindowMoniker	m_FooterAdvance;
	[SerializeField]
	private WindowMoniker	m_FooterAdvanceStageSelect;
	[SerializeField]
	private WindowMoniker	m_FooterAdvancePartySelect;
	[SerializeField]
	private WindowMoniker	m_FooterAdvanceRanking;
	/// <summary>
	/// Shared by the matching VS screen and the normal boss screen. The event VS and event boss
	/// screens use m_FooterAdvance instead.
	/// </summary>
	[SerializeField]
	private WindowMoniker	m_FooterAdvanceNormalVS;
	/// <summary>
	/// Only the panel event handler sends this footer.
	/// </summary>
	[SerializeField]
	private WindowMoniker	m_FooterAdvanceRewardPanel;

	/// 編成
	[SerializeField]
	private WindowMoniker	m_FooterTroopsHomeOnly;        // ホーム帰還しかしない編成系
	[SerializeField]
	private WindowMoniker	m_FooterTroopsUnitList;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsUnitDetailView;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsUnitFittingRoom;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsUnitFittingEquipments;	// 装備一覧
	[SerializeField]
	private WindowMoniker	m_FooterTroopsUnitEnhanceView;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsUnitEnhanceConf;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsUnitEnhanceResult;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsUnitLimitBreakView;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsUnitLimitBreakConf;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsUnitLimitBreakResult;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsUnitEvolutionBase;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsUnitEvolutionMaterial;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsUnitEvolutionConf;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsUnitEvolutionResult;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsUnitHealing;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsUnitSelling;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsEquipmentList;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsEquipmentDetailView;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsEquipmentSelling;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsEquipmentEnhanceSelect;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsEquipmentEnhanceView;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsEquipmentEnhanceConf;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsEquipmentEnhanceResult;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsStrengthen;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsBuildupUnitsList;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsSkillState;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsWorkingMenu;
	[SerializeField]
	private WindowMoniker	m_FooterTroopsWorkPartySelect;

	/// フレンド
	[SerializeField]
	private WindowMoniker	m_FooterFriendsProfile;
	[SerializeField]
	private WindowMoniker	m_FooterFriendsSearch;
	/// <summary>
	/// The friends list, offer and request views all send this list-view footer.
	/// </summary>
	[SerializeField]
	private WindowMoniker	m_FooterFriendsListView;

	/// 集積所
	[SerializeField]
	private WindowMoniker	m_FooterBarracksBaggageRoom;
	[SerializeField]
	private WindowMoniker	m_FooterBarracksGacha;
	[SerializeField]
	private WindowMoniker	m_FooterBarracksSystem;
	[SerializeField]
	private WindowMoniker	m_FooterBarracksOption;
	[SerializeField]
	private WindowMoniker	m_FooterBarracksItemList;
	[SerializeField]
	private WindowMoniker	m_FooterBarracksShopMenu;
	[SerializeField]
	private WindowMoniker	m_FooterBarracksItemExchange;
	[SerializeField]
	private WindowMoniker	m_FooterUnitCollectionList;

	/// フッターアイコン
	[SerializeField]
	private UIButtonHighlight m_FooterButtonHome;
	/// <summary>
	/// Update compares each button's GameObject name with the stored footer name. The five names
	/// must therefore be distinct, and the home button's name must equal the literal assigned in
	/// OnEnable.
	/// </summary>
	[SerializeField]
	private UIButtonHighlight m_FooterButtonAdvance;
	[SerializeField]
	private UIButtonHighlight m_FooterButtonTroops;
	[SerializeField]
	private UIButtonHighlight m_FooterButtonFriends;
	[SerializeField]
	private UIButtonHighlight m_FooterButtonBarracks;

	#endregion

	/// <summary>
	/// Being static, one value is shared by every MyRoomTop instance, and other code can read it
	/// through GetFotterMenuName without a reference to this component. It stores a GameObject name
	/// rather than a button reference, which is why Update matches tabs by string comparison.
	/// </summary>
	private static string m_FotterMenuObjectName = string.Empty;
	/// <summary>
	/// Returns the name last written by OnEnable or by a footer-tab handler; before OnEnable first
	/// runs it returns the initializer value.
	/// </summary>
	public static string GetFotterMenuName() { return m_FotterMenuObjectName; }

	/// <summary>
	/// 起動時呼び出し
	/// </summary>
	void OnEnable()
	{
		// Runs on every enable of this component, not only the first, so each enable returns the
		// recorded tab to Home. Update highlights Home only if the home button's GameObject
		// carries exactly this name; otherwise no branch matches until a tab handler stores a real
		// name.
		m_FotterMenuObjectName = "Button_Home";
	}

	/// <summary>
	/// Reasserts the footer highlight every frame. It highlights the first button whose GameObject
	/// name equals the stored name and clears the other four. If the name matches none of the five,
	/// no highlight call is made and the buttons keep their current state. The tab handlers only
	/// call EnableHighlight on the new tab, so this method is what turns off the previously
	/// highlighted tab.
	/// </summary>
	void Update()
	{
		string ButtonObjectName = GetFotterMenuName();
		// Example: after OnTroopsClick stores the troops button's name, the Home and Advance tests
		// fail, the Troops branch runs, and Home, Advance, Friends and Barracks are disabled. If
		// two buttons shared a name, the earlier branch in this chain would always be taken.
		if (ButtonObjectName == m_FooterButtonHome.gameObject.name)
		{
			m_FooterButtonHome.EnableHighlight();
			m_FooterButtonAdvance.DisableHighlight();
			m_FooterButtonTroops.DisableHighlight();
			m_FooterButtonFriends.DisableHighlight();
			m_FooterButtonBarracks.DisableHighlight();
		}
		else if (ButtonObjectName == m_FooterButtonAdvance.gameObject.name)
		{
			m_FooterButtonHome.DisableHighlight();
			m_FooterButtonAdvance.EnableHighlight();
			m_FooterButtonTroops.DisableHighlight();
			m_FooterButtonFriends.DisableHighlight();
			m_FooterButtonBarracks.DisableHighlight();
		}
		else if (ButtonObjectName == m_FooterButtonTroops.gameObject.name)
		{
			m_FooterButtonHome.DisableHighlight();
			m_FooterButtonAdvance.DisableHighlight();
			m_FooterButtonTroops.EnableHighlight();
			m_FooterButtonFriends.DisableHighlight();
			m_FooterButtonBarracks.DisableHighlight();
		}
		else if (ButtonObjectName == m_FooterButtonFriends.gameObject.name)
		{
			m_FooterButtonHome.DisableHighlight();
			m_FooterButtonAdvance.DisableHighlight();
			m_FooterButtonTroops.DisableHighlight();
			m_FooterButtonFriends.EnableHighlight();
			m_FooterButtonBarracks.DisableHighlight();
		}
		else if (ButtonObjectName == m_FooterButtonBarracks.gameObject.name)
		{
			m_FooterButtonHome.DisableHighlight();
			m_FooterButtonAdvance.DisableHighlight();
			m_FooterButtonTroops.DisableHighlight();
			m_FooterButtonFriends.DisableHighlight();
			m_FooterButtonBarracks.EnableHighlight();
		}
	}

	#region トップ
	/// <summary>
	/// タイトルに戻るのボタンの処理
	/// </summary>
	public void OnBackToTitle()
	{
		//「タイトルに戻りますか？」
		MessageDialog.instance.BeginOpen("確認", "タイトルに戻りますか？", 0.15f, this.gameObject, "BackToTitle", string.Empty);
	}

	/// <summary>
	/// Nothing in this class calls this private method directly. Its name is the string
	/// OnBackToTitle passes to MessageDialog.BeginOpen together with this GameObject, so the method
	/// name and that string have to stay identical.
	/// </summary>
	private void BackToTitle()
	{
		// Switches the waiting animation's connecting state on first and then asks SceneFade to
		// change to the Title scene. Nothing in this class switches the connecting state off
		// again.
		WaitingAnimation.instance.SetConnecting(true);
		SceneFade.instance.ChangeScene("Title");
	}

	#endregion

	#region ホーム

	/// <summary>
	/// ホームボタンの処理
	/// </summary>
	public void OnHomeClick()
	{
		// 選択ユニットと補佐官設定用パーティの選択を解除する。
		MenuGameData.GetInstance().SelectionUnits.ClearSelects();
		// OnHomeClick clears five selection sets one at a time, and it never clears
		// SelectionCloths. OnTroopsClick clears everything through SelectionClearSelectsAll
		// instead, and OnTroopsEquipmentListClick also clears SelectionCloths.
		MenuGameData.GetInstance().SelectionBillets.ClearSelects();
		MenuGameData.GetInstance().SelectionPickupUnits.ClearSelects();
		MenuGameData.GetInstance().SelectionPickupEquips.ClearSelects();
		MenuGameData.GetInstance().SelectionWeapons.ClearSelects();

		m_MainHost.NextWindow(m_TopHome.Moniker());
		m_TitleHost.NextWindow(m_TitleHome.Moniker());
		m_HeaderHost.NextWindow(m_HeaderHomeMain.Moniker());
		m_FooterHost.NextWindow(m_FooterMain.Moniker());
		// Highlights Home at once and records its name. The other four tabs are cleared by Update
		// rather than here.
		m_FooterButtonHome.EnableHighlight();
		m_FotterMenuObjectName = m_FooterButtonHome.gameObject.name;
	}

	/// <summary>
	/// ホーム：ミッションボタンの処理
	/// </summary>
	public void OnMissionListClick()
	{
		// Keeps the home header and main footer, and does not write the stored footer name, so the
		// tab highlight stays on whichever tab was last recorded.
		m_MainHost.NextWindow(m_TopHomeMission.Moniker());
		m_TitleHost.NextWindow(m_TitleHomeMission.Moniker());
		m_HeaderHost.NextWindow(m_HeaderHomeMain.Moniker());
		m_FooterHost.NextWindow(m_FooterMain.Moniker());
	}

	/// <summary>
	/// ホーム：マイプロフィールボタンの処理
	/// </summary>
	public void OnMyProfileClick()
	{
		// All four slots change, including a profile-specific header and footer. Like the mission
		// list, this leaves the recorded footer tab untouched.
		m_MainHost.NextWindow(m_TopHomeProfile.Moniker());
		m_TitleHost.NextWindow(m_TitleHomeProfile.Moniker());
		m_HeaderHost.NextWindow(m_HeaderHomeMyProfile.Moniker());
		m_FooterHost.NextWindow(m_FooterProfile.Moniker());
	}
	#endregion

	#region アドバンス

	/// <summary>
	/// アドバンスボタンの処理
	/// </summary>
	public void OnAdvanceClick()
	{
		// Same tab pattern as OnHomeClick, without any selection clearing.
		m_MainHost.NextWindow(m_TopAdvance.Moniker());
		m_TitleHost.NextWindow(m_TitleAdvance.Moniker());
		m_HeaderHost.NextWindow(m_HeaderHomeMain.Moniker());
		m_FooterHost.NextWindow(m_FooterMain.Moniker());
		m_FooterButtonAdvance.EnableHighlight();
		m_FotterMenuObjectName = m_FooterButtonAdvance.gameObject.name;
		// Fires this named tutorial event after the windows are requested and the tab is recorded.
		// No other tab handler fires one, and OnAdvanceClickSkipTransition does not.
		TutorialController.instance.EventFire("MainHeaderControl/Initialize");
	}

	/// <summary>
	/// アドバンスボタンの処理
	/// </summary>
	public void OnAdvanceClickSkipTransition()
	{
		// Requests the same four monikers as OnAdvanceClick with true as the second argument, and
		// records the same tab, but fires no tutorial event.
		m_MainHost.NextWindow(m_TopAdvance.Moniker(), true);
		m_TitleHost.NextWindow(m_TitleAdvance.Moniker(), true);
		m_HeaderHost.NextWindow(m_HeaderHomeMain.Moniker(), true);
		m_FooterHost.NextWindow(m_FooterMain.Moniker(), true);
		m_FooterButtonAdvance.EnableHighlight();
		m_FotterMenuObjectName = m_FooterButtonAdvance.gameObject.name;
	}

	/// <summary>
	/// アドバンス：戦略マップボタンの処理
	/// </summary>
	public void OnAdvanceMapClick()
	{
        // Reads the focused world once and branches on its type. ForcusWorld has to be set
        // beforehand, because a null value would throw on the worldType access.
        WorldItem World = MenuGameData.GetInstance().ForcusWorld;
        // MatchingBattle, VersusEvent and CaptureBattle bypass the map by calling their own
        // handlers; every other type, FriendBattle included, opens the map.
        // OnAdvanceMapSelectClick groups these types differently: there FriendBattle joins
        // MatchingBattle and CaptureBattle falls to the default.
        if (World.worldType == WorldType.MatchingBattle)
        {
            //戦略マップをスキップして、そのままマッチングVS
            OnAdvanceMatchingVSClick();
        }
        else if (World.worldType == WorldType.VersusEvent)
        {
            // VSイベントであればそのままイベントVSのトップへ
            OnAdvanceEventVSClick();
        }
        else if (World.worldType == WorldType.CaptureBattle)
        {   //オキュバトルであればそのまま表示
            OnAdvanceOccupationBattleClick();
        }
        else
        {
            // The default map screen uses the stage-select header and the generic advance footer.
            m_MainHost.NextWindow(m_TopAdvanceMap.Moniker());
            m_TitleHost.NextWindow(m_TitleAdvanceMap.Moniker());
            m_HeaderHost.NextWindow(m_HeaderAdvanceStageSelect.Moniker());
            m_FooterHost.NextWindow(m_FooterAdvance.Moniker());
        }
	}


    /// <summary>
    /// アドバンス：オキュバトルボタンの処理
    /// </summary>
    public void OnAdvanceOccupationBattleClick()
    {
        // Same main, title and footer as the default map branch of OnAdvanceMapClick; only the
        // occupation-battle header differs.
        m_MainHost.NextWindow(m_TopAdvanceMap.Moniker());
        m_TitleHost.NextWindow(m_TitleAdvanceMap.Moniker());
        m_HeaderHost.NextWindow(m_HeaderAdvanceOccupationBattle.Moniker());
        m_FooterHost.NextWindow(m_FooterAdvance.Moniker());
    }

    /// <summary>
	/// アドバンス：イベントVSボタンの処理
	/// </summary>
	public void OnAdvanceEventVSClick()
	{
		// The event VS screen keeps the generic advance footer, while OnAdvanceMatchingVSClick
		// sends m_FooterAdvanceNormalVS.
		m_MainHost.NextWindow(m_TopAdvanceEventVS.Moniker());
		m_TitleHost.NextWindow(m_TitleAdvanceEventVS.Moniker());
		m_HeaderHost.NextWindow(m_HeaderAdvanceEventVS.Moniker());
		m_FooterHost.NextWindow(m_FooterAdvance.Moniker());
	}
	/// <summary>
	/// アドバンス：イベントパネルボタン
	/// </summary>
	public void OnAdvancePanelEventClick()
	{
		// Every slot gets a panel-event moniker, and the footer is the reward-panel one.
		m_MainHost.NextWindow(m_TopAdvancePanelEvent.Moniker());
		m_TitleHost.NextWindow(m_TitleAdvancePanelEvent.Moniker());
		m_HeaderHost.NextWindow(m_HeaderAdvancePanelEvent.Moniker());
		m_FooterHost.NextWindow(m_FooterAdvanceRewardPanel.Moniker());
	}

	/// <summary>
	/// アドバンス：戦略マップボタンの処理
	/// </summary>
	public void OnAdvanceMapClickSkipTransition()
	{
		// Mirrors the default branch of OnAdvanceMapClick with true passed to NextWindow. It has
		// no world-type check, so it opens the map whatever ForcusWorld holds.
		m_MainHost.NextWindow(m_TopAdvanceMap.Moniker(), true);
		m_TitleHost.NextWindow(m_TitleAdvanceMap.Moniker(), true);
		m_HeaderHost.NextWindow(m_HeaderAdvanceStageSelect.Moniker(), true);
		m_FooterHost.NextWindow(m_FooterAdvance.Moniker(), true);
	}

	/// <summary>
	/// アドバンス：戦略マップ決定ボタンの処理
	/// </summary>
	public void OnAdvanceMapSelectClick()
	{
        WorldItem World = MenuGameData.GetInstance().ForcusWorld;
        Debug.Log("worldType=" + World.worldType);
		// FriendBattle and MatchingBattle share the normal VS confirmation, and VersusEvent gets
		// the event VS confirmation. Every other type, CaptureBattle included, shows stage select
		// over the map main window.
		switch ( World.worldType )
		{
            case WorldType.FriendBattle:
			case WorldType.MatchingBattle:
                {
                    OnAdvanceMatchingVSConfClick();
                    break;
                }
			case WorldType.VersusEvent:
				OnAdvanceEventVSConfClick();
				break;
			default:
				// 上ボタンの処理
				m_MainHost.NextWindow( m_TopAdvanceMap.Moniker() );
				// The main slot stays on the map window while the title moves to stage select, so
				// stage select is carried only by the title, header and footer slots.
				m_TitleHost.NextWindow( m_TitleAdvanceStageSelect.Moniker() );
				// 戦略マップ
				m_HeaderHost.NextWindow( m_HeaderAdvanceStageSelect.Moniker() );
				m_FooterHost.NextWindow( m_FooterAdvanceStageSelect.Moniker() );
				break;
		}
	}

	/// <summary>
	/// アドバンス：マッチングVS確認ボタンの処理
	/// </summary>
	public void OnAdvanceMatchingVSConfClick()
	{
		// 上ボタンの処理
		m_MainHost.NextWindow(m_TopAdvanceMap.Moniker());
		// VS確認
		m_TitleHost.NextWindow(m_TitleAdvanceNormalVSConf.Moniker());
		// VSソーティ確認
		m_HeaderHost.NextWindow(m_HeaderAdvanceSortieVSConf.Moniker());
		// The confirmation uses the stage-select footer. This handler and
		// OnAdvanceEventVSConfClick differ only in the title moniker.
		m_FooterHost.NextWindow(m_FooterAdvanceStageSelect.Moniker());
	}

	/// <summary>
	/// アドバンス：イベントVS確認ボタンの処理
	/// </summary>
	public void OnAdvanceEventVSConfClick()
	{
		// 上ボタンの処理
		m_MainHost.NextWindow(m_TopAdvanceMap.Moniker());
		// VS確認
		m_TitleHost.NextWindow(m_TitleAdvanceEventVSConf.Moniker());
		// VSソーティ確認
		m_HeaderHost.NextWindow(m_HeaderAdvanceSortieVSConf.Moniker());
		m_FooterHost.NextWindow(m_FooterAdvanceStageSelect.Moniker());
	}

	/// <summary>
	/// アドバンス：通常ボスボタンの処理
	/// </summary>
	public void OnAdvanceNormalBoss()
	{
		// Shares m_TopAdvanceBoss with OnAdvanceBoss but pairs it with the normal boss title, the
		// stage-select header and the normal VS footer.
		m_MainHost.NextWindow(m_TopAdvanceBoss.Moniker());
		m_TitleHost.NextWindow(m_TitleAdvanceNormalBoss.Moniker());
		m_HeaderHost.NextWindow(m_HeaderAdvanceStageSelect.Moniker());
		m_FooterHost.NextWindow(m_FooterAdvanceNormalVS.Moniker());
	}

	/// <summary>
	/// アドバンス：ボスボタンの処理
	/// </summary>
	public void OnAdvanceBoss()
	{
		// The event boss screen uses the ranking header and the generic advance footer.
		// OnAdvanceBossSkipTransition requests the same four monikers with true passed.
		m_MainHost.NextWindow(m_TopAdvanceBoss.Moniker());
		m_TitleHost.NextWindow(m_TitleAdvanceEventBoss.Moniker());
		m_HeaderHost.NextWindow(m_HeaderAdvanceRanking.Moniker());
		m_FooterHost.NextWindow(m_FooterAdvance.Moniker());
	}

	/// <summary>
	/// アドバンス：ボスボタンの処理
	/// </summary>
	public void OnAdvanceBossSkipTransition()
	{
		print("OnAdvanceBossSkipTransition");
		m_MainHost.NextWindow(m_TopAdvanceBoss.Moniker(), true);
		m_TitleHost.NextWindow(m_TitleAdvanceEventBoss.Moniker(), true);
		m_HeaderHost.NextWindow(m_HeaderAdvanceRanking.Moniker(), true);
		m_FooterHost.NextWindow(m_FooterAdvance.Moniker(), true);
	}

	/// <summary>
	/// アドバンス：ランキングボタンの処理
	/// </summary>
	public void OnAdvanceRanking()
	{
		// Shares its header and footer with OnAdvanceBoss; only the main and title monikers
		// differ.
		m_MainHost.NextWindow(m_TopAdvanceRanking.Moniker());
		m_TitleHost.NextWindow(m_TitleAdvanceEventRanking.Moniker());
		m_HeaderHost.NextWindow(m_HeaderAdvanceRanking.Moniker());
		m_FooterHost.NextWindow(m_FooterAdvance.Moniker());
	}


	/// <summary>
	/// アドバンス：編成ボタンの処理
	/// </summary>
	public void OnAdvanceMapPartySelectClick()
	{
		// Every slot has its own party-select moniker, and no shared data is written before
		// switching.
		m_MainHost.NextWindow(m_TopAdvancePartySelect.Moniker());
		m_TitleHost.NextWindow(m_TitleAdvancePartySelect.Moniker());
		m_HeaderHost.NextWindow(m_HeaderAdvancePartySelect.Moniker());
		m_FooterHost.NextWindow(m_FooterAdvancePartySelect.Moniker());
	}

	/// <summary>
	/// アドバンス：マッチング対戦ボタンの処理
	/// </summary>
	public void OnAdvanceMatchingVSClick()
	{
		m_MainHost.NextWindow(m_TopAdvanceNormalVS.Moniker());
		m_TitleHost.NextWindow(m_TitleAdvanceNormalVS.Moniker());
		m_HeaderHost.NextWindow(m_HeaderAdvanceNormalVS.Moniker());
		m_FooterHost.NextWindow(m_FooterAdvanceNormalVS.Moniker());
	}

	/// <summary>
	/// アドバンス：マッチング対戦ボタンの処理
	/// </summary>
	public void OnAdvanceMatchingVSSkipTransition()
	{
		// Skip variant of OnAdvanceMatchingVSClick: same four monikers, each call passing true.
		m_MainHost.NextWindow(m_TopAdvanceNormalVS.Moniker(), true);
		m_TitleHost.NextWindow(m_TitleAdvanceNormalVS.Moniker(), true);
		m_HeaderHost.NextWindow(m_HeaderAdvanceNormalVS.Moniker(), true);
		m_FooterHost.NextWindow(m_FooterAdvanceNormalVS.Moniker(), true);
	}

	/// <summary>
	/// アドバンス：イベントVSボタンの処理
	/// </summary>
	public void OnAdvanceEventVSSkipTransition()
	{
		// Skip variant of OnAdvanceEventVSClick; like the plain version, it uses the generic
		// advance footer.
		m_MainHost.NextWindow(m_TopAdvanceEventVS.Moniker(), true);
		m_TitleHost.NextWindow(m_TitleAdvanceEventVS.Moniker(), true);
		m_HeaderHost.NextWindow(m_HeaderAdvanceEventVS.Moniker(), true);
		m_FooterHost.NextWindow(m_FooterAdvance.Moniker(), true);
	}

	#endregion

	#region 編成

	/// <summary>
	/// 編成ボタンの処理
	/// </summary>
	public void OnTroopsClick()
	{
		// Changes the background before anything else. The strengthen, recovery and selling
		// handlers make the same call, while the other troops sub-screens leave the background
		// alone.
		_MenuBackground.NextNormalType();
		// Clears every selection through one call and puts the troops list mode back to Units, so
		// a mode set during an earlier visit is not carried into this one.
		MenuGameData.GetInstance().SelectionClearSelectsAll();
		MenuGameData.GetInstance().TroopsUnitSelect = TroopsMainListMode.Units;

		m_MainHost.NextWindow(m_TopTroops.Moniker());
		m_TitleHost.NextWindow(m_TitleTroops.Moniker());
		m_HeaderHost.NextWindow(m_HeaderHomeMain.Moniker());
		m_FooterHost.NextWindow(m_FooterMain.Moniker());
		// Highlights Troops and records it as the active footer tab for Update.
		m_FooterButtonTroops.EnableHighlight();
		m_FotterMenuObjectName = m_FooterButtonTroops.gameObject.name;
	}

	/// <summary>
	/// 編成：強化検討ボタンの処理
	/// </summary>
	public void OnTroopsStrengthenClick()
	{
		_MenuBackground.NextNormalType();

		// Strengthen does not clear selections or write TroopsUnitSelect, so values set before
		// entering it carry over.
		m_MainHost.NextWindow(m_TopTroopsStrengthenList.Moniker());
		m_TitleHost.NextWindow(m_TitleTroopsStrengthenList.Moniker());
		m_HeaderHost.NextWindow(m_HeaderTroopsStrengthen.Moniker());
		m_FooterHost.NextWindow(m_FooterTroopsStrengthen.Moniker());
	}

	/// <summary>
	/// 編成：ユニット一覧ボタンの処理
	/// </summary>
	public void OnTroopsUnitListClick()
	{
		// 単純表示のフラグを折る
		MenuGameData.GetInstance().SimpleViewPage = false;
		// Uses the general m_HeaderTroops header rather than a list-specific one.
		m_MainHost.NextWindow( m_TopTroopsUnitList.Moniker() );
		m_TitleHost.NextWindow( m_TitleTroopsUnitList.Moniker() );
		m_HeaderHost.NextWindow( m_HeaderTroops.Moniker() );
		m_FooterHost.NextWindow( m_FooterTroopsUnitList.Moniker() );
	}

	/// <summary>
	/// 編成：ユニット詳細表示ボタンの処理
	/// </summary>
	public void OnTroopsUnitDetailViewClick()
	{
		// Only switches the four slots and writes no MenuGameData value.
		m_MainHost.NextWindow( m_TopTroopsUnitDetailView.Moniker() );
		m_TitleHost.NextWindow( m_TitleTroopsUnitDetailView.Moniker() );
		m_HeaderHost.NextWindow( m_HeaderTroopsUnitDetailView.Moniker() );
		m_FooterHost.NextWindow( m_FooterTroopsUnitDetailView.Moniker() );
	}
	/// <summary>
	/// 編成：ユニット詳細表示・ユニット変更ボタンの処理
	/// </summary>
	public void OnTroopsUnitDetailChangeUnitClick()
	{
		// Sends the troops top monikers to all four hosts and then calls
		// OnTroopsUnitDetailViewClick, so each host receives two NextWindow calls in a row and the
		// detail view is the later request. Unlike OnTroopsClick, this path does not clear
		// selections, reset the list mode, change the background or record a footer tab.
		m_MainHost.NextWindow( m_TopTroops.Moniker() );
		m_TitleHost.NextWindow( m_TitleTroops.Moniker() );
		m_HeaderHost.NextWindow( m_HeaderHomeMain.Moniker() );
		m_FooterHost.NextWindow( m_FooterMain.Moniker() );
		OnTroopsUnitDetailViewClick();
	}

	/// <summary>
	/// 編成：ユニット詳細表示簡易表示ボタンの処理
	/// </summary>
	public void OnTroopsUnitSimpleViewClick( WinMoniker thisMoniker )
	{
		// A null argument leaves PrevSubMoniker as it was, so a caller can open the simple view
		// without replacing the stored moniker. OnTroopsEquipmentSimpleViewClick has no such check
		// and stores whatever it is given.
		if( null != thisMoniker )
		{
			MenuGameData.GetInstance().PrevSubMoniker = thisMoniker;
		}
		// Set true here and set back to false by OnTroopsUnitListClick and
		// OnTroopsEquipmentListClick.
		MenuGameData.GetInstance().SimpleViewPage = true;

		m_MainHost.NextWindow( m_TopTroopsUnitSimpleView.Moniker() );
		m_TitleHost.NextWindow( m_TitleTroopsUnitSimpleView.Moniker() );
		m_HeaderHost.NextWindow( m_HeaderTroopsUnitSimpleView.Moniker() );

		// The footer is the home-only troops footer rather than a simple-view footer of its own.
		m_FooterHost.NextWindow(m_FooterTroopsHomeOnly.Moniker());
	}

	/// <summary>
	/// 編成：ユニット詳細表示着せ替えボタンの処理
	/// </summary>
	public void OnTroopsUnitFittingRoomClick()
	{
		m_MainHost.NextWindow( m_TopTroopsUnitFittingRoom.Moniker() );
		m_TitleHost.NextWindow( m_TitleTroopsUnitFittingRoom.Moniker() );
		m_HeaderHost.NextWindow( m_HeaderTroopsUnitFittingRoom.Moniker() );
		m_FooterHost.NextWindow( m_FooterTroopsUnitFittingRoom.Moniker() );
	}

	/// <summary>
	/// 編成：ユニット詳細表示強化ボタンの処理
	/// </summary>
	public void OnTroopsUnitEnhanceViewClick()
	{
		// Sets the composition mode to Enhance before the windows open.
		// OnTroopsUnitEnhanceViewBackClick reopens the same main window without writing this
		// value, so it keeps the value from before.
		MenuGameData.GetInstance().CompositionSelect = MenuGameData.CompositionSelectType.Enhance;
		m_MainHost.NextWindow( m_TopTroopsUnitEnhanceView.Moniker() );
		m_TitleHost.NextWindow( m_TitleTroopsUnitEnhanceView.Moniker() );
		m_HeaderHost.NextWindow( m_HeaderTroopsUnitEnhance.Moniker() );
		m_FooterHost.NextWindow( m_FooterTroopsUnitEnhanceView.Moniker() );
	}
	/// <summary>
	/// 編成：ユニット限界突破ボタンの処理
	/// </summary>
	public void OnTroopsUnitLimitBreakViewClick()
	{
		// Unlike the enhance entry, limit break also resets the list mode to Units. Evolution does
		// the same only when its argument is true.
		MenuGameData.GetInstance().TroopsUnitSelect = TroopsMainListMode.Units;
		MenuGameData.GetInstance().CompositionSelect = MenuGameData.CompositionSelectType.LimitBreak;
		m_MainHost.NextWindow(m_TopTroopsUnitLimitBreakView.Moniker());
		m_TitleHost.NextWindow(m_TitleTroopsUnitLimitBreakView.Moniker());
		m_HeaderHost.NextWindow(m_HeaderTroopsUnitLimitBreak.Moniker());
		m_FooterHost.NextWindow(m_FooterTroopsUnitLimitBreakView.Moniker());
	}
	/// <summary>
	/// 編成：ユニット限界突破確認ボタンの処理
	/// </summary>
	public void OnTroopsUnitLimitBreakConf()
	{
		// Confirmation step; it changes only the four slots and leaves the composition mode set by
		// OnTroopsUnitLimitBreakViewClick.
		m_MainHost.NextWindow(m_TopTroopsUnitLimitBreakConf.Moniker());
		m_TitleHost.NextWindow(m_TitleTroopsUnitLimitBreakConf.Moniker());
		m_HeaderHost.NextWindow(m_HeaderTroopsUnitLimitBreakConf.Moniker());
		m_FooterHost.NextWindow(m_FooterTroopsUnitLimitBreakConf.Moniker());

	}
	/// <summary>
	/// 編成：ユニット限界突破結果ボタンの処理
	/// </summary>
	public void OnTroopsUnitLimitBreakResult()
	{
		m_MainHost.NextWindow(m_TopTroopsUnitLimitBreakResult.Moniker());
		m_TitleHost.NextWindow(m_TitleTroopsUnitLimitBreakResult.Moniker());
		// The unit limit break, enhance and evolution result screens all use m_HeaderBasicShort
		// instead of a screen-specific header.
		m_HeaderHost.NextWindow(m_HeaderBasicShort.Moniker());
		m_FooterHost.NextWindow(m_FooterTroopsUnitLimitBreakResult.Moniker());
	}
	/// <summary>
	/// 編成：ユニット詳細表示強化ベースのが戻るボタンの処理
	/// </summary>
	public void OnTroopsUnitEnhanceViewBackClick()
	{
		// Same main, title and footer as OnTroopsUnitEnhanceViewClick, but the header is
		// m_HeaderTroops and CompositionSelect is not written.
		m_MainHost.NextWindow( m_TopTroopsUnitEnhanceView.Moniker() );
		m_TitleHost.NextWindow( m_TitleTroopsUnitEnhanceView.Moniker() );
		m_HeaderHost.NextWindow( m_HeaderTroops.Moniker() );
		m_FooterHost.NextWindow( m_FooterTroopsUnitEnhanceView.Moniker() );
	}

	/// <summary>
	/// 編成：ユニット強化実行ボタンの処理
	/// </summary>
	public void OnTroopsUnitEnhanceConf()
	{
		m_MainHost.NextWindow( m_TopTroopsUnitEnhanceConf.Moniker() );
		m_TitleHost.NextWindow( m_TitleTroopsUnitEnhanceConf.Moniker() );
		m_HeaderHost.NextWindow( m_HeaderTroopsUnitEnhanceConf.Moniker() );
		m_FooterHost.NextWindow( m_FooterTroopsUnitEnhanceConf.Moniker() );

	}
	/// <summary>
	/// 編成：ユニット強化結果ボタンの処理
	/// </summary>
	public void OnTroopsUnitEnhanceResult()
	{
		m_MainHost.NextWindow(m_TopTroopsUnitEnhanceResult.Moniker());
		m_TitleHost.NextWindow(m_TitleTroopsUnitEnhanceResult.Moniker());
		m_HeaderHost.NextWindow(m_HeaderBasicShort.Moniker());
		m_FooterHost.NextWindow(m_FooterTroopsUnitEnhanceResult.Moniker());
	}

	/// <summary>
	/// 編成：ユニット進化ベースボタンの処理
	/// </summary>
	public void OnTroopsUnitEvolutionBaseViewClick( bool isResetBilletChanger=true )
	{
		// The argument defaults to true, so a call without it resets the list mode just as the
		// limit-break entry does. Passing false keeps the current TroopsUnitSelect;
		// CompositionSelect still becomes Evolution either way.
		if (isResetBilletChanger)
		{
			// ユニット一覧モードに戻す
			MenuGameData.GetInstance().TroopsUnitSelect = TroopsMainListMode.Units;
		}

		// 進化にする
		MenuGameData.GetInstance().CompositionSelect = MenuGameData.CompositionSelectType.Evolution;

		m_MainHost.NextWindow(m_TopTroopsUnitEvolutionBase.Moniker());
		m_TitleHost.NextWindow(m_TitleTroopsUnitEvolutionBase.Moniker());
		m_HeaderHost.NextWindow(m_HeaderTroopsUnitEvolutionBase.Moniker());
		m_FooterHost.NextWindow(m_FooterTroopsUnitEvolutionBase.Moniker());

	}
	/// <summary>
	/// 編成：ユニット進化検討する
	/// </summary>
	public void OnTroopsUnitEvolutionMaterialViewClick()
	{
		// Moves to material selection without writing any mode; the Evolution mode set by the base
		// handler stays in place.
		m_MainHost.NextWindow(m_TopTroopsUnitEvolutionMaterial.Moniker());
		m_TitleHost.NextWindow(m_TitleTroopsUnitEvolutionMaterial.Moniker());
		m_HeaderHost.NextWindow(m_HeaderTroopsUnitEvolutionMaterial.Moniker());
		m_FooterHost.NextWindow(m_FooterTroopsUnitEvolutionMaterial.Moniker());
	}

	/// <summary>
	/// 編成：ユニット進化実行ボタンの処理
	/// </summary>
	public void OnTroopsUnitEvolutionConf()
	{
		m_MainHost.NextWindow(m_TopTroopsUnitEvolutionConf.Moniker());
		m_TitleHost.NextWindow(m_TitleTroopsUnitEvolutionConf.Moniker());
		m_HeaderHost.NextWindow(m_HeaderTroopsUnitEvolutionConf.Moniker());
		m_FooterHost.NextWindow(m_FooterTroopsUnitEvolutionConf.Moniker());

	}
	/// <summary>
	/// 編成：ユニット進化結果ボタンの処理
	/// </summary>
	public void OnTroopsUnitEvolutionResult()
	{
		m_MainHost.NextWindow(m_TopTroopsUnitEvolutionResult.Moniker());
		m_TitleHost.NextWindow(m_TitleTroopsUnitEvolutionResult.Moniker());
		m_HeaderHost.NextWindow(m_HeaderBasicShort.Moniker());
		m_FooterHost.NextWindow(m_FooterTroopsUnitEvolutionResult.Moniker());
	}

	/// <summary>
	/// 編成：ユニット回復ボタンの処理
	/// </summary>
	public void OnTroopsUnitRecoveryClick()
	{
		// Changes the background first, like OnTroopsClick, but clears no selections.
		_MenuBackground.NextNormalType();
		m_MainHost.NextWindow(m_TopTroopsUnitHealing.Moniker());
		m_TitleHost.NextWindow(m_TitleTroopsUnitHealing.Moniker());
		m_HeaderHost.NextWindow(m_HeaderTroopsUnitRecovery.Moniker());
		m_FooterHost.NextWindow(m_FooterTroopsUnitHealing.Moniker());
	}

	/// <summary>
	/// 編成：ユニット売却ボタンの処理
	/// </summary>
	public void OnTroopsUnitSellingClick()
	{
		// Same background change as recovery, then the four selling monikers.
		_MenuBackground.NextNormalType();
		m_MainHost.NextWindow(m_TopTroopsUnitSelling.Moniker());
		m_TitleHost.NextWindow(m_TitleTroopsUnitSelling.Moniker());
		m_HeaderHost.NextWindow(m_HeaderTroopsUnitSelling.Moniker());
		m_FooterHost.NextWindow(m_FooterTroopsUnitSelling.Moniker());
	}

	/// <summary>
	/// 編成：装備一覧ボタンの処理
	/// </summary>
	public void OnTroopsEquipmentListClick()
	{
		// Clears the picked-up equipment, weapon and cloth selections and turns the simple-view
		// flag off before opening the list, so the list does not start from selection or
		// simple-view state left by another screen.
		MenuGameData.GetInstance().SelectionPickupEquips.ClearSelects();
		MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
		MenuGameData.GetInstance().SelectionCloths.ClearSelects();
		MenuGameData.GetInstance().SimpleViewPage = false;
		m_MainHost.NextWindow( m_TopTroopsEquipmentList.Moniker() );
		m_TitleHost.NextWindow( m_TitleTroopsEquipmentList.Moniker() );
		m_HeaderHost.NextWindow( m_HeaderTroopsEquipmentList.Moniker() );
		m_FooterHost.NextWindow( m_FooterTroopsEquipmentList.Moniker() );
	}

	/// <summary>
	/// 編成：装備詳細表示ボタンの処理
	/// </summary>
	public void OnTroopsEquipmentDetailViewClick()
	{
		m_MainHost.NextWindow( m_TopTroopsEquipmentView.Moniker() );
		m_TitleHost.NextWindow( m_TitleTroopsEquipmentDetailView.Moniker() );
		m_HeaderHost.NextWindow( m_HeaderTroopsEquipmentView.Moniker() );
		m_FooterHost.NextWindow( m_FooterTroopsEquipmentDetailView.Moniker() );
	}
	/// <summary>
	/// 編成：装備詳細表示簡易表示ボタンの処理
	/// </summary>
	public void OnTroopsEquipmentSimpleViewClick( WinMoniker thisMoniker )
	{
		// Stores the argument unconditionally, null included, then sets the simple-view flag. The
		// main, header and footer monikers match the detail view, so only the title and the flag
		// separate the two.
		MenuGameData.GetInstance().PrevSubMoniker = thisMoniker;
		MenuGameData.GetInstance().SimpleViewPage = true;

		m_MainHost.NextWindow( m_TopTroopsEquipmentView.Moniker() );
		m_TitleHost.NextWindow( m_TitleTroopsEquipmentSimpleView.Moniker() );
		m_HeaderHost.NextWindow( m_HeaderTroopsEquipmentView.Moniker() );
		m_FooterHost.NextWindow( m_FooterTroopsEquipmentDetailView.Moniker() );
	}

	/// <summary>
	/// 編成：装備売却ボタンの処理
	/// </summary>
	public void OnTroopsEquipmentSellingClick()
	{
		m_MainHost.NextWindow(m_TopTroopsEquipmentSelling.Moniker());
		m_TitleHost.NextWindow(m_TitleTroopsEquipmentSelling.Moniker());
		m_HeaderHost.NextWindow(m_HeaderTroopsEquipmentSelling.Moniker());
		m_FooterHost.NextWindow(m_FooterTroopsEquipmentSelling.Moniker());
	}

	/// <summary>
	/// 編成：ビルドアップユニット一覧ボタンの処理
	/// </summary>
	public void OnTroopsBuildupUnitsListClick()
	{
		// The field names spell the screen differently (BuildupUnitList for main, BuildupUnitsList
		// elsewhere), but all four belong to this one screen.
		m_MainHost.NextWindow(m_TopTroopsBuildupUnitList.Moniker());
		m_TitleHost.NextWindow(m_TitleTroopsBuildupUnitsList.Moniker());
		m_HeaderHost.NextWindow(m_HeaderTroopsBuildupUnitsList.Moniker());
		m_FooterHost.NextWindow(m_FooterTroopsBuildupUnitsList.Moniker());
	}

	/// <summary>
	/// 編成：マナストーンチャージボタンの処理
	/// </summary>
	public void OnManastoneChargeClick()
	{
		// Only writes a log line; no window or game data changes.
		print("OnManastoneChargeClick");
	}
	#endregion

	#region フレンド

	/// <summary>
	/// フレンドボタンの処理
	/// </summary>
	public void OnFriendsClick()
	{
		// Tab handler for Friends; it clears no selections before switching.
		m_MainHost.NextWindow(m_TopFriends.Moniker());
		m_TitleHost.NextWindow(m_TitleFriends.Moniker());
		m_HeaderHost.NextWindow(m_HeaderHomeMain.Moniker());
		m_FooterHost.NextWindow(m_FooterMain.Moniker());
		m_FooterButtonFriends.EnableHighlight();
		m_FotterMenuObjectName = m_FooterButtonFriends.gameObject.name;
	}

	/// <summary>
	/// フレンドボタンの処理
	/// </summary>
	public void OnFriendsClickSkipTransition()
	{
		// Skip variant of OnFriendsClick; it still highlights and records the Friends tab.
		m_MainHost.NextWindow(m_TopFriends.Moniker(), true);
		m_TitleHost.NextWindow(m_TitleFriends.Moniker(), true);
		m_HeaderHost.NextWindow(m_HeaderHomeMain.Moniker(), true);
		m_FooterHost.NextWindow(m_FooterMain.Moniker(), true);
		m_FooterButtonFriends.EnableHighlight();
		m_FotterMenuObjectName = m_FooterButtonFriends.gameObject.name;
	}

	/// <summary>
	/// フレンド：プロフィールボタンの処理
	/// </summary>
	public void OnFriendsProfileClick()
	{
		m_MainHost.NextWindow(m_TopFriendsProfile.Moniker());
		m_TitleHost.NextWindow(m_TitleFriendsProfile.Moniker());
		m_HeaderHost.NextWindow(m_HeaderFriendsProfile.Moniker());
		m_FooterHost.NextWindow(m_FooterFriendsProfile.Moniker());
	}

	/// <summary>
	/// フレンド：フレンド検索ボタンの処理
	/// </summary>
	public void OnFriendsSearchClick()
	{
		// Search, list, offer and request all send the shared m_HeaderFriends header.
		m_MainHost.NextWindow(m_TopFriendsSearch.Moniker());
		m_TitleHost.NextWindow(m_TitleFriendsSearch.Moniker());
		m_HeaderHost.NextWindow(m_HeaderFriends.Moniker());
		m_FooterHost.NextWindow(m_FooterFriendsSearch.Moniker());
	}

	/// <summary>
	/// フレンド：フレンド一覧ボタンの処理
	/// </summary>
	public void OnFriendsListViewClick()
	{
		m_MainHost.NextWindow(m_TopFriendsListView.Moniker());
		m_TitleHost.NextWindow(m_TitleFriendsListView.Moniker());
		m_HeaderHost.NextWindow(m_HeaderFriends.Moniker());
		m_FooterHost.NextWindow(m_FooterFriendsListView.Moniker());
	}

	/// <summary>
	/// フレンド：オファー一覧ボタンの処理
	/// </summary>
	public void OnFriendOfferViewClick()
	{
		// The offer view reuses the friends list-view footer, and the request view below does the
		// same.
		m_MainHost.NextWindow(m_TopFriendsOfferView.Moniker());
		m_TitleHost.NextWindow(m_TitleFriendsOfferView.Moniker());
		m_HeaderHost.NextWindow(m_HeaderFriends.Moniker());
		m_FooterHost.NextWindow(m_FooterFriendsListView.Moniker());
	}

	/// <summary>
	/// フレンド：依頼一覧ボタンの処理
	/// </summary>
	public void OnFriendRequestViewClick()
	{
		m_MainHost.NextWindow(m_TopFriendsRequestView.Moniker());
		m_TitleHost.NextWindow(m_TitleFriendsRequestView.Moniker());
		m_HeaderHost.NextWindow(m_HeaderFriends.Moniker());
		m_FooterHost.NextWindow(m_FooterFriendsListView.Moniker());
	}
	#endregion

	#region 集積所

	/// <summary>
	/// 集積所ボタンの処理
	/// </summary>
	public void OnBarracksClick()
	{
		// Unlike the Home and Troops tab handlers, this tab clears no selection before switching.
		m_MainHost.NextWindow(m_TopBarracks.Moniker());
		m_TitleHost.NextWindow(m_TitleBarracks.Moniker());
		m_HeaderHost.NextWindow(m_HeaderHomeMain.Moniker());
		m_FooterHost.NextWindow(m_FooterMain.Moniker());
		m_FooterButtonBarracks.EnableHighlight();
		m_FotterMenuObjectName = m_FooterButtonBarracks.gameObject.name;
	}

	/// <summary>
	/// 集積所：手荷物部屋ボタンの処理
	/// </summary>
	public void OnBarracksBaggageRoomClick()
	{
		m_MainHost.NextWindow(m_TopBarracksBaggageRoom.Moniker());
		m_TitleHost.NextWindow(m_TitleBarracksBaggageRoom.Moniker());
		// The baggage room is paired with the present-box header and its own footer.
		m_HeaderHost.NextWindow(m_HeaderBarracksPresentBox.Moniker());
		m_FooterHost.NextWindow(m_FooterBarracksBaggageRoom.Moniker());
	}

	/// <summary>
	/// 集積所：ガチャボタンの処理
	/// </summary>
	public void OnBarracksGachaClick()
	{
		m_MainHost.NextWindow(m_TopBarracksGacha.Moniker());
		m_TitleHost.NextWindow(m_TitleBarracksGacha.Moniker());
		m_HeaderHost.NextWindow(m_HeaderBarracksGacha.Moniker());
		m_FooterHost.NextWindow(m_FooterBarracksGacha.Moniker());
	}

	/// <summary>
	/// 集積所：設定ボタンの処理
	/// </summary>
	public void OnBarracksSystemClick()
	{
		// The system and option screens share m_HeaderBarracks and differ in the other three
		// slots.
		m_MainHost.NextWindow(m_TopBarracksSystem.Moniker());
		m_TitleHost.NextWindow(m_TitleBarracksSystem.Moniker());
		m_HeaderHost.NextWindow(m_HeaderBarracks.Moniker());
		m_FooterHost.NextWindow(m_FooterBarracksSystem.Moniker());
	}

	/// <summary>
	/// 集積所：設定ボタンの処理
	/// </summary>
	public void OnBarracksOptionClick()
	{
		m_MainHost.NextWindow(m_TopBarracksOption.Moniker());
		m_TitleHost.NextWindow(m_TitleBarracksOption.Moniker());
		m_HeaderHost.NextWindow(m_HeaderBarracks.Moniker());
		m_FooterHost.NextWindow(m_FooterBarracksOption.Moniker());
	}

	/// <summary>
	/// 集積所：ユニット図鑑ボタンの処理
	/// </summary>
	public void OnUnitCollectionListClick()
	{
		// The unit collection fields use an unprefixed name in the Top, Title and Footer groups
		// and a Barracks-prefixed name in the Header group.
		m_MainHost.NextWindow(m_TopUnitCollectionList.Moniker());
		m_TitleHost.NextWindow(m_TitleUnitCollectionList.Moniker());
		m_HeaderHost.NextWindow(m_HeaderBarracksUnitCollectionList.Moniker());
		m_FooterHost.NextWindow(m_FooterUnitCollectionList.Moniker());
	}

	/// <summary>
	/// ユニット図鑑：カード表示の目印メソッド。
	/// </summary>
	public void OnUnitCollectionCardViewClick()
	{
		// 何もしません。
	}

	/// <summary>
	/// ユニット図鑑：モデル表示の目印メソッド。
	/// </summary>
	public void OnUnitCollectionModelViewClick()
	{
		// 何もしません。
	}

	/// <summary>
	/// 集積所：アイテムボタンの処理
	/// </summary>
	public void OnBarracksItemListClick()
	{
		// Every slot gets a moniker specific to the item list.
		m_MainHost.NextWindow(m_TopBarracksItemList.Moniker());
		m_TitleHost.NextWindow(m_TitleBarracksItemList.Moniker());
		m_HeaderHost.NextWindow(m_HeaderBarracksItemList.Moniker());
		m_FooterHost.NextWindow(m_FooterBarracksItemList.Moniker());
	}

	/// <summary>
	/// 集積所：ショップボタンの処理
	/// </summary>
	public void OnBarracksShopMenuClick()
	{
		// Every slot gets a moniker specific to the shop menu.
		m_MainHost.NextWindow(m_TopBarracksShopMenu.Moniker());
		m_TitleHost.NextWindow(m_TitleBarracksShopMenu.Moniker());
		m_HeaderHost.NextWindow(m_HeaderBarracksShopMenu.Moniker());
		m_FooterHost.NextWindow(m_FooterBarracksShopMenu.Moniker());
	}

	/// <summary>
	/// 集積所：アイテム交換ボタンの処理
	/// </summary>
	public void OnBarracksItemExchangeClick()
	{
		// Every slot gets a moniker specific to item exchange.
		m_MainHost.NextWindow(m_TopBarracksItemExchange.Moniker());
		m_TitleHost.NextWindow(m_TitleBarracksItemExchange.Moniker());
		m_HeaderHost.NextWindow(m_HeaderBarracksItemExchange.Moniker());
		m_FooterHost.NextWindow(m_FooterBarracksItemExchange.Moniker());
	}

	/// <summary>
	/// 編成：スキルボタンの処理
	/// </summary>
	public void OnTroopsSkillViewClick()
	{
		// Placed in the barracks region but sends the troops skill-state monikers to all four
		// slots.
		m_MainHost.NextWindow( m_TopTroopsSkillState.Moniker() );
		m_TitleHost.NextWindow( m_TitleTroopsSkillState.Moniker() );
		m_HeaderHost.NextWindow( m_HeaderTroopsSkillState.Moniker() );
		m_FooterHost.NextWindow( m_FooterTroopsSkillState.Moniker() );
	}
	/// <summary>
	/// 編成：任務マーカー遷移ボタンの処理
	/// </summary>
	public void OnTroopsWorkingMenuClick()
	{
		// Logs the handler name on every call before switching windows; the handlers below follow
		// the same pattern.
		Debug.Log("OnTroopsWorkingMenuClick");
		m_MainHost.NextWindow(m_TopTroopsWorkingMenu.Moniker());
		m_TitleHost.NextWindow(m_TitleTroopsWorkingMenu.Moniker());
		m_HeaderHost.NextWindow(m_HeaderTroopsWorkingMenu.Moniker());
		m_FooterHost.NextWindow(m_FooterTroopsWorkingMenu.Moniker());
	}

	/// <summary>
	/// 編成：任務用パーティ選択マーカー遷移ボタンの処理
	/// </summary>
	public void OnTroopsWorkPartySelectClick()
	{
		Debug.Log("OnTroopsWorkPartySelectClick");
		m_MainHost.NextWindow(m_TopTroopsWorkPartySelect.Moniker());
		m_TitleHost.NextWindow(m_TitleTroopsWorkPartySelect.Moniker());
		m_HeaderHost.NextWindow(m_HeaderTroopsWorkPartySelect.Moniker());
		m_FooterHost.NextWindow(m_FooterTroopsWorkPartySelect.Moniker());
	}

	/// <summary>
	/// 編成：装備強化素材選択マーカー遷移ボタンの処理
	/// </summary>
	public void OnClick_TroopsEquipEnhaceSelect()
	{
		// Four handlers cover the equipment enhance screens (select, view, conf, result), one
		// moniker per slot each. None of them writes MenuGameData or changes the background.
		Debug.Log("OnClick_TroopsEquipEnhaceSelect");
		m_MainHost.NextWindow( m_TopTroopsEquipmentEnhanceSelect.Moniker() );
		m_TitleHost.NextWindow( m_TitleTroopsEquipmentEnhanceSelect.Moniker() );
		m_HeaderHost.NextWindow( m_HeaderTroopsEquipmentEnhanceSelect.Moniker() );
		m_FooterHost.NextWindow( m_FooterTroopsEquipmentEnhanceSelect.Moniker() );
	}

	/// <summary>
	/// 編成：装備強化確認マーカー遷移ボタンの処理
	/// </summary>
	public void OnClick_TroopsEquipEnhaceView()
	{
		Debug.Log("OnClick_TroopsEquipEnhaceView");
		m_MainHost.NextWindow( m_TopTroopsEquipmentEnhanceView.Moniker() );
		m_TitleHost.NextWindow( m_TitleTroopsEquipmentEnhanceView.Moniker() );
		m_HeaderHost.NextWindow( m_HeaderTroopsEquipmentEnhanceView.Moniker() );
		m_FooterHost.NextWindow( m_FooterTroopsEquipmentEnhanceView.Moniker() );
	}

	/// <summary>
	/// 編成：装備強化実行マーカー遷移ボタンの処理
	/// </summary>
	public void OnClick_TroopsEquipEnhaceConf()
	{
		Debug.Log("OnClick_TroopsEquipEnhaceConf");
		m_MainHost.NextWindow( m_TopTroopsEquipmentEnhanceConf.Moniker() );
		m_TitleHost.NextWindow( m_TitleTroopsEquipmentEnhanceConf.Moniker() );
		m_HeaderHost.NextWindow( m_HeaderTroopsEquipmentEnhanceConf.Moniker() );
		m_FooterHost.NextWindow( m_FooterTroopsEquipmentEnhanceConf.Moniker() );
	}

	/// <summary>
	/// 編成：装備強化結果マーカー遷移ボタンの処理
	/// </summary>
	public void OnClick_TroopsEquipEnhaceResult()
	{
		Debug.Log("OnClick_TroopsEquipEnhaceResult");
		m_MainHost.NextWindow( m_TopTroopsEquipmentEnhanceResult.Moniker() );
		m_TitleHost.NextWindow( m_TitleTroopsEquipmentEnhanceResult.Moniker() );
		// The equipment enhance result uses m_HeaderBasic, while the unit result screens use
		// m_HeaderBasicShort.
		m_HeaderHost.NextWindow( m_HeaderBasic.Moniker() );
		m_FooterHost.NextWindow( m_FooterTroopsEquipmentEnhanceResult.Moniker() );
	}
	#endregion

}
