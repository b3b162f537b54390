/*
 * Decodes a JSON reply into QuestFinishRes, which bundles a User, a UnitBase array, three Reward
 * arrays, exp, gold, respect and event point totals and a perfect-clear flag, and forwards it to
 * the stored OnQuestFinish callback.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class QuestFinishRes {
		public int res;
		public string errmsg;
		public User user;
		public UnitBase[] units;
		public Reward[] rewards;
		public Reward[] first_rewards;
		public int exp;
		public int gold;
		public int my_respect_point;
		public int friend_respect_point;
		/// <summary>
		/// The only long field in this type; every other numeric field is int.
		/// </summary>
		public long raid_stage_id;
		public int event_point;
		public int get_event_point;
		public Reward[] event_rewards;
		public bool is_perfect_cleared;
		public int last_activity;
	}

	public class QuestFinishPacket : JsonRpcPacket {
		private OnQuestFinish onSuccess;
		public QuestFinishPacket(string _url, bool _auth, bool _https, OnQuestFinish _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<QuestFinishRes> mdr = new JsonDecode<QuestFinishRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as QuestFinishRes;
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
