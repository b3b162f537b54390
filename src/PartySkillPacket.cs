/*
 * Decodes a JSON reply into PartySkillRes, which lists seven party skills (growth, bargain,
 * leader, capacity, action, fortune and learn), each as a level, max level, title and message, and
 * passes it to the stored OnPartySkill callback after a clean decode.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	public class PartySkillRes {
		public int res;
		public string errmsg;
		/// <summary>
		/// Each skill uses the same four-field group, as in growth_level, growth_maxlevel,
		/// growth_title, growth_message; nothing here checks that a level is at most its maxlevel,
		/// so growth_level 5 with growth_maxlevel 3 passes through unchanged.
		/// </summary>
		public int growth_level;
		public int growth_maxlevel;
		public string growth_title;
		public string growth_message;
		public int bargain_level;
		public int bargain_maxlevel;
		public string bargain_title;
		public string bargain_message;
		public int leader_level;
		public int leader_maxlevel;
		public string leader_title;
		public string leader_message;
		public int capacity_level;
		public int capacity_maxlevel;
		public string capacity_title;
		public string capacity_message;
		public int action_level;
		public int action_maxlevel;
		public string action_title;
		public string action_message;
		public int fortune_level;
		public int fortune_maxlevel;
		public string fortune_title;
		public string fortune_message;
		public int learn_level;
		public int learn_maxlevel;
		public string learn_title;
		public string learn_message;
		public int last_activity;
	}

	public class PartySkillPacket : JsonRpcPacket {
		private OnPartySkill onSuccess;
		public PartySkillPacket(string _url, bool _auth, bool _https, OnPartySkill _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<PartySkillRes> mdr = new JsonDecode<PartySkillRes>(json);
			while (!mdr.Finished()) {
				yield return null;
			}
			error = mdr.GetError();
			if(error == null) {
				var res = mdr.GetResult() as PartySkillRes;
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
