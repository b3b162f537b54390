/*
 * Shows a popup with details of a unit by master ID, using the same store-then-open pattern as the
 * other detail panels. SetUnitStatus(type, id) only stores the request. OnClick_Open fills the
 * panel from MstUnit: title, name, skill name, base stats at level 1, resist gauge and face icon.
 * It then sets the plate sprites by unit type, activates the panel and replays the scale tween.
 * OnClick_Close clears the request and hides the panel.
 */
using UnityEngine;


public class DetailUnitContent : MonoBehaviour {

	[SerializeField]
	protected UILabel _LblName ;
	[SerializeField]
	protected UILabel _LblNameTitle ;
	[SerializeField]
	protected UILabel _LblComment ;
	[SerializeField]
	protected UIIcon _IcnFace ;
	[SerializeField]
	protected UnitResistGauges _ResistGauge ;
	[SerializeField]
	protected StatusBaseParameters _BaseParams ;
	[SerializeField]
	protected ContentCheckBox _CheckBox;
	[SerializeField]
	protected UISprite _SidePlate;						// 外側プレート
	[SerializeField]
	protected UISprite _TopPlate;						// 名前プレート
	[SerializeField]
	public TweenScale _ScaleEffect;


	private RewardType _RewardType;
	private int _MasterID;
	public bool _IsOpen = false;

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
		if (_IcnFace != null) {
			_IcnFace.IconDataRef = null;
		}
		IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
	}
	


	public void SetUnitStatus(RewardType type,int unitMstID)
	{
		_RewardType = type;
		_MasterID = unitMstID;
	}




	public void OnClick_Close(){
		_IsOpen = false ;
		_RewardType = RewardType.None;
		_MasterID = 0 ;
		EffectReset();
		this.gameObject.SetActive(false);
	}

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

		// Unlike the item and equipment panels, this one is marked open before it is filled; a
		// failed lookup still opens it.
		_IsOpen = true ;
		SetUnitStatus();
		this.gameObject.SetActive(true);
		
		EffectReset();
	}

	
	private void EffectReset() {
		_ScaleEffect.ResetToBeginning();
		_ScaleEffect.PlayForward();
	}

	private void OnLoadIcon(IconDataRef icon)
	{
		if (icon != null) {
			// SetFaceOnly(false) is called on the loaded data before it goes onto the face icon.
			icon.Data.SetFaceOnly(false);
			_IcnFace.IconDataRef = icon ;
		}
	}

	private void SetUnitStatus()
	{
		MstUnit.Param unitData = MstUnit.instance.Search(_MasterID);
		if (unitData == null)
		{
			// Logs the missing ID and returns before any label, gauge, icon or plate is changed.
			Debug.LogError("マスターデータに含まれていないＩＤが指定された：" + "MasterID=" + _MasterID);
			return;
		}
		
		// 大見出し
		_LblNameTitle.text = unitData.title;
		
		// ユニット名
		_LblName.text = unitData.name;
		
		// 特技
		MstSkill.Param skillData = MstSkill.instance.Search(unitData.skill);
		// A skill ID missing from MstSkill gives an empty comment instead of an error.
		_LblComment.text = (skillData == null) ? string.Empty : skillData.skillName;
		
		// ベース
		_BaseParams.Hp = unitData.hp.ToString();
		_BaseParams.Attack = unitData.attack.ToString();
		// These are fixed values: defense is always "0" and level is always "1". Max level comes
		// from the rarity through UnitManager.
		_BaseParams.Defense = "0";
		_BaseParams.Cost = unitData.cost.ToString();
		_BaseParams.MaxLevel = UnitManager.GetMaxLevel(unitData.rarity).ToString();
		_BaseParams.Level = "1";
		
		// 耐性ゲージ
		_ResistGauge.SetGaugeParameter(unitData);
		
		// アイコン
		_IcnFace.IconData = IconManager.GetInstance().m_EmptyUnitIcon;
		// The placeholder data is set and the reference cleared before the new load starts.
		_IcnFace.IconDataRef = null;
		IconManager.GetInstance().LoadIcon(
			ResourceNames.UnitIcon(unitData.id),
			string.Empty,
			OnLoadIcon
			);
		SetUnitPlate(unitData.type);
	}
	/// <summary>
	/// ユニットタイプでの外枠セット
	/// </summary>
	/// <param name="type"></param>
	private void SetUnitPlate(UnitType type)
	{
		if (type == UnitType.Summon)
		{
			// 上外枠設定
			if (_TopPlate != null)
			{
				_TopPlate.spriteName = "ui_plate_summon01";
			}
			
			// 横外枠設定
			if(_SidePlate != null)
			{
				if (_CheckBox == null)
				{
					_SidePlate.spriteName = "ui_plate_summon00";
				}
				else
				{
					_SidePlate.spriteName = "ui_plate_summon02";
				}
				_SidePlate.MakePixelPerfect();
			}
		}
		else if (type == UnitType.Material)
		{
			// 上外枠設定
			if (_TopPlate != null)
			{
				_TopPlate.spriteName = "ui_plate_mate01";
			}
			
			// 横外枠設定
			if(_SidePlate != null)
			{
				if (_CheckBox == null)
				{
					_SidePlate.spriteName = "ui_plate_mate00";
				}
				else
				{
					_SidePlate.spriteName = "ui_plate_mate02";
				}
				_SidePlate.MakePixelPerfect();
			}
		}
		else
		{
			// 上外枠設定
			if (_TopPlate != null)
			{
				_TopPlate.spriteName = "ui_plate_armyunit01";
			}
			
			// 横外枠設定
			if(_SidePlate != null)
			{
				if (_CheckBox == null)
				{
					_SidePlate.spriteName = "ui_plate_armyunit00";
				}
				else
				{
					_SidePlate.spriteName = "ui_plate_armyunit02";
				}
				_SidePlate.MakePixelPerfect();
			}
		}
	}

}
