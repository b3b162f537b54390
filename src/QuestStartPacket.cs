/*
 * Decodes a JSON reply into QuestStartRes, which carries units, friends and treasures along with
 * raid stage and boss level, active_point, a PartySkill and quest_code, and forwards it to the
 * stored OnQuestStart callback.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class QuestStartRes {
		public int res;
		public string errmsg;
		public UnitBase[] units;
		public Friend[] friends;
		public Treasure[] treasures;
		public int raid_mst_stage_id;
		public int raid_boss_lv;
		public int active_point;
		/// <summary>
		/// Kept as the string from the reply; no date parsing happens in this class.
		/// </summary>
		public string last_quest_start_at;
		public PartySkill party_skill;
		public int quest_code;
		public int last_activity;
	}

	public class QuestStartPacket : JsonRpcPacket {
		private OnQuestStart onSuccess;
		public QuestStartPacket(string _url, bool _auth, bool _https, OnQuestStart _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<QuestStartRes> mdr = new JsonDecode<QuestStartRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as QuestStartRes;
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
