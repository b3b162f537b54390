/*
 * Decodes a JSON reply into PresentReceiveRes, which adds receive_ids and reject_ids integer
 * arrays to a Present list with count and perpage, and gives it to the stored OnPresentReceive
 * callback.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class PresentReceiveRes {
		public int res;
		public string errmsg;
		public int[] receive_ids;
		public int[] reject_ids;
		public Present[] presents;
		public int count;
		public int perpage;
		public int last_activity;
	}

	public class PresentReceivePacket : JsonRpcPacket {
		private OnPresentReceive onSuccess;
		public PresentReceivePacket(string _url, bool _auth, bool _https, OnPresentReceive _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<PresentReceiveRes> mdr = new JsonDecode<PresentReceiveRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			// The result is used only after a null error; otherwise the method ends without
			// calling onSuccess.
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as PresentReceiveRes;
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
