/*
 * Decodes a JSON reply into QuestTimecrunchRes, a User plus an Itemlist array in a field named
 * items rather than item_list as in ItemRes, and passes it to the stored success callback.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class QuestTimecrunchRes {
		public int res;
		public string errmsg;
		public User user;
		public Itemlist[] items;
		public int last_activity;
	}

	public class QuestTimecrunchPacket : JsonRpcPacket {
		private OnQuestTimecrunch onSuccess;
		public QuestTimecrunchPacket(string _url, bool _auth, bool _https, OnQuestTimecrunch _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<QuestTimecrunchRes> mdr = new JsonDecode<QuestTimecrunchRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as QuestTimecrunchRes;
				// Updated only on a clean decode, just before onSuccess, which may be null and is
				// then skipped.
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
