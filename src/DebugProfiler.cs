/*
 * Debug overlay that counts frames in Update and recomputes frame rate every half second of real
 * time. It can keep a running average over up to 500 samples. OnGUI draws memory, FPS, game time
 * and average labels stacked up from the bottom left. Awake destroys the owning GameObject, so the
 * overlay does not outlive the frame it is created in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DebugProfiler : MonoBehaviour {

	public enum ViewMemory {
		None,
		MB,
		KB,
	}

	#region フィールド
	const float _INTERVAL = 0.5f;

	// やや大きい数字で作成
	const int MAX_LIST    = 500;

	[SerializeField]
	bool _SysInfoConsoleDisplay = false;

	[SerializeField]
	ViewMemory _ViewMemory = ViewMemory.None;

	[SerializeField]
	int _DigitNumber = 3;

	[SerializeField]
	bool _ViewFrameRate = true;

	[SerializeField]
	bool _ViewTime = false;

	[SerializeField]
	bool _ViewProcTime;

	[SerializeField]
	bool _ViewCalcFPSAvg;

	[SerializeField]
	GUIStyle _Style = new GUIStyle();

	[SerializeField]
	float _CorrectionY = 0;

	Rect _ProfilerPos;
	Rect _FrameRatePos;
	Rect _TimePos;
	Rect _ProcTimePos;
	Rect _FPSAvgPos;

	float _OldTime;
	int _Frame    = 0;
	float _FrameRate = 0;

	float _AvgFPS = 0;

	List<float> _List = new List<float>();
	int _Index = 0;

	static Dictionary<string, string> _DicSysInfo;

	#endregion

	void Awake() {
		Destroy(gameObject);
	}

	void Start () {
		// Labels stack upward in 16-pixel steps from the screen bottom, and _CorrectionY lifts the
		// whole stack; at height 1920 with no correction, memory sits at y 1903 and FPS at 1887.
		_ProfilerPos  = new Rect(2, Screen.height - _CorrectionY - 17, 160, 20);
		_FrameRatePos = new Rect(2, Screen.height - _CorrectionY - 33, 100, 20);
		_FPSAvgPos    = new Rect(2, Screen.height - _CorrectionY - 49, 100, 20);
		_ProcTimePos  = new Rect(2, Screen.height - _CorrectionY - 65, 100, 20);
		_TimePos      = new Rect(2, Screen.height - _CorrectionY - 81, 100, 20);

		_OldTime = Time.realtimeSinceStartup;

		if (_SysInfoConsoleDisplay) {
			GetSysInfo();
		}
	}

	void Update () {
		_Frame++;
		// スキャン間隔は 0.5秒
		float diff = Time.realtimeSinceStartup - _OldTime;
		if (diff >= _INTERVAL) {
			// Frames over elapsed real time, unaffected by timeScale: 31 frames in 0.52 s gives
			// about 59.6.
			_FrameRate = ( _Frame / diff );
			_OldTime = Time.realtimeSinceStartup;
			_Frame   = 0;
		}

		if (_ViewCalcFPSAvg) {
			// Runs every frame, so the same half-second rate is sampled repeatedly until the next
			// recompute.
			CalcFPSAverage();
		}
	}

	void OnGUI() {
		#region メモリ情報表示
		if (_ViewMemory != ViewMemory.None) {
			string strMemory = string.Empty;
			if (_ViewMemory == ViewMemory.MB) {
				uint usedMemory = (UnityEngine.Profiler.usedHeapSize / (1024 * 1024));
				strMemory = usedMemory.ToString() + " / " + SystemInfo.systemMemorySize.ToString() + " MB";
			}
			else if (_ViewMemory == ViewMemory.KB) {
				strMemory = (UnityEngine.Profiler.usedHeapSize / (1024)).ToString() + " / " + (SystemInfo.systemMemorySize * 1024).ToString() + " KB";
			}
			GUI.Label(_ProfilerPos, "Memory:" + strMemory, _Style);
		}
		#endregion

		#region フレームレート表示
		if (_ViewFrameRate) {
			GUI.Label(_FrameRatePos, "FPS:" + System.Math.Round(_FrameRate, _DigitNumber), _Style);
		}
		#endregion

		#region 時間経過表示
		if (_ViewTime) {
			if (Time.timeScale == 0) {
				GUI.color = new Color(255, 255, 0);
			}
			GUI.Label(_TimePos, "Time: " + System.Math.Round(Time.time, _DigitNumber), _Style);
		}
		#endregion

		#region 処理時間表示
		if (_ViewProcTime) {
		}
		#endregion

		#region 平均FPS表示
		if (_ViewCalcFPSAvg) {
			GUI.Label(_FPSAvgPos, "Avg: " + System.Math.Round(_AvgFPS, _DigitNumber), _Style);
		} 
		#endregion
	}
		
	float Average() {
		// An empty list, with no sample of 10 or more yet, reports 0 instead of dividing by zero.
		if (_List.Count == 0) {
			return 0;
		}
		float sum = 0;
		foreach (var item in _List) {
			sum += item;
		}
		return sum / _List.Count;
	}

	void AddList(float frameRate, int index) {
		// Rates under 10 never enter the list and so do not lower the average, though _Index still
		// advances.
		if (frameRate < 10) {
			// とりあえずこの値以下は集計対象外とする
			return;
		}

		// あまり考えずに集計。
		if (_List.Count < MAX_LIST) {
			_List.Add(frameRate);
		}
		else {
			// Once full, the list acts as a ring indexed by _Index, which CalcFPSAverage wraps at
			// MAX_LIST, overwriting slots in turn.
			_List[index] = frameRate;
		}
	}

	void CalcFPSAverage() {
		AddList(_FrameRate, _Index);
		_AvgFPS = Average();
		_Index++;
		if (_Index >= MAX_LIST) {
			_Index = 0;
		}
	}

	public static Dictionary<string, string> GetSysInfo() {
		return _DicSysInfo;
	}
}
