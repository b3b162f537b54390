/*
 * Decodes a JSON reply into PartyEntryRes, carrying only res, errmsg and last_activity, and passes
 * it to the OnPartyEntry callback stored at construction if decoding raised no error.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class PartyEntryRes {
		public int res;
		public string errmsg;
		public int last_activity;
	}

	public class PartyEntryPacket : JsonRpcPacket {
		private OnPartyEntry onSuccess;
		public PartyEntryPacket(string _url, bool _auth, bool _https, OnPartyEntry _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<PartyEntryRes> mdr = new JsonDecode<PartyEntryRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as PartyEntryRes;
				// Updated before onSuccess, so the callback sees the reply's last_activity already
				// applied.
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
