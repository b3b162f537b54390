/*
 * Shows gacha results: each row's ID comes from PickupGachaResults and is looked up as a master
 * unit ID.
 */
using UnityEngine;

public class UnitGachaResultContent : UnitBaseContent
{
	protected override long GetContentItem(int index)
	{
		return MenuGameData.GetInstance().PickupGachaResults[index].PickUpID;
	}

	public override void SetUnitStatus(long mst_unit_id)
	{
		SetUnitStatus(MstUnit.instance.Search((int)mst_unit_id));
	}

}
