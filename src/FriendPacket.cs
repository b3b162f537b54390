/*
 * Decodes a JSON reply into FriendRes, which holds two Friend arrays, friends and offerees, plus a
 * FriendSelf record, and gives it to the stored OnFriend callback after a clean decode.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class FriendRes {
		public int res;
		public string errmsg;
		public Friend[] friends;
		public Friend[] offerees;
		public FriendSelf friend_self;
		public int last_activity;
	}

	public class FriendPacket : JsonRpcPacket {
		private OnFriend onSuccess;
		public FriendPacket(string _url, bool _auth, bool _https, OnFriend _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<FriendRes> mdr = new JsonDecode<FriendRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as FriendRes;
				// Set before the callback, so the stored last activity is already current when
				// onSuccess runs.
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
