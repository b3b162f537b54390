using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static StartHarness;

// The goods' jobs from the home menu (equipment, gacha, shop, presents, item exchange), each driven by its taps.
[Collection("Engine")]
public class GoodsJobTests
{
	[Fact]
	public void EquipmentListSellsTheCheckedGear()
	{
		using var h = new StartHarness();
		long id = 0;
		h.Home("Kai", s => id = s.AddEquipment(s.Weapons, 1001, 0));
		EquipmentList();
		// The row's check, the sell button, the sale page's button and its confirmation: equipment/sale.
		EquipmentRow<EquipmentListContent>(id).SendMessage("OnContentSelectClick");
		Open("tap _SellButton", "TroopsEquipmentSelling");
		Assert.Equal("50", Field<UILabel>(Find<EquipmentSellingListView>(), "_SellValue").text);
		StartHarness.Tap("tap EquipmentSellingListView OnSellClick");
		Ok();
		Assert.True(StartHarness.Settled(() => Player.SearchWeapon(id) == null && Player.user.zec == 3050));
		Ok();
		Assert.True(Page("TroopsEquipmentList"));
		Assert.Equal(Player.GetEquipmentNum().ToString(), Field<UILabel>(Find<EquipmentListView>(), "_ListNumCount").text);
	}

	[Fact]
	public void SellingNothingIsRefused()
	{
		using var h = new StartHarness();
		h.Home("Mio");
		EquipmentList();
		// Nothing checked: the sell button takes no touch, and the list's sale shows its error.
		StartHarness.Tap("tap _SellButton");
		StartHarness.Tap("tap EquipmentListView OnSellClick");
		Assert.Equal("対象が選択されていません。", Dialog("MessageDialogSimple(Clone)").Split(']').Last());
		Assert.True(Page("TroopsEquipmentList"));
		Assert.Equal(4, Player.GetEquipmentNum());
	}

	[Fact]
	public void EquipmentPageProtectsTheGearFromSale()
	{
		using var h = new StartHarness();
		var p = h.Home("Ren");
		long id = (long)p.Weapons[0]["id"];
		EquipmentList();
		EquipmentRow<EquipmentListContent>(id).SendMessage("OnContentIconClick");
		Assert.True(Page("TroopsEquipmentDetailView"));
		// equipment/protect: the lock; a locked piece's sale button takes no touch.
		StartHarness.Tap("tap EquipmentDetailView OnLockClicked");
		Assert.True(StartHarness.Settled(() => Player.SearchWeapon(id).protect == 1));
		Open("tap _ButtonSale", "TroopsEquipmentDetailView");
	}

	[Fact]
	public void EnhanceFusesTheMaterialIntoTheGear()
	{
		using var h = new StartHarness();
		long material = 0;
		var p = h.Home("Aoi", s => material = s.AddEquipment(s.Weapons, 1001, 0));
		long id = (long)p.Weapons[0]["id"];
		Open("tap Button_Troops", "Troops");
		Open("tap MyRoomTop OnTroopsStrengthenClick", "TroopsStrengthenList");
		Open("tap MyRoomTop OnClick_TroopsEquipEnhaceSelect", "TroopsEquipmentEnhanceSelect");
		// The gear to enhance, its material, the entry: fusion_equipment/check shows the gain and the price.
		EquipmentRow<EquipmentEnhanceListContent>(id).SendMessage("OnContentSelectClick");
		Assert.True(Page("TroopsEquipmentEnhanceView"));
		EquipmentRow<EquipmentListContent>(material).SendMessage("OnContentSelectClick");
		Open("tap EquipmentEnhanceListView OnClick_ButtonEnhanceEntry", "TroopsEquipmentEnhanceConf");
		// The confirm page's Back returns to the material page, the material still chosen for the entry.
		Open("tap EquipmentEnhanceConfView OnClick_ButtonBack", "TroopsEquipmentEnhanceView");
		Open("tap EquipmentEnhanceListView OnClick_ButtonEnhanceEntry", "TroopsEquipmentEnhanceConf");
		var conf = Find<EquipmentEnhanceConfView>();
		Assert.True(StartHarness.Settled(() => Field<UILabel>(conf, "_UseGoldLabel").text == "50"));
		Assert.Equal("60", Field<UILabel>(conf, "_GetExpLabel").text);
		// fusion_equipment/start: the material is used up, the gear gains its level, the price is paid.
		Open("tap EquipmentEnhanceConfView OnClick_ButtonEnhanceStart", "TroopsEquipmentEnhanceResult");
		Assert.Null(Player.SearchWeapon(material));
		Assert.Equal((60, 2950), (Player.SearchWeapon(id).exp, Player.user.zec));
		Assert.True(Player.SearchWeapon(id).level > 1);
		// The result's card is the weapon's own picture, named by its model.
		var weapon = MstWeapon.instance.Search(Player.SearchWeapon(id).mst_id);
		var card = ResourceNames.WeaponModel(weapon.model != 0 ? weapon.model : weapon.id) + "/";
		Assert.True(StartHarness.Settled(() => Field<System.Collections.Generic.List<IconData>>(IconManager.GetInstance(), "m_IconCache").Exists(d => d.icontype == IconData.ICONTYPE.CARD && d.iconname == card)));
	}

