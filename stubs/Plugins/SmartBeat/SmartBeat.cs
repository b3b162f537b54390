// Stand-in for the SmartBeat crash-reporter SDK: holds its settings and logs them.
using UnityEngine;

namespace SmartBeat
{
	public static class SmartBeat
	{
		public static bool Enabled { get; private set; }
		public static bool Paused { get; private set; }

		public static void init(string appKey, bool enabled)
		{
			Enabled = enabled;
			Debug.Log("SmartBeat: init (enabled " + enabled + ")");
		}

		public static void enableLog()
		{
			Debug.Log("SmartBeat: enableLog");
		}

		public static void enableDebugLog(string tag)
		{
			Debug.Log("SmartBeat: enableDebugLog " + tag);
		}

		public static void enableLogRedirect(string tag)
		{
			Debug.Log("SmartBeat: enableLogRedirect " + tag);
		}

		public static void onPause(bool pause)
		{
			Paused = pause;
		}
	}
}
