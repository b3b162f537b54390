/*
 * Shows a unit's face icon. Init clears the previous icon and, for a positive unit ID, activates
 * the object and asks IconManager for the face icon 0.15 s later. Destory undoes this by clearing
 * the icon, cancelling the pending load and unlinking the callback.
 */
using UnityEngine;

public class EquipedUnitIcon : MonoBehaviour {

	[SerializeField]
	private UIIcon		m_Icon		;
		
	private long 		_MstUnitID = 0;
	
	public void Init( int mst_unitId ){
		Destory();
		// An ID of zero or below leaves the icon cleared and the object's active state unchanged.
		if( 0 < mst_unitId ){
			_MstUnitID = mst_unitId;
			gameObject.SetActive( true );
			Invoke( "OnLoadIconWaiting", 0.15f );
		}
	}
	
	public void Destory(){
		if( m_Icon != null && m_Icon.IconDataRef != null ) {
			if(m_Icon.IconDataRef.Data != null){
				m_Icon.IconDataRef.Data.SetFaceOnly(false);	
			}
			m_Icon.IconDataRef = null;
		}
		CancelInvoke();
		IconManager.GetInstance().DelegateUnlink( OnLoadIcon );
	}
	
	void OnDestroy() {
		Destory();
		
	}
	
	private void OnLoadIconWaiting(){
		IconManager.GetInstance().LoadIcon( ResourceNames.UnitIcon( _MstUnitID ), "face", OnLoadIcon);
	}
	
	private void OnLoadIcon( IconDataRef icon ) {
			if ( icon != null ) {
				icon.Data.SetFaceOnly(true);
				m_Icon.IconDataRef = icon;
			}
	}
	
	
}
