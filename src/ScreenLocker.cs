/*
 * Blocks UI input while tracked JsonRpcPacket requests are running. Lock records the packet and,
 * on the first lock, creates a marker object and turns off mouse and touch on the UI cameras.
 * LateUpdate drops finished packets and, once none are left, destroys the marker and turns touch
 * back on.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenLocker:MonoBehaviour
{
    private static ScreenLocker instance = null;

	private GameObject ui = null;
	
	public static bool isLocked
	{
		get
		{
			return instance != null && instance.ui != null;
		}
	}
	
	void Awake()
	{
		instance = this;
	}
	
	void LateUpdate()
	{
		if(ui == null){ return; }

		lockObjects.RemoveAll(l=>l.isDone);
        if (0 < lockObjects.Count)
        {
            return;      // 通信終了を確認した後に…
        }

		Debug.Log("unlock");
		Destroy(ui);
        
		foreach(UICamera i in UICamera.list)
		{
			if(i != null)
			{
				i.useTouch = true;
			}
		}
	}
	
    List<JsonRpcPacket> lockObjects = new List<JsonRpcPacket>();
    
	public static void Lock(JsonRpcPacket progress)
	{
		if (instance == null || progress == null){ return; }
		
        instance.lockObjects.Add(progress);
        
		// Extra locks while locked only add packets; input is already off and the marker exists.
		if(instance.ui != null){ return; }

		Debug.Log("lock");
		instance.ui = new GameObject();
	
		foreach(UICamera i in UICamera.list)
		{
			if(i != null)
			{
				i.useMouse = false;
				i.useTouch = false;
			}
		}
	}
}
