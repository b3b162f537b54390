/*
 * Enhance-screen equipment row that keeps the base behaviour and adds GetContentItem(), which
 * returns the item at the row's stored Index.
 */
using UnityEngine;

public class UnitEnhanceEquipmentListContent : EquipmentListContent {
    
    public override void SetContent(CameraListView owner, int index)
    {
        base.SetContent(owner, index);
    }

    public EquipmentListItem GetContentItem()
    {
        return GetContentItem(this.Index);
    }
}
