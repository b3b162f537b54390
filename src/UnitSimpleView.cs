/*
 * Shows a detail page for the unit picked by MenuGameData.FocusUnitID. BeginPageIn fills the skill
 * label, favorite and leader buttons, the parameter view and the party markers. It also dresses a
 * four-material prism card from a rarity frame prefab. Card art and equipment icons load through
 * IconManager, and its callbacks later write into material slot 1 and the four icons; OnDestroy
 * unlinks those callbacks. Button handlers either post to the server and refresh the buttons in
 * the reply, or set MenuGameData fields and then navigate through MyRoomTop.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UnitSimpleView : SubPageContent {
	[SerializeField]
	private MyRoomTop m_MyRoomTop;
	[SerializeField]
	private Prizm m_IcnPrizm;
	[SerializeField]
	private UILabel _SkillLabel;
	[SerializeField]
	private GameObject m_FavoriteRegistered;
	[SerializeField]
	private GameObject m_FavoriteUnregistered;

	[SerializeField]
	private GameObject _Barracks;
	[SerializeField]
	private GameObject _Troops;

	[SerializeField]
	private GameObject _LeaderIcon;
	[SerializeField]
	private GameObject _SetLeaderButton;

	[SerializeField]
	private UIIconData _WeaponIconEmptyData;
	[SerializeField]
	private UIIconData _UpperIconEmptyData;
	[SerializeField]
	private UIIconData _DownerIconEmptyData;
	[SerializeField]
	private UIIconData _HeadIconEmptyData;

	[SerializeField]
	private UIIcon _WeaponIcon;
	[SerializeField]
	private UIIcon _UpperIcon;
	[SerializeField]
	private UIIcon _DownerIcon;
	[SerializeField]
	private UIIcon _HeadIcon;

	[SerializeField]
	private UnitDetailParams _UnitParams;

	[SerializeField]
	private GameObject _MoveToUnit;
	[SerializeField]
	private GameObject _MoveToBillet;

	private IconDataRef m_CardData;

	/// <summary>
	/// Holds card frame prefabs, one slot for each rarity from 1 to 8 at index rarity - 1. Each is
	/// loaded from Resources the first time it is needed and kept for this component's lifetime.
	/// </summary>
	private GameObject[] _UICardDataGo = new GameObject[8];

	/// <summary>
	/// Clears the prism, drops the card and icon references, and unlinks all five callbacks that
	/// BeginPageIn registers with IconManager.
	/// </summary>
	void OnDestroy()
	{
		Prizm.Clear(m_IcnPrizm, false);

		m_CardData = null;
		IconManager.GetInstance().DelegateUnlink(OnLoadCard);

		_WeaponIcon.IconDataRef = null;
		_UpperIcon.IconDataRef = null;
		_DownerIcon.IconDataRef = null;
		_HeadIcon.IconDataRef = null;
		IconManager.GetInstance().DelegateUnlink(OnLoadIconWeapon);
		IconManager.GetInstance().DelegateUnlink(OnLoadIconUpper);
		IconManager.GetInstance().DelegateUnlink(OnLoadIconDowner);
		IconManager.GetInstance().DelegateUnlink(OnLoadIconHead);
	}

	/// <summary>
	/// Stores the loaded card and puts its RGB and mask textures on material slot 1, which
	/// BeginPageIn set to null. A null icon leaves slot 1 empty.
	/// </summary>
	void OnLoadCard(IconDataRef icon)
	{
		m_CardData = icon;

		if (m_CardData != null) {
			var mr = m_IcnPrizm.gameObject.GetComponent<MeshRenderer>();
			if (mr != null)
			{
				var materials = mr.materials;
				if (materials != null)
				{
					materials[1].SetTexture("_MainTex", m_CardData.Data.TextureRGB);
					materials[1].SetTexture("_MaskTex", m_CardData.Data.TextureAAA);
				}
			}
		}
	}

	/// <summary>
	/// A null result is ignored, so the empty placeholder set in BeginPageIn stays visible. The
	/// other three slot callbacks below follow the same rule.
	/// </summary>
	void OnLoadIconWeapon(IconDataRef icon)
	{
		if (icon != null)
			_WeaponIcon.IconDataRef = icon;
	}
	void OnLoadIconUpper(IconDataRef icon)
	{
		if (icon != null)
			_UpperIcon.IconDataRef = icon;
	}
	void OnLoadIconDowner(IconDataRef icon)
	{
		if (icon != null)
			_DownerIcon.IconDataRef = icon;
	}
	void OnLoadIconHead(IconDataRef icon)
	{
		if (icon != null)
			_HeadIcon.IconDataRef = icon;
	}

	/// <summary>
	/// Expects the focused unit and its master row to exist, because neither is null-checked here.
	/// If no skill row is found, the label keeps its previous text.
	/// </summary>
	public override void BeginPageIn(WinMoniker thisMoniker) {
		var unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
		
		MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);
		
		MstSkill.Param mstSkill = MstSkill.instance.Search(mstUnit.skill);
		if (mstSkill != null) {
			this._SkillLabel.text = mstSkill.skillName;
		}
		
		UpdateUnitButtonState(unit.id);
		
		_UnitParams.SetView(unit);

		// A party_id above zero means the unit belongs to a party. It then shows the troops marker
		// with a move-to-billet button; otherwise it shows the barracks marker with a move-to-unit
		// button.
		if (unit.party_id > 0) {
			_Barracks.SetActive(false);
			_Troops.SetActive(true);

			_MoveToUnit.SetActive(false);
			_MoveToBillet.SetActive(true);
		} else {
			_Troops.SetActive(false);
			_Barracks.SetActive(true);

			_MoveToUnit.SetActive(true);
			_MoveToBillet.SetActive(false);
		}

		// Drops the previous unit's card so that only the coming OnLoadCard sets it again.
		m_CardData = null;
		var mr = m_IcnPrizm.gameObject.GetComponent<MeshRenderer>();
		// Renderer.materials returns this renderer's own material instances, so the textures set
		// below change only this card. The code expects four slots: 0 for base and prism, 1 for
		// the card art, 2 for the frame and 3 for the reverse side.
		Material[] materials = mr.materials;

		// Clamps rarity into 1..8. For example, 0 becomes 1 and 10 becomes 8, so the cache index
		// always stays in 0..7.
		int rarity = Mathf.Max(1, Mathf.Min(mstUnit.rarity, 8));
		if (_UICardDataGo[rarity - 1] == null)
		{
			_UICardDataGo[rarity - 1] = Resources.Load(ResourceNames.CardFrame(rarity)) as GameObject;
		}
		UICardData data = _UICardDataGo[rarity - 1].GetComponent<UICardData>();
		m_IcnPrizm.blockSize = data.BlockSize;
		
		materials[0].SetTexture("_MainTex", data.TextureBaseRGB);
		materials[0].SetTexture("_MaskTex", data.TextureBaseAAA);
		materials[0].SetTexture("_PrizmTex", data.TexturePrizm);
		materials[0].SetTexture("_LookupTex", data.TextureLockup);
		
		// Empties the art slot so the previous unit's picture is not shown until OnLoadCard fills
		// it.
		materials[1].SetTexture("_MainTex", null);
		materials[1].SetTexture("_MaskTex", null);
		
		materials[2].SetTexture("_MainTex", data.TextureFrameRGB);
		materials[2].SetTexture("_MaskTex", data.TextureFrameAAA);
		
		materials[3].SetTexture("_MainTex", data.TextureReverse);

		// A model of 0 means the card art is looked up by the unit's own id.
		IconManager.GetInstance().LoadCard(ResourceNames.ModelCard(mstUnit.model != 0 ? mstUnit.model : mstUnit.id), string.Empty, OnLoadCard);

		// Every slot is reset to its empty placeholder before any load starts, so unequipped slots
		// show the empty icon.
		_WeaponIcon.IconData = _WeaponIconEmptyData;
		_UpperIcon.IconData = _UpperIconEmptyData;
		_DownerIcon.IconData = _DownerIconEmptyData;
		_HeadIcon.IconData = _HeadIconEmptyData;

		// A weapon value above zero means a weapon is equipped. That id is looked up among the
		// player's weapons, and the icon is keyed by the weapon's master id.
		if (unit.weapon > 0)
		{
			var weapon = Player.SearchWeapon(unit.weapon);
			IconManager.GetInstance().LoadIcon(ResourceNames.WeaponIcon(weapon.mst_id), string.Empty, OnLoadIconWeapon);
		}
			
		if (unit.cloths != null)
		{
			for (int i = 0; i < unit.cloths.Length; i++)
			{
				var cloth = Player.SearchCloth(unit.cloths[i]);
				if (cloth != null)
				{
					MstAvatar.Param mstAvatar = MstAvatar.instance.Search(cloth.mst_id);
					if (mstAvatar != null)
					{

						// A Whole avatar fills both the upper and lower slots with the same icon,
						// and each other listed type fills one slot. Types not listed load
						// nothing. When two cloths target one slot, whichever callback runs last
						// wins.
						switch (mstAvatar.avatarType)
						{
						case AvatarType.Whole:
							IconManager.GetInstance().LoadIcon(ResourceNames.AvatarIcon(cloth.mst_id), string.Empty, OnLoadIconUpper);
							IconManager.GetInstance().LoadIcon(ResourceNames.AvatarIcon(cloth.mst_id), string.Empty, OnLoadIconDowner);
							break;
						case AvatarType.Upper:
							IconManager.GetInstance().LoadIcon(ResourceNames.AvatarIcon(cloth.mst_id), string.Empty, OnLoadIconUpper);
							break;
						case AvatarType.Downer:
							IconManager.GetInstance().LoadIcon(ResourceNames.AvatarIcon(cloth.mst_id), string.Empty, OnLoadIconDowner);
							break;
						case AvatarType.Head:
							IconManager.GetInstance().LoadIcon(ResourceNames.AvatarIcon(cloth.mst_id), string.Empty, OnLoadIconHead);
							break;
						}
					}
				}
			}
		}
    }
 
    // ページ遷移完了終了時にコールされます。
	public override void EndPageIn(WinMoniker thisMoniker) {
	}
    
    // ページ遷移開始直後にコールされます。
	public override void BeginPageOut(WinMoniker thisMoniker) {
	}
    
    // ページ遷移完了直後にコールされます。
	public override void EndPageOut(WinMoniker thisMoniker) {
	}


	/// <summary>
	/// Copies the unit's current weapon and cloths into the selection sets, so the fitting room
	/// opens with them already selected. The weapon is selected even when it is 0.
	/// </summary>
	private void SetupFittingFlag()
	{
		var unit = Player.SearchUnit(MenuGameData.GetInstance().FocusUnitID);
		MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
		MenuGameData.GetInstance().SelectionWeapons.Select(unit.weapon);
		MenuGameData.GetInstance().SelectionCloths.ClearSelects();
		for (int i = 0, iend = (unit.cloths != null)? unit.cloths.Length : 0; i < iend; ++i) {
			MenuGameData.GetInstance().SelectionCloths.Select(unit.cloths[i]);
		}
		return;
	}

	/// <summary>
	/// A protect value above zero marks a favorite, and exactly one of the two favorite objects is
	/// shown. The leader button is hidden for the current leader, while the leader icon is optional
	/// and only toggled when assigned.
	/// </summary>
	private void UpdateUnitButtonState(long unitID)
	{
		var unit = Player.SearchUnit(unitID);

		if (unit.protect > 0)
		{
			m_FavoriteRegistered.SetActive(true);	
			m_FavoriteUnregistered.SetActive(false);	
		}
		else
		{
			m_FavoriteRegistered.SetActive(false);	
			m_FavoriteUnregistered.SetActive(true);	
		}

		_SetLeaderButton.SetActive(Player.user.leader_unit_id != unit.id);
		if(_LeaderIcon!=null) _LeaderIcon.gameObject.SetActive(Player.user.leader_unit_id == unit.id);
	}

	/// <summary>
	/// The buttons are refreshed only in the server reply, and the confirmation dialog opens after
	/// that.
	/// </summary>
	public void PostUnitLeader(long unitID)
	{
		MenuNetworkManager.PostUnitLeader(this.gameObject, unitID, (JsonRpc.UnitLeaderRes res) => {
			UpdateUnitButtonState(unitID);
			MessageDialogSimple.OpenOK("確認", "リーダーに設定しました", 0.2f, this.gameObject, string.Empty);
		});
	}

	/// <summary>
	/// Sends a one-entry Protect array, with protect set to 1 to register the unit or 0 to release
	/// it.
	/// </summary>
	public void PostUnitProtect(long unitID, bool is_protect)
	{
		List<Protect> unitsParam = new List<Protect>();
		Protect item = new Protect();
		item.id = unitID;
		item.protect = is_protect ? 1 : 0;
		unitsParam.Add(item);
		MenuNetworkManager.PostUnitProtect(this.gameObject, unitsParam.ToArray(), (res) => {
			UpdateUnitButtonState(unitID);
		});
	}

	/// <summary>
	/// Sends the unit id together with an empty item id list, then shows a message when the reply
	/// arrives.
	/// </summary>
	public void PostUnitRecovery(long unitID)
	{
		List<long> ids = new List<long>();//unitID or itemID
		List<long> items = new List<long>();

		ids.Add(unitID);

		MenuNetworkManager.PostUnitRecovery(this.gameObject, ids.ToArray(), items.ToArray(), (JsonRpc.UnitRecoveryRes res) => {
			MessageDialogSimple.Open("確認", "全快しました。", 0.2f, this.gameObject, string.Empty, string.Empty);
		});
	}

	public void OnGotoFittingRoom()
	{
		this.SetupFittingFlag();
		MenuGameData.GetInstance().EquipEditStart = true;
		this.m_MyRoomTop.OnTroopsUnitFittingRoomClick();
	}

	public void OnSetLeader()
	{
		print("OnSetLeader");
		this.PostUnitLeader(MenuGameData.GetInstance().FocusUnitID);
	}

	/// <summary>
	/// The registered marker clears protection and the unregistered one sets it, so each click
	/// toggles the favorite state.
	/// </summary>
	public void OnFavoriteRegistClicked()
	{
		print("OnFavoriteRegistClicked");
		this.PostUnitProtect(MenuGameData.GetInstance().FocusUnitID, false);
	}
	public void OnFavoriteUnregistClicked()
	{
		print("OnFavoriteUnregistClicked");
		this.PostUnitProtect(MenuGameData.GetInstance().FocusUnitID, true);
	}

	/// <summary>
	/// Unlike PostUnitRecovery, this posts nothing. It makes the focused unit the only pickup entry
	/// and opens the recovery screen.
	/// </summary>
	public void OnUnitRecoveryClick()
	{
		var data = MenuGameData.GetInstance();
		List<long> ids = new List<long>();//unitIDs
		ids.Add(MenuGameData.GetInstance().FocusUnitID);
		data.InitPickupUnitList(ids);
		m_MyRoomTop.OnTroopsUnitRecoveryClick();
	}
	public void OnUnitSaleClick(){
		var data = MenuGameData.GetInstance();
		List<long> ids = new List<long>();//unitIDs
		ids.Add(MenuGameData.GetInstance().FocusUnitID);
		data.InitPickupUnitList(ids);
		m_MyRoomTop.OnTroopsUnitSellingClick();
	}


	/// <summary>
	/// Makes the focused unit the base unit, switches the list to units and clears all selections
	/// before opening the enhance view. OnUnitLimitBreakListViewClick does the same for limit
	/// break.
	/// </summary>
	public void OnUnitEnhanceListViewClick()
	{
		MenuGameData gamedata = MenuGameData.GetInstance();
		gamedata.BaseUnitID = gamedata.FocusUnitID;
		gamedata.TroopsUnitSelect = TroopsMainListMode.Units;
		gamedata.SelectionClearSelectsAll();

		this.m_MyRoomTop.OnTroopsUnitEnhanceViewClick();
	}

	public void OnUnitLimitBreakListViewClick()
	{
		MenuGameData gamedata = MenuGameData.GetInstance();
		gamedata.BaseUnitID = gamedata.FocusUnitID;
		gamedata.TroopsUnitSelect = TroopsMainListMode.Units;
		gamedata.SelectionClearSelectsAll();
		
		this.m_MyRoomTop.OnTroopsUnitLimitBreakViewClick();
	}

	/// <summary>
	/// Picks the return page from PrevSubMoniker. A Home index goes home; Advance with the Party
	/// group goes to party select; Troops with Enhance, LimitBreak or SpSkill goes to that screen;
	/// anything else goes to the unit list. IsEqual checks both the index and the group.
	/// </summary>
	public void OnBackButtonClick()
	{
		MenuGameData.GetInstance().PrevSubMoniker.DebugLog();
		var moniker = MenuGameData.GetInstance().PrevSubMoniker;
		MenuGameData.GetInstance().PrevSubMoniker.DebugLog();
		if ( moniker.IsIndex( MonikerIndex.Home ) )
		{
			this.m_MyRoomTop.OnHomeClick();
		}
		else if ( moniker.IsEqual(MonikerIndex.Advance, (int)AdvanceMenu.Party ) )
		{
			this.m_MyRoomTop.OnAdvanceMapPartySelectClick();
		}
		else if ( moniker.IsEqual( MonikerIndex.Troops, (int)TroopsMenu.Enhance ) )
		{
			this.m_MyRoomTop.OnTroopsUnitEnhanceViewClick();
		}
		else if ( moniker.IsEqual( MonikerIndex.Troops, (int)TroopsMenu.LimitBreak ) )
		{
			this.m_MyRoomTop.OnTroopsUnitLimitBreakViewClick();
		}
		else if (moniker.IsEqual(MonikerIndex.Troops, (int)TroopsMenu.SpSkill))
		{
			this.m_MyRoomTop.OnTroopsBuildupUnitsListClick();
		}
		else
		{
			this.m_MyRoomTop.OnTroopsUnitListClick();
		}
	}

	public void OnBackHomeClick()
	{
		this.m_MyRoomTop.OnHomeClick();
	}

	//---- その他ボタンクリック時 ----
	public void OnUnitCardViewClick()
	{
	}
	
	public void OnCloseUnitViewClicked()
	{
	}
}
