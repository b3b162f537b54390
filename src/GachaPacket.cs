/*
 * Decodes a JSON reply into GachaRes, a Gachalist array with res, errmsg and last_activity, and
 * calls the stored success callback with it.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class GachaRes {
		public int res;
		public string errmsg;
		public Gachalist[] gacha_list;
		public int last_activity;
	}

	public class GachaPacket : JsonRpcPacket {
		private OnGacha onSuccess;
		public GachaPacket(string _url, bool _auth, bool _https, OnGacha _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<GachaRes> mdr = new JsonDecode<GachaRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			// Only a null error reaches the callback; otherwise this returns with error holding
			// the decode failure.
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as GachaRes;
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
