/*
 * Fills a list row for one of the player's own weapons or cloths. SetContent reads the
 * EquipmentListItem at the row index; subclasses can change that source. It shows the weapon when
 * weaponID is positive, otherwise the cloth when clothID is positive, then calls InitWidgets.
 * Awake records the color and depth of each child widget that has no UIButton and collects the
 * drag camera components. InitWidgets restores those values and points the drag cameras at the
 * owner's draggable camera, which undoes any earlier DelpthOffset. Icon and select clicks go to
 * the owner's message target.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 自分の武器・装備一覧表示用コンテンツ
/// </summary>
public class EquipmentBaseContent : CameraListViewContent
{
	[SerializeField]
	protected UILabel _LabelName;
	[SerializeField]
	protected UIIcon _IconObject;
	[SerializeField]
	protected EquipmentIcon _EquipmentIcon;				// 武器・防具サイズ
	[SerializeField]
	protected StatusBaseParameters _BaseStatus;			// 基礎ステータスデータ
	[SerializeField]
	protected UnitResistGauges _ResistGauge;			// 耐性ゲージ
	[SerializeField]
	protected EquipedUnitIcon _EquipedIcon;				// 装備しているキャラのアイコン
	
	protected CameraListView _Owner;
	protected int _Index;

	/// <summary>
	/// These arrays run in parallel: m_WidgetCols[i] and m_WidgetDepth[i] hold the values recorded
	/// in Awake for m_UIWidgets[i].
	/// </summary>
	protected UIDragCamera2[] m_DragCamera2s;
	protected UIWidget[] m_UIWidgets;
	protected Color[] m_WidgetCols;
	protected int[] m_WidgetDepth;

	public CameraListView Owner
	{
		get { return _Owner; }
	}
	public int Index
	{
		get { return _Index; }
	}
	void Awake()
	{
		m_DragCamera2s = this.gameObject.GetComponentsInChildren<UIDragCamera2>();
		List<UIWidget> widgets = new List<UIWidget>();
		List<Color> cols = new List<Color>();
		List<int> depths = new List<int>();
		foreach (UIWidget widget in this.gameObject.GetComponentsInChildren<UIWidget>())
		{
			// Widgets on the same object as a UIButton are not recorded, so InitWidgets and
			// DelpthOffset never change them.
			if (null == widget.GetComponent<UIButton>())
			{
				widgets.Add(widget);
				cols.Add(widget.color);
				depths.Add(widget.depth);
			}
		}
		m_UIWidgets = widgets.ToArray();
		m_WidgetCols = cols.ToArray();
		m_WidgetDepth = depths.ToArray();
		
	}


	void OnDestroy()
	{
		if (_IconObject != null)
		{
			_IconObject.IconDataRef = null;
		}
		IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
	}
	
	/// <summary>
	/// Subclasses override this to read another list; an index out of range throws.
	/// </summary>
	protected virtual EquipmentListItem GetContentItem(int index)
	{
		return MenuGameData.GetInstance().EquipmentListItems[index];
	}
	protected virtual SelectionList SelectionWeapons
	{
		get { return MenuGameData.GetInstance().SelectionWeapons; }
	}
	protected virtual SelectionList SelectionCloths
	{
		get { return MenuGameData.GetInstance().SelectionCloths; }
	}
	
	public override void SetContent(CameraListView owner, int index)
	{
		_Owner = owner;
		_Index = index;

		// インデックスから武器か防具か判別
		EquipmentListItem EquipmentItem = GetContentItem (index);
		// モック
		if (EquipmentItem.weaponID > 0) {
			SetWeaponStatus ((int)EquipmentItem.weaponID,EquipmentItem.level);
		} else if(EquipmentItem.clothID > 0) {
			SetAvatarStatus ((int)EquipmentItem.clothID,EquipmentItem.level);
		}
		InitWidgets();
	}

	/// <summary>
	/// Turns the row into an empty slot: fixed name text, reset gauge, level "1", blank stats and a
	/// hidden size icon. It also shows the empty equipment placeholder with no icon reference and
	/// unlinks OnLoadIcon from IconManager.
	/// </summary>
	public virtual void SetEmptyStatus()
	{
		_LabelName.text = "未装備";
		
		// 耐性ゲージ
		_ResistGauge.Initialize();
		
		// ベース
		_BaseStatus.Level = "1";
		_BaseStatus.Attack = string.Empty;
		_BaseStatus.Defense = string.Empty;
		_BaseStatus.Cost = string.Empty;
		
		if (_EquipmentIcon != null){
			_EquipmentIcon.gameObject.SetActive(false);
		}

		// アイコン
		_IconObject.IconData = IconManager.GetInstance().m_EmptyEquipIcon;
		_IconObject.IconDataRef = null;
		IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
	}

	/// <summary>
	/// Does nothing when the player owns no weapon with this ID.
	/// </summary>
	public virtual void SetWeaponStatus(long weapon_id,int weaponLevel)
	{
		// モック
		Weapon weapon = Player.SearchWeapon(weapon_id);

		if (weapon != null)
		{
			// 装備キャラアイコン
			if (_EquipedIcon != null)
			{
				// The equipped icon stays hidden unless unit_id is positive and the player unit
				// exists.
				_EquipedIcon.gameObject.SetActive(false);
				if (weapon.unit_id > 0)
				{
					Unit unit = Player.SearchUnit(weapon.unit_id);
					if (unit != null)
					{
						_EquipedIcon.gameObject.SetActive(true);
						_EquipedIcon.Init(unit.mst_id);
					}
				}
			}
			
			// モックからマスターデータ検索
			MstWeapon.Param mstWeapon = MstWeapon.instance.Search(weapon.mst_id);
			
			SetWeaponStatus (mstWeapon,weapon.level);
			
			
			// 名前
			_LabelName.text = mstWeapon.name
				+ (weapon.level <= 1 ? string.Empty : "+" + (weapon.level - 1));
			
			// ベース
			_BaseStatus.Level = weapon.level.ToString ();
			_BaseStatus.Attack = EquipmentManager.GetWeaponAttack(mstWeapon, weapon.level).ToString();
			_BaseStatus.Defense = EquipmentManager.GetWeaponDefense(mstWeapon, weapon.level).ToString();
		}
	}

	public virtual void SetAvatarStatus(int cloth_id, int clothLevel)
	{
		// モック
		Cloth cloth = Player.SearchCloth(cloth_id);

		if (cloth != null)
		{
			// 装備キャラアイコン
			if (_EquipedIcon != null)
			{
				_EquipedIcon.gameObject.SetActive(false);
				if (cloth.unit_id > 0)
				{
					Unit unit = Player.SearchUnit(cloth.unit_id);
					if (unit != null)
					{
						_EquipedIcon.gameObject.SetActive(true);
						_EquipedIcon.Init(unit.mst_id);
					}
				}
			}
			
			// モックからマスターデータ検索
			MstAvatar.Param mstAvatar = MstAvatar.instance.Search(cloth.mst_id);



			// The master overload sets cost, gauge, size icon and icon load; the lines after it
			// add the plus suffix to the name and set the level.
			SetAvatarStatus (mstAvatar,cloth.level);
			
			
			// 名前
			_LabelName.text = mstAvatar.name
				+ (cloth.level <= 1 ? string.Empty : "+" + (cloth.level - 1));
			
			// ベース
			_BaseStatus.Level = cloth.level.ToString();
			_BaseStatus.Attack = EquipmentManager.GetAvatarAttack(mstAvatar, cloth.level).ToString();
			_BaseStatus.Defense = EquipmentManager.GetAvatarDefense(mstAvatar, cloth.level).ToString();
			
		}
	}

	/// <summary>
	/// Uses only master data and the level it is given; the level label and the equipped icon are
	/// left to the caller.
	/// </summary>
	protected void SetWeaponStatus( MstWeapon.Param mstWeapon, int weaponLevel)
	{
		
		
		// 名前
		_LabelName.text = mstWeapon.name;
		
		// ベース
		_BaseStatus.Attack = EquipmentManager.GetWeaponAttack(mstWeapon, weaponLevel).ToString();
		_BaseStatus.Defense = EquipmentManager.GetWeaponDefense(mstWeapon, weaponLevel).ToString();
		_BaseStatus.Cost = EquipmentManager.GetWeaponCost(mstWeapon.id, weaponLevel).ToString();
		
		// 耐性ゲージ
		if (_ResistGauge != null)
		{
			_ResistGauge.SetGaugeParameter(mstWeapon);
		}
		
		// サイズ種別
		if (_EquipmentIcon != null)
		{
			_EquipmentIcon.gameObject.SetActive(true);
			_EquipmentIcon.SetIcon(mstWeapon.weaponType);
		}
		
		
		// アイコン
		int iconId = mstWeapon.model != 0 ? mstWeapon.model : mstWeapon.id;
		string iconName = ResourceNames.WeaponIcon(iconId);
		
		// This row shows the empty equipment icon while loading, not the empty unit icon.
		_IconObject.IconData = IconManager.GetInstance().m_EmptyEquipIcon;
		IconManager.GetInstance().LoadIcon(
			iconName,
			string.Empty,
			OnLoadIcon);

	}
	
	protected void SetAvatarStatus( MstAvatar.Param mstAvatar, int avatarLevel)
	{
		// 名前
		_LabelName.text = mstAvatar.name;

		// ベース
		_BaseStatus.Cost = EquipmentManager.GetAvatarCost(mstAvatar.id, avatarLevel).ToString();
		_BaseStatus.Attack = EquipmentManager.GetAvatarAttack(mstAvatar, avatarLevel).ToString();
		_BaseStatus.Defense = EquipmentManager.GetAvatarDefense(mstAvatar, avatarLevel).ToString();
		
		
		// 耐性ゲージ
		if(_ResistGauge != null)
		{
			_ResistGauge.SetGaugeParameter(mstAvatar);
		}
		
		// サイズ種別
		if(_EquipmentIcon != null)
		{
			_EquipmentIcon.gameObject.SetActive(true);
			_EquipmentIcon.SetIcon(mstAvatar.avatarType);
		}
		
		// アイコン
		int iconId = mstAvatar.id ;
		string iconName = ResourceNames.AvatarIcon(iconId);
		
		_IconObject.IconData = IconManager.GetInstance().m_EmptyEquipIcon;
		IconManager.GetInstance().LoadIcon(
			iconName,
			string.Empty,
			OnLoadIcon
			);
		
	}
	#region Widgetの初期化系

	public void InitWidgets()
	{
		// A null array counts as zero entries. Each entry reads _Owner.draggableCamera, so this
		// must run after SetContent has set _Owner.
		for (int i = 0; i < (m_DragCamera2s == null ? 0 : m_DragCamera2s.Length); ++i)
		{
			m_DragCamera2s[i].draggableCamera = this._Owner.draggableCamera;
		}
		if (null != m_UIWidgets)
		{
			for (int i = 0; i < m_UIWidgets.Length; ++i)
			{
				// Puts back the color and depth recorded in Awake.
				m_UIWidgets[i].color = m_WidgetCols[i];
				m_UIWidgets[i].depth = m_WidgetDepth[i];
			}
		}		
	}
	/// <summary>
	/// Adds d to the current depth each time, so two calls with 10 raise every widget by 20 until
	/// InitWidgets restores the originals. Unlike InitWidgets, it expects Awake to have filled
	/// m_UIWidgets.
	/// </summary>
	public void DelpthOffset(int d)
	{
		for (int i = 0; i < m_UIWidgets.Length; ++i)
		{
			m_UIWidgets[i].depth = m_UIWidgets[i].depth + d;
		}
	}
	#endregion
	private void OnLoadIcon(IconDataRef icon)
	{
		if (icon != null) {
			_IconObject.IconDataRef = icon;
		}
	}

	
	public virtual void OnContentIconClick()
	{
		if (_Owner != null)
		{
			// The row is the argument so the receiver can read Index; DontRequireReceiver means a
			// target without the handler raises no error.
			_Owner.MessageTarget.SendMessage("OnContentIconClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public virtual void OnContentSelectClick()
	{
		if (_Owner != null)
		{
			_Owner.MessageTarget.SendMessage("OnContentSelectClick", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
