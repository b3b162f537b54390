/*
 * Opens a detail panel for a reward icon on the frame after a request. SetIconItemDetail stores
 * the reward type and master ID in static fields. The next Update sends Item and Gold to the item
 * panel, Weapon and Avatar to the equipment panel and Unit to the unit panel, then clears the type
 * so the panel opens only once.
 */
using UnityEngine;

public class DetailContentBase : MonoBehaviour {
	[SerializeField] private DetailEquipmentContent _EquipContent;
	[SerializeField] private DetailUnitContent      _UnitContent;
	[SerializeField] private DetailItemContent      _ItemContent;
	private static RewardType _RewardType;
	private static int _MasterID;

	void Start(){
		// Start clears any pending request, so a request made before this component starts is
		// dropped.
		_MasterID = 0;
		_RewardType = RewardType.None;
		CloseDeatil (); 
	}
	
	void Update(){
		switch (_RewardType) {
		case RewardType.Item:
		case RewardType.Gold:
			_ItemContent.SetItemStatus( _RewardType, _MasterID) ;
			_ItemContent.OnClick_Open ();
			_RewardType = RewardType.None;
			break;
		case RewardType.Weapon:
		case RewardType.Avatar:
			_EquipContent.SetEquipmentStatus( _RewardType, _MasterID,1 );
			_EquipContent.OnClick_Open ();
			_RewardType = RewardType.None;
			break;
		case RewardType.Unit:
			_UnitContent.SetUnitStatus( _RewardType, _MasterID) ;
			_UnitContent.OnClick_Open ();
			_RewardType = RewardType.None;
			break;
		default:
			break;
		}
	}	
		
	public static void SetIconItemDetail( RewardType type, int mstid ){
		Debug.Log ( "SetIconItemDetail:type=" + type + " |MasterID=" + mstid);
		_RewardType = type;
		_MasterID = mstid;
	}
	
	private void CloseDeatil()
	{
		_ItemContent.OnClick_Close();
		_EquipContent.OnClick_Close();
		_UnitContent.OnClick_Close();
	}
	
}
