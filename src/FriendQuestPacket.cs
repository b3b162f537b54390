/*
 * Decodes a JSON reply into FriendQuestRes, whose friends field is a FriendQuest array rather than
 * Friend, and passes it to the stored callback when the decoder returns no error.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class FriendQuestRes {
		public int res;
		public string errmsg;
		public FriendQuest[] friends;
		public int last_activity;
	}

	public class FriendQuestPacket : JsonRpcPacket {
		private OnFriendQuest onSuccess;
		public FriendQuestPacket(string _url, bool _auth, bool _https, OnFriendQuest _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<FriendQuestRes> mdr = new JsonDecode<FriendQuestRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			// On a decode error the coroutine finishes with error set, without touching
			// lastActivity or calling onSuccess.
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as FriendQuestRes;
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
