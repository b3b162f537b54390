/*
 * A singleton time source kept across scenes. Each Update measures real time since its previous
 * frame, clamps it between 0 and 0.1 seconds, adds it to a stopwatch scaled by speed, and
 * publishes a _RealTime shader vector. The static properties create an instance on first use, and
 * extra instances destroy themselves in Awake.
 */
using UnityEngine;

public class TimeProxy : MonoBehaviour {
	
	private static TimeProxy _Instance;
	private float m_RealtimeSinceStartup;
	private float m_DeltaTime;
	private float m_DeltaLimit = 0.1f;	// デルタタイム最大値
	private float m_Speed = 1.0f;
	private bool m_ResetFlag;
	private float m_StopWatch;

	public static float deltaTime { get {
		if(_Instance == null) Spawn();
		// The 0.1 clamp is applied before scaling, so at speed 2 the most returned is 0.2.
		return _Instance.m_DeltaTime * _Instance.m_Speed;
	}}
	public static float stopWatch { get {
		if(_Instance == null) Spawn();
		return _Instance.m_StopWatch;
	}}
	public static float speed { get {
		if(_Instance == null) Spawn();
		return _Instance.m_Speed;
	} set {
		if(_Instance == null) Spawn();
		_Instance.m_Speed = value;
	}}
	
	void Awake()
	{
		// Claims the singleton slot when empty; any other instance is renamed and destroyed.
		if (GetInstanceBeforeStart() != this)
		{
			gameObject.name += "_destroy";
			Destroy(gameObject);
			return;
		}
		m_RealtimeSinceStartup = Time.realtimeSinceStartup;
		m_DeltaTime = 0;
	}
	
	public static TimeProxy GetInstance()
	{
		return _Instance;
	}
	
	public TimeProxy GetInstanceBeforeStart()
	{
		if(_Instance == null)
		{
			_Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		return _Instance;
	}
	
	private static void Spawn()
	{
		var go = new GameObject("_TimeProxy_");
		var proxy = go.AddComponent<TimeProxy>();
		proxy.GetInstanceBeforeStart();
	}
	
	void OnDestroy()
	{
	}
	
	void Update()
	{
		if(m_ResetFlag)
		{
			m_ResetFlag = false;
			m_RealtimeSinceStartup = Time.realtimeSinceStartup;
		}
		
		float now = Time.realtimeSinceStartup;
		// Example: a 0.5 second gap is counted as 0.1, and a negative gap as 0.
		m_DeltaTime = Mathf.Min(Mathf.Max(0, now - m_RealtimeSinceStartup), m_DeltaLimit);
		m_RealtimeSinceStartup = now;
		
		m_StopWatch += m_DeltaTime * m_Speed;
		Vector4 realTime4 = new Vector4(now/20, now, now*2, now*3);
		Shader.SetGlobalVector("_RealTime", realTime4);
	}
	
	void EditorUpdate()
	{
	}
	
    private void OnApplicationPause(bool pauseStatus)
    {
        // Makes the next Update restart from the current time, so the paused span is not counted.
        m_ResetFlag = true;
        m_DeltaTime = 0;
    }

	public static void ResetStopWatch()
	{
		if(_Instance == null) Spawn();
		_Instance.m_StopWatch = 0;
	}
}
