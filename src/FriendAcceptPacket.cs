/*
 * Decodes a JSON reply into FriendAcceptRes, whose friends field is a Friend array, and calls the
 * success callback with it after recording its last_activity.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class FriendAcceptRes {
		public int res;
		public string errmsg;
		public Friend[] friends;
		public int last_activity;
	}

	public class FriendAcceptPacket : JsonRpcPacket {
		private OnFriendAccept onSuccess;
		public FriendAcceptPacket(string _url, bool _auth, bool _https, OnFriendAccept _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<FriendAcceptRes> mdr = new JsonDecode<FriendAcceptRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			// On a decode error, error keeps the decoder's error and nothing after this check
			// runs.
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as FriendAcceptRes;
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
