/*
 * Declares MasterStartupRes, holding data_dl_url and data_dl_key strings with res, errmsg and
 * last_activity, plus a packet whose constructor stores an OnMasterStartup callback and passes the
 * rest to JsonRpcPacket.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class MasterStartupRes {
		public int res;
		public string errmsg;
		public string data_dl_url;
		public string data_dl_key;
		public int last_activity;
	}

	public partial class MasterStartupPacket : JsonRpcPacket {
		private OnMasterStartup onSuccess;
		public MasterStartupPacket(string _url, bool _auth, bool _https, OnMasterStartup _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}
	}
}
