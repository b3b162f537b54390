/*
 * Decodes a JSON reply into FriendOfferRes, limited to res, errmsg and last_activity, and delivers
 * it to the success callback held since construction.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class FriendOfferRes {
		public int res;
		public string errmsg;
		public int last_activity;
	}

	public class FriendOfferPacket : JsonRpcPacket {
		private OnFriendOffer onSuccess;
		public FriendOfferPacket(string _url, bool _auth, bool _https, OnFriendOffer _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<FriendOfferRes> mdr = new JsonDecode<FriendOfferRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			// Error is read only after Finished returns true; a non-null value skips both the
			// lastActivity update and the callback.
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as FriendOfferRes;
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