	[Fact]
	public void FittingRoomEquipsTheChosenWeapon()
	{
		using var h = new StartHarness();
		long id = 0;
		var p = h.Home("Sora", s => id = s.AddEquipment(s.Weapons, 1001, 0));
		long unit = (long)p.Units[0]["id"];
		Open("tap Button_Troops", "Troops");
		Open("tap MyRoomTop OnTroopsUnitListClick", "TroopsUnitList");
		Open("tap UnitListContent(Clone) OnContentIconClick", "TroopsUnitDetailView");
		Open("tap UnitDetailView OnGotoFittingRoom", "TroopsUnitFittingRoom");
		// The weapon slot, the new weapon's icon, the decision: equipment/equip.
		StartHarness.Tap("tap UnitFittingRoomView OnWeaponIconClick");
		var row = StartHarness.Until(() => Rows<FittingIconListContent>().Length == 2) ? Rows<FittingIconListContent>()
			.Single(r => MenuGameData.GetInstance().EquipmentListItems[r.Index].weaponID == id) : null;
		row.SendMessage("OnBaseClick");
		Open("tap UnitFittingRoomView OnEquipmentDecide", "TroopsUnitDetailView");
		Assert.Equal((id, unit), (Player.SearchUnit(unit).weapon, Player.SearchWeapon(id).unit_id));
	}

	[Fact]
	public void EquipmentListExtendsTheCapacityForVel()
	{
		using var h = new StartHarness();
		h.Home("Yui", s => s.User["vel"] = 50L);
		EquipmentList();
		int max = PlayerManager.GetEquipmentMaxCount();
		// user/equip_ext_confirm: the price asked; user/equip_extension once confirmed.
		StartHarness.Tap("tap EquipmentListView OnButtonEquipCapacityExtension");
		Ok();
		Assert.True(StartHarness.Settled(() => PlayerManager.GetEquipmentMaxCount() == max + 10 && Player.user.vel == 0));
		Assert.Equal((max + 10).ToString(), Field<UILabel>(Find<EquipmentListView>(), "_ListMaxCount").text);
	}

	[Fact]
	public void ShopMenuExtendsTheBarracksThenOffersTheShopWithoutVel()
	{
		using var h = new StartHarness();
		h.Home("Rin", s => s.User["vel"] = 50L);
		ShopMenu();
		int max = PlayerManager.GetBarracksMaxCount();
		// user/barrack_ext_confirm and user/barrack_extension: 50 vel for 5 more places.
		StartHarness.Tap("tap ShopMenuView OnButton_BarrackExtension");
		Ok();
		Assert.True(StartHarness.Settled(() => PlayerManager.GetBarracksMaxCount() == max + 5 && Player.user.vel == 0));
		Ok();
		// No vel left: the equipment extension asks to buy vel, and its OK opens the shop; nothing is paid.
		StartHarness.Tap("tap ShopMenuView OnButton_EquipExtension");
		Assert.True(StartHarness.Opened("MessageDialog(Clone)"));
		Assert.Equal("魔石不足", Field<UILabel>(GameObject.Find("MessageDialog(Clone)").GetComponent<MessageDialog>(), "_CaptionLabel").text);
		StartHarness.Tap("tap MessageDialog(Clone) OnClickOKButton");
		Assert.True(StartHarness.Settled(() => GameObject.Find("ShopDialog(Clone)") != null));
	}

