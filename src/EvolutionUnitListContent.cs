/*
 * Fills one row of the evolution list from MenuGameData.EvolutionUnits at the row's Index. The
 * base SetContent runs first. Then every required-item icon is hidden, the row is masked when the
 * unit's rate is 0, and the first evolution master entry whose mstUnitId matches the unit loads
 * icons for its positive item ids. An index at or past the end of the list yields 0 or null and
 * leaves every icon hidden.
 */
using UnityEngine;

/// <summary>
/// 進化対象のユニットリスト.
/// </summary>
public class EvolutionUnitListContent : UnitListContent
{
    [SerializeField]
    private UIEvolutionElementIcon[] _RequiredItemIcons;

    /// <summary>
    /// Returns 0 for an index at or beyond the list count instead of reading past the end.
    /// </summary>
    protected override long GetContentItem(int index)
    {
        if (MenuGameData.GetInstance().EvolutionUnits.Count <= index)
        {
            return 0;
        }

        return MenuGameData.GetInstance().EvolutionUnits[index].id;
    }

    public EvolutionUnit GetContentItem()
    {
        if (MenuGameData.GetInstance().EvolutionUnits.Count <= Index)
        {
            return null;
        }

        return MenuGameData.GetInstance().EvolutionUnits[Index];
    }

    /// <summary>
    /// Releases the row and then each required-item icon, skipping empty slots.
    /// </summary>
    protected override void OnDestroy() {
        Release();

        foreach(UIEvolutionElementIcon ico in _RequiredItemIcons) {
            if(ico != null) {
                ico.Release();
            }
        }
    }

    public override void SetContent(CameraListView owner, int index)
    {
        base.SetContent(owner, index);

        EvolutionUnit evo_unit = GetContentItem();

        // Hiding all icons first clears what this reused row showed before; only slots with a
        // positive item id get LoadIcon again.
        foreach (UIEvolutionElementIcon icon in _RequiredItemIcons)
        {
            icon.gameObject.SetActive(false);
        }

        if (evo_unit != null)
        {
            SetMaskFilter(evo_unit.rate == 0);

            // 素材アイテムアイコンの設定.
            foreach (MstUnitEvolution.Param item in MstUnitEvolution.instance.list)
            {
                if (item == null)
                    continue;

                if (item.mstUnitId != evo_unit.mst_id)
                    continue;

                // Item slot n feeds icon n-1, and a slot of 0 or less leaves its icon hidden: ids
                // 3,0,7,0,0 fill icons 0 and 2 only.
                if (item.mstItemId1 > 0)
                {
                    _RequiredItemIcons[0].LoadIcon(item.mstItemId1);
                }
                if (item.mstItemId2 > 0)
                {
                    _RequiredItemIcons[1].LoadIcon(item.mstItemId2);
                }
                if (item.mstItemId3 > 0)
                {
                    _RequiredItemIcons[2].LoadIcon(item.mstItemId3);
                }
                if (item.mstItemId4 > 0)
                {
                    _RequiredItemIcons[3].LoadIcon(item.mstItemId4);
                }
                if (item.mstItemId5 > 0)
                {
                    _RequiredItemIcons[4].LoadIcon(item.mstItemId5);
                }

                // Only the first matching master entry is used.
                break;
            }
        }
    }
}
