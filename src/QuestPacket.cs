/*
 * Decodes a JSON reply into QuestRes, a Quest array named stages plus a User, and hands it to the
 * stored success callback after a clean decode.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class QuestRes {
		public int res;
		public string errmsg;
		public Quest[] stages;
		public User user;
		public int last_activity;
	}

	public class QuestPacket : JsonRpcPacket {
		private OnQuest onSuccess;
		public QuestPacket(string _url, bool _auth, bool _https, OnQuest _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<QuestRes> mdr = new JsonDecode<QuestRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			// A non-null error stops here, leaving lastActivity unchanged and onSuccess uncalled.
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as QuestRes;
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
