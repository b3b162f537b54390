/*
 * Row for a mixed list of enhance materials. It takes the item at the index in
 * MenuGameData.EnhanceMaterialItems, hides both child contents, then shows and fills the unit
 * content for unit materials or the equipment content for weapon and avatar materials.
 */
using UnityEngine;

public class UnitEnhanceMateralListContent : CameraListViewContent
{
    [SerializeField]
    CameraListViewContent _UnitContent;
    [SerializeField]
    CameraListViewContent _EquipmentContent;

    GameObject _ContentInstance;

    public override void SetContent(CameraListView owner, int index)
    {
        EnhanceMaterialListItem item = MenuGameData.GetInstance().EnhanceMaterialItems[index];

        // Both children are hidden first so a reused row never keeps showing the other kind; any
        // other material type leaves both hidden.
        _UnitContent.gameObject.SetActive(false);
        _EquipmentContent.gameObject.SetActive(false);

        if (item.MaterialType == EnhanceMaterialType.Unit)
        {
            _UnitContent.gameObject.SetActive(true);
            _UnitContent.SetContent(owner, index);
        }
        else if (item.MaterialType == EnhanceMaterialType.Weapon)
        {
            _EquipmentContent.gameObject.SetActive(true);
            _EquipmentContent.SetContent(owner, index);
        }
        else if (item.MaterialType == EnhanceMaterialType.Avatar)
        {
            _EquipmentContent.gameObject.SetActive(true);
            _EquipmentContent.SetContent(owner, index);
        }
    }
}
