/*
 * Gives UnitLeaderPacket its reply handling: decode into UnitLeaderRes, wait, then on no error
 * record last_activity and call onSuccess.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public partial class UnitLeaderPacket : JsonRpcPacket {
		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<UnitLeaderRes> mdr = new JsonDecode<UnitLeaderRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			error = mdr.GetError();
			if(error == null) {
				// No as cast is applied here; the value from GetResult is used directly.
				var res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
