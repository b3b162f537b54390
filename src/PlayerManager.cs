/*
 * Answers capacity and ownership questions from Player data and master tables: unit and equipment
 * limits from the user's level row plus extras, item counts, pending notices and quest clear
 * state.
 */
using UnityEngine;

public class PlayerManager
{
	public static int GetTroopsMaxCount()
	{
		return 30;
	}

	public static int GetBarracksMaxCount()
	{
		// A fixed 30 of the level's unit limit goes to troops, and the rest plus additional_unit
		// is barracks space. Example: maxUnit 100 and additional_unit 10 give 100 - 30 + 10 = 80.
		return MstUserLevelExp.instance.Search(Player.user.level).maxUnit - PlayerManager.GetTroopsMaxCount() + Player.user.additional_unit;
	}

	public static int GetEquipmentMaxCount()
	{
		return MstUserLevelExp.instance.Search(Player.user.level).maxEquipment + Player.user.additional_equipment;
	}

	public static int GetEquipmentMaxLevel(int rarity)
	{
		// Rarity 0 or below skips the lookup and returns 999999.
		if(rarity <= 0){
			return 999999;
		}
		return MstEquipmentLevel.instance.Search(rarity).maxLevel;
	}

	/// <summary>
	/// The first matching entry wins; the result is 0 when no entry has the ID.
	/// </summary>
	public static int GetPossessionItemAmount(int mst_item_id)
	{
		foreach (var item in Player.items) {
			if (item.mst_item_id == mst_item_id) {
				return item.amount;
			}
		}
		return 0;
	}

	public static bool IsFriendAcceptPending()
	{
		var list = MenuGameData.GetInstance().ElectricNoticeMessages;
		foreach (var m in list) {
			// Returns true as soon as any notice has category 2.
			if (m.category == 2) {
				return true;
			}
		}
		return false;
	}
    
	/// <summary>
	/// Uses the first quest entry with the ID. It returns false when the list is null or holds no
	/// such entry.
	/// </summary>
	public static bool IsStageCleared(int mst_quest_id)
	{
		if (Player.quests != null) {
			foreach (var q in Player.quests) {
				if (q.mst_id == mst_quest_id) {
					return q.cleared;
				}
			}
		}
		return false;
	}
}
