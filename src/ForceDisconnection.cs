/*
 * Handles a critical RPC error: outside scene 0 it fades in an exit mask, then always reloads
 * scene 0 and records the error code on JsonRpc. It never auto-recovers, injects no packet and
 * does not fall through.
 */
using UnityEngine;

using System.Collections;

public class ForceDisconnection : JsonRpcErrorPolicyHandler
{

	public override bool autoRecovery()
	{
		return false;
	}

    public override JsonRpcPacket ProtocolInjection()
    {
        return null;
    }

    public override IEnumerator Execute(int code)
    {
		if ( Application.loadedLevel != 0 )
		{
			GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/ExitAppMask"));
			UIPanel panel = go.GetComponentInChildren<UIPanel>();

			float t = 0f;

			while (t < 1f) 
			{
				yield return null;

				// The fade uses unscaled time, so it ignores Time.timeScale. It rises at twice
				// real time, so it takes about half a second.
				t += Time.unscaledDeltaTime * 2f;
				panel.alpha = t;
			}

			panel.alpha = 1f;
		}

        if (StageLoader.gameInfo != null)
        {
            StageLoader.gameInfo.continued = true;
        }

		StageLoader.enterBattleScene = false;
        Application.LoadLevel(0);
        JsonRpc.instance.ClearMessageQueueing();
        JsonRpc.instance.CriticalErrorCode = code;
    }

    public override bool errorFallThrough()
    {
        return false;
    }

}
