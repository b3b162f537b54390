/*
 * Drives one unit slot on a party screen. It shows a placeholder sprite, swaps in the unit or
 * friend leader icon when IconManager calls back, and toggles HP, aura, terrain and sortie-limit
 * effects for the selected stage. Init resets the slot and leaves it inactive; SetUnit or
 * SetFriend then fill it, and Clear or OnDestroy undo the binding. Taps go to the owner while the
 * eject label shows and otherwise to the party select panel by icon type; long presses go to the
 * owner if one is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitIcon : MonoBehaviour
{
	[SerializeField]
	private UIIcon _UnitIcon;

	[SerializeField]
	private UISprite _DefaultIcon;

	[SerializeField]
	private UIButtonMessage _ButtonMessage;

	[SerializeField]
	private GameObject _EjectLabel;

	[SerializeField]
	private UnitIconType _IconType;

	[SerializeField]
	private GameObject _PartySelectScrollPanel;

	[SerializeField]
	private ObjectList _Effect;

	[SerializeField]
	private UnitHPIndicator _HPIndicator;

	[SerializeField]
	private GameObject _HPIndicatorBase;

	[SerializeField]
	private GameObject _Owner;

	/// <summary>
	/// Slot position given by Init; a long press hands it to AdvancePartySelectView on the owner.
	/// </summary>
	private int _Index;

	private Unit _UnitData;

	private Friend _FriendData;

	[SerializeField]
	private GameObject _SortieEffect;

	[SerializeField]
	private UILabel _SortieLabel;

	public UIIconData IconData
	{
		set
		{
			this._UnitIcon.IconData = value;
		}
	}

	public IconDataRef IconDataRef
	{
		set
		{
			this._UnitIcon.IconDataRef = value;
		}
	}

	public Unit UnitData
	{
		get
		{
			return this._UnitData;
		}
	}

	public Friend FriendData
	{
		get
		{
			return this._FriendData;
		}
	}

	public int Index
	{
		get
		{
			return this._Index;
		}
	}

	public void Init(GameObject owner, int index, GameObject _object)
	{
		// Clear runs first so a reused slot drops its previous unit, friend and icon callback; the
		// object is left inactive for the caller to show.
		this.Clear();
		this._Owner = owner;
		this._Index = index;
		if (this._HPIndicator != null)
		{
			this._HPIndicator.SetUnit(null);
			this._HPIndicator.gameObject.SetActive(false);
		}
		if (this._HPIndicatorBase != null)
		{
			this._HPIndicatorBase.SetActive(false);
		}
		this._DefaultIcon.gameObject.SetActive(true);
		base.gameObject.SetActive(false);
		this._Effect.SetActiveALL(false);
		this._PartySelectScrollPanel = _object;
	}

	public void SetUnit(Unit unit)
	{
		this._UnitData = unit;
		if (this._HPIndicator != null)
		{
			this._HPIndicator.SetUnit(unit);
			this._HPIndicator.gameObject.SetActive(true);
		}
		if (this._HPIndicatorBase != null)
		{
			this._HPIndicatorBase.SetActive(true);
		}
		// The loaded icon is applied in OnLoadIcon, which also hides the placeholder.
		IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(unit.mst_id), "own", new IconData.OnLoadIcon(this.OnLoadIcon));
		this.Update_EventAbilityEffect(unit);
		// When SearchWeapon finds nothing, the sortie check runs with weapon id 0.
		Weapon weapon = Player.SearchWeapon(unit.weapon);
		if (weapon != null)
		{
			this.Update_StageLimitEffect(unit.mst_id, weapon.mst_id);
		}
		else
		{
			this.Update_StageLimitEffect(unit.mst_id, 0);
		}
	}

	public void SetFriend(Friend friend)
	{
		this._FriendData = friend;
		if (this._HPIndicator != null)
		{
			this._HPIndicator.SetFriend(friend);
			this._HPIndicator.gameObject.SetActive(true);
		}
		if (this._HPIndicatorBase != null)
		{
			this._HPIndicatorBase.SetActive(true);
		}
		// Friends load under the "friend" tag and take weapon data straight from the leader unit
		// instead of from the player's weapon list.
		IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(friend.leader_unit.mst_id), "friend", new IconData.OnLoadIcon(this.OnLoadIcon));
		this.Update_EventAbilityEffect(friend);
		if (friend.leader_unit.weapon != null)
		{
			this.Update_StageLimitEffect(friend.leader_unit.mst_id, friend.leader_unit.weapon.mst_id);
		}
		else
		{
			this.Update_StageLimitEffect(friend.leader_unit.mst_id, 0);
		}
	}

	public void Clear()
	{
		// FaceOnly is reset before the reference is dropped, because IconDataImpl.Load does not
		// copy it and the flag would otherwise carry over into later builds of that data.
		if (this._UnitIcon != null && this._UnitIcon.IconDataRef != null)
		{
			if (this._UnitIcon.IconDataRef.Data != null)
			{
				this._UnitIcon.IconDataRef.Data.SetFaceOnly(false);
			}
			this._UnitIcon.IconDataRef = null;
		}
		this._UnitData = null;
		this._FriendData = null;
		this._UnitIcon.IconData = null;
		if (IconManager.GetInstance() != null)
		{
			// A new delegate for the same method and target compares equal to the one passed to
			// LoadIcon, so it can be used to unlink it.
			IconManager.GetInstance().DelegateUnlink(new IconData.OnLoadIcon(this.OnLoadIcon));
		}
	}

	private void OnLoadIcon(IconDataRef icon)
	{
		// A null result leaves the placeholder showing and any previous icon in place.
		if (icon != null)
		{
			this._UnitIcon.IconDataRef = icon;
			this._DefaultIcon.gameObject.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		this.Clear();
	}

	/// <summary>
	/// Player and Friend get their own placeholder frames with taps enabled; every other type gets
	/// the off frame and a disabled button.
	/// </summary>
	public void SetDefault(UnitIconType defaultType)
	{
		if (defaultType == UnitIconType.Player)
		{
			this._DefaultIcon.spriteName = "ui_iconwaku_uniton";
			if (this._ButtonMessage != null)
			{
				this._ButtonMessage.enabled = true;
			}
		}
		else if (defaultType == UnitIconType.Friend)
		{
			this._DefaultIcon.spriteName = "ui_iconwaku_frienduniton";
			if (this._ButtonMessage != null)
			{
				this._ButtonMessage.enabled = true;
			}
		}
		else
		{
			this._DefaultIcon.spriteName = "ui_iconwaku_otherunitoff";
			if (this._ButtonMessage != null)
			{
				this._ButtonMessage.enabled = false;
			}
		}
		this._DefaultIcon.gameObject.SetActive(true);
		this._IconType = defaultType;
	}

	public bool IsEject()
	{
		// The eject state is read from the label's own active flag, which SetEject sets.
		return this._EjectLabel.activeSelf;
	}

	public void SetEject(bool f)
	{
		if (this._EjectLabel != null)
		{
			this._EjectLabel.SetActive(f);
		}
		// The HP base follows the eject flag, while the placeholder is always shown again.
		if (this._HPIndicatorBase != null)
		{
			this._HPIndicatorBase.SetActive(f);
		}
		this._DefaultIcon.gameObject.SetActive(true);
	}

	public void OnUnitIconClick()
	{
		if (this.IsEject())
		{
			// DontRequireReceiver lets an owner without a handler ignore the tap.
			this._Owner.SendMessage("OnUnitIconClick", this, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			this.OnButton_PartySelect();
		}
	}

	public void OnUnitIconLongPress()
	{
		if (this._Owner == null)
		{
			return;
		}
		// The index is set on AdvancePartySelectView before the message is sent; RequireReceiver
		// makes Unity log an error if no component on the owner handles it.
		if (this._Owner.GetComponent<AdvancePartySelectView>() != null)
		{
			this._Owner.GetComponent<AdvancePartySelectView>().OnUnitIconPress_SetIndex(this._Index);
		}
		this._Owner.SendMessage("OnUnitIconLongPress", this, SendMessageOptions.RequireReceiver);
	}

	public void OnUnitIconHold()
	{
		print("+++++ OnUnitIconHold");
	}

	private void OnButton_PartySelect()
	{
		Debug.Log("OnButton_PartySelect");
		if (this._PartySelectScrollPanel == null)
		{
			return;
		}
		// EntryImpossibility slots open the player's own unit list like Player; other types ignore
		// the tap.
		switch (this._IconType)
		{
		case UnitIconType.Player:
		case UnitIconType.EntryImpossibility:
			this._PartySelectScrollPanel.SendMessage("OnMyUnitSelect");
			break;
		case UnitIconType.Friend:
			this._PartySelectScrollPanel.SendMessage("OnFriendUnitSelect");
			break;
		}
	}

	public void TerrainProperEffect(int value)
	{
		string name = "TerrainProper";
		string auraMiniShineName = "TerrainProper_AuraMiniShine";
		this._Effect.GetGameObject(name).SetActive(false);
		this._Effect.GetGameObject(auraMiniShineName).SetActive(false);
		// A result of -1 shows the TerrainProper effect and 1 shows the aura shine; any other
		// value leaves both hidden after the reset above.
		switch (UnitManager.Get_MapReasonableResult(value))
		{
		case -1:
			this._Effect.GetGameObject(name).SetActive(true);
			break;
		case 1:
			this._Effect.GetGameObject(auraMiniShineName).SetActive(true);
			break;
		}
	}

	public void EffectSetNonActive()
	{
		if (this._Effect != null)
		{
			this._Effect.SetActiveALL(false);
		}
	}

	/// <summary>
	/// Only leader units get an aura: the unit, then its weapon, then each found cloth is checked
	/// against the selected stage, and the first match lights the single TerrainProper_Aura object.
	/// </summary>
	public void Update_EventAbilityEffect(Unit unit)
	{
		if (this._Effect == null)
		{
			return;
		}
		string name = "TerrainProper_Aura";
		GameObject auraObject = this._Effect.GetGameObject(name);
		if (auraObject != null)
		{
			// Hidden first so a unit that no longer qualifies loses the aura from a previous call.
			auraObject.SetActive(false);
		}
		if (!UnitManager.IsLeaderUnit(unit))
		{
			return;
		}
		int selectStage = MenuGameData.GetInstance().SelectStage;
		List<Cloth> list = new List<Cloth>();
		// Cloth ids the player can't find are skipped rather than checked.
		foreach (long clothId in unit.cloths)
		{
			Cloth cloth = Player.SearchCloth(clothId);
			if (cloth != null)
			{
				list.Add(cloth);
			}
		}
		Weapon weapon = Player.SearchWeapon(unit.weapon);
		// With no weapon found, the weapon check runs with id 0.
		int weaponMstId = (weapon != null) ? weapon.mst_id : 0;
		if (UnitManager.IsEventAbilityCheck(EventAbilityType.Unit, unit.mst_id, selectStage))
		{
			auraObject = this._Effect.GetGameObject(name);
			if (auraObject != null)
			{
				auraObject.SetActive(true);
			}
		}
		else if (UnitManager.IsEventAbilityCheck(EventAbilityType.Weapon, weaponMstId, selectStage))
		{
			auraObject = this._Effect.GetGameObject(name);
			if (auraObject != null)
			{
				auraObject.SetActive(true);
			}
		}
		else
		{
			foreach (Cloth cloth in list)
			{
				if (UnitManager.IsEventAbilityCheck(EventAbilityType.Avatar, cloth.mst_id, selectStage))
				{
					auraObject = this._Effect.GetGameObject(name);
					if (auraObject != null)
					{
						auraObject.SetActive(true);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Checks the friend's leader unit in the same unit, weapon, cloth order, building Cloth
	/// objects from the FriendCloth ids and levels.
	/// </summary>
	public void Update_EventAbilityEffect(Friend friend)
	{
		FriendUnit leader_unit = friend.leader_unit;
		List<Cloth> list = new List<Cloth>();
		foreach (FriendCloth friendCloth in leader_unit.cloths)
		{
			list.Add(new Cloth
			{
				mst_id = friendCloth.mst_id,
				level = friendCloth.level
			});
		}
		MstUnit.Param param = MstUnit.instance.Search(leader_unit.mst_id);
		int weaponMstId = (leader_unit.weapon != null) ? leader_unit.weapon.mst_id : 0;
		string name = "TerrainProper_Aura";
		this._Effect.GetGameObject(name).SetActive(false);
		int selectStage = MenuGameData.GetInstance().SelectStage;
		if (UnitManager.IsEventAbilityCheck(EventAbilityType.Unit, leader_unit.mst_id, selectStage))
		{
			this._Effect.GetGameObject(name).SetActive(true);
		}
		else if (UnitManager.IsEventAbilityCheck(EventAbilityType.Weapon, weaponMstId, selectStage))
		{
			this._Effect.GetGameObject(name).SetActive(true);
		}
		else
		{
			foreach (Cloth cloth in list)
			{
				if (UnitManager.IsEventAbilityCheck(EventAbilityType.Avatar, cloth.mst_id, selectStage))
				{
					this._Effect.GetGameObject(name).SetActive(true);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Codes 0 and 6 hide both the effect and the label, 1 shows only the effect, and 2 to 5 show
	/// both with their own label text; any other code leaves the previous state.
	/// </summary>
	private void Update_StageLimitEffect(int unitMstID, int weaponMstID)
	{
		// Slots without sortie objects skip the check entirely.
		if (this._SortieEffect == null || this._SortieLabel == null)
		{
			return;
		}
		int selectStage = MenuGameData.GetInstance().SelectStage;
		switch (UnitManager.IsStageEntryCheck(selectStage, unitMstID, weaponMstID))
		{
		case 0:
			this._SortieEffect.SetActive(false);
			this._SortieLabel.gameObject.SetActive(false);
			break;
		case 1:
			this._SortieEffect.SetActive(true);
			this._SortieLabel.gameObject.SetActive(false);
			break;
		case 2:
			this._SortieEffect.SetActive(true);
			this._SortieLabel.gameObject.SetActive(true);
			this._SortieLabel.text = "ユニット制限";
			break;
		case 3:
			this._SortieEffect.SetActive(true);
			this._SortieLabel.gameObject.SetActive(true);
			this._SortieLabel.text = "性別制限";
			break;
		case 4:
			this._SortieEffect.SetActive(true);
			this._SortieLabel.gameObject.SetActive(true);
			this._SortieLabel.text = "攻撃タイプ制限";
			break;
		case 5:
			this._SortieEffect.SetActive(true);
			this._SortieLabel.gameObject.SetActive(true);
			this._SortieLabel.text = "装備制限";
			break;
		case 6:
			this._SortieEffect.SetActive(false);
			this._SortieLabel.gameObject.SetActive(false);
			break;
		}
	}
}
