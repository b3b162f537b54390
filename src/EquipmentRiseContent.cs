/*
 * Fills the rise panel with level, attack and defense gains and always sets HP and cost to zero.
 * Both setters write the same five values in the same order.
 */
using UnityEngine;

public class EquipmentRiseContent : EquipmentBaseContent {
	[SerializeField]
	StatusRiseParameters _RiseParams;

    public EquipmentRiseContent()
        : base()
    {
    }
	
	public void SetWeaponParams(int weapon_id, int riseLevel, int riseAttack, int riseDefense)
	{
		_RiseParams.SetLevel(riseLevel);
		_RiseParams.SetHp(0);
		_RiseParams.SetCost(0);
		_RiseParams.SetAttack(riseAttack);
		_RiseParams.SetDefense(riseDefense);
	}
	
	public void SetClothParams(int cloth_id, int riseLevel, int riseAttack, int riseDefense)
	{
		_RiseParams.SetLevel(riseLevel);
		_RiseParams.SetHp(0);
		_RiseParams.SetCost(0);
		_RiseParams.SetAttack(riseAttack);
		_RiseParams.SetDefense(riseDefense);
	}
}
