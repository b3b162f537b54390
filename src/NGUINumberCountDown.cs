/*
 * Turns the number counter into a countdown. StartCountDown sets _EndTime to the current time plus
 * _MeasurementTime, and while the countdown is active Update shows the remaining time each frame.
 * The digits can pulse each time a whole second passes. TimeOut fires once the remaining time plus
 * a small postponement reaches _EndNumber. Stop and Restart pause the countdown by moving _EndTime
 * forward by the stopped time, and each state change is sent to _MessageReceiver.
 */
using UnityEngine;


public class NGUINumberCountDown : NGUINumberCounter
{
	#region SerializeField Fields

	[SerializeField]
	protected GameObject _MessageReceiver;
	[SerializeField]
	protected float _MeasurementTime = 99.99f;
	[SerializeField]
	protected float _ScaleDuration = 1.0f;
	[SerializeField]
	protected bool _AutoCountStart;
	[SerializeField]
	protected float _EndNumber;
	[SerializeField]
	protected bool _IsScalingAction;

	#endregion SerializeField Fields


	#region Data Fields

	protected float _EndTime;
	protected bool _IsActive;
	protected int _BeforeFrameRestTime;
	private float _StopTime;
	private float _TimeUpPostponement = 0.1f;	//タイムアップ表示が1秒余ってしまう表示を嫌がるのでポストポーン

	#endregion Data Fields

	#region Properties

	public bool IsActive { get { return _IsActive;} }
	public float MeasurementTime
	{
		get { return _MeasurementTime; }
		set { this._MeasurementTime = value; }
	}

	/// <summary>
	/// Reads and writes the timeout threshold _EndNumber, not _EndTime.
	/// </summary>
	public float EndTime
	{
		get { return _EndNumber; }
		set { _EndNumber = value; }
	}

	#endregion Properties

	private void CalcNumberSprites()
	{
		float time = GetRemainingTime();

		// With _EndNumber 0, this fires when the remaining time reaches -0.1; SetNumber clamps
		// negatives, so the display shows 0. SetNumber still runs this frame after TimeOut.
		if ((time+ _TimeUpPostponement) <= _EndNumber)
			TimeOut();

		// 一秒単位で減った瞬間に再演出
		if (_IsScalingAction == true && (int)time < _BeforeFrameRestTime)
		{
			// Each sprite jumps to 1.2 times its scale and tweens back linearly over
			// _ScaleDuration. Going from 5.9 to 4.99 triggers this, because 4 < 5.
			foreach (var item in _NumberSprites)
			{
				Vector3 scale = item.transform.localScale;
				item.transform.localScale = scale * 1.2f;
				TweenScale.Begin(item.gameObject, _ScaleDuration, scale).method = UITweener.Method.Linear;
			}
		}

		_BeforeFrameRestTime = (int)time;
		SetNumber(time);
	}

	#region MonoBehaviour Methods

	/// <summary>
	/// Replaces the base Start, so the display shows _MeasurementTime rather than _DefaultNumber.
	/// </summary>
	protected override void Start()
	{
		// 計測時間に置き換え
		CreateNumberSprites();
		SetNumber(_MeasurementTime);
		_BeforeFrameRestTime = (int)_MeasurementTime;

		if (_AutoCountStart == true)
		{
			StartCountDown();
		}
	}

	protected virtual void Update()
	{
		if (_IsActive == true)
		{
			CalcNumberSprites();
		}
	}

	#endregion MonoBehaviour Methods

	public float GetRemainingTime() { return _EndTime - UnityEngine.Time.time; }
	/// <summary>
	/// The start time is _EndTime - _MeasurementTime; because pauses move _EndTime forward, stopped
	/// time is not counted.
	/// </summary>
	public float GetElapsedTime() { return UnityEngine.Time.time - (_EndTime - _MeasurementTime); }

	private void TimeOut()
	{
		_IsActive = false;
		_StopTime = UnityEngine.Time.time;
		if (_MessageReceiver) _MessageReceiver.SendMessage("OnMessage_TimeOut");
	}

	public void StartCountDown()
	{
		_IsActive = true;
		_EndTime = UnityEngine.Time.time + _MeasurementTime;

		if (_MessageReceiver) _MessageReceiver.SendMessage("OnMessage_StartCountDown");
	}

	public void RestartCountDown()
	{
		// _EndTime is moved forward by the time spent stopped, so that time does not count.
		if (_IsActive == false) _EndTime += UnityEngine.Time.time - _StopTime;
		_IsActive = true;

		if (_MessageReceiver) _MessageReceiver.SendMessage("OnMessage_RestartCountDown");
	}

	/// <summary>
	/// _StopTime is recorded only when the countdown goes from active to stopped, so a second Stop
	/// keeps the first pause start.
	/// </summary>
	public void StopCountDown()
	{
		if (_IsActive == true) _StopTime = UnityEngine.Time.time;
		_IsActive = false;

		if (_MessageReceiver) _MessageReceiver.SendMessage("OnMessage_StopCountDown");
	}
}
