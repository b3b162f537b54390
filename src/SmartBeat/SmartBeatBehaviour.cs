/*
 * Starts the SmartBeat SDK with a fixed app key when the object wakes, turns on its logging only
 * in debug builds, and forwards each application pause change to SmartBeat.
 */
using UnityEngine;

namespace SmartBeat
{
	public class SmartBeatBehaviour : MonoBehaviour
	{

		private const string APP_KEY = "YOUR_SMARTBEAT_APP_KEY";



		void Awake ()
		{
			SmartBeat.init (APP_KEY, enabled());
			init ();
		}



		private void init ()
		{
			if (Debug.isDebugBuild) {
				SmartBeat.enableLog ();
				SmartBeat.enableDebugLog("LogTag");
				SmartBeat.enableLogRedirect("Unity");
			}
		}

		private bool enabled ()
		{
		    bool enabled = true;
			return enabled;
		}



		void OnApplicationPause (bool pauseStatus)
		{
			SmartBeat.onPause (pauseStatus);
		}
	}

}
