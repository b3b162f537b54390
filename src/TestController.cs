/*
 * Attaches a logging handler to a mastery gauge's level-up event, then configures the gauge with
 * fixed values at start.
 */
using UnityEngine;

public class TestController : MonoBehaviour {

	[SerializeField]	
	private MasteryGauge	_MasteryGauge;
	
	public TestController ()
	{
	}
	
	void Start()
	{
		_MasteryGauge.OnLevelUpEvent += OnLevelUp;
		_MasteryGauge.SetGaugeParam (20.0f, 350.0f, true);
	}
	
	void OnLevelUp(int afterLevel)
	{
		print("+++++++++++++++++++++ level up : " + afterLevel);
	}
}
