/*
 * Shows a marker sprite over a unit for lifeTime seconds after it gains an attack target, and
 * destroys itself when the unit is gone or dead or the game ends.
 */
using UnityEngine;

public class Exclamation : MonoBehaviour 
{
	[SerializeField]
	private UISprite sprite;
	[SerializeField]
	private float lifeTime;
	public UnitController target { get; set; }

	private float count;

	public void SetTarget(UnitController target)
	{
		this.target = target;
	}


	private void LateUpdate()
	{
		if(target == null || target.isDead || GameController.instance.state == GameController.State.Victory || GameController.instance.state == GameController.State.Defeat)
			Destroy(gameObject);
		else
		{
			if(target.attackTarget != null)
			{
				// The timer runs while an attack target exists and resets when it is lost, so each
				// new targeting shows the sprite again.
				count += Time.deltaTime;
				sprite.enabled = count < lifeTime;
			}
			else
			{
				count = 0;
				sprite.enabled = false;
			}
		}
	}

}
