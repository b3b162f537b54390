/*
 * Decodes a JSON reply into FriendSearchRes, a friends array of Friend plus res, errmsg and
 * last_activity, and hands it to the success callback set by the constructor.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class FriendSearchRes {
		public int res;
		public string errmsg;
		public Friend[] friends;
		public int last_activity;
	}

	public class FriendSearchPacket : JsonRpcPacket {
		private OnFriendSearch onSuccess;
		public FriendSearchPacket(string _url, bool _auth, bool _https, OnFriendSearch _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<FriendSearchRes> mdr = new JsonDecode<FriendSearchRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as FriendSearchRes;
				// An empty friends array gets no special handling; the callback still runs and
				// receives it as decoded.
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
