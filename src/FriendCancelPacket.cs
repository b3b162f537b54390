/*
 * Decodes a JSON reply that carries only res, errmsg and last_activity into FriendCancelRes and
 * passes it to the stored callback when decoding gives no error.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class FriendCancelRes {
		public int res;
		public string errmsg;
		public int last_activity;
	}

	public class FriendCancelPacket : JsonRpcPacket {
		private OnFriendCancel onSuccess;
		public FriendCancelPacket(string _url, bool _auth, bool _https, OnFriendCancel _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<FriendCancelRes> mdr = new JsonDecode<FriendCancelRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as FriendCancelRes;
				// res and errmsg are not checked here; the callback receives them as decoded,
				// whatever their values.
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
