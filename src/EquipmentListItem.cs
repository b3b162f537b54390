/*
 * Wraps one weapon or cloth entry in an equipment list and works out its master ID, level, rarity,
 * equipped state and lock state on each read. It usually finds the owned item through Player; when
 * isMasterID is set, it reads the stored ID directly. Every property tests weaponID before
 * clothID, so a positive weaponID wins. IdentityID_Count compares this entry with other entries
 * and adds the unequipped ones that share its master ID to PossessionCount.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipmentListItem {
	public long weaponID;
	public long clothID;
	public int  otherEquipped;
	public int  PossessionCount;
	public bool isMasterID;	// the IDs are master IDs (a gacha pickup), not IDs of owned items
	public List < EquipmentListItem > List = new List<EquipmentListItem>();

	public EquipmentListItem() {}

	public EquipmentListItem(long weapon_id, long cloth_id) {
		weaponID = weapon_id;
		clothID = cloth_id;
		otherEquipped = -1;  //未所持状態
		PossessionCount = 0;
	}

	public int mst_id {
		get {
			// For a pickup the stored ID already is the master ID, so it is returned cast to int;
			// e.g. weaponID 0 and clothID 3005 gives 3005.
			if ( isMasterID ) { return (int)( weaponID > 0 ? weaponID : clothID ); }
			if ( weaponID > 0 ) {
				return Player.SearchWeapon( weaponID ).mst_id;
			}
			else if ( clothID > 0 ) {
				return Player.SearchCloth( clothID ).mst_id;
			}
			// If both IDs are zero or negative, the result is 0.
			return 0;
		}
	}

	public int level {
		get {
			// A pickup is a new item: level 1.
			if ( isMasterID ) { return 1; }
			if ( weaponID > 0 ) {
				return Player.SearchWeapon( weaponID ).level;
			}
			else if ( clothID > 0 ) {
				return Player.SearchCloth( clothID ).level;
			}
			return 0;
		}
	}

	/// <summary>
	/// Rarity comes from the master table for the item's kind: MstWeapon for weapons, MstAvatar for
	/// cloths. A missing owned item or a missing master row falls through to 0.
	/// </summary>
	public int rarity {
		get {
			if ( weaponID > 0 ) {
				Weapon weapon = Player.SearchWeapon( weaponID );
				if ( weapon != null ) {
					MstWeapon.Param weaponParam = MstWeapon.instance.Search( weapon.mst_id );
					if ( weaponParam != null ) { 
						return weaponParam.rarity; 
					}
				}
			}
			else if ( clothID > 0 ) {
				Cloth  cloth  = Player.SearchCloth(  clothID );
				if ( cloth != null ) {
					MstAvatar.Param avatarParam = MstAvatar.instance.Search( cloth.mst_id );
					if ( avatarParam != null ) { 
						return avatarParam.rarity; 
					}
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// The item counts as equipped when the owned item's unit_id is 0 or more. A missing item, or a
	/// unit_id below 0, reads as unequipped.
	/// </summary>
	public bool Equiped {
		get {
			if ( weaponID > 0 ) {
				Weapon weapon = Player.SearchWeapon( weaponID );
				if ( weapon != null ) {
				if ( weapon.unit_id >= 0) { return true; }
				}
			} else if ( clothID > 0 ) {
				Cloth cloth = Player.SearchCloth( clothID );
				if ( cloth != null ) {
    				if ( cloth.unit_id >= 0) { return true; }
				}
			}
			return false;
		}
	}

	// 装備されていない装備品だった場合,すでに登録しているIDチェック&カウント
	public void IdentityID_Count(EquipmentListItem[] list) {

		// 装備されていたなら,チェック処理を行わない.
		if(this.Equiped) {return;}

		// A weapon entry counts only unequipped weapon entries, and a cloth entry only unequipped
		// cloth entries. Each mst_id match adds one to PossessionCount, which is not reset first,
		// so repeated calls accumulate.
		foreach( EquipmentListItem item in list ) {
			if( item.weaponID != 0 && this.weaponID != 0) {
				if( item.Equiped ) {continue;}
				if ( item.mst_id == this.mst_id ) {
					this.PossessionCount++;
				}
			} else if( item.clothID != 0 && this.clothID != 0 ) {
				if( item.Equiped ) {continue;}
				if( item.mst_id == this.mst_id ) {
					this.PossessionCount++;
				}
			}
		}
	}

	/// <summary>
	/// The item is locked only when the owned item's protect value equals Weapon_avatar_Protected.
	/// Pickups and items not found are never locked.
	/// </summary>
	public bool IsLock {
		get {
			if ( isMasterID ) { return false; }
			if ( weaponID > 0 ) {
				if (Player.SearchWeapon (weaponID) == null) {
					return false;
				}
				return (Player.SearchWeapon (weaponID).protect == (int)ProtectedUnitOrEquipmentStateKind.Weapon_avatar_Protected);
			} else if ( clothID > 0 ) {
				if (Player.SearchCloth (clothID) == null) {
					return false;
				}
				return (Player.SearchCloth (clothID).protect == (int)ProtectedUnitOrEquipmentStateKind.Weapon_avatar_Protected);
			}
			return false;
		}
	}
}
