/*
 * Chooses one of three prebuilt detail views for each gacha result. All three are hidden, then the
 * view matching PickupGachaResults[index].ItemType is shown and filled with the same owner and
 * index. Weapon and Avatar results share the equipment view, and any other type leaves all three
 * hidden.
 */
using UnityEngine;

public class GachaPickupListContent : CameraListViewContent
{
    /// <summary>
    /// ユニット詳細コンテンツ
    /// </summary>
    [SerializeField]
    private CameraListViewContent _UnitContent;

    /// <summary>
    /// 装備詳細コンテンツ
    /// </summary>
    [SerializeField]
    private CameraListViewContent _EquipmentContent;

    /// <summary>
    /// 消耗品詳細コンテンツ
    /// </summary>
    [SerializeField]
    private CameraListViewContent _ItemContent;

    private GameObject _ContentInstance;

    public override void SetContent(CameraListView owner, int index)
    {
        var gachaResult = MenuGameData.GetInstance().PickupGachaResults[index];

        // Hiding all three first means a reused row never keeps the view from its previous result.
        _UnitContent.gameObject.SetActive(false);
        _EquipmentContent.gameObject.SetActive(false);
        _ItemContent.gameObject.SetActive(false);

        if (gachaResult.ItemType == RewardType.Unit)
        {
            _UnitContent.gameObject.SetActive(true);
            _UnitContent.SetContent(owner, index);
        }
        else if (gachaResult.ItemType == RewardType.Weapon)
        {
            _EquipmentContent.gameObject.SetActive(true);
            _EquipmentContent.SetContent(owner, index);
        }
        else if (gachaResult.ItemType == RewardType.Avatar)
        {
            _EquipmentContent.gameObject.SetActive(true);
            _EquipmentContent.SetContent(owner, index);
        }
        else if (gachaResult.ItemType == RewardType.Item)
        {
            _ItemContent.gameObject.SetActive(true);
            _ItemContent.SetContent(owner, index);
        }
    }
}
