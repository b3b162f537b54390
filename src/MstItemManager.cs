/*
 * Maps a reward type and a master ID to an icon resource name or a display name by dispatching to
 * the matching ResourceNames helper or master table. The Param methods are direct master lookups.
 */
using UnityEngine;

public class MstItemManager
{
	/// <summary>
	/// Reward types other than Item, Avatar, Weapon and Unit give string.Empty rather than null.
	/// </summary>
	public static string GetIconName(RewardType type ,int mst_id)
	{
		var iconPath = string.Empty;

		if (type == RewardType.Item) {
			iconPath = ResourceNames.ItemIcon(mst_id);
		} else if (type == RewardType.Avatar) {
			iconPath = ResourceNames.AvatarIcon(mst_id);
		} else if (type == RewardType.Weapon) {
			iconPath = ResourceNames.WeaponIcon(mst_id);
		} else if (type == RewardType.Unit) {
			iconPath = ResourceNames.UnitIcon(mst_id);
		}

		return iconPath;
	}

	/// <summary>
	/// Uses the same four types as GetIconName; any other type returns string.Empty.
	/// </summary>
	public static string GetItemName(RewardType type, int mst_id)
	{
		if (type == RewardType.Avatar) {
			var mst = MstAvatar.instance.Search(mst_id);
			return mst.name;
		} else if (type == RewardType.Weapon) {
			var mst = MstWeapon.instance.Search(mst_id);
			return mst.name;
		} else if (type == RewardType.Unit) {
			var mst = MstUnit.instance.Search(mst_id);
			return mst.name;
		} else if (type == RewardType.Item) {
			var mst = MstItem.instance.Search(mst_id);
			return mst.name;
		} else {
			return string.Empty;
		}
	}

	public static MstWeapon.Param GetItemMstWeaponParam(int mstID)
	{
		return MstWeapon.instance.Search(mstID);
	}

	public static MstAvatar.Param GetItemMstAvatarParam(int mstID)
	{
		return MstAvatar.instance.Search(mstID);
	}

	public static MstUnit.Param GetItemMstUnitParam(int mstID)
	{
		return MstUnit.instance.Search(mstID);
	}

	public static MstItem.Param GetItemMstItemParam(int mstID)
	{
		return MstItem.instance.Search(mstID);
	}
}
