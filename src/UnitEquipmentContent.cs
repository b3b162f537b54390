/*
 * List row for a weapon or cloth from MenuGameData.EquipmentListItems. SetContent retargets drag
 * cameras, shows the name with a "+level" suffix, loads the icon, ticks the check box from the
 * matching selection list, and then restores every non-button widget's colour and depth captured
 * in Awake. SetCheckBox toggles the selection for the row's index. Weapon is tested before cloth,
 * so an item with both IDs shows as a weapon.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitEquipmentContent : CameraListViewContent
{
	/////////////////////////////////////
	//		キャラ・装備
	/////////////////////////////////////
	
	///////////////////////////////////////////
	[SerializeField] UILabel m_LblName;							// 名称
	[SerializeField] UIIcon m_IcnObject;						// 顔画像
	#region リソース耐性情報
	[SerializeField]
	UISprite _BarMeleeResist = null;
	[SerializeField]
	UISprite _BarRangeResist = null;
	[SerializeField]
	UISprite _BarAreaResist = null;

	//地形適正情報
	[SerializeField]
	UISprite _BarPlain = null;
	[SerializeField]
	UISprite _BarWasteland = null;
	[SerializeField]
	UISprite _BarDesert = null;
	[SerializeField]
	UISprite _BarWater = null;
	[SerializeField]
	UISprite _BarBush = null;
	[SerializeField]
	UISprite _BarAir = null;
	#endregion

	[SerializeField]
	ContentCheckBox _CheckBox = null;

	CameraListView m_Owner;
	int m_Index;
	UIDragCamera2[] m_DragCamera2s;
	UIWidget[] m_UIWidgets;
	/// <summary>
	/// Parallel to m_UIWidgets and captured once in Awake; SetContent writes these back, undoing
	/// DelpthOffset and any colour changes.
	/// </summary>
	Color[] m_WidgetCols;
	int[] m_WidgetDepth;

	/////////////////////////////

    public CameraListView Owner
	{
		get { return this.m_Owner; }
	}

	public int Index
	{
		get { return m_Index; }
	}
	
    /// ///////////////////////////////////////////
    void Awake()
	{
        //複数カメラドラッグ移動に対応
        m_DragCamera2s = this.gameObject.GetComponentsInChildren<UIDragCamera2>();

		//ターゲット先登録
		{
            List<UIWidget> lstWidgets = new List<UIWidget>();
		    List<Color> lstWidgetColor = new List<Color>();
		    List<int> lstWidgetDepth = new List<int>();

		    UIWidget[] wigets = this.gameObject.GetComponentsInChildren<UIWidget>();
		    foreach(UIWidget widget in wigets)
		    {
		        if (null == widget.GetComponent<UIButton>())
		        {
		            lstWidgets.Add(widget);
                    lstWidgetColor.Add(widget.color);
                    lstWidgetDepth.Add(widget.depth);
                }
		    }
            m_UIWidgets     = lstWidgets.ToArray();
            m_WidgetCols    = lstWidgetColor.ToArray();
            m_WidgetDepth   = lstWidgetDepth.ToArray();
        }
    }

	void OnDestroy ()
	{
		if(m_IcnObject != null)
		{
			m_IcnObject.IconDataRef = null;
		}
		// Clears the icon and unlinks the callback so a pending load stops reaching this destroyed
		// row.
		IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
	}
	
	/// <summary>
	/// 奥行データの再設定便利機能
	/// </summary>
	/// <param name="d"></param>
	public void DelpthOffset(int d)
	{
		//奥行き変更
		for(int i = 0; i < m_UIWidgets.Length; i++)
		{
		    // The shift lasts only until the next SetContent, which restores the captured depths.
		    m_UIWidgets[i].depth = m_UIWidgets[i].depth + d;
		}
	}

//コンテンツセット
	public override void SetContent(CameraListView owner, int index)
	{
		m_Owner = owner;
		m_Index = index;
        /////////////////////////
		//ドラッグパネル
        for (int i = 0; i < (m_DragCamera2s == null ? 0 : m_DragCamera2s.Length); i++)
        {
            m_DragCamera2s[i].draggableCamera = owner.draggableCamera;
        }
		EquipmentListItem equipment = MenuGameData.GetInstance().EquipmentListItems[index];

		// When both IDs are 0, name, icon and check box keep their old values and only the widgets
		// are reset.
		if(equipment.weaponID != 0)
		{
			Weapon weapon = Player.SearchWeapon(equipment.weaponID);
			//装備ステータス
			SetEquipmentStatus(weapon);

			//装備選択
			if(_CheckBox != null)
			{
				bool selected = MenuGameData.GetInstance().SelectionWeapons.IsSelected(weapon.id);
				_CheckBox.Activate(selected);
			}
		}
		else if(equipment.clothID != 0)
		{
			Cloth cloth = Player.SearchCloth(equipment.clothID);
			//装備ステータス
			SetEquipmentStatus(cloth);

			//装備選択
			if(_CheckBox != null)
			{
				bool selected = MenuGameData.GetInstance().SelectionCloths.IsSelected(cloth.id);
				_CheckBox.Activate(selected);
			}
		}

		// Restoring at the end of SetContent means a reused row starts from its Awake colour and
		// depth.
		for(int i = 0; i < m_UIWidgets.Length; i++)
		{
			m_UIWidgets[i].color = m_WidgetCols[i];
			m_UIWidgets[i].depth = m_WidgetDepth[i];		
		}
	}
	
	public void SetEquipmentStatus(Weapon weapon)
	{
		MstWeapon.Param WeaponParam = MstWeapon.instance.Search(weapon.mst_id);

		// Level 3 gives "Name+3"; level 0 or below gives no suffix.
		m_LblName.text = WeaponParam.name + (weapon.level <= 0 ? string.Empty : "+" + weapon.level.ToString());

		// アイコンセット 顔
		m_IcnObject.IconData = IconManager.GetInstance().m_EmptyUnitIcon;

        // A nonzero model ID picks the icon; otherwise the weapon's own master ID is used.
        int weaponId = WeaponParam.model != 0 ? WeaponParam.model : WeaponParam.id;
        IconManager.GetInstance().LoadIcon(ResourceNames.WeaponIcon(weaponId), string.Empty, OnLoadIcon);
	}

	public void SetEquipmentStatus(Cloth cloth)
	{
		MstAvatar.Param ClothParam = MstAvatar.instance.Search(cloth.mst_id);
		m_LblName.text = ClothParam.name + (cloth.level <= 0 ? string.Empty : "+" + cloth.level.ToString());
		// アイコンセット 顔
		m_IcnObject.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
        // Cloth icons use the cloth's mst_id directly, with no model substitution.
        IconManager.GetInstance().LoadIcon(ResourceNames.AvatarIcon(cloth.mst_id), string.Empty, OnLoadIcon);
	}

    public void SetCheckBox()
    {
		// The kind comes from EquipmentListItems, but the ID comes from WeaponIDs or ClothIDs at
		// the same m_Index. The box shows the new state, then the ID is added or removed: an
		// unselected ID becomes ticked and selected.
		EquipmentListItem equipment = MenuGameData.GetInstance().EquipmentListItems[m_Index];

        if (equipment.weaponID != 0)
        {
            long weaponID = MenuGameData.GetInstance().WeaponIDs[m_Index];
            bool isSelected = MenuGameData.GetInstance().SelectionWeapons.IsSelected(weaponID);

            _CheckBox.Activate(!isSelected);
            if (!isSelected)
            {
                MenuGameData.GetInstance().SelectionWeapons.Select(weaponID);
            }
            else
            {
                MenuGameData.GetInstance().SelectionWeapons.Unselect(weaponID);
            }
        }
        else
        {
            long clothID = MenuGameData.GetInstance().ClothIDs[m_Index];
            bool isSelected = MenuGameData.GetInstance().SelectionCloths.IsSelected(clothID);

            _CheckBox.Activate(!isSelected);
            if (!isSelected)
            {
                MenuGameData.GetInstance().SelectionCloths.Select(clothID);
            }
            else
            {
                MenuGameData.GetInstance().SelectionCloths.Unselect(clothID);
            }
        }
    }
	void OnLoadIcon(IconDataRef icon)
	{
		if (icon != null)
		{
            // A null result leaves the empty placeholder set by SetEquipmentStatus.
            m_IcnObject.IconDataRef = icon;
		}
	}

	/// ///////////////////////////////////////////
	public void OnEquipmentViewClick()
	{
	    if (m_Owner != null)
        {
            // Forwards the click with this row as the argument; DontRequireReceiver means a target
            // without the method raises no error.
            m_Owner.MessageTarget.SendMessage("OnEquipmentViewClick", this, SendMessageOptions.DontRequireReceiver);
        }
	}
}
