/*
 * Hides its GameObject disableTime scaled seconds after the game first reaches InGame following
 * each enable; bInit keeps the timer from being scheduled twice.
 */
using UnityEngine;

public class FairyMessage : MonoBehaviour {
	public float disableTime;
	
	bool bInit;
	void OnEnable()
	{
		bInit = false;
	}
	void Update()
	{
		if(GameController.instance.state == GameController.State.InGame)
		{
			if( bInit  == false )
			{
				Invoke("Disable", disableTime);
				bInit = true;
			}
		}
	}
	void OnDisable()
	{
	}
	void Disable()
	{
		gameObject.SetActive(false);
	}
}
