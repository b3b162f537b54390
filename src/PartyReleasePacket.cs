/*
 * Decodes a JSON reply into PartyReleaseRes, limited to res, errmsg and last_activity, and hands
 * it to the stored success callback; the error callback is held by the JsonRpcPacket base.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class PartyReleaseRes {
		public int res;
		public string errmsg;
		public int last_activity;
	}

	public class PartyReleasePacket : JsonRpcPacket {
		private OnPartyRelease onSuccess;
		public PartyReleasePacket(string _url, bool _auth, bool _https, OnPartyRelease _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<PartyReleaseRes> mdr = new JsonDecode<PartyReleaseRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			// A decode error ends the method here with no lastActivity change and no callback.
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as PartyReleaseRes;
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
