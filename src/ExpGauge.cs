/*
 * Animates a bar filling toward a target experience value. StartGauge sets the start value, the
 * target and the next-level maximum. Update then moves the value toward the target each frame and
 * sets fillAmount to the value divided by the maximum.
 */
using UnityEngine;

/// <summary>
/// 次のレベルまでの経験値を表示する
/// </summary>
public class ExpGauge : MonoBehaviour {
	[SerializeField] UISprite _GaugeBar;
	
	float _NowTargetValue = 0f;
	float _NowValue = 0f;
	float _FillAmountSpeed = 2f;
	float _NowNextLevelValue = 1f;
	
	void Start () {
		_GaugeBar.fillAmount = 0f;
	}
	
	void Update () {
		// A target of 0 or less keeps the gauge idle. Example: StartGauge(30, 80, 100) fills from
		// 0.3 toward 0.8, and the value only ever rises.
		if(_NowTargetValue <= 0f) {
			return;
		}
		
		if(_NowValue < _NowTargetValue) {
			_NowValue = MathUtil.LerpNearFix(_NowValue, _NowTargetValue, Time.deltaTime * _FillAmountSpeed, 0.2f);
			_GaugeBar.fillAmount = _NowValue / _NowNextLevelValue;
		}
	}

	public void StartGauge(float startValue, float targetValue, float maxValue) {
		_NowValue = startValue;
		_NowTargetValue = targetValue;
		_NowNextLevelValue = maxValue;
	}
}
