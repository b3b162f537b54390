/*
 * Extends the billet list cell with icons for the items needed to evolve the unit at its index.
 * Entries come from the shared evolution-billet list. The base class gets only the entry's id,
 * while this class reads the whole entry to set the mask and item icons. SetContent hides every
 * item icon, then loads up to five icons from the first matching evolution row. OnDestroy releases
 * each icon after Release.
 */
using UnityEngine;
using System;
using System.Linq;

public class EvolutionBilletListContent : BilletListContent {

	/// <summary>
    /// 必要素材のアイコン.
    /// </summary>
	[SerializeField]
    private UIEvolutionElementIcon[] _RequiredItemIcons = null;
	
	protected override long GetContentItem(int index)
    {
        // An index past the end of the list maps to id 0 instead of throwing.
        return (MenuGameData.GetInstance().EvolutionBillets.Count <= index) ? 0 : MenuGameData.GetInstance().EvolutionBillets[index].id;
    }
	
	public EvolutionUnit GetContentItem()
    {
        return (MenuGameData.GetInstance().EvolutionBillets.Count <= Index) ? null : MenuGameData.GetInstance().EvolutionBillets[Index];
    }	
	
	protected override void OnDestroy ()
	{
		Release();
		
		// 必要素材アイコンの解放
		foreach (UIEvolutionElementIcon requiredItemIcon in this._RequiredItemIcons)
		{
			if (requiredItemIcon != null)
			{
				requiredItemIcon.Release();
			}
		}
	}
	
    public override void SetContent(CameraListView owner, int index)
	{
		base.SetContent(owner, index);
		
		EvolutionUnit requippedRequiredUnit = GetContentItem();

        // 必要素材を表示.
        foreach (UIEvolutionElementIcon requiredItemIcon in _RequiredItemIcons)
        {
            // Hiding every icon first keeps icons from a previously shown index from lingering.
            requiredItemIcon.gameObject.SetActive(false);
        }

		if (requippedRequiredUnit != null)
		{
			// まだ所有してないキャラならマスクフィルタをかける
			SetMaskFilter(requippedRequiredUnit.rate == 0);

	        // 対象が素材に必要なアイテム群を設定
	        foreach (MstUnitEvolution.Param conceptData in MstUnitEvolution.instance.list)
	        {
				// Only the first row whose mstUnitId matches is used. Slot n always goes to icon
				// n, and a slot with an id of 0 or less keeps its icon hidden.
				if (conceptData != null && conceptData.mstUnitId == requippedRequiredUnit.mst_id)
				{
	                if (conceptData.mstItemId1 > 0)
	                {
		                this._RequiredItemIcons[0].LoadIcon(conceptData.mstItemId1);
	                }

	                if (conceptData.mstItemId2 > 0)
	                {
	                	this._RequiredItemIcons[1].LoadIcon(conceptData.mstItemId2);
	                }

	                if (conceptData.mstItemId3 > 0)
	                {
						this._RequiredItemIcons[2].LoadIcon(conceptData.mstItemId3);
	                }

	                if (conceptData.mstItemId4 > 0)
	                {
						this._RequiredItemIcons[3].LoadIcon(conceptData.mstItemId4);
	                }

	                if (conceptData.mstItemId5 > 0)
	                {
						this._RequiredItemIcons[4].LoadIcon(conceptData.mstItemId5);
	                }

					break;
				}
			}
		}
	}
}
