/*
 * Shows a popup with details of a weapon or avatar. SetWeaponStatus and SetAvatarStatus with a
 * player item ID look up the owned item and fill everything, including the equipped unit icon and
 * the level. The other path stores a request with SetEquipmentStatus, which OnClick_Open later
 * resolves from master data before it frames, activates and scales in the panel. OnClick_Close
 * clears the stored type and ID, so SetEquipmentStatus must be called again before the next open.
 * Icons load asynchronously through IconManager and reach _IconObject through OnLoadIcon.
 */
using UnityEngine;

/// <summary>
/// 武器・装備の詳細画面表示用コンテンツ
/// </summary>
public class DetailEquipmentContent : MonoBehaviour {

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
	[SerializeField]
	protected ContentCheckBox _CheckBox;
	[SerializeField]
	protected UISprite _SidePlate;						// 外側プレート
	[SerializeField]
	protected UISprite _TopPlate;						// 名前プレート
	[SerializeField]
	public GameObject _BackScreen;
	[SerializeField]
	public TweenScale _ScaleEffect;

	/// <summary>
	/// Stored by SetEquipmentStatus and read by OnClick_Open; a None type or a zero ID stops the
	/// panel from opening.
	/// </summary>
	private RewardType _RewardType;
	private int _MasterID;
	/// <summary>
	/// Makes OnClick_Open return early while the panel is already shown.
	/// </summary>
	public bool _IsOpen = false;
	private int _Level;

	void Start() {
	}
	
	void Update() {
	}
	
	void Awake() {
		Debug.Log("Awake");
	}
	
	void OnDestroy() {
		Destroy();
	}

	void Destroy() {

		Debug.Log("Destroy");
		
		// アイコンの参照を破棄する
		if (_IconObject != null) {
			_IconObject.IconDataRef = null;
		}
		// Unlinks OnLoadIcon from IconManager when the panel is destroyed.
		IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
	}
	
	/// <summary>
	/// Does nothing when the player owns no weapon with this ID.
	/// </summary>
	public virtual void SetWeaponStatus(int weapon_id)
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
			
			// The master overload fills the name, attack, defense, cost, gauge, size icon and icon
			// load; the lines after it also set the level, which that overload does not touch.
			SetWeaponStatus (mstWeapon,weapon.level);

		
			// 名前
			_LabelName.text = mstWeapon.name ;
			
			// ベース
			_BaseStatus.Level = weapon.level.ToString ();
			_BaseStatus.Attack = EquipmentManager.GetWeaponAttack(mstWeapon, weapon.level).ToString();
			_BaseStatus.Defense = EquipmentManager.GetWeaponDefense(mstWeapon, weapon.level).ToString();
		}
	}
	
	public virtual void SetAvatarStatus(int cloth_id)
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
			
			
			
			SetAvatarStatus (mstAvatar,cloth.level);
			
			
			// 名前
			_LabelName.text = mstAvatar.name;
			
			// ベース
			_BaseStatus.Level = cloth.level.ToString();
			_BaseStatus.Attack = EquipmentManager.GetAvatarAttack(mstAvatar, cloth.level).ToString();
			_BaseStatus.Defense = EquipmentManager.GetAvatarDefense(mstAvatar, cloth.level).ToString();
			
		}
	}

	/// <summary>
	/// Uses only master data and the level it is given; it leaves the level label and the equipped
	/// icon to the caller.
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

		// The empty unit icon is shown until the load completes.
		_IconObject.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
		IconManager.GetInstance().LoadIcon(
			iconName,
			string.Empty,
			OnLoadIcon
		);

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
		
		_IconObject.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
		IconManager.GetInstance().LoadIcon(
			iconName,
			string.Empty,
			OnLoadIcon
			);

	}

	/// <summary>
	/// 外枠のセット
	/// </summary>
	protected void SetContentFrame()
	{
		// 上外枠設定
		if (_TopPlate != null)
		{
			_TopPlate.spriteName = "ui_plate_itemp01";
		}
		
		// 横外枠設定
		if(_SidePlate != null)
		{
			if (_CheckBox == null)
			{
				_SidePlate.spriteName = "ui_plate_itemp00";
			}
			else
			{
				_SidePlate.spriteName = "ui_plate_itemp02";
			}
			_SidePlate.MakePixelPerfect();
		}
	}


	/// <summary>
	/// Only stores the request; nothing is shown until OnClick_Open.
	/// </summary>
	public void SetEquipmentStatus(RewardType type 
		,int mstid
		,int level )
	{
		_RewardType = type ;
		_MasterID = mstid ;
		_Level = level ;
	}

	public void OnClick_Close(){
		_IsOpen = false ;
		_RewardType = RewardType.None;
		_MasterID = 0 ;
		EffectReset();
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Order on open: fill the contents, set the frame, mark as open, activate, then restart the
	/// scale tween.
	/// </summary>
	public void OnClick_Open(){
		if (_IsOpen) {
			return;
		}
		if (_RewardType == RewardType.None) {
			return;
		}
		if (_MasterID == 0) {
			return;
		}
		
		SetEquipmentStatus();
		SetContentFrame();
		
		_IsOpen = true ;
		this.gameObject.SetActive(true);
		
		EffectReset();
	}

	private void OnLoadIcon(IconDataRef icon)
	{
		if (icon != null) {
			_IconObject.IconDataRef = icon ;
		}
	}

	/// <summary>
	/// Rewinds the scale tween and plays it forward, so each open or close starts the effect from
	/// its first frame.
	/// </summary>
	private void EffectReset() {
		_ScaleEffect.ResetToBeginning();
		_ScaleEffect.PlayForward();
	}

	private void SetEquipmentStatus()
	{
		// Only Weapon and Avatar fill the panel; for any other type the panel still opens with its
		// earlier contents.
		switch (_RewardType) {
		case RewardType.Weapon:
			MstWeapon.Param mstWeapon = MstWeapon.instance.Search (_MasterID);
			SetWeaponStatus (mstWeapon,_Level);
			break;
		case RewardType.Avatar:
			MstAvatar.Param mstAvatar = MstAvatar.instance.Search (_MasterID);
			SetAvatarStatus (mstAvatar,_Level);
			break;
		default:
			break;
		}

	}
}
