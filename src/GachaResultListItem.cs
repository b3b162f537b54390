/*
 * Describes one gacha result and finds its display name and rarity by looking up PickUpID in the
 * table that matches ItemType. Both lookups branch the same way over four reward types. Each falls
 * back to a default when the type is not one of those four or when Search returns null.
 */
using UnityEngine;
using System.Security.Cryptography;

//ガチャ結果List
public class GachaResultListItem
{
	public RewardType	ItemType;
	public GachaResultType	GachaType;
	/// <summary>
	/// What this ID means depends on ItemType: it is the key searched in the unit, weapon, avatar
	/// or item table.
	/// </summary>
	public int PickUpID;
	public bool	IsNew;
	public bool IsBonusItem;
	public bool IsEventItem;				//!< イベントガチャ排出物

	public GachaResultListItem( RewardType itemType, GachaResultType gachaType, int pickUpID, bool isNew, bool isBonusItem, bool isEventItem )
	{
		ItemType	=	itemType;
		GachaType	=	gachaType;
		PickUpID	=	pickUpID;
		IsNew		=	isNew;
		IsBonusItem	=	isBonusItem;
		IsEventItem	=	isEventItem;
	}

	// 名前を取得する
	public string GetName()
	{
		// Stays "none" for any other reward type or when Search finds no entry.
		string name = "none";

		if ( ItemType == RewardType.Unit )
		{
			MstUnit.Param unit = MstUnit.instance.Search(PickUpID);
			if ( unit != null ) name = unit.name;
		}
		else if ( ItemType == RewardType.Weapon )
		{
			MstWeapon.Param weapon = MstWeapon.instance.Search(PickUpID);
			if ( weapon != null ) name = weapon.name;
		}
		else if ( ItemType == RewardType.Avatar )
		{
			MstAvatar.Param avatar = MstAvatar.instance.Search(PickUpID);
			if ( avatar != null ) name = avatar.name;
		}
		else if ( ItemType == RewardType.Item )
		{
			MstItem.Param item = MstItem.instance.Search( PickUpID );
			if ( item != null ) name = item.name;
		}

		return name;
	}

	// レアリティを取得する(デフォルトは★1)
	public int GetRarity()
	{
		// Falls back to 1 under the same conditions, so a missing entry shows as rarity 1 and
		// raises no error.
		int rarity = 1;

		if ( ItemType == RewardType.Unit )
		{
			MstUnit.Param unit = MstUnit.instance.Search(PickUpID);
			if( unit != null ) rarity = unit.rarity;
		}
		else if ( ItemType == RewardType.Weapon )
		{
			MstWeapon.Param weapon = MstWeapon.instance.Search(PickUpID);
			if( weapon != null ) rarity = weapon.rarity;
		}
		else if ( ItemType == RewardType.Avatar )
		{
			MstAvatar.Param avatar = MstAvatar.instance.Search(PickUpID);
			if( avatar != null ) rarity = avatar.rarity;
		}
		else if ( ItemType == RewardType.Item )
		{
			MstItem.Param item = MstItem.instance.Search( PickUpID );
			if( item != null ) rarity = item.rarity;
		}

		return rarity;
	}
}
