/*
 * Decodes a JSON reply into EquipmentRes, which holds two Equipment arrays, weapons and cloths,
 * and delivers it to the success callback stored by the constructor.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class EquipmentRes {
		public int res;
		public string errmsg;
		public Equipment[] weapons;
		public Equipment[] cloths;
		public int last_activity;
	}

	public class EquipmentPacket : JsonRpcPacket {
		private OnEquipment onSuccess;
		public EquipmentPacket(string _url, bool _auth, bool _https, OnEquipment _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<EquipmentRes> mdr = new JsonDecode<EquipmentRes>(json);
			// Yields once per step until the decoder reports it is finished, so nothing below runs
			// on a partial result.
			while (!mdr.Finished()) {
				yield return null;
			}
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as EquipmentRes;
				// lastActivity is updated before the callback, so code run by the callback already
				// sees the new value.
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
