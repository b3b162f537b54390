/*
 * Decodes a JSON reply into ItemRes, an Itemlist array plus res, errmsg and last_activity, and
 * passes it on to the OnItem callback held by the packet.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class ItemRes {
		public int res;
		public string errmsg;
		public Itemlist[] item_list;
		public int last_activity;
	}

	public class ItemPacket : JsonRpcPacket {
		private OnItem onSuccess;
		public ItemPacket(string _url, bool _auth, bool _https, OnItem _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<ItemRes> mdr = new JsonDecode<ItemRes>(json);
			// Yields until JsonDecode finishes; the result and error are read only afterwards.
			while (!mdr.Finished()) {
				yield return null;
			}
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as ItemRes;
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
