/*
 * Keeps a slider in step with a unit's HP. It hides at full HP or while the unit is inactive, and
 * destroys itself once the target is gone or dead or the game reaches Victory or Defeat.
 */
using UnityEngine;

public class HpBar : MonoBehaviour
{
	[SerializeField]
	private UISlider slider;

    public UnitController target { get; private set; }

	public void SetTarget(UnitController target)
	{
		this.target = target;

		if(target.isEnemy)
		{
			slider.foregroundWidget.GetComponent<UISprite>().spriteName = "status_EnemyHPbar";
		}
	}
	
	void LateUpdate()
	{
		if(target == null || target.isDead || GameController.instance.state == GameController.State.Victory || GameController.instance.state == GameController.State.Defeat)
			GameObject.Destroy(gameObject);
		else if(target.hp == target.maxHP || !target.gameObject.activeInHierarchy)
			slider.gameObject.SetActive(false);
		else
		{
			slider.gameObject.SetActive(true);
			// The float cast makes this a fractional ratio: hp 30 of maxHP 120 gives 0.25.
			slider.value = (float)target.hp / target.maxHP;
		}
	}
}
