/*
 * Holds one weapon or avatar chosen for emphasis and forwards icon clicks to the GameObject given
 * to its setter. Each setter stores one ID and zeroes the other, so after either call at most one
 * of WeaponID and AvatarID is nonzero.
 */
using UnityEngine;

public class EquipmentEmphaticContent : EquipmentBaseContent {
    private GameObject _MessageReceiver;
	private int _WeaponID;
	private int _AvatarID;

	public int WeaponID { get { return _WeaponID; } }
	public int AvatarID { get { return _AvatarID; } }

    public EquipmentEmphaticContent()
        : base()
    {
    }

	public void SetEmphaticWeaponStatus(GameObject owner, int weapon_id, int weaponLevel)
	{
        _MessageReceiver = owner;
		_WeaponID = weapon_id;
        _AvatarID = 0;
		
		SetWeaponStatus((long)weapon_id, weaponLevel);
	}
	
	public void SetEmphaticAvatarStatus(GameObject owner, int avatar_id, int avatarLevel)
	{
        _MessageReceiver = owner;
		_AvatarID = avatar_id;
        _WeaponID = 0;
		
		SetAvatarStatus(avatar_id, avatarLevel);
    }
	
	public override void OnContentIconClick()
    {
        // If no setter has run, the receiver is null and the click is dropped. DontRequireReceiver
        // means a receiver with no handler produces no error.
        if (_MessageReceiver != null)
            _MessageReceiver.SendMessage("OnContentIconClick", this, SendMessageOptions.DontRequireReceiver);
    }
}