	[Fact]
	public void ShopPurchaseStaysUnpaid()
	{
		using var h = new StartHarness();
		h.Home("Nao");
		ShopMenu();
		// billing: the store's item; its purchase is answered unpaid, skipped as error 1707, and nothing is credited.
		var log = new System.Collections.Generic.List<string>();
		EngineHost.LogHandler = (t, s) => log.Add(s);
		try
		{
			StartHarness.Tap("tap ShopMenuView OnShopClick");
			Assert.True(StartHarness.Settled(() => GameObject.Find("ShopItemPanel(Clone)") != null));
			StartHarness.Tap("tap ShopItemPanel(Clone) OnOKClick");
			Assert.True(StartHarness.Settled(() => log.Contains("OnSendBillingOrder: error and skip") && GameObject.Find("ShopItemPanel(Clone)") != null));
		}
		finally { EngineHost.LogHandler = null; }
		StartHarness.Tap("tap ShopDialog(Clone) OnCancel");
		Assert.True(StartHarness.Settled(() => GameObject.Find("ShopDialog(Clone)") == null));
		Assert.Equal(0, Player.user.vel);
	}

	[Fact]
	public void GachaDrawAddsWhatItDraws()
	{
		using var h = new StartHarness();
		h.Home("Eri", s => s.User["vel"] = 50L);	// one draw's price
		long[] units = Player.units.Select(u => u.id).ToArray(), weapons = Player.equipments.weapons.Select(w => w.id).ToArray();
		Open("tap Button_Barracks", "Barracks");
		StartHarness.Tap("tap MyRoomTop OnBarracksGachaClick");
		Assert.True(Page("BarracksGacha") && StartHarness.Settled(() => GameObject.Find("_LeftButton") != null));
		// gacha/draw: the card's draw button and the price's OK, the show (a tap starts it), its result cards, the way back.
		StartHarness.Tap("tap _LeftButton");
		Assert.True(StartHarness.Opened("MessageDialog(Clone)"));
		StartHarness.Tap("tap MessageDialog(Clone) OnClickOKButton");
		Assert.True(StartHarness.Settled(() => Find<GachaResultEffectView>() is GachaResultEffectView v && Field<object>(v, "_State").ToString() == "Idle"));
		var drawn = MenuGameData.GetInstance().PickupGachaResults.Single();
		Assert.Equal(new[] { drawn.PickUpID }, drawn.ItemType == RewardType.Unit ? Player.units.Where(u => !units.Contains(u.id)).Select(u => u.mst_id)
			: Player.equipments.weapons.Where(w => !weapons.Contains(w.id)).Select(w => w.mst_id));
		StartHarness.Tap("tap GachaResultEffectView(Clone) OnTapScreen");
		Assert.True(StartHarness.Settled(() => GameObject.Find("_BackButton") != null));
		Assert.Equal(drawn.PickUpID, Find<PrizmCardControl>().MasterID);
		StartHarness.Tap("tap _BackButton");
		Assert.True(StartHarness.Settled(() => Find<GachaResultEffectView>() == null && GameObject.Find("_LeftButton") != null));
	}

	[Fact]
	public void PresentsAreReceivedIntoThePlayersThings()
	{
		using var h = new StartHarness();
		h.Home("Hana");
		// The home header's present box shows the count.
		var header = Find<MyRoomTop>().GetComponentsInChildren<HeaderBaseControl>().Single();
		Assert.True(StartHarness.Settled(() => Field<UILabel>(header, "_PresentBoxLabel").text == "4"));
		Open("tap Button_Barracks", "Barracks");
		PresentBox(4);
		// Nothing selected: the receipt is refused.
		StartHarness.Tap("tap BaggageRoomListView OnPresentAcceptanceClick");
		Assert.EndsWith("選択されていません。", Dialog("MessageDialogSimple(Clone)"));
		StartHarness.Tap("tap MessageDialogSimple(Clone) OnClickOKButton");
		// All selected, present/receive: the items and the unit are the player's, the box is empty.
		StartHarness.Tap("tap _ButtonSelect");
		StartHarness.Tap("tap BaggageRoomListView OnPresentAcceptanceClick");
		Assert.True(StartHarness.Settled(() => Player.present_count == 0 && Player.units.Length == 2));
		Assert.Equal((5, 3), (Player.items.Single(i => i.mst_item_id == 7).amount, Player.items.Single(i => i.mst_item_id == 5).amount));
		Assert.Equal("0", Field<UILabel>(Find<BaggageRoomListView>(), "_Possession").text);
		// The item list holds them.
		Open("tap MyRoomTop OnBarracksItemListClick", "BarracksItemList");
		Assert.Contains(Player.items.Single(i => i.mst_item_id == 7).id, MenuGameData.GetInstance().ItemIDs);
	}

