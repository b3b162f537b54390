/*
 * Reads unit master data for level caps, which come from the MstUnitLevel row keyed by the unit's
 * rarity, and for tag text. GetUnitTagText joins up to five tag descriptions with " / ". After a
 * blank line it lists up to five tag effects, each shown as a name plus a level derived from its
 * value by GetEffectLevel. The array helpers return all five slots for a found unit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MstUnitManager
{
	/// <summary>
	/// Returns 0 when either the unit or its rarity row is missing.
	/// </summary>
	public static int GetMaxLevel(int mst_unit_id)
	{
		var unitParam = MstUnit.instance.Search(mst_unit_id);
		if (unitParam != null) {
			var unitLvParam = MstUnitLevel.instance.Search(unitParam.rarity);
			if (unitLvParam != null) {
				return unitLvParam.maxLevel;
			}
		}
		return 0;
	}

	public static int GetLimitBreakLevel(int mst_unit_id)
	{
		var unitParam = MstUnit.instance.Search(mst_unit_id);
		if (unitParam != null) {
			var unitLvParam = MstUnitLevel.instance.Search(unitParam.rarity);
			if (unitLvParam != null) {
				return unitLvParam.limitBreak;
			}
		}
		return 0;
	}

	/// <summary>
	/// Each 25 points adds one level, starting at 1: 0–24 gives 1, 25–49 gives 2, and 60 gives 3.
	/// </summary>
	public static int GetEffectLevel(int tagEffectP)
	{
		return (tagEffectP / 25) + 1;
	}

	public static string GetUnitTag(UnitTag tagID)
	{
		var data = MstUnitTag.instance.Search((int)tagID);
		return (data == null) ? string.Empty : data.description;
	}

	public static string GetUnitEffectTag(UnitTag tagID)
	{
		var data = MstUnitTag.instance.Search((int)tagID);
		return (data == null) ? string.Empty : data.effective;
	}

	public static string GetUnitTagText(MstUnit.Param mstUnit,bool isSlash=false)
	{
		if (mstUnit == null) {
			return string.Empty;
		}

		var list = new List<string>();
		if (mstUnit.tag1 != UnitTag.NONE) {
			list.Add(GetUnitTag(mstUnit.tag1));
		}
		if (mstUnit.tag2 != UnitTag.NONE) {
			list.Add(GetUnitTag(mstUnit.tag2));
		}
		if (mstUnit.tag3 != UnitTag.NONE) {
			list.Add(GetUnitTag(mstUnit.tag3));
		}
		if (mstUnit.tag4 != UnitTag.NONE) {
			list.Add(GetUnitTag(mstUnit.tag4));
		}
		if (mstUnit.tag5 != UnitTag.NONE) {
			list.Add(GetUnitTag(mstUnit.tag5));
		}

		var text = string.Empty;
		var i = 1;
		// Separators go only between entries, so three tags read "A / B / C".
		foreach (var t in list) {
			text += t;
			if (i < list.Count) {
				text += " / ";
			}
			i++;
		}

		list.Clear();
		if (mstUnit.tagEffect1 != UnitTag.NONE) {
			list.Add(GetTagEffectText(mstUnit.tagEffect1, mstUnit.tagEffectP1));
		}
		if (mstUnit.tagEffect2 != UnitTag.NONE) {
			list.Add(GetTagEffectText(mstUnit.tagEffect2, mstUnit.tagEffectP2));
		}
		if (mstUnit.tagEffect3 != UnitTag.NONE) {
			list.Add(GetTagEffectText(mstUnit.tagEffect3, mstUnit.tagEffectP3));
		}
		if (mstUnit.tagEffect4 != UnitTag.NONE) {
			list.Add(GetTagEffectText(mstUnit.tagEffect4, mstUnit.tagEffectP4));
		}
		if (mstUnit.tagEffect5 != UnitTag.NONE) {
			list.Add(GetTagEffectText(mstUnit.tagEffect5, mstUnit.tagEffectP5));
		}
		var effText = string.Empty;
		i = 1;
		foreach (var t in list) {
			effText += t;
			if (i < list.Count) {
				// With isSlash the effects share one line; otherwise each effect gets its own
				// line.
				effText += isSlash ? " / " : "\n";
			}
			i++;
		}

		// With no plain tags, the effect text appears alone, without the leading blank line.
		return (string.IsNullOrEmpty(text) ? string.Empty : (text + "\n\n")) + effText;
	}

	public static string GetTagEffectText(UnitTag tagEffect, int tagEffectP)
	{
		if (tagEffect == UnitTag.NONE) {
			return string.Empty;
		} else {
			return GetUnitEffectTag(tagEffect) + " Lv." + GetEffectLevel(tagEffectP);
		}
	}

	/// <summary>
	/// Unlike GetUnitTagText, this keeps slots holding UnitTag.NONE, so the array has 5 entries for
	/// a found unit and 0 otherwise.
	/// </summary>
	public static UnitTag[] GetTagListUnit(int mstID)
	{
		var mst = MstUnit.instance.Search(mstID);
		var tagList = new List<UnitTag>();
		if(mst!=null){
			tagList.Add(mst.tag1);
			tagList.Add(mst.tag2);
			tagList.Add(mst.tag3);
			tagList.Add(mst.tag4);
			tagList.Add(mst.tag5);
		}
		return tagList.ToArray();
	}

	/// <summary>
	/// Same layout as GetTagListUnit: five entries pairing each effect slot with its value, NONE
	/// slots included, or an empty array when the unit isn't found.
	/// </summary>
	public static TagEffectData[] GetTagEffectListUnit(int mstID)
	{
		var mst = MstUnit.instance.Search(mstID);
		var tagEffectList = new List<TagEffectData>();
		if(mst!=null){
			TagEffectData data = new TagEffectData();
			data.nTag = mst.tagEffect1;data.pNum = mst.tagEffectP1;
			tagEffectList.Add(data);
			data = new TagEffectData();
			data.nTag = mst.tagEffect2;data.pNum = mst.tagEffectP2;
			tagEffectList.Add(data);
			data = new TagEffectData();
			data.nTag = mst.tagEffect3;data.pNum = mst.tagEffectP3;
			tagEffectList.Add(data);
			data = new TagEffectData();
			data.nTag = mst.tagEffect4;data.pNum = mst.tagEffectP4;
			tagEffectList.Add(data);
			data = new TagEffectData();
			data.nTag = mst.tagEffect5;data.pNum = mst.tagEffectP5;
			tagEffectList.Add(data);
		}
		return tagEffectList.ToArray();
	}
}
