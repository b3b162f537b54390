/*
 * Points the unit list row at PickupUnitIDs for both the Update ID list and the row's ID, and at
 * SelectionPickupUnits for selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitPickupListContent : UnitListContent
{

	protected override List<long> GetUnitIDs()
	{
		return MenuGameData.GetInstance().PickupUnitIDs;
	}

	protected override long GetContentItem(int index)
	{
		return MenuGameData.GetInstance().PickupUnitIDs[index];
	}

	protected override SelectionList SelectionUnits
	{
		get { return MenuGameData.GetInstance().SelectionPickupUnits; }
	}

	public override void SetContent(CameraListView owner, int index)
	{
		base.SetContent(owner, index);
	}
}
