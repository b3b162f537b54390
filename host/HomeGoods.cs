// Example host: the parts of the goods pages (equipment, gacha, shop, presents, item exchange) as the HomeMenu scene held them.
using System;
using System.Reflection;
using UnityEngine;

static class HomeGoods
{
	internal static void Register()
	{
		// Equipment: the list's sell button, the detail page's sale button; a fitting-room row marks cost and defence cuts and copies.
		HomeMenu.Part<EquipmentListView>(v => HomeMenu.Button(v, "_SellButton", "OnSellClick"));
		HomeMenu.Part<EquipmentDetailView>(v => HomeMenu.Button(v, "_ButtonSale", "OnEquipmentSaleClick"));
		HomeMenu.Part<EquipmentPickupListContent>(c => typeof(EquipmentListContent).GetField("_LockIcon", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, Scenes.None<SwitchUI>()));	// a sale's or an enhance's pick is never locked: no lock icon
		HomeMenu.Part<FittingIconListContent>(c =>
		{
			HomeMenu.Many(c, "m_EffectIcon", 2);
			HomeMenu.Many(c, "m_MultipleIcon", 2);	// two or more of the same
		});
		// Gacha: a card's two draw buttons.
		HomeMenu.Part<GachaListElement>(e =>
		{
			HomeMenu.Button(e, "_LeftButton", "OnLeftButtonDown");
			HomeMenu.Button(e, "_RightButton", "OnRightButtonDown");
		});
		// The draw's show (GachaResultEffectView, made by the panel): ten capsules and stands with their materials, the box's ball,
		// the light's particles, the machine's and the fairy's motions; its result window's cards.
		HomeMenu.Part<GachaScrollPanel>(p => Scenes.Set(p, "_GachaEffectPrefab", HomeMenu.Asset("GachaResultEffectView", typeof(GachaResultEffectView))));
		HomeMenu.Part<GachaResultEffectView>(v =>
		{
			foreach (var field in new[] { "_CapsuleObjects", "_KanatokoObjects" })
			{
				HomeMenu.Many(v, field, 10);
				HomeMenu.Get<System.Collections.Generic.List<GameObject>>(v, field).ForEach(o => o.AddComponent<MeshRenderer>());
			}
			Scenes.Set(v, "_CapsuleMaterials", Materials(2));
			Scenes.Set(v, "_KanatokoMaterials", Materials(3));
			HomeMenu.Carry(v, "_BoxBall", typeof(SkinnedMeshRenderer));
			HomeMenu.Carry(v, "_BgLightPrefab", typeof(ParticleSystem));
			var anim = HomeMenu.Get<Animation>(v, "_GachaAnim");
			anim.AddClip(Clip(1f), "idle");
			anim.AddClip(Clip(2f), "attack");
			Scenes.Set(v, "_MonitorIdle", Clip(1f));
			Scenes.Set(v, "_MonitorAttack", Clip(2f));
			HomeMenu.Button(HomeMenu.Get<GachaResultListView>(v, "_ResultWindow"), "_BackButton", "OnBackPage", v);	// the results' way back
		});
		HomeMenu.Part<GachaResultListView>(v =>
		{
			Scenes.Set(v, "_ResultIconPrefab", HomeMenu.Asset("PrizmCard", typeof(PrizmCardControl)));
			Scenes.Set(v, "_CardDetailPrefab", HomeMenu.Asset("PopupPrizmCard", typeof(PopupPrizmCard)));
			Scenes.Set(v, "_CardEffectPrefab", HomeMenu.Asset("PopupEffectPrizmCard", typeof(PopupEffectPrizmCard)));
		});
		// Presents: select all, cancel all.
		HomeMenu.Part<BaggageRoomListView>(v =>
		{
			HomeMenu.Button(v, "_ButtonSelect", "OnPresentSelectAllClick");
			HomeMenu.Button(v, "_ButtonCancel", "OnPresentCancelAllClick");
		});
		// The item exchange's dialog (Prefabs/ItemExchangeDialog): OK, cancel, and the count's slider.
		HomeMenu.Part<ItemExchangeView>(v => EngineHost.Prefab(() =>
		{
			var prefab = (GameObject)Resources.Load("Prefabs/ItemExchangeDialog");
			var dialog = prefab.GetComponent<ItemExchangeDialog>();
			if (HomeMenu.Get<UIButton>(dialog, "_ButtonOK").onClick.Count == 0)
			{
				HomeMenu.Button(dialog, "_ButtonOK", "OnClickOKButton");
				HomeMenu.Button(dialog, "_ButtonCancel", "OnClickCancelButton");
				HomeMenu.Get<UISlider>(dialog, "_Slider").onChange.Add(HomeMenu.Call(dialog, "OnSliderValueChange"));
				HomeMenu.Dress(prefab);
			}
			return prefab;
		}));
		// The enhance result's gains: each row's "value" label.
		HomeMenu.Part<EquipmentEnhanceContent>(c =>
		{
			foreach (var row in new[] { "Level", "Atk", "Def", "Cost" })
			{
				var list = HomeMenu.Get<ObjectList>(c, "_UpParam" + row);
				HomeMenu.Many(list, "ListItems", 0, "value");
				list.GetList()[0].AddComponent<UILabel>();
			}
		});
	}

	static System.Collections.Generic.List<Material> Materials(int n)
	{
		var list = new System.Collections.Generic.List<Material>();
		for (int i = 0; i < n; i++)
			list.Add(new Material((Shader)null));
		return list;
	}

	static AnimationClip Clip(float length) { return new AnimationClip { length = length }; }
}
