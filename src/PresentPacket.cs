/*
 * Decodes a JSON reply into PresentRes, a Present array with count and perpage integers, and
 * passes it to the stored success callback once the decoder reports no error.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class PresentRes {
		public int res;
		public string errmsg;
		public Present[] presents;
		/// <summary>
		/// count and perpage are delivered as sent; this class does not compare them with the
		/// length of presents.
		/// </summary>
		public int count;
		public int perpage;
		public int last_activity;
	}

	public class PresentPacket : JsonRpcPacket {
		private OnPresent onSuccess;
		public PresentPacket(string _url, bool _auth, bool _https, OnPresent _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<PresentRes> mdr = new JsonDecode<PresentRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as PresentRes;
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
