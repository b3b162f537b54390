/*
 * Decodes a JSON reply into EquipmentSaleRes, which pairs the sale_zec amount with a User and a
 * single Equipment, and hands it to the stored success callback.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class EquipmentSaleRes {
		public int res;
		public string errmsg;
		public int sale_zec;
		public User user;
		public Equipment equipments;
		public int last_activity;
	}

	public class EquipmentSalePacket : JsonRpcPacket {
		private OnEquipmentSale onSuccess;
		public EquipmentSalePacket(string _url, bool _auth, bool _https, OnEquipmentSale _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		/// <summary>
		/// Waits on JsonDecode, copies its error, and only when that error is null stores
		/// last_activity and calls onSuccess.
		/// </summary>
		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<EquipmentSaleRes> mdr = new JsonDecode<EquipmentSaleRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as EquipmentSaleRes;
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
