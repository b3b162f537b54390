/*
 * Reuses the individual reward row with the overall reward list and the overall event point, so
 * the achieved marker follows the overall total.
 */
using System;
using UnityEngine;

public class ItemRewardOverallListContent : ItemRewardIndividualListContent
{
	public override EventRewardList GetContentItem(int index)
	{
		if(MenuGameData.GetInstance().EventReward.OverallList.Count <= index)
			return null;
		
		return MenuGameData.GetInstance().EventReward.OverallList[index];
	}

	protected override int GetEventPoint()
	{
		return MenuGameData.GetInstance().EventReward.OverallEventPoint;
	}
}
