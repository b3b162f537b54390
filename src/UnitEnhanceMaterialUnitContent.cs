/*
 * Makes the unit row take its unit ID from the PickUpID of the enhance-material item at the same
 * index.
 */
using UnityEngine;

public class UnitEnhanceMaterialUnitContent : UnitListContent
{
    protected override long GetContentItem(int index)
    {
      return MenuGameData.GetInstance().EnhanceMaterialItems[index].PickUpID;
    }
}
