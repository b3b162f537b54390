/*
 * After the base unit row is filled, masks it when the unit at the same index has a protect value
 * of Unit_Protected.
 */
using UnityEngine;

public class UnitEnhanceUnitListContent : UnitListContent {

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
