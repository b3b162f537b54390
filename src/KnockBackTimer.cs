/*
 * Counts in-game time and, once it passes knockBackTime, makes a single knockback request to a
 * living parent unit, passing the game's center unit.
 */
using UnityEngine;

public class KnockBackTimer : MonoBehaviour {
	public float knockBackTime;
	float sumT = 0f; 
	bool fire = false;

	void Update () {
		// Time only accrues in the InGame state, so other states delay the trigger.
		if (GameController.instance == null || GameController.instance.state != GameController.State.InGame ) return;
		sumT += Time.deltaTime;
		// The fire flag limits this to one attempt, even if the unit is dead then.
		if (knockBackTime < sumT && fire == false) {
			fire = true;
			UnitController unit = GetComponentInParent<UnitController>();
			if(unit!=null && unit.isDead==false) unit.RequestKnockBack(GameController.instance.centerUnit,0);
		}
	}
}
