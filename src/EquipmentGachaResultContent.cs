/*
 * Shows gacha results in the equipment list by building entries from the picked-up results instead
 * of owned items. Each entry holds a master ID flagged isMasterID, and the status overrides look
 * that ID up in the master tables directly.
 */
using UnityEngine;

public class EquipmentGachaResultContent : EquipmentListContent {
    public EquipmentGachaResultContent()
        : base()
    {
    }

    protected override EquipmentListItem GetContentItem(int index)
    {
        // Returns null when the result is null or is neither a weapon nor an avatar.
        GachaResultListItem item = MenuGameData.GetInstance().PickupGachaResults[index];
        if (item != null)
        {
            if (item.ItemType == RewardType.Weapon)
            {
                return new EquipmentListItem((long)item.PickUpID, 0) { isMasterID = true };
            }
            else if (item.ItemType == RewardType.Avatar)
            {
                return new EquipmentListItem(0, (long)item.PickUpID) { isMasterID = true };
            }
        }
        return null;
    }

	public override void SetWeaponStatus(long mst_weapon_id, int weaponLevel)
	{
        MstWeapon.Param param = MstWeapon.instance.Search((int)mst_weapon_id);
		SetWeaponStatus(param, weaponLevel);
	}
	
	public override void SetAvatarStatus(int mst_avatar_id, int avatarLevel)
	{
        MstAvatar.Param param = MstAvatar.instance.Search(mst_avatar_id);
		SetAvatarStatus(param, avatarLevel);
	}
}
