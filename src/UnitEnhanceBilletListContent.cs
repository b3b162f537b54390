/*
 * After the base billet row is filled, masks it when the unit at the same index has a protect
 * value of Unit_Protected.
 */
using UnityEngine;

public class UnitEnhanceBilletListContent : BilletListContent {

	public override void SetContent(CameraListView owner, int index)
	{
		base.SetContent(owner, index);
        
        //マスク
        Unit unit = Player.SearchUnit(GetContentItem(index));
        if (unit != null)
        {
            SetMaskFilter(unit.protect == (int)ProtectedUnitOrEquipmentStateKind.Unit_Protected);
        }
    }
}
