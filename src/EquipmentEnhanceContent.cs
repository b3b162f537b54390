/*
 * Shows one piece of equipment on the enhance screen, with a panel that previews the level,
 * attack, defense and cost increases. The item comes either from the list view's index through
 * SetContent or from owned weapon and cloth IDs through SetContent_Base. Both paths draw the
 * status and tag text, then hide the whole increase panel. Callers then reveal single rows through
 * the SetUpParam methods, and each of those turns the shared parent back on. SetLevelMaxView
 * stores the next-level data, and Update shows the level-max label every frame while that stored
 * value is null.
 */
using UnityEngine;

public class EquipmentEnhanceContent : EquipmentBaseContent {
	[SerializeField] private GameObject		_UpParamParent;
	[SerializeField] private	ObjectList	_UpParamLevel;
	[SerializeField] private	ObjectList	_UpParamAtk;
	[SerializeField] private	ObjectList	_UpParamDef;
	[SerializeField] private	ObjectList	_UpParamCost;
	[SerializeField] private	UILabel	_LevelMaxLabel;
	/// <summary>
	/// Starts as null, so Update shows the level-max label from the first frame until
	/// SetLevelMaxView passes a non-null value.
	/// </summary>
	private MstEquipmentLevelExp.Param		_NextLevelParam = null;
	[SerializeField] private	UILabel	_TagText;

    public EquipmentEnhanceContent()
        : base()
    {
    }

    void Start()
	{
		UpParamViewInit();
	}

    void Update()
    {
		// Runs every frame, so the label that UpParamViewInit hides is shown again on the next
		// Update whenever no next-level data is stored.
		if (_NextLevelParam == null)
		{
			_LevelMaxLabel.gameObject.SetActive(true);
		}
    }

	public override void SetContent(CameraListView owner, int index)
	{
        _Owner = owner;
        _Index = index;
		EquipmentListItem nEquip = GetContentItem(_Index);
		// A positive weaponID wins, so an entry with both IDs set is drawn as a weapon. With
		// neither ID set, only the widgets are reset and the panel is hidden.
		if (nEquip.weaponID > 0)
		{
			SetWeaponStatus((int)nEquip.weaponID, nEquip.level);

			if (_TagText != null)
			{
				UnitTag[] tagList = EquipmentManager.GetTagListWeapon(nEquip.mst_id);
				TagEffectData[] tagDataList = EquipmentManager.GetTagEffectListWeapon(nEquip.mst_id);
				_TagText.text = EquipmentManager.GetTagText(tagList, tagDataList, true);
			}
		}
		else if (nEquip.clothID > 0)
		{
			SetAvatarStatus((int)nEquip.clothID, nEquip.level);

			if (_TagText != null)
			{
				UnitTag[] tagList = EquipmentManager.GetTagListCloth(nEquip.mst_id);
				TagEffectData[] tagDataList = EquipmentManager.GetTagEffectListCloth(nEquip.mst_id);
				_TagText.text = EquipmentManager.GetTagText(tagList, tagDataList, true);
			}
		}

		// The panel is hidden after the new status is drawn, so increase values from an earlier
		// SetContent do not stay visible.
		InitWidgets();
		UpParamViewInit();
    }

    public override void OnContentIconClick()
    {
		base.OnContentIconClick();
    }
	
	public override void OnContentSelectClick()
	{
		base.OnContentSelectClick();
    }
	
	public void SetContent_Base(long weaponID, long clothID)
	{
		// Both lookups always run. A found weapon takes priority over the cloth, and if neither is
		// found only the increase panel is hidden.
		Weapon weapon = Player.SearchWeapon(weaponID);
		Cloth cloth = Player.SearchCloth(clothID);
		
		if (weapon != null)
		{
			SetWeaponStatus((int)weaponID, weapon.level);
		
			if (_TagText != null)
			{
				UnitTag[] tagList = EquipmentManager.GetTagListWeapon(weapon.mst_id);
				TagEffectData[] tagDataList = EquipmentManager.GetTagEffectListWeapon(weapon.mst_id);
				_TagText.text = EquipmentManager.GetTagText(tagList, tagDataList, true);
			}
		}
		else if (cloth != null)
		{
			SetAvatarStatus((int)cloth.id, cloth.level);
		
			if (_TagText != null)
			{
				UnitTag[] tagList = EquipmentManager.GetTagListCloth(cloth.mst_id);
				TagEffectData[] tagDataList = EquipmentManager.GetTagEffectListCloth(cloth.mst_id);
				_TagText.text = EquipmentManager.GetTagText(tagList, tagDataList, true);
			}
		}
		
		UpParamViewInit();
	}
	
	/// <summary>
	/// Hides the parent, every row and the level-max label. Nothing shows again until a SetUpParam
	/// method runs or Update re-shows the label.
	/// </summary>
	private void UpParamViewInit()
	{
		_UpParamParent.SetActive(false);
		_UpParamLevel.gameObject.SetActive(false);
		_UpParamAtk.gameObject.SetActive(false);
		_UpParamDef.gameObject.SetActive(false);
		_UpParamCost.gameObject.SetActive(false);
		_LevelMaxLabel.gameObject.SetActive(false);
	}
	
	public void SetUpParamLevel(int upLevel)
	{
		// Each setter re-enables the shared parent, so showing any one row makes the panel
		// visible. Rows that were not set stay hidden.
		_UpParamParent.SetActive(true);
		_UpParamLevel.gameObject.SetActive(true);
		Debug.Log("SetUpParamLevel=" + upLevel);
		// Expects a child named value carrying a UILabel under this row's ObjectList.
		UILabel value = _UpParamLevel.GetGameObject("value").GetComponent<UILabel>();
		value.text = upLevel.ToString();
	}
	
	public void SetUpParamAtk(int upAtk)
	{
		_UpParamParent.SetActive(true);
		_UpParamAtk.gameObject.SetActive(true);
		Debug.Log("SetUpParamAtk=" + upAtk);
		UILabel value = _UpParamAtk.GetGameObject("value").GetComponent<UILabel>();
		value.text = upAtk.ToString();
	}
	
	public void SetUpParamDef(int upDef)
	{
		_UpParamParent.SetActive(true);
		_UpParamDef.gameObject.SetActive(true);
		Debug.Log("SetUpParamDef=" + upDef);
		UILabel value = _UpParamDef.GetGameObject("value").GetComponent<UILabel>();
		value.text = upDef.ToString();
	}

	public void SetUpParamCost(int upCost)
	{
		_UpParamParent.SetActive(true);
		_UpParamCost.gameObject.SetActive(true);
		Debug.Log("SetUpParamCost=" + upCost);
		UILabel value = _UpParamCost.GetGameObject("value").GetComponent<UILabel>();
		value.text = upCost.ToString();
	}

	public void SetLevelMaxView(MstEquipmentLevelExp.Param nextLevelParam)
	{
		_NextLevelParam = nextLevelParam;
	}
}
