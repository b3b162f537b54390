/*
 * Decided once at Start: the button stays active only if an offer flag is set and neither the
 * next-server nor the boss flag is set.
 */
using UnityEngine;

public class VelnelinOfferButton : MonoBehaviour
{
	void Start () 
	{
		gameObject.SetActive ( VelnelinHandler.GetOfferFlag() && ! ServerAddress.inNextServer && ! ServerAddress.inBossFlag );
	}
	
	void OnClick()
	{
		VelnelinHandler.OpenOffer();
	}
}
