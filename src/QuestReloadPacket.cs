/*
 * Decodes a JSON reply into QuestReloadRes, which has the same stages and user fields as QuestRes
 * but is a separate type, and passes it to the stored OnQuestReload callback.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class QuestReloadRes {
		public int res;
		public string errmsg;
		public Quest[] stages;
		public User user;
		public int last_activity;
	}

	public class QuestReloadPacket : JsonRpcPacket {
		private OnQuestReload onSuccess;
		public QuestReloadPacket(string _url, bool _auth, bool _https, OnQuestReload _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<QuestReloadRes> mdr = new JsonDecode<QuestReloadRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as QuestReloadRes;
				// Assigned before the callback, so lastActivity is current when onSuccess runs.
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
