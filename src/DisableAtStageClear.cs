/*
 * Hides its GameObject on any frame with no GameController, or with the game in Victory or Defeat.
 */
using UnityEngine;

public class DisableAtStageClear : MonoBehaviour {
	void Update () {
		if(GameController.instance==null || 
			GameController.instance.state==GameController.State.Defeat ||
			GameController.instance.state==GameController.State.Victory)
			gameObject.SetActive(false);
	}
}
