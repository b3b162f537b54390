// Example host: the HomeMenu scene's skeleton as the scene file held it: MyRoomTop's four window hosts with their monikers
// (address = MyRoomTop's field name, index by the name's area, group), the page controls, each page's view and the footer tabs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class HomeMenu
{
	// Per component type (a view, a header/footer content or a part of them): what it needs beyond the skeleton and the fill.
	// Run on every such component of the built scene before the engine fills the rest; the area helpers add theirs with Part.
	public static readonly Dictionary<Type, Action<Component>> Parts = new Dictionary<Type, Action<Component>>();

	public static void Part<T>(Action<T> part) where T : Component
	{
		Parts.TryGetValue(typeof(T), out var before);
		Parts[typeof(T)] = before + (c => part((T)c));
	}

	// The parts by area.
	static HomeMenu()
	{
		// Home: the favourite units' icons each sit in a slot that the page shows once the icon has loaded.
		Part<BBSListView>(v =>
		{
			for (int i = 1; i <= 5; i++)
				Slot(v, "_PickupUnit" + i);
			Carry(v, "_BannerScrollRoot", typeof(UIScrollView), typeof(UICenterOnChild));	// the banner strip scrolls and centres a banner
		});
		// Quests: a party page shows five unit icons; a unit's row in the party list has its terrain effects.
		Part<PartyScrollListElement>(e => Many(e, "_UnitIcons", 5));
		Part<MapSelectScrollPanel>(p => Prefabs(p, "_ListElementPrefabs", 5, typeof(MapSelectDifficultyListElement)));	// a card per difficulty, then VS, capture
		Part<MapSelectDifficultyListElement>(e => Carry(e, "_GameStartButton", typeof(BoxCollider)));
		Part<AdvancePartySelectView>(v => { Carry(v, "m_UnitSelectBtn", typeof(BoxCollider)); Carry(v, "m_FriendSelectBtn", typeof(BoxCollider)); });
		Part<UnitPartySelectContent>(c => Terrain(Get<ObjectList>(c, "_Effect")));
		// Troops: a posed unit (the troops' page, previews) moves as a body, plays its motions under its model's root, has a voice.
		Part<UnitControllerPose>(u =>
		{
			Carry(u, null, typeof(Rigidbody), typeof(CapsuleCollider));
			Carry(u, "modelRoot", typeof(Animation));
			Scenes.Child(u.gameObject, "Voice", typeof(AudioSource), typeof(UnitAudioSource));
		});
		// The detail page's buttons (the code enables the UIButton beneath each).
		Part<UnitDetailView>(v =>
		{
			Carry(v, "_UnitEnhanceButton", typeof(UIButton));
			Carry(v, "_SetLeaderButton", typeof(UIButton));
			foreach (var terrain in new[] { "Plain", "Wasteland", "Desert", "Water", "Bush", "Air" })
				Terrain(Get<ObjectList>(v, "_FitEffect" + terrain));
		});
		// The fitting room lights one of four slot icons; evolution shows up to five materials.
		Part<UnitFittingRoomUnderPanel>(p =>
		{
			Many(p, "_IconLight", 4);
			foreach (var slot in new[] { "Weapon", "Upper", "Downer", "Head" })
			{
				Many(p, "_Icon" + slot, 2);	// the slot's two fitness marks
				Terrain(Get<ObjectList>(p, "_" + slot + "Effect"));
			}
		});
		Part<UnitEvolutionConfContent>(c => Many(c, "_MaterialIcons", 5));
		Part<EvolutionUnitListContent>(c => Many(c, "_RequiredItemIcons", 5));
		Part<UnitFittingRoomView>(v =>
		{
			Carry(v, "_AutoEquipLabel", typeof(UILabel));
			Carry(v, "_TagLabel", typeof(TweenAlpha));
			Carry(v, "_TagBoard", typeof(TweenAlpha));
			foreach (var terrain in new[] { "Plain", "WasteLand", "Desert", "Water", "Bush", "Air" })
				Terrain(Get<ObjectList>(v, "_" + terrain + "Effect"));
		});
		// A unit's four equipment slots: each icon is an equipment icon, with its terrain and event effects.
		Part<UnitEquipmentIcons>(icons =>
		{
			foreach (var slot in new[] { "Weapon", "Upper", "Downer", "Head" })
			{
				Carry(icons, "_" + slot + "Icon", typeof(UIEquipmentIcon));
				Terrain(Get<ObjectList>(icons, "_" + slot + "Effect"));
			}
		});
		// Barracks: the picture book shows five units a row, each a button; the gacha's list has a card per gacha type.
		Part<UnitPicturebookContent>(c => Many(c, "_PicturebookIconList", 5));
		Part<PicturebookIcon>(i => Carry(i, null, typeof(UIButton)));
		Part<UnitCollectionListView>(v => Carry(v, null, typeof(SortOrderController)));	// its sort window sits on the page
		Part<GachaScrollPanel>(p => Prefabs(p, "_GachaListElementPrefabs", Enum.GetValues(typeof(GachaUseGachaType)).Length, typeof(GachaListElement)));
		// The exchange's tabs are buttons with a highlight.
		Part<ItemExchangeView>(v =>
		{
			foreach (var tab in new[] { "Event", "Sale", "Normal" })
			{
				var list = Get<ObjectList>(v, "_ButtonShopList" + tab);
				Carry(list, null, typeof(UIButton));
				Many(list, "ListItems", 0, "highlight");
			}
		});
		HomeHolds.Register();
		HomeUnits.Register();
		HomeGoods.Register();
		HomeQuests.Register();
		HomeSocial.Register();
		HomeSort.Register();
		HomeScreens.Register();
	}

	// A prefab asset carrying the components, with the parts their types need (Parts), filled as a scene's.
	public static GameObject Asset(string name, params Type[] components)
	{
		return EngineHost.Prefab(() =>
		{
			var go = new GameObject(name, components);
			foreach (var c in go.GetComponents<Component>().Where(c => !(c is Transform)))
				Fill(c, new Dictionary<Type, Component>(), new List<Type> { c.GetType() });
			foreach (var c in go.GetComponentsInChildren<Component>(true))
				if (Parts.TryGetValue(c.GetType(), out var part))
					part(c);
			Dress(go);
			return go;
		});
	}

	// Fills a list or array field with child parts of its element type (named, or numbered).
	public static void Many(Component owner, string field, int count, params string[] names)
	{
		var t = Element(owner, field);
		SetMany(owner, field, Enumerable.Range(0, names.Length > 0 ? names.Length : count).Select(i =>
		{
			var go = Scenes.Child(owner.gameObject, names.Length > 0 ? names[i] : field + i, t == typeof(GameObject) ? Type.EmptyTypes : new[] { t });
			if (t == typeof(GameObject))
				return go;
			var c = go.GetComponents<Component>().First(t.IsInstanceOfType);
			if (Parts.TryGetValue(t, out var part))
				part(c);
			return (object)c;
		}).ToArray());
	}

	// Fills a list or array field of prefabs with assets carrying the components.
	public static void Prefabs(Component owner, string field, int count, params Type[] components)
	{
		SetMany(owner, field, Enumerable.Range(0, count).Select(i => (object)Asset(field + i, components)).ToArray());
	}

	static Type Element(Component owner, string field)
	{
		var ft = owner.GetType().GetField(field, Any).FieldType;
		return ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
	}

	static void SetMany(Component owner, string field, object[] items)
	{
		var f = owner.GetType().GetField(field, Any);
		var a = Array.CreateInstance(Element(owner, field), items.Length);
		Array.Copy(items, a, items.Length);
		f.SetValue(owner, f.FieldType.IsArray ? a : Activator.CreateInstance(f.FieldType, a));
	}

	// The part in the named field.
	public static T Get<T>(Component owner, string field) { return (T)owner.GetType().GetField(field, Any).GetValue(owner); }

	// Adds components to the object of the part in the named field (null: the owner's own object).
	public static void Carry(Component owner, string field, params Type[] components)
	{
		var v = field == null ? owner : Get<object>(owner, field);
		var go = v as GameObject ?? ((Component)v).gameObject;
		foreach (var t in components)
			if (go.GetComponent(t.Name) == null)
				typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(t).Invoke(go, null);
	}

	// The part in the field (null: the owner's own object) is a button whose click calls the target's (the owner's) method,
	// an onClick delegate as the scene set it.
	public static void Button(Component owner, string field, string method, MonoBehaviour target = null)
	{
		Button(owner, field, Call(target ?? (MonoBehaviour)owner, method));
	}

	// A delegate to the target's method by name, so a prefab's copy calls its own.
	public static EventDelegate Call(MonoBehaviour target, string method)
	{
		var call = new EventDelegate();
		call.Set(target, method);
		return call;
	}

	public static void Button(Component owner, string field, EventDelegate call)
	{
		Carry(owner, field, typeof(UIButton));
		var part = field == null ? owner : Get<object>(owner, field);
		((part as GameObject) ?? ((Component)part).gameObject).GetComponent<UIButton>().onClick.Add(call);
	}

	// A terrain effect list: the effects a unit's terrain fitness shows.
	public static void Terrain(ObjectList list)
	{
		Many(list, "ListItems", 0, "TerrainProper", "TerrainProper_AuraMiniShine", "TerrainProper_Aura");
	}

	// Puts the part in the named field into a slot of its own (a parent that the code shows and hides).
	public static void Slot(Component owner, string field)
	{
		var part = Get<Component>(owner, field);
		part.transform.parent = Scenes.Child(owner.gameObject, field + "Slot").transform;
	}

	// The main host's pages: field, view, group. Group 1 is each area's top page (the five scroll on one TopPageControl;
	// ItemExchangeView takes IsEqual(Home, 1) for the home top, 0 is a cleared moniker); the numbers the code compares are
	// kept (TroopsMenu, AdvanceMenu; Advance 2/7/8/9, Friends 3-6, Troops 18 in FriendProfileView, ItemExchangeView,
	// EquipmentSellingListView ...), the others follow the order of MyRoomTop's fields.
	static readonly (string field, Type view, int group)[] Pages =
	{
		("m_TopHome", typeof(BBSListView), 1), ("m_TopHomeMission", typeof(MissionListView), 2), ("m_TopHomeProfile", typeof(MyProfileView), 3),
		("m_TopAdvance", typeof(AdvanceMainView), 1), ("m_TopAdvanceMap", typeof(AdvanceMapView), 2), ("m_TopAdvancePartySelect", typeof(AdvancePartySelectView), (int)AdvanceMenu.Party),
		("m_TopAdvanceBoss", typeof(AdvanceBossListView), 5), ("m_TopAdvanceRanking", typeof(AdvanceRankingListView), 6),
		("m_TopAdvanceNormalVS", typeof(MatchingVSListView), 7), ("m_TopAdvanceEventVS", typeof(EventVSListView), 8), ("m_TopAdvancePanelEvent", typeof(AdvancePanelEventView), 9),
		("m_TopTroops", typeof(TroopsMainView), 1), ("m_TopTroopsUnitList", typeof(TroopsListView), 2), ("m_TopTroopsUnitDetailView", typeof(UnitDetailView), (int)TroopsMenu.UnitPassive),
		("m_TopTroopsUnitSimpleView", typeof(UnitSimpleView), 4), ("m_TopTroopsUnitFittingRoom", typeof(UnitFittingRoomView), 5),
		("m_TopTroopsUnitEnhanceView", typeof(UnitEnhanceListView), (int)TroopsMenu.Enhance), ("m_TopTroopsUnitEnhanceConf", typeof(UnitEnhanceConfView), 9), ("m_TopTroopsUnitEnhanceResult", typeof(UnitEnhanceResultView), 10),
		("m_TopTroopsUnitLimitBreakView", typeof(UnitLimitBreakListView), (int)TroopsMenu.LimitBreak), ("m_TopTroopsUnitLimitBreakConf", typeof(UnitLimitBreakConfView), 12), ("m_TopTroopsUnitLimitBreakResult", typeof(UnitLimitBreakResultView), 13),
		("m_TopTroopsUnitHealing", typeof(UnitRecoveryListView), 14), ("m_TopTroopsUnitSelling", typeof(UnitSellingListView), 15),
		("m_TopTroopsEquipmentList", typeof(EquipmentListView), 18), ("m_TopTroopsEquipmentView", typeof(EquipmentDetailView), (int)TroopsMenu.Equipment), ("m_TopTroopsEquipmentSelling", typeof(EquipmentSellingListView), 20),
		("m_TopTroopsEquipmentEnhanceSelect", typeof(EquipmentEnhanceSelect), (int)TroopsMenu.EquipEnhanceSelect), ("m_TopTroopsEquipmentEnhanceView", typeof(EquipmentEnhanceListView), 22),
		("m_TopTroopsEquipmentEnhanceConf", typeof(EquipmentEnhanceConfView), 23), ("m_TopTroopsEquipmentEnhanceResult", typeof(EquipmentEnhanceResultView), 24),
		("m_TopTroopsStrengthenList", typeof(StrengthenMenuView), 25), ("m_TopTroopsBuildupUnitList", typeof(BuildupUnitListView), (int)TroopsMenu.SpSkill), ("m_TopTroopsSkillState", typeof(TroopsSkillStateView), 32),
		("m_TopTroopsUnitEvolutionBase", typeof(UnitEvolutionBaseView), (int)TroopsMenu.Evolution), ("m_TopTroopsUnitEvolutionMaterial", typeof(UnitEvolutionMaterialView), 42),
		("m_TopTroopsUnitEvolutionConf", typeof(UnitEvolutionConfView), 43), ("m_TopTroopsUnitEvolutionResult", typeof(UnitEvolutionResultView), 44),
		("m_TopTroopsWorkingMenu", typeof(TroopsWorkingMenuView), 51), ("m_TopTroopsWorkPartySelect", typeof(TroopsWorkPartySelect), (int)TroopsMenu.WorkPartyEdit),
		("m_TopFriends", typeof(FriendMenuView), 1), ("m_TopFriendsProfile", typeof(FriendProfileView), 2), ("m_TopFriendsSearch", typeof(FriendSearchView), 3),
		("m_TopFriendsListView", typeof(FriendListView), 4), ("m_TopFriendsOfferView", typeof(FriendOfferListView), 5), ("m_TopFriendsRequestView", typeof(FriendRequestListView), 6),
		("m_TopBarracks", typeof(BarracksMenuView), 1), ("m_TopBarracksBaggageRoom", typeof(BaggageRoomListView), 2), ("m_TopBarracksSystem", typeof(BarracksSystemView), 3),
		("m_TopBarracksOption", typeof(BarracksOptionView), 4), ("m_TopBarracksGacha", typeof(BarracksGachaView), 5), ("m_TopBarracksItemList", typeof(ItemListView), 6),
		("m_TopBarracksShopMenu", typeof(ShopMenuView), 7), ("m_TopBarracksItemExchange", typeof(ItemExchangeView), (int)ShopTopTabView.TabType.ItemExchange),
		("m_TopUnitCollectionList", typeof(UnitCollectionListView), 9),
	};

	// Header contents other than the plain HeaderBaseControl (null: none), with the page whose view the header serves
	// (a troop header's _PivotView; the view's header field).
	static readonly (string field, Type content, Type page)[] Headers =
	{
		("m_HeaderEmpty", null, null), ("m_HeaderHomeMain", typeof(MainHeaderControl), null),
		("m_HeaderTroops", typeof(TroopsHeaderMainControl), typeof(TroopsListView)),
		("m_HeaderTroopsUnitLimitBreak", typeof(TroopsHeaderMainControl), typeof(UnitLimitBreakListView)),
		("m_HeaderTroopsUnitEvolutionBase", typeof(TroopsHeaderMainControl), typeof(UnitEvolutionBaseView)),
		("m_HeaderTroopsBuildupUnitsList", typeof(TroopsHeaderMainControl), typeof(BuildupUnitListView)),
		("m_HeaderTroopsUnitEnhance", typeof(TroopsHeaderEnhanceControl), typeof(UnitEnhanceListView)),
		("m_HeaderTroopsUnitDetailView", typeof(UnitViewHeaderControl), typeof(UnitDetailView)),
		("m_HeaderTroopsUnitSimpleView", typeof(UnitViewHeaderControl), null), ("m_HeaderTroopsUnitFittingRoom", typeof(UnitViewHeaderControl), null),
		("m_HeaderTroopsEquipmentView", typeof(EquipmentHeaderControl), null),
		("m_HeaderBarracksPresentBox", typeof(HeaderPresentBoxControl), null), ("m_HeaderBarracksShopMenu", typeof(HeaderExtension), null),
	};

	// Footer contents (the others hold only buttons): the quest footer, and stage select's party panel with its side menu.
	static readonly (string field, Type content, Type side)[] Footers =
	{
		("m_FooterAdvance", typeof(AdvanceFooter), null),
		("m_FooterAdvanceStageSelect", typeof(AdvanceMapSelectView), typeof(AdvanceMapSelectSideMenuContent)),
	};

	// Each page list (CameraListView) with the row its content prefab carries (the row that reads the list's data).
	static readonly (Type view, string field, Type row)[] Lists =
	{
		(typeof(BBSListView), "m_CameraListView", typeof(BBSListContent)), (typeof(MissionListView), "_CameraListView", typeof(MissionListContent)),
		(typeof(TroopsListView), "m_UnitsCameraListView", typeof(UnitListContent)), (typeof(TroopsListView), "m_BilletsCameraListView", typeof(BilletListContent)),
		(typeof(UnitEnhanceListView), "_UnitsCameraListView", typeof(UnitEnhanceUnitListContent)), (typeof(UnitEnhanceListView), "_BilletsCameraListView", typeof(UnitEnhanceBilletListContent)),
		(typeof(UnitEnhanceListView), "_EquipmentsCameraListView", typeof(UnitEnhanceEquipmentListContent)), (typeof(UnitEnhanceConfView), "_UnitsCameraListView", typeof(UnitEnhanceMateralListContent)),
		(typeof(BuildupUnitListView), "_UnitsCameraListView", typeof(BuildupUnitListContent)), (typeof(BuildupUnitListView), "_BilletsCameraListView", typeof(BuildupBilletListContent)),
		(typeof(UnitEvolutionBaseView), "_UnitsCameraListView", typeof(EvolutionUnitListContent)), (typeof(UnitEvolutionBaseView), "_BilletsCameraListView", typeof(EvolutionBilletListContent)),
		(typeof(UnitEvolutionMaterialView), "_SliderCameraListView", typeof(UnitEvolutionSliderContent)),
		(typeof(UnitLimitBreakListView), "m_UnitsCameraListView", typeof(UnitListContent)), (typeof(UnitLimitBreakListView), "m_BilletsCameraListView", typeof(BilletListContent)),
		(typeof(UnitLimitBreakConfView), "_UnitsCameraListView", typeof(UnitPickupListContent)), (typeof(UnitRecoveryListView), "_UnitsCameraListView", typeof(UnitRecoveryContent)),
		(typeof(UnitSellingListView), "m_UnitsCameraListView", typeof(UnitPickupListContent)), (typeof(TroopsWorkPartySelect), "_CameraListView", typeof(UnitWorkPartySelectContent)),
		(typeof(TroopsSkillStateView), "_CameraListView", typeof(TroopsSkillContent)), (typeof(UnitFittingRoomView), "m_CameraListView", typeof(FittingIconListContent)),
		(typeof(EquipmentListView), "_CameraListView", typeof(EquipmentListContent)), (typeof(EquipmentEnhanceSelect), "_CameraListView", typeof(EquipmentEnhanceListContent)),
		(typeof(EquipmentEnhanceListView), "_CameraListView", typeof(EquipmentListContent)), (typeof(EquipmentEnhanceConfView), "_CameraListView", typeof(EquipmentPickupListContent)),
		(typeof(EquipmentSellingListView), "m_CameraListView", typeof(EquipmentPickupListContent)),
		(typeof(FriendListView), "_CameraListView", typeof(FriendListContent)), (typeof(FriendOfferListView), "_CameraListView", typeof(FriendPickupListContent)),
		(typeof(FriendRequestListView), "_CameraListView", typeof(FriendPickupListContent)), (typeof(FriendSearchView), "_CameraListView", typeof(FriendPickupListContent)),
		(typeof(FriendProfileView), "_CameraListView", typeof(FriendBBSListContent)),
		(typeof(AdvancePartySelectView), "m_UnitsCameraListView", typeof(UnitPartySelectContent)), (typeof(AdvancePartySelectView), "m_FriendsCameraListView", typeof(FriendUnitListContent)),
		(typeof(AdvanceRankingListView), "m_CameraListView", typeof(AdvanceRankingListContent)), (typeof(AdvanceBossListView), "m_CameraListView", typeof(AdvanceBossListContent)),
		(typeof(AdvancePanelEventView), "_FullListView", typeof(ItemRewardIndividualListContent)), (typeof(AdvancePanelEventView), "_IndividualListView", typeof(ItemRewardIndividualListContent)),
		(typeof(AdvancePanelEventView), "_OverallListView", typeof(ItemRewardOverallListContent)),
		(typeof(MatchingVSListView), "_CameraListView", typeof(MatchingVSListContent)), (typeof(EventVSListView), "m_CameraListView", typeof(EventVSListContent)),
		(typeof(BaggageRoomListView), "_CameraListView", typeof(ItemStockListContent)), (typeof(ItemListView), "_CameraListView", typeof(ItemListContent)),
		(typeof(ItemExchangeView), "_CameraListView", typeof(ItemExchangeListContent)), (typeof(UnitCollectionListView), "_CameraListView", typeof(UnitPicturebookContent)),
	};

	// Prefabs the parts instantiate, with the components the code takes from the copy (owner type, field, components).
	static readonly (Type owner, string field, Type[] parts)[] Assets =
	{
		(typeof(AdvanceMainView), "m_ScenarioButtonPrefab", new[] { typeof(AdvanceScenarioButton) }), (typeof(AdvanceMainView), "m_SpecialButtonPrefab", new[] { typeof(AdvanceSpecialButton) }),
		(typeof(AdvanceMainView), "m_EventButtonPrefab", new[] { typeof(AdvanceEventButton) }), (typeof(AdvanceMainView), "m_VsButtonPrefab", new[] { typeof(AdvanceMatchingVSButton) }),
		(typeof(AdvanceMapSelectSideMenuContent), "_StartEffectPrefab", new[] { typeof(AdvanceStartEffect) }), (typeof(BBSListView), "_LoginBonusPrefb", new[] { typeof(LoginBonusController) }),
		(typeof(BBSListView), "_GachaBannerPrefb", new[] { typeof(GachaLinkBanner) }), (typeof(BBSListView), "_EventBannerPrefb", new[] { typeof(EventLinkBanner) }),
		(typeof(BBSListView), "_NoticeBannerPrefb", new[] { typeof(NoticeLinkBanner) }), (typeof(AdvanceMapView), "_NoticeBannerPrefb", new[] { typeof(NoticeLinkBanner) }),
		(typeof(AdvancePanelEventView), "_NoticeBannerPrefb", new[] { typeof(NoticeLinkBanner) }), (typeof(EventVSListView), "_NoticeBannerPrefb", new[] { typeof(NoticeLinkBanner) }),
		(typeof(MatchingVSListView), "_NoticeBannerPrefb", new[] { typeof(NoticeLinkBanner) }), (typeof(TroopsWorkingMenuView), "_NoticeBannerPrefb", new[] { typeof(NoticeLinkBanner) }),
		(typeof(EventVSListView), "_RewardDlgSimplePrefab", new[] { typeof(RaidRewardDialog) }), (typeof(AdvanceBossListView), "m_RewardDlg", new[] { typeof(RaidRewardDialog) }),
		(typeof(BarracksSystemView), "_InviteDialogPrefab", new[] { typeof(FriendInviteDialog) }), (typeof(FriendSearchView), "_FriendSearchPrefab", new[] { typeof(FriendIDSearchDialog) }),
		(typeof(MissionListView), "_DetailDialogPrefab", new[] { typeof(MissionDetailDialog) }), (typeof(PartySelectScrollPanel), "_ListElementPrefab", new[] { typeof(PartyScrollListElement) }),
		(typeof(GachaScrollPanel), "_GachaListButtonPrefabs", new[] { typeof(GachaShortcutButton), typeof(UIButtonHighlight) }), (typeof(UnitDetailView), "_UnitViewPrefab", new[] { typeof(UnitViewController) }),
		(typeof(UnitCollectionListView), "_UnitViewPrefab", new[] { typeof(UnitViewController) }), (typeof(UnitEnhanceListView), "_PanelPrefab", new[] { typeof(EnhanceViewPanel) }),
		(typeof(UnitCollectionListView), "_ContentPrefab", new[] { typeof(UnitEmphaticContent) }),
		(typeof(UnitEnhanceListView), "_ContentPrefab", new[] { typeof(UnitEmphaticContent) }), (typeof(UnitEnhanceConfView), "_PanelPrefab", new[] { typeof(EnhanceViewPanel) }),
		(typeof(UnitEnhanceConfView), "_ContentPrefab", new[] { typeof(UnitEmphaticContent) }), (typeof(UnitLimitBreakListView), "_PanelPrefab", new[] { typeof(EnhanceViewPanel) }),
		(typeof(UnitLimitBreakListView), "_ContentPrefab", new[] { typeof(UnitEmphaticContent) }), (typeof(UnitLimitBreakConfView), "_PanelPrefab", new[] { typeof(EnhanceViewPanel) }),
		(typeof(UnitLimitBreakConfView), "_ContentPrefab", new[] { typeof(UnitEmphaticContent) }), (typeof(UnitEnhanceResultView), "_EnhanceEffectPrefab", new[] { typeof(CardEffectView) }),
		(typeof(UnitEnhanceResultView), "_ContentPrefab", new[] { typeof(UnitRiseContent) }), (typeof(UnitLimitBreakResultView), "_ContentPrefab", new[] { typeof(UnitRiseContent) }),
		(typeof(UnitLimitBreakResultView), "_EnhanceEffectPrefab", new[] { typeof(CardEffectView) }), (typeof(UnitEvolutionResultView), "_EnhanceEffectPrefab", new[] { typeof(CardEffectView) }),
		(typeof(EquipmentEnhanceResultView), "_EnhanceEffectPrefab", new[] { typeof(CardEffectView) }), (typeof(UnitEvolutionConfView), "_ContentPrefab", new[] { typeof(UnitEvolutionConfContent) }),
		(typeof(UnitEvolutionMaterialView), "_ContentPrefab", new[] { typeof(EvolutionEmphaticContent) }), (typeof(UnitFittingRoomView), "_EquipmentSliderPrefab", new[] { typeof(EquipmentFitmentContent) }),
	};

	// The footer tabs: MyRoomTop's field, the object's name (MyRoomTop.OnEnable and Update compare gameObject.name), its OnClick.
	static readonly (string field, string name, string click)[] Tabs =
	{
		("m_FooterButtonHome", "Button_Home", "OnHomeClick"), ("m_FooterButtonAdvance", "Button_Advance", "OnAdvanceClick"),
		("m_FooterButtonTroops", "Button_Troops", "OnTroopsClick"), ("m_FooterButtonFriends", "Button_Friends", "OnFriendsClick"),
		("m_FooterButtonBarracks", "Button_Barracks", "OnBarracksClick"),
	};

	// The monikers each host opens first (HostInit).
	static readonly string[] First = { "m_TopHome", "m_TitleHome", "m_HeaderHomeMain", "m_FooterMain" };

	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	// Builds MyRoomTop with its background, hosts, monikers, controls, views and tabs; returns MyRoomTop.
	public static MyRoomTop Build()
	{
		var top = Scenes.Root("MyRoomTop", typeof(MyRoomTop)).GetComponent<MyRoomTop>();
		var background = Scenes.Root("MenuBackground", typeof(MenuBackgroundController)).GetComponent<MenuBackgroundController>();
		Scenes.Set(background, "m_Blank", EngineHost.Prefab(() =>
		{
			// The blank background model: its scrolling backdrop draws with a material of its own.
			var blank = new GameObject("Blank", typeof(MenuBackgroundRoot));
			Scenes.Part(blank.GetComponent<MenuBackgroundRoot>(), "m_MenuBackground", typeof(MeshRenderer), typeof(MenuBackground)).GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			return blank;
		}));
		var placed = new List<Component> { top, background };
		var views = new Dictionary<Type, Component>();
		T Place<T>(GameObject parent, string name, Type type) where T : Component
		{
			var c = (T)Scenes.Child(parent, name, type).GetComponents<Component>().First(type.IsInstanceOfType);
			placed.Add(c);
			return c;
		}
		var hosts = new[] { "m_MainHost", "m_TitleHost", "m_HeaderHost", "m_FooterHost" }.Select(h => Scenes.Part(top, h, typeof(WindowHost), typeof(HostInit))).ToArray();

		// Main host: the five top pages on one TopPageControl (a pivot per MonikerIndex), a SubPageControl per sub page.
		var topPage = Place<TopPageControl>(hosts[0], "TopPage", typeof(TopPageControl));
		var scroll = Scenes.Part(topPage, "m_Root");
		var pivots = new GameObject[5];
		var tops = new SubPageContent[5];
		// Title host: one title bar shows each moniker's caption.
		var title = Place<TopTitleControl>(hosts[1], "Title", typeof(TopTitleControl));
		var caption = Scenes.Child(Scenes.Part(title, "m_Root"), "m_Title", typeof(UILabel));
		Scenes.Set(title, "m_Title", caption);
		Scenes.Set(title, "m_TitleLabel", caption.GetComponent<UILabel>());

		foreach (var f in typeof(MyRoomTop).GetFields(Any).Where(f => f.FieldType == typeof(WindowMoniker)))
		{
			int host = f.Name.StartsWith("m_Top") ? 0 : f.Name.StartsWith("m_Title") ? 1 : f.Name.StartsWith("m_Header") ? 2 : 3;
			var name = f.Name.Substring(new[] { 5, 7, 8, 8 }[host]);
			var page = Pages.FirstOrDefault(p => p.field == "m_Top" + name);
			int index = (int)Area(name), group = name == "AdvanceStageSelect" ? (int)AdvanceMenu.Event : page.field != null ? page.group : 1;
			WindowControl control = title;
			if (host == 0 && page.group == 1 && index < 5)
			{
				pivots[index] = Scenes.Child(scroll, ((MonikerIndex)index).ToString());
				pivots[index].SetActive(false);
				// A top page's view stays awake beside the pivots: TopPageControl pages it in before it shows the pivot.
				tops[index] = (SubPageContent)(views[page.view] = Place<SubPageContent>(topPage.gameObject, page.view.Name, page.view));
				control = topPage;
			}
			else if (host == 0)
			{
				control = Place<SubPageControl>(hosts[0], "Page" + name, typeof(SubPageControl));
				// The view's own object is the pivot: a caller that shows the view (PartySelectScrollPanel) can message it at once.
				var view = Place<SubPageContent>(control.gameObject, page.view.Name, page.view);
				view.gameObject.SetActive(false);
				Scenes.Set(control, "m_Pivot", view.gameObject);
				Scenes.Set(control, "m_Content", views[page.view] = view);
			}
			else if (host >= 2)
			{
				// A header or footer bar (shown by its control while paged in) with its content.
				control = Place<WindowControl>(hosts[host], (host == 2 ? "Header" : "Footer") + name, host == 2 ? typeof(TopHeaderControl) : typeof(TopFooterControl));
				var bar = Scenes.Child(Scenes.Part(control, "m_Root"), f.Name);
				bar.SetActive(First.Contains(f.Name));
				Scenes.Set(control, host == 2 ? "m_Header" : "m_Footer", bar);
				var header = Headers.FirstOrDefault(h => h.field == f.Name);
				var footer = Footers.FirstOrDefault(h => h.field == f.Name);
				var type = host == 2 ? (header.field != null ? header.content : typeof(HeaderBaseControl)) : footer.content;
				if (type != null)
				{
					var content = Place<SubPageContent>(bar, type.Name, type);
					Scenes.Set(control, "m_Content", content);
					if (header.page != null)
					{
						// The page's view keeps its header (BuildupUnitListView._ExchangeHeader, UnitDetailView._Header ...);
						// a troop header switches that view's list (_PivotView).
						var view = views[header.page];
						foreach (var v in view.GetType().GetFields(Any).Where(v => typeof(SubPageContent).IsAssignableFrom(v.FieldType) && v.FieldType.IsInstanceOfType(content) && v.GetValue(view) == null))
							v.SetValue(view, content);
						content.GetType().GetField("_PivotView", Any)?.SetValue(content, view.gameObject);
					}
				}
				if (footer.side != null)
				{
					var side = Scenes.Part(control, "m_SideMenu");
					side.SetActive(false);
					Scenes.Set(control, "m_SideMenuContent", Place<SubPageContent>(side, footer.side.Name, footer.side));
				}
				if (f.Name == "m_HeaderHomeMain")
					Place<HeaderBaseControl>(bar, "HeaderValues", typeof(HeaderBaseControl));	// rank, stones and coins beside the marks
				if (f.Name == "m_HeaderBarracksGacha")
					Place<GachaPossessionView>(bar, "GachaPossessionView", typeof(GachaPossessionView));	// troops, billets and equipment against their caps
				if (f.Name == "m_FooterMain")
				{
					var tabs = Scenes.Child(bar, "Tabs");
					foreach (var (field, tab, click) in Tabs)
					{
						var button = Scenes.Child(tabs, tab, typeof(UIButton), typeof(BoxCollider), typeof(UIButtonHighlight));
						button.GetComponent<UIButton>().onClick.Add(Call(top, click));
						Scenes.Set(top, field, button.GetComponent<UIButtonHighlight>());
					}
				}
			}
			// The moniker under its host (WindowHost finds its monikers among its children).
			var moniker = Scenes.Child(hosts[host], f.Name, typeof(StaticWindowMoniker)).GetComponent<StaticWindowMoniker>();
			moniker.m_Moniker = new WinMoniker { Address = f.Name, Group = group, Caption = name };
			Scenes.Set(moniker.m_Moniker, "_Index", (MonikerIndex)index);
			moniker.m_Control = control;
			f.SetValue(top, moniker);
			if (First.Contains(f.Name))
			{
				Scenes.Set(hosts[host].GetComponent<HostInit>(), "m_Host", hosts[host].GetComponent<WindowHost>());
				Scenes.Set(hosts[host].GetComponent<HostInit>(), "m_WindowMoniker", moniker);
			}
		}
		Scenes.Set(topPage, "m_PagePivots", pivots);
		Scenes.Set(topPage, "m_PageContent", tops);

		// The tabs the pages light, then every empty link to an object the scene holds once (MyRoomTop, the background,
		// a view, the title bar), also in the parts made for the empty fields on the way there; then the areas' parts.
		var highlight = top.GetComponentsInChildren<UIButtonHighlight>(true);
		var init = Scenes.Root("MyRoomInitializer", typeof(MyRoomInitializer)).GetComponent<MyRoomInitializer>();
		Scenes.Set(init, "m_MyRoomTop", top);
		Scenes.Set(init, "m_SyncFooterButton", highlight.First(b => b.name == "Button_Advance"));	// lit on the way back to the quest map
		Scenes.Set(views[typeof(BBSListView)], "_SyncFooterButton", highlight.First(b => b.name == "Button_Home"));
		Scenes.Set(views[typeof(BarracksMenuView)], "_SyncFooterButton", highlight.First(b => b.name == "Button_Barracks"));
		// A page list: its rows' prefab, the view its rows report to, a UI camera in screen units (rows 100 high).
		foreach (var (view, field, row) in Lists)
		{
			var list = Scenes.Part(views[view], field, typeof(CameraListView)).GetComponent<CameraListView>();
			Scenes.Set(list, "m_MessageTarget", views[view].gameObject);
			Scenes.Set(list, "m_PanelContentPrefb", Asset(row.Name, row));
			var camera = Scenes.Part(list, "m_DraggableCamera", typeof(Camera), typeof(UIDraggableCamera2)).GetComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = Screen.height / 2f;
			var frame = Scenes.Part(list, "m_CameraDragFrame", typeof(CameraDragFrame)).GetComponent<CameraDragFrame>();
			Scenes.Part(frame, "m_UIDragCamera2", typeof(UIDragCamera2)).GetComponent<UIDragCamera2>().draggableCamera = camera.GetComponent<UIDraggableCamera2>();
		}
		var once = placed.GroupBy(c => c.GetType()).Where(g => g.Count() == 1).ToDictionary(g => g.Key, g => g.First());
		foreach (var c in placed.ToArray())
			Fill(c, once, new List<Type> { c.GetType() });
		foreach (var (owner, field, parts) in Assets)
			foreach (var c in top.GetComponentsInChildren<Component>(true).Where(owner.IsInstanceOfType))
				Scenes.Set(c, field, Asset(field, parts));
		foreach (var c in top.GetComponentsInChildren<Component>(true))
			if (Parts.TryGetValue(c.GetType(), out var part))
				part(c);
		Dress(top.gameObject);
		return top;
	}

	// What the objects carry beside their fields: an input field its label, a card face (Prizm) its renderer, a button its collider.
	public static void Dress(GameObject root)
	{
		foreach (var input in root.GetComponentsInChildren<UIInput>(true).Where(i => i.label == null))
			input.label = Scenes.Child(input.gameObject, "Label", typeof(UILabel)).GetComponent<UILabel>();
		foreach (var prizm in root.GetComponentsInChildren<Prizm>(true).Where(p => p.GetComponent<MeshRenderer>() == null))
			prizm.gameObject.AddComponent<MeshRenderer>().materials = Enumerable.Range(0, 4).Select(i => new Material((Shader)null)).ToArray();	// base, art, frame, back
		foreach (var button in root.GetComponentsInChildren<UIButton>(true).Where(b => b.GetComponent<Collider>() == null))
			button.gameObject.AddComponent<BoxCollider>();	// a button takes touches through its collider
	}

	// The area a moniker's name belongs to.
	static MonikerIndex Area(string name)
	{
		if (name.EndsWith("ItemExchange"))
			return MonikerIndex.Shop;
		foreach (MonikerIndex i in Enum.GetValues(typeof(MonikerIndex)))
			if (name.StartsWith(i.ToString()))
				return i;
		return name.StartsWith("UnitCollection") ? MonikerIndex.Barracks : MonikerIndex.Home;
	}

	// Fills c's empty fields as the scene file held them: a field naming a type the scene holds once links to it, any other
	// gets its part (a child, as the engine's fill makes them, to its depth), and deeper where it leads to such a type.
	static void Fill(Component c, Dictionary<Type, Component> once, List<Type> chain)
	{
		foreach (var f in Fields(c.GetType()))
		{
			var t = f.FieldType;
			if (f.GetValue(c) != null)
				continue;
			if (once.TryGetValue(t, out var one))
			{
				f.SetValue(c, one);
				continue;
			}
			if (chain.Contains(t) || chain.Count > 3 && !Leads(t, once, new List<Type>(chain)))
				continue;
			var go = Scenes.Child(c.gameObject, f.Name, t == typeof(GameObject) || t == typeof(Transform) ? Type.EmptyTypes : new[] { t });
			var v = t == typeof(GameObject) ? go : t == typeof(Transform) ? go.transform : (object)go.GetComponents<Component>().First(t.IsInstanceOfType);
			f.SetValue(c, v);
			if (v is Renderer r)
				r.sharedMaterial = new Material((Shader)null);
			if (!(v is Component) || v is Transform)
				continue;
			chain.Add(t);
			foreach (var k in go.GetComponents<Component>().Where(k => !(k is Transform)))
				Fill(k, once, chain);
			chain.RemoveAt(chain.Count - 1);
		}
	}

	static bool Leads(Type t, Dictionary<Type, Component> once, List<Type> chain)
	{
		chain.Add(t);
		return Fields(t).Any(f => once.ContainsKey(f.FieldType) || !chain.Contains(f.FieldType) && Leads(f.FieldType, once, chain));
	}

	// The serialized component fields of the game's scripts that the engine fills (public or [SerializeField]).
	static IEnumerable<FieldInfo> Fields(Type type)
	{
		for (var t = type; t != null && t.Assembly == typeof(MyRoomTop).Assembly; t = t.BaseType)
			foreach (var f in t.GetFields(Any | BindingFlags.DeclaredOnly))
				if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly
					&& (typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(GameObject)) && !f.FieldType.IsAbstract
					&& f.FieldType != typeof(Component) && f.FieldType != typeof(Behaviour) && f.FieldType != typeof(MonoBehaviour))
					yield return f;
	}
}
