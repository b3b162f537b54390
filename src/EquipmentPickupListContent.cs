/*
 * Lists pickup equipment by reading entries from the pickup item list. Both weapon and cloth
 * selections go to the single pickup selection list.
 */
using UnityEngine;

public class EquipmentPickupListContent : EquipmentListContent {
	
	public EquipmentPickupListContent()
		: base()
	{
	}
	
	protected override EquipmentListItem GetContentItem(int index)
	{
		return MenuGameData.GetInstance().PickupEquipmentItems[index];
	}
	
	protected override SelectionList SelectionWeapons
	{
		get
		{
			return MenuGameData.GetInstance().SelectionPickupEquips;
		}
	}
	
    protected override SelectionList SelectionCloths
    {
        get
        {
            return MenuGameData.GetInstance().SelectionPickupEquips;
        }
    }
}
