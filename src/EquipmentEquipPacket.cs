/*
 * Turns a JSON reply into an EquipmentEquipRes, whose equipment_list array carries the result, and
 * passes it to the OnEquipmentEquip callback given at construction; the error callback goes to the
 * JsonRpcPacket base.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class EquipmentEquipRes {
		public int res;
		public string errmsg;
		public EquipmentList[] equipment_list;
		public int last_activity;
	}

	public class EquipmentEquipPacket : JsonRpcPacket {
		private OnEquipmentEquip onSuccess;
		public EquipmentEquipPacket(string _url, bool _auth, bool _https, OnEquipmentEquip _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<EquipmentEquipRes> mdr = new JsonDecode<EquipmentEquipRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			// A non-null error ends the coroutine here, so onSuccess never sees a failed decode
			// and lastActivity keeps its old value.
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as EquipmentEquipRes;
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
