/*
 * After the base unit setup, masks the row when the player unit's master type is neither Normal
 * nor Summon.
 */
using UnityEngine;

public class BuildupUnitListContent : UnitListContent
{
	public override void SetContent(CameraListView owner, int index)
	{
		base.SetContent(owner, index);

		MstUnit.Param unit = null;
		Unit playerUnit = Player.SearchUnit(UnitID);
		if (playerUnit != null)
		{
			unit = MstUnit.instance.Search(playerUnit.mst_id);
		}
		SetMaskFilter(unit.type != UnitType.Normal && unit.type != UnitType.Summon);
	}

}
