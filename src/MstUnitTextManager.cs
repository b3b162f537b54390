/*
 * Picks one of four master text lines for a unit at random. GetParam logs when a unit has no text
 * row and returns the lookup result as is, in which case GetRandomComment gives an empty string.
 */
using UnityEngine;

public class MstUnitTextManager
{
	public static MstUnitText.Param GetParam(int mst_unit_id)
	{
		var mstUnitText = MstUnitText.instance.Search(mst_unit_id);
		if (mstUnitText == null) {
			Debug.Log("Error! Unset MstUnitText. mst_unit_id = " + mst_unit_id + " count:" + MstUnitText.instance.list.Count);
		}

		return mstUnitText;
	}

	public static string GetRandomComment(Unit unit)
	{
		if (unit == null) {
			return string.Empty;
		}
		return GetRandomComment(unit.mst_id);
	}

	public static string GetRandomComment(int mst_unit_id)
	{
		// The int overload of Random.Range excludes its upper bound, so this yields 1 to 4, one
		// value for each text field.
		var randomValue = Random.Range(1, 5);
		var mstUnitText = GetParam(mst_unit_id);
		if (mstUnitText != null) {
			if (randomValue == 1) {
				return mstUnitText.sortie;
			} else if (randomValue == 2) {
				return mstUnitText.skill;
			} else if (randomValue == 3) {
				return mstUnitText.relief;
			} else if (randomValue == 4) {
				return mstUnitText.dead;
			}
		}
		return string.Empty;
	}
}
