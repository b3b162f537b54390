/*
 * A work party selection row. After the base binding it shows a summon, material or expedition
 * mask, chosen by unit type and expedition end time. It then hides the terrain effect and ticks
 * the check box when the unit's id is in TroopsWorkPartySelect.PartyUnitID.
 */
using UnityEngine;
using System;

public class UnitWorkPartySelectContent : UnitListContent
{
	[SerializeField]
	protected UIDragCamera2Mask _SummonMask;
	[SerializeField]
	protected UIDragCamera2Mask _ExpeditionMask;
	[SerializeField]
	protected UIDragCamera2Mask _MaterialMask;
	[SerializeField]
	private GameObject	_TerrainProperEffectObjexct;

	protected override long GetContentItem(int index)
	{
		return MenuGameData.GetInstance().PickupUnitIDs[index];
	}

	public override void SetContent(CameraListView owner, int index)
	{
		base.SetContent(owner, index);

		_ExpeditionMask.SetActive (false);
		_SummonMask.SetActive (false);
		_MaterialMask.SetActive (false);

		Unit unit = Player.SearchUnit(GetContentItem(index));
		MstUnit.Param mstUnit = MstUnit.instance.Search(unit.mst_id);
		// サモン
		if (mstUnit.type == UnitType.Summon) {
			_SummonMask.SetActive (true);
		}
		// 素材
		else if (mstUnit.type == UnitType.Material) {
			_MaterialMask.SetActive (true);
		} else {
			// A null end time becomes a year-1000 date written back onto the unit, so only an end
			// time after 2000 shows the expedition mask.
			unit.expedition_end_at = unit.expedition_end_at == null ? "1000/01/01 00:00:00" : unit.expedition_end_at;
			DateTime dt = DateTime.Parse (unit.expedition_end_at);
			DateTime st2000 = new DateTime (2000, 1, 1, 0, 0, 0);
			// 派遣中
			if (dt > st2000) {
				_ExpeditionMask.SetActive (true);
			}
		}

		_TerrainProperEffectObjexct.SetActive (false);
		// SetCheckBox also selects or unselects the unit in SelectionUnits. Clearing first and
		// then setting true on a match makes the selection follow party membership each time the
		// row is bound.
		SetCheckBox (false);
		foreach(long pick in TroopsWorkPartySelect.PartyUnitID) {
			if(pick == unit.id) {
				SetCheckBox(true);
				break;
			}
		}
	}
}
