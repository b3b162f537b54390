// Stand-in for the SmartBeat crash-reporter SDK: logs its settings.
using UnityEngine;

namespace SmartBeat
{
	public static class SmartBeat
	{
		/// <summary>
		/// Only logs here: the app key is ignored and no crash reporting starts, unlike the real
		/// SDK.
		/// </summary>
		public static void init(string appKey, bool enabled)
		{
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
		}
	}
}
