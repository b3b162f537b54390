/*
 * Derives party limits and map counts from a stage master record. Player and friend slots are
 * clamped to 0–5 each and together never exceed 5, and GetTeamType packs both counts into one int.
 */
using UnityEngine;
using System.Linq;
using LitJson;

public class MstStageManager
{
	public static int GetMaxPlayerUnit(MstStage.Param mstStage)
	{
		return (mstStage == null) ? 0 :
			Mathf.Max(0 ,Mathf.Min(mstStage.maxPlayerUnit, 5));
	}

	/// <summary>
	/// Friends fill whatever the player slots leave. For example, maxPlayerUnit 4 and maxFriendUnit
	/// 3 give 4 + 3 = 7 &gt; 5, so the friend count becomes 1.
	/// </summary>
	public static int GetMaxFriendUnit(MstStage.Param mstStage)
	{
		var count = (mstStage == null) ? 0 :
			Mathf.Max(0, Mathf.Min(mstStage.maxFriendUnit, 5));
		var protagonistSlot = GetMaxPlayerUnit(mstStage);
		if ((protagonistSlot + count) > 5)
		{
			count = 5 - protagonistSlot;
		}
		return count;
	}

	public static int GetEffectiveMapCount(MstStage.Param mstStage)
	{
		var result = 0;
		if (mstStage != null) {
			for (var i = 0; i < mstStage.mapNum; i++) {
				// The stage's maps are the consecutive IDs mapId through mapId + mapNum - 1, and
				// only those whose type is not Movie are counted.
				var mstMap = MstMap.instance.Search(mstStage.mapId + i);
				if (mstMap.mapType != MapType.Movie) {
					result++;
				}
			}
		}

		return result;
	}

	public static int GetTeamType(MstStage.Param mstStage)
	{
		// The player count sits in the low 8 bits and the friend count is shifted above them: 4
		// players and 1 friend give 4 + 256 = 260. Both counts are at most 5, so the two parts
		// never overlap.
		return GetMaxPlayerUnit(mstStage) + (GetMaxFriendUnit(mstStage) << 8);
	}
}
