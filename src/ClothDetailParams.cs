/*
 * Side panel in the equipment detail view that shows one cloth's cost, attack, defense, attribute
 * text and nine gauges for resistance and terrain values. SetView makes the panel visible and
 * fills every field from the cloth's MstAvatar entry and level. Disabled hides the panel.
 */
using UnityEngine;

/// <summary>
/// 装備詳細横の装備情報表示
/// </summary>
public class ClothDetailParams : MonoBehaviour
{
	[SerializeField] private UILabel _CostValue;
	[SerializeField] private UILabel _AttackValue;
	[SerializeField] private UILabel _DefenseValue;
	[SerializeField] private UILabel _DescriptionText;
	[SerializeField] private ParamGauge _MeleeResist;
	[SerializeField] private ParamGauge _RangeResist;
	[SerializeField] private ParamGauge _AreaResist;
	[SerializeField] private ParamGauge _Plain;
	[SerializeField] private ParamGauge _Wasteland;
	[SerializeField] private ParamGauge _Desert;
	[SerializeField] private ParamGauge _Water;
	[SerializeField] private ParamGauge _Bush;
	[SerializeField] private ParamGauge _Air;

	public void SetView(Cloth cloth)
	{
		// The panel is shown even for a null cloth; in that case the labels and gauges keep
		// whatever they showed before.
		gameObject.SetActive(true);
		if (cloth != null)
		{
			// Attack and defense come from EquipmentManager using the master entry and the level.
			// Cost is looked up by id and level instead of from the param.
			MstAvatar.Param param = MstAvatar.instance.Search(cloth.mst_id);
			_CostValue.text = EquipmentManager.GetAvatarCost(cloth.mst_id, cloth.level).ToString();
			_AttackValue.text = EquipmentManager.GetAvatarAttack(param, cloth.level).ToString();
			_DefenseValue.text = EquipmentManager.GetAvatarDefense(param, cloth.level).ToString();
			_DescriptionText.text = EquipmentManager.GetAttributeText(cloth, false);
			_MeleeResist.Set(param.meleeResist);
			_RangeResist.Set(param.rangeResist);
			_AreaResist.Set(param.areaResist);
			_Plain.Set(param.plain);
			_Wasteland.Set(param.wasteland);
			_Desert.Set(param.desert);
			_Water.Set(param.water);
			_Bush.Set(param.bush);
			_Air.Set(param.air);
		}
	}

	public void Disabled()
	{
		gameObject.SetActive(false);
	}
}
