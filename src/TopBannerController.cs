/*
 * OpenBanner resets the banner's local position and scale and records the owner. A click then
 * sends that owner OnTopBannerClicked with the next transition, and SendMessage without options
 * requires a receiver.
 */
using UnityEngine;

public class TopBannerController : MonoBehaviour {
	[SerializeField]
	private BannerNextTransition _NextTransition;

	private GameObject _Owner;

	public void OpenBanner( GameObject owner )
	{
		_Owner = owner;

		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
	}
	
	public void OnTopBannerClicked( )
	{
		if( _Owner != null )
		    _Owner.SendMessage( "OnTopBannerClicked", _NextTransition );
	}
}
