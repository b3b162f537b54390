/*
 * Decodes one JSON reply into MasterDownloadRes, which carries an array of Param records for each
 * of many Mst tables, and passes the whole object to the stored OnMasterDownload callback.
 * OnSuccess waits for the decoder, reads its error, and only on success copies last_activity and
 * invokes the callback; a failed decode leaves error set and the callback uncalled.
 */
using UnityEngine;

public partial class JsonRpc : MonoBehaviour {
	/// <summary>
	/// Every table field is an array of its class's nested Param type, e.g. mst_weapons is
	/// MstWeapon.Param[] and mst_unit_levels is MstUnitLevel.Param[]; only res, errmsg and
	/// last_activity are plain values.
	/// </summary>
	public class MasterDownloadRes {
		public int res;
		public string errmsg;
		public MstAttack.Param[] mst_attacks;
		public MstAvatar.Param[] mst_avatars;
		public MstDefaultAvatar.Param[] mst_default_avatars;
		public MstEquipmentLevelExp.Param[] mst_equipment_level_exps;
		public MstEquipmentLevel.Param[] mst_equipment_levels;
		public MstErrorWord.Param[] mst_error_words;
		public MstEvent.Param[] mst_events;
		public MstItem.Param[] mst_items;
		public MstMapEnemy.Param[] mst_map_enemies;
		public MstMap.Param[] mst_maps;
		public MstMessage.Param[] mst_messages;
		public MstMission.Param[] mst_missions;
		public MstMovie.Param[] mst_movies;
		public MstNpc.Param[] mst_npcs;
		public MstSkill.Param[] mst_skills;
		public MstSpeech.Param[] mst_speeches;
		public MstStage.Param[] mst_stages;
		public MstUnitAi.Param[] mst_unit_ais;
		public MstUnitLevelExp.Param[] mst_unit_level_exps;
		public MstUnitLevel.Param[] mst_unit_levels;
		public MstUnitText.Param[] mst_unit_texts;
		public MstUnit.Param[] mst_units;
		public MstUserLevelExp.Param[] mst_user_level_exps;
		public MstWeapon.Param[] mst_weapons;
		public MstWorld.Param[] mst_worlds;
		public MstGachaSpeech.Param[] mst_gacha_speeches;
		public MstLoginBonus.Param[] mst_login_bonuses;
		public MstLoginSpecialBonus.Param[] mst_login_special_bonuses;
		public MstLoginSpecialBonusList.Param[] mst_login_special_bonus_lists;
		public MstLoginSpecialBonusReward.Param[] mst_login_special_bonus_rewards;
		public MstWebview.Param[] mst_webviews;
		public MstBanner.Param[] mst_banners;
		public MstUserName.Param[] mst_user_names;
		public MstLoadingTip.Param[] mst_loading_tips;
		public MstUnitSpecialExp.Param[] mst_unit_special_exps;
		public MstUnitTag.Param[] mst_unit_tags;
		public MstVoiceEtc.Param[] mst_voice_etcs;
		public MstEventAbility.Param[] mst_event_abilities;
		public MstSpecialMission.Param[] mst_special_missions;
		public MstExpedition.Param[] mst_expeditions;
		public MstPassiveSkill.Param[] mst_passive_skills;
		public MstUnitEvolution.Param[] mst_unit_evolutions;
		public MstEmotion.Param[] mst_emotions;
		/// <summary>
		/// The only field of this type that the packet reads itself; all table arrays pass straight
		/// to the callback.
		/// </summary>
		public int last_activity;
	}

	public class MasterDownloadPacket : JsonRpcPacket {
		private OnMasterDownload onSuccess;
		public MasterDownloadPacket(string _url, bool _auth, bool _https, OnMasterDownload _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}

		override public System.Collections.IEnumerator OnSuccess (WWW www, object json)
		{
			JsonDecode<MasterDownloadRes> mdr = new JsonDecode<MasterDownloadRes>(json);
			// The loop yields null each step until Finished reports true, so nothing below runs
			// until the decoder has finished.
			while (!mdr.Finished()) {
				yield return null;
			}
			error = mdr.GetError();
			if(error == null) {
				// The arrays go to the callback as decoded, with no validation or per-table
				// handling in this method.
				var res = mdr.GetResult() as MasterDownloadRes;
				lastActivity = res.last_activity;
				if(onSuccess != null) {
					onSuccess(res);
				}
			}
		}
	}
}
