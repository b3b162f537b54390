/*
 * Fills a weapon detail panel with the cost, attack, defense, an attribute description, and six
 * terrain gauges read directly from the master record. Disabled hides the panel.
 */
using UnityEngine;

public class WeaponDetailParams : MonoBehaviour {
	
	#region inspector members
	
	[SerializeField] private UILabel _CostValue;
	[SerializeField] private UILabel _AttackValue;
	[SerializeField] private UILabel _DefenseValue;
	[SerializeField] private UILabel _DescriptionText;
	[SerializeField] private ParamGauge _Plain;
	[SerializeField] private ParamGauge _Wasteland;
	[SerializeField] private ParamGauge _Desert;
	[SerializeField] private ParamGauge _Water;
	[SerializeField] private ParamGauge _Bush;
	[SerializeField] private ParamGauge _Air;
	
	#endregion inspector members
	
	public void SetView(Weapon weapon)
	{
		gameObject.SetActive(true);
		
		// The master record is used below without a null check, so the weapon's mst_id must exist
		// in MstWeapon.
		MstWeapon.Param mstWeapon = MstWeapon.instance.Search(weapon.mst_id);
		
		// パラメータ
		_CostValue.text = EquipmentManager.GetWeaponCost(weapon.mst_id,weapon.level).ToString();
		_AttackValue.text = EquipmentManager.GetWeaponAttack( mstWeapon, weapon.level ).ToString();
		_DefenseValue.text = EquipmentManager.GetWeaponDefense( mstWeapon, weapon.level ).ToString();
		// アトリビュート説明文
		_DescriptionText.text = EquipmentManager.GetAttributeText(weapon,false);
		
		// 適正
		_Plain.Set(mstWeapon.plain);
		_Wasteland.Set(mstWeapon.wasteland);
		_Desert.Set(mstWeapon.desert);
		_Water.Set(mstWeapon.water);
		_Bush.Set(mstWeapon.bush);
		_Air.Set(mstWeapon.air);
	}
	
	public void Disabled()
	{
		gameObject.SetActive(false);
	}
}
