/*
 * Decodes a JSON reply into FriendDiscordRes, which holds just the res code, errmsg and
 * last_activity, then calls OnFriendDiscord with it if decoding succeeded.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class FriendDiscordRes {
		public int res;
		public string errmsg;
		public int last_activity;
	}

	public class FriendDiscordPacket : JsonRpcPacket {
		private OnFriendDiscord onSuccess;
		public FriendDiscordPacket(string _url, bool _auth, bool _https, OnFriendDiscord _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<FriendDiscordRes> mdr = new JsonDecode<FriendDiscordRes>(json);
			// Each pass yields null while JsonDecode is still working, so the method resumes later
			// instead of blocking.
			while (!mdr.Finished()) {
				yield return null;
			}
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as FriendDiscordRes;
				lastActivity = res.last_activity;
				// Skipped when the packet was built with a null success callback.
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