	[Fact]
	public void ItemExchangeSendsTheGoodsToThePresents()
	{
		using var h = new StartHarness();
		h.Home("Mei", s => s.Grant(h.Server.Data, 1, 7, 3));
		ItemExchange();
		// exchangeshop/exchange: three medals for a dagger, sent to the present box.
		StartHarness.Tap("tap _ButtonOK");
		Assert.EndsWith("アイテムは受け取り所に送られました。", Dialog("MessageDialog(Clone)"));
		Assert.DoesNotContain(Player.items, i => i.mst_item_id == 7 && i.amount > 0);
		StartHarness.Tap("tap MessageDialog(Clone) OnClickOKButton");
		Assert.Contains(PresentBox(5), r => r.type_id == RewardType.Weapon && r.target_id == 1002);
	}

	[Fact]
	public void ItemExchangeWithoutMedalsIsRefused()
	{
		using var h = new StartHarness();
		h.Home("Tao");
		ItemExchange();
		// Too few medals: the dialog says so and its OK takes no touch; the present box holds only the new player's four.
		var dialog = Find<ItemExchangeDialog>();
		Assert.Equal("交換メダルが足りません。", Field<UILabel>(dialog, "_CenterLabel").text);
		StartHarness.Tap("tap _ButtonOK");
		Assert.True(StartHarness.Settled(() => dialog.IsOpened));
		StartHarness.Tap("tap ItemExchangeDialog(Clone) OnClickCancelButton");
		PresentBox(4);
	}

	static void EquipmentList()
	{
		Open("tap Button_Troops", "Troops");
		Open("tap MyRoomTop OnTroopsEquipmentListClick", "TroopsEquipmentList");
	}

	static void ShopMenu()
	{
		Open("tap Button_Barracks", "Barracks");
		Open("tap MyRoomTop OnBarracksShopMenuClick", "BarracksShopMenu");
	}

	// The exchange's page and its one row's dialog.
	static void ItemExchange()
	{
		Open("tap Button_Barracks", "Barracks");
		StartHarness.Tap("tap MyRoomTop OnBarracksItemExchangeClick");
		Assert.True(Page("BarracksItemExchange") && StartHarness.Settled(() => Rows<ItemExchangeListContent>().Length == 1));
		StartHarness.Tap("tap ItemExchangeListContent(Clone) OnContentSelectClick");
		Assert.True(StartHarness.Opened("ItemExchangeDialog(Clone)"));
	}

	// The present box's page (present) once it lists the count of rows: the player's presents.
	internal static Present[] PresentBox(int count)
	{
		Open("tap MyRoomTop OnBarracksBaggageRoomClick", "BarracksBaggageRoom");
		Assert.True(StartHarness.Settled(() => Rows<ItemStockListContent>().Length == count));
		return Player.presents;
	}

	// The MessageDialog's OK once it is open.
	static void Ok()
	{
		Assert.True(StartHarness.Opened("MessageDialog(Clone)"));
		StartHarness.Tap("tap MessageDialog(Clone) OnClickOKButton");
	}

	// The row of an equipment list that shows the piece (alone or in its stack).
	static GameObject EquipmentRow<T>(long id) where T : EquipmentBaseContent
	{
		Assert.True(StartHarness.Settled(() => Rows<T>().Any(r => Holds(r.Index, id))));
		return Rows<T>().First(r => Holds(r.Index, id)).gameObject;
	}

	static bool Holds(int index, long id)
	{
		var items = MenuGameData.GetInstance().EquipmentListItems;
		return index < items.Length && (items[index].weaponID == id || items[index].clothID == id || items[index].List.Any(i => i.weaponID == id || i.clothID == id));
	}

	static T[] Rows<T>() where T : Component { return UnityEngine.Object.FindObjectsOfType<T>(); }
}
