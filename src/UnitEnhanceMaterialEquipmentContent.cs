/*
 * Makes the equipment row read from the enhance-material list. A weapon material becomes an
 * EquipmentListItem with its PickUpID as the first argument and 0 as the second, and an avatar
 * material the reverse; a null entry or another type yields null.
 */
using UnityEngine;

public class UnitEnhanceMaterialEquipmentContent : EquipmentListContent
{
    protected override EquipmentListItem GetContentItem(int index)
    {
        EnhanceMaterialListItem material = MenuGameData.GetInstance().EnhanceMaterialItems[index];
        if (material != null)
        {
            if (material.MaterialType == EnhanceMaterialType.Weapon)
            {
                return new EquipmentListItem(material.PickUpID, 0);
            }
            else if (material.MaterialType == EnhanceMaterialType.Avatar)
            {
                return new EquipmentListItem(0, material.PickUpID);
            }
        }

        return null;
    }
}
