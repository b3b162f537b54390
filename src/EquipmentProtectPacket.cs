/*
 * Decodes a JSON reply into EquipmentProtectRes, which carries a single Equipment object rather
 * than an array, and forwards it to the stored OnEquipmentProtect callback once decoding succeeds.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class EquipmentProtectRes {
		public int res;
		public string errmsg;
		public Equipment equipments;
		public int last_activity;
	}

	public class EquipmentProtectPacket : JsonRpcPacket {
		private OnEquipmentProtect onSuccess;
		public EquipmentProtectPacket(string _url, bool _auth, bool _https, OnEquipmentProtect _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<EquipmentProtectRes> mdr = new JsonDecode<EquipmentProtectRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			// Only a null error leads on; on failure the coroutine ends with error set and no
			// success callback.
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as EquipmentProtectRes;
				lastActivity = res.last_activity;
				// A null callback is allowed; the reply is then decoded and lastActivity updated,
				// but nothing else happens.
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
