/*
 * Decodes a JSON reply into GachaDrawRes, which bundles draw results and bonuses, four gauge
 * values, a Rewardlist, the gacha list, a User and an item list, and forwards it to the stored
 * OnGachaDraw callback.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class GachaDrawRes {
		public int res;
		public string errmsg;
		public Gacharesult[] gacha_result;
		public Gachabonus[] bonus;
		/// <summary>
		/// The gauge fields are copied from the reply as sent; nothing here checks that old_gauge
		/// plus add_gauge equals new_gauge or that the result stays within max_gauge.
		/// </summary>
		public int old_gauge;
		public int add_gauge;
		public int new_gauge;
		public int max_gauge;
		public int one_more;
		public Rewardlist reward;
		public Gachalist[] gacha_list;
		public User user;
		public Itemlist[] item_list;
		public int last_activity;
	}

	public class GachaDrawPacket : JsonRpcPacket {
		private OnGachaDraw onSuccess;
		public GachaDrawPacket(string _url, bool _auth, bool _https, OnGachaDraw _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<GachaDrawRes> mdr = new JsonDecode<GachaDrawRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as GachaDrawRes;
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
