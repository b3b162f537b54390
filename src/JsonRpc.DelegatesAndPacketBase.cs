/*
 * Client side of an RPC exchange: one callback delegate per reply type, reply and packet classes,
 * and the JsonRpcPacket base that builds, sends and settles each request. A caller writes the body
 * between BeginParams and EndParams. Communicate then sends it through the JsonRpc owner, and
 * ProcessResponse decodes the reply and runs the packet's own OnSuccess. The OnError coroutine
 * chooses between recovery, retry and the packet's error callback. The owner's last_activity is
 * spliced into authenticated bodies, and each successful authenticated reply writes its value back
 * to the owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Ionic.Zip;
using LitJson;
using UnityEngine;

// -------------- JSON RPC CLIENT ---------------
public partial class JsonRpc : MonoBehaviour {
	/// <summary>
	/// Each On* delegate that takes a reply type is the success callback a packet stores, and the
	/// packet calls it once with the decoded object.
	/// </summary>
	public delegate void OnAuthLogin(AuthLoginRes res);
	public delegate void OnAuthNologin(AuthNologinRes res);
	public delegate void OnAuthPastlogin(AuthPastloginRes res);
	public delegate void OnAuthRequest_token(AuthRequest_tokenRes res);
	public delegate void OnAuthSignup(AuthSignupRes res);
	public delegate void OnAutoworkCancel_expedition(AutoworkCancel_expeditionRes res);
	public delegate void OnAutoworkCheck_reward(AutoworkCheck_rewardRes res);
	public delegate void OnAutoworkGet_max_reward_num(AutoworkGet_max_reward_numRes res);
	public delegate void OnAutoworkGet_reward(AutoworkGet_rewardRes res);
	public delegate void OnAutoworkGet_reward_num(AutoworkGet_reward_numRes res);
	public delegate void OnAutoworkGet_worker(AutoworkGet_workerRes res);
	public delegate void OnAutoworkIs_autowork_valid(AutoworkIs_autowork_validRes res);
	public delegate void OnAutoworkSet_worker(AutoworkSet_workerRes res);
	public delegate void OnBannerTop(BannerTopRes res);
	public delegate void OnBbs(BbsRes res);
	public delegate void OnBbsWrite(BbsWriteRes res);
	public delegate void OnBilling(BillingRes res);
	public delegate void OnBillingOrder(BillingOrderRes res);
	public delegate void OnBootCheck(BootCheckRes res);
	public delegate void OnChangename(ChangenameRes res);
	public delegate void OnChangenameExecute(ChangenameExecuteRes res);
	public delegate void OnCollectionUnit(CollectionUnitRes res);
	public delegate void OnContinue(ContinueRes res);
	public delegate void OnContinueExecute(ContinueExecuteRes res);
	public delegate void OnCustomerAccept(CustomerAcceptRes res);
	public delegate void OnCustomerReview(CustomerReviewRes res);
	public delegate void OnDebugRegale(DebugRegaleRes res);
	/// <summary>
	/// Unlike its neighbours, this callback receives the raw WWW rather than a decoded reply
	/// object.
	/// </summary>
	public delegate void OnDownloadSignleFile(WWW www);
	public delegate void OnEquipment(EquipmentRes res);
	public delegate void OnEquipmentEquip(EquipmentEquipRes res);
	public delegate void OnEquipmentProtect(EquipmentProtectRes res);
	public delegate void OnEquipmentSale(EquipmentSaleRes res);
	/// <summary>
	/// JsonRpcPacket stores this type as onError and invokes it with the error text when a request
	/// is finally given up.
	/// </summary>
	public delegate void OnErrorCallback(string error);
	public delegate void OnErrorCode(int error);
	public delegate void OnEvent(EventRes res);
	public delegate void OnEventRanking(EventRankingRes res);
	public delegate void OnEventRewardlist(EventRewardlistRes res);
	public delegate void OnEventbattle(EventbattleRes res);
	public delegate void OnEventbattleFinish(EventbattleFinishRes res);
	public delegate void OnEventbattleReset(EventbattleResetRes res);
	public delegate void OnEventbattleStart(EventbattleStartRes res);
	public delegate void OnEventcapture(EventcaptureRes res);
	public delegate void OnEventcaptureFinish(EventcaptureFinishRes res);
	public delegate void OnEventcaptureGiveup(EventcaptureGiveupRes res);
	public delegate void OnEventcaptureStart(EventcaptureStartRes res);
	public delegate void OnEventcaptureStatus(EventcaptureStatusRes res);
	public delegate void OnExchangeshop(ExchangeshopRes res);
	public delegate void OnExchangeshopExchange(ExchangeshopExchangeRes res);
	public delegate void OnExpedition(ExpeditionRes res);
	public delegate void OnExpeditionFinish(ExpeditionFinishRes res);
	public delegate void OnExpeditionStart(ExpeditionStartRes res);
	public delegate void OnFriend(FriendRes res);
	public delegate void OnFriendAccept(FriendAcceptRes res);
	public delegate void OnFriendCancel(FriendCancelRes res);
	public delegate void OnFriendDiscord(FriendDiscordRes res);
	public delegate void OnFriendOffer(FriendOfferRes res);
	public delegate void OnFriendQuest(FriendQuestRes res);
	public delegate void OnFriendSearch(FriendSearchRes res);
	public delegate void OnFriendbattleEntry(FriendbattleEntryRes res);
	public delegate void OnFriendbattleFinish(FriendbattleFinishRes res);
	public delegate void OnFriendbattleStart(FriendbattleStartRes res);
	public delegate void OnFusion_equipmentCheck(Fusion_equipmentCheckRes res);
	public delegate void OnFusion_equipmentStart(Fusion_equipmentStartRes res);
	public delegate void OnFusion_unitCheck(Fusion_unitCheckRes res);
	public delegate void OnFusion_unitEvolution(Fusion_unitEvolutionRes res);
	public delegate void OnFusion_unitStart(Fusion_unitStartRes res);
	public delegate void OnGacha(GachaRes res);
	public delegate void OnGachaDraw(GachaDrawRes res);
	public delegate void OnInvite(InviteRes res);
	public delegate void OnInvitePost(InvitePostRes res);
	public delegate void OnItem(ItemRes res);
	public delegate void OnLogin(LoginRes res);
	public delegate void OnMasterDownload(MasterDownloadRes res);
	public delegate void OnMasterStartup(MasterStartupRes res);
	public delegate void OnMatchingbattle(MatchingbattleRes res);
	public delegate void OnMatchingbattleDebug(MatchingbattleDebugRes res);
	public delegate void OnMatchingbattleFinish(MatchingbattleFinishRes res);
	public delegate void OnMatchingbattleReset(MatchingbattleResetRes res);
	public delegate void OnMatchingbattleStart(MatchingbattleStartRes res);
	public delegate void OnMission(MissionRes res);
	public delegate void OnMissionClear(MissionClearRes res);
	public delegate void OnNotice_board(Notice_boardRes res);
	public delegate void OnPartyEntry(PartyEntryRes res);
	public delegate void OnPartyRelease(PartyReleaseRes res);
	public delegate void OnPartySkill(PartySkillRes res);
	public delegate void OnPresent(PresentRes res);
	public delegate void OnPresentReceive(PresentReceiveRes res);
	public delegate void OnProfile(ProfileRes res);
	public delegate void OnProfileWords(ProfileWordsRes res);
	public delegate void OnQuest(QuestRes res);
	public delegate void OnQuestFinish(QuestFinishRes res);
	public delegate void OnQuestReload(QuestReloadRes res);
	public delegate void OnQuestStart(QuestStartRes res);
	public delegate void OnQuestTimecrunch(QuestTimecrunchRes res);
	public delegate void OnRaid(RaidRes res);
	public delegate void OnRaidFinish(RaidFinishRes res);
	public delegate void OnRaidRequest(RaidRequestRes res);
	public delegate void OnRaidReward(RaidRewardRes res);
	public delegate void OnRaidStart(RaidStartRes res);
	public delegate void OnRaidStatus(RaidStatusRes res);
	public delegate void OnRaidTimecrunch(RaidTimecrunchRes res);
	public delegate void OnSavestateActivate(SavestateActivateRes res);
	public delegate void OnSerial(SerialRes res);
	public delegate void OnSessionCheck(SessionCheckRes res);
	public delegate void OnTutorial(TutorialRes res);
	public delegate void OnTutorialClear(TutorialClearRes res);
	public delegate void OnUnit(UnitRes res);
	public delegate void OnUnitLeader(UnitLeaderRes res);
	public delegate void OnUnitProtect(UnitProtectRes res);
	public delegate void OnUnitRecovery(UnitRecoveryRes res);
	public delegate void OnUnitSale(UnitSaleRes res);
	public delegate void OnUser(UserRes res);
	public delegate void OnUserBarrack_ext_confirm(UserBarrack_ext_confirmRes res);
	public delegate void OnUserBarrack_extension(UserBarrack_extensionRes res);
	public delegate void OnUserEquip_ext_confirm(UserEquip_ext_confirmRes res);
	public delegate void OnUserEquip_extension(UserEquip_extensionRes res);
	public delegate void OnUserEvent_recovery(UserEvent_recoveryRes res);
	public delegate void OnUserRecovery(UserRecoveryRes res);
	
	public partial class CustomerAcceptPacket : JsonRpcPacket {
		/// <summary>
		/// Runs only after ProcessResponse has decoded the common fields and found neither a decode
		/// error nor a CODE: errmsg; it then decodes the same json again into the full
		/// CustomerAcceptRes.
		/// </summary>
		public override IEnumerator OnSuccess(WWW www, object json) {
			JsonDecode<JsonRpc.CustomerAcceptRes> mdr = new JsonDecode<JsonRpc.CustomerAcceptRes>(json);
			while(!mdr.Finished()) yield return null;
			error = mdr.GetError();
			if(error == null) {
				JsonRpc.CustomerAcceptRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		} // end OnSuccess
	}
	
	/// <summary>
	/// Carries only the three fields every reply has, so its callback learns just the result code,
	/// the message and the activity value.
	/// </summary>
	public class SavestateActivateRes {
		public int res;
		public string errmsg;
		public int last_activity;
	}
	
	public class SavestateActivatePacket : JsonRpcPacket {
		private JsonRpc.OnSavestateActivate onSuccess;
		/// <summary>
		/// The url, auth and https flags and the error callback go to JsonRpcPacket; auth decides
		/// both whether the body is encrypted and whether last_activity is sent and written back.
		/// </summary>
		public SavestateActivatePacket(string _url, bool _auth, bool _https, JsonRpc.OnSavestateActivate _onSuccess, JsonRpc.OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}
		/// <summary>
		/// A decode error stored in error here makes ProcessResponse skip copying lastActivity to
		/// the owner once this coroutine ends.
		/// </summary>
		public override IEnumerator OnSuccess(WWW www, object json) {
			JsonDecode<JsonRpc.SavestateActivateRes> mdr = new JsonDecode<JsonRpc.SavestateActivateRes>(json);
			while(!mdr.Finished()) yield return null;
			error = mdr.GetError();
			if(error == null) {
				JsonRpc.SavestateActivateRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		} // end OnSuccess
	}
	
	/// <summary>
	/// Besides the common fields this reply carries the user and two ints, phase and need_vel,
	/// which are passed on untouched.
	/// </summary>
	public class ContinueRes {
		public int res;
		public string errmsg;
		public User user;
		public int phase;
		public int need_vel;
		public int last_activity;
	}
	
	public class ContinuePacket : JsonRpcPacket {
		private JsonRpc.OnContinue onSuccess;
		public ContinuePacket(string _url, bool _auth, bool _https, JsonRpc.OnContinue _onSuccess, JsonRpc.OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}
		/// <summary>
		/// The www argument is never read; the reply comes only from the json object that
		/// ProcessResponse passes in.
		/// </summary>
		public override IEnumerator OnSuccess(WWW www, object json) {
			JsonDecode<JsonRpc.ContinueRes> mdr = new JsonDecode<JsonRpc.ContinueRes>(json);
			while(!mdr.Finished()) yield return null;
			error = mdr.GetError();
			if(error == null) {
				JsonRpc.ContinueRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		} // end OnSuccess
	}
	
	public class ContinueExecuteRes {
		public int res;
		public string errmsg;
		public ContinueStatus status;
		public int last_activity;
	}
	
	public class ContinueExecutePacket : JsonRpcPacket {
		private JsonRpc.OnContinueExecute onSuccess;
		public ContinueExecutePacket(string _url, bool _auth, bool _https, JsonRpc.OnContinueExecute _onSuccess, JsonRpc.OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}
		/// <summary>
		/// A null onSuccess is accepted: the reply is still decoded and lastActivity still set,
		/// only the hand-off is skipped.
		/// </summary>
		public override IEnumerator OnSuccess(WWW www, object json) {
			JsonDecode<JsonRpc.ContinueExecuteRes> mdr = new JsonDecode<JsonRpc.ContinueExecuteRes>(json);
			while(!mdr.Finished()) yield return null;
			error = mdr.GetError();
			if(error == null) {
				JsonRpc.ContinueExecuteRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		} // end OnSuccess
	}
	
	/// <summary>
	/// Shares user, need_vel and the common fields with ContinueRes but has no phase; the two are
	/// separate types, so a field change in one does not reach the other.
	/// </summary>
	public class ChangenameRes {
		public int res;
		public string errmsg;
		public User user;
		public int need_vel;
		public int last_activity;
	}
	
	public class ChangenamePacket : JsonRpcPacket {
		private JsonRpc.OnChangename onSuccess;
		public ChangenamePacket(string _url, bool _auth, bool _https, JsonRpc.OnChangename _onSuccess, JsonRpc.OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess(WWW www, object json) {
			JsonDecode<JsonRpc.ChangenameRes> mdr = new JsonDecode<JsonRpc.ChangenameRes>(json);
			while(!mdr.Finished()) yield return null;
			error = mdr.GetError();
			if(error == null) {
				JsonRpc.ChangenameRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		} // end OnSuccess
	}
	
	/// <summary>
	/// Same fields as ChangenameRes minus need_vel.
	/// </summary>
	public class ChangenameExecuteRes {
		public int res;
		public string errmsg;
		public User user;
		public int last_activity;
	}
	
	public class ChangenameExecutePacket : JsonRpcPacket {
		private JsonRpc.OnChangenameExecute onSuccess;
		public ChangenameExecutePacket(string _url, bool _auth, bool _https, JsonRpc.OnChangenameExecute _onSuccess, JsonRpc.OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}
		/// <summary>
		/// res and errmsg are not checked here; ProcessResponse only turns an errmsg starting with
		/// CODE: into an error, so any other res or errmsg value still reaches the callback.
		/// </summary>
		public override IEnumerator OnSuccess(WWW www, object json) {
			JsonDecode<JsonRpc.ChangenameExecuteRes> mdr = new JsonDecode<JsonRpc.ChangenameExecuteRes>(json);
			while(!mdr.Finished()) yield return null;
			error = mdr.GetError();
			if(error == null) {
				JsonRpc.ChangenameExecuteRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		} // end OnSuccess
	}
	
	/// <summary>
	/// rewardflg is a bool while the flags in the other replies are ints, and time_left stays the
	/// string sent, with nothing here parsing it.
	/// </summary>
	public class AutoworkCheck_rewardRes {
		public bool rewardflg;
		public string time_left;
		public int res;
		public string errmsg;
		public int last_activity;
	}
	
	public class AutoworkCheck_rewardPacket : JsonRpcPacket {
		private JsonRpc.OnAutoworkCheck_reward onSuccess;
		public AutoworkCheck_rewardPacket(string _url, bool _auth, bool _https, JsonRpc.OnAutoworkCheck_reward _onSuccess, JsonRpc.OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess(WWW www, object json) {
			JsonDecode<JsonRpc.AutoworkCheck_rewardRes> mdr = new JsonDecode<JsonRpc.AutoworkCheck_rewardRes>(json);
			while(!mdr.Finished()) yield return null;
			error = mdr.GetError();
			if(error == null) {
				JsonRpc.AutoworkCheck_rewardRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		} // end OnSuccess
	}
	
	/// <summary>
	/// workerunits holds 64-bit ids as longs; the same field reappears in AutoworkGet_rewardRes.
	/// </summary>
	public class AutoworkGet_workerRes {
		public long[] workerunits;
		public int res;
		public string errmsg;
		public int last_activity;
	}
	
	public class AutoworkGet_workerPacket : JsonRpcPacket {
		private JsonRpc.OnAutoworkGet_worker onSuccess;
		public AutoworkGet_workerPacket(string _url, bool _auth, bool _https, JsonRpc.OnAutoworkGet_worker _onSuccess, JsonRpc.OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess(WWW www, object json) {
			JsonDecode<JsonRpc.AutoworkGet_workerRes> mdr = new JsonDecode<JsonRpc.AutoworkGet_workerRes>(json);
			while(!mdr.Finished()) yield return null;
			error = mdr.GetError();
			if(error == null) {
				JsonRpc.AutoworkGet_workerRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		} // end OnSuccess
	}
	
	/// <summary>
	/// Nothing beyond the common fields, so the only sign of success is that the callback runs at
	/// all.
	/// </summary>
	public class AutoworkSet_workerRes {
		public int res;
		public string errmsg;
		public int last_activity;
	}
	
	public class AutoworkSet_workerPacket : JsonRpcPacket {
		private JsonRpc.OnAutoworkSet_worker onSuccess;
		public AutoworkSet_workerPacket(string _url, bool _auth, bool _https, JsonRpc.OnAutoworkSet_worker _onSuccess, JsonRpc.OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess(WWW www, object json) {
			JsonDecode<JsonRpc.AutoworkSet_workerRes> mdr = new JsonDecode<JsonRpc.AutoworkSet_workerRes>(json);
			while(!mdr.Finished()) yield return null;
			error = mdr.GetError();
			if(error == null) {
				JsonRpc.AutoworkSet_workerRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		} // end OnSuccess
	}
	
	public class AutoworkCancel_expeditionRes {
		public int res;
		public string errmsg;
		public int last_activity;
	}
	
	public class AutoworkCancel_expeditionPacket : JsonRpcPacket {
		private JsonRpc.OnAutoworkCancel_expedition onSuccess;
		public AutoworkCancel_expeditionPacket(string _url, bool _auth, bool _https, JsonRpc.OnAutoworkCancel_expedition _onSuccess, JsonRpc.OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess(WWW www, object json) {
			JsonDecode<JsonRpc.AutoworkCancel_expeditionRes> mdr = new JsonDecode<JsonRpc.AutoworkCancel_expeditionRes>(json);
			while(!mdr.Finished()) yield return null;
			error = mdr.GetError();
			if(error == null) {
				JsonRpc.AutoworkCancel_expeditionRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		} // end OnSuccess
	}
	
	/// <summary>
	/// Worker list, reward list, user, units and profile arrive together in one object and are
	/// handed to the callback as decoded.
	/// </summary>
	public class AutoworkGet_rewardRes {
		public long[] workerunits;
		public AutoWorkRewardlist[] work_reward;
		public User user;
		public Unit[] units;
		public int res;
		public string errmsg;
		public Profile profile;
		public int last_activity;
	}
	
	public class AutoworkGet_rewardPacket : JsonRpcPacket {
		private JsonRpc.OnAutoworkGet_reward onSuccess;
		public AutoworkGet_rewardPacket(string _url, bool _auth, bool _https, JsonRpc.OnAutoworkGet_reward _onSuccess, JsonRpc.OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess(WWW www, object json) {
			JsonDecode<JsonRpc.AutoworkGet_rewardRes> mdr = new JsonDecode<JsonRpc.AutoworkGet_rewardRes>(json);
			while(!mdr.Finished()) yield return null;
			error = mdr.GetError();
			if(error == null) {
				JsonRpc.AutoworkGet_rewardRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		} // end OnSuccess
	}
	
	/// <summary>
	/// maxrewardnum here and rewardnum in the next reply are plain ints copied through.
	/// </summary>
	public class AutoworkGet_max_reward_numRes {
		public int maxrewardnum;
		public int res;
		public string errmsg;
		public int last_activity;
	}
	
	public class AutoworkGet_max_reward_numPacket : JsonRpcPacket {
		private JsonRpc.OnAutoworkGet_max_reward_num onSuccess;
		public AutoworkGet_max_reward_numPacket(string _url, bool _auth, bool _https, JsonRpc.OnAutoworkGet_max_reward_num _onSuccess, JsonRpc.OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess(WWW www, object json) {
			JsonDecode<JsonRpc.AutoworkGet_max_reward_numRes> mdr = new JsonDecode<JsonRpc.AutoworkGet_max_reward_numRes>(json);
			while(!mdr.Finished()) yield return null;
			error = mdr.GetError();
			if(error == null) {
				JsonRpc.AutoworkGet_max_reward_numRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		} // end OnSuccess
	}
	
	public class AutoworkGet_reward_numRes {
		public int rewardnum;
		public int res;
		public string errmsg;
		public int last_activity;
	}
	
	public class AutoworkGet_reward_numPacket : JsonRpcPacket {
		private JsonRpc.OnAutoworkGet_reward_num onSuccess;
		public AutoworkGet_reward_numPacket(string _url, bool _auth, bool _https, JsonRpc.OnAutoworkGet_reward_num _onSuccess, JsonRpc.OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess(WWW www, object json) {
			JsonDecode<JsonRpc.AutoworkGet_reward_numRes> mdr = new JsonDecode<JsonRpc.AutoworkGet_reward_numRes>(json);
			while(!mdr.Finished()) yield return null;
			error = mdr.GetError();
			if(error == null) {
				JsonRpc.AutoworkGet_reward_numRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		} // end OnSuccess
	}
	
	/// <summary>
	/// autoWork_valid is an int, not a bool, so callers compare it as a number.
	/// </summary>
	public class AutoworkIs_autowork_validRes {
		public int autoWork_valid;
		public int res;
		public string errmsg;
		public int last_activity;
	}
	
	public class AutoworkIs_autowork_validPacket : JsonRpcPacket {
		private JsonRpc.OnAutoworkIs_autowork_valid onSuccess;
		public AutoworkIs_autowork_validPacket(string _url, bool _auth, bool _https, JsonRpc.OnAutoworkIs_autowork_valid _onSuccess, JsonRpc.OnErrorCallback _onError) : base(_url, _auth, _https, _onError) {
			onSuccess = _onSuccess;
		}
		/// <summary>
		/// Same wait, record and hand-off as the packets above; only the decoded type and the
		/// callback type differ.
		/// </summary>
		public override IEnumerator OnSuccess(WWW www, object json) {
			JsonDecode<JsonRpc.AutoworkIs_autowork_validRes> mdr = new JsonDecode<JsonRpc.AutoworkIs_autowork_validRes>(json);
			while(!mdr.Finished()) yield return null;
			error = mdr.GetError();
			if(error == null) {
				JsonRpc.AutoworkIs_autowork_validRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		} // end OnSuccess
	}
}

/// <summary>
/// Wraps a coroutine so that an exception thrown while it advances is logged and ends it, instead
/// of propagating out of MoveNext.
/// </summary>
public class SafeEnumerator : IEnumerator {
	private IEnumerator m_E;
	
	public SafeEnumerator(IEnumerator e) {
		m_E = e;
	}
	
	public object Current {
		get {
			return m_E.Current;
		}
	}
	
	public bool MoveNext() {
		// A null wrapped enumerator counts as already finished.
		if(m_E == null) return false;
		bool ret;
		try {
			ret = m_E.MoveNext();
		} catch(Exception e) {
			// After logging, the wrapped coroutine reports finished and is never advanced again,
			// even if it had more steps left.
			Debug.LogException(e);
			ret = false;
		}
		return ret;
	}
	
	public void Reset() {
		if(m_E != null) m_E.Reset();
	}
}

/// <summary>
/// Every attribute value, including expires and maxage, is kept as a raw string; secure and
/// httponly start false and fields starts as an empty map.
/// </summary>
public class CookieRecord {
	public string domain;
	public string path;
	public string expires;
	public string maxage;
	public bool secure = false;
	public bool httponly = false;
	public Dictionary<string,string> fields = new Dictionary<string, string>();
}

/// <summary>
/// An instance serves one request at a time: Communicate overwrites owner, www, error and status,
/// so the same packet must not be sent twice at once.
/// </summary>
public abstract class JsonRpcPacket {
	public string         url;
	public bool           auth;
	public bool           https;
	public Dictionary<string, string> headers;
	/// <summary>
	/// Non-null only between BeginParams and EndParams; request parameters are written through it
	/// in that window.
	/// </summary>
	public LitJson.JsonWriter writer;
	public bool           isDone;
	public bool           isControlPacket;
	public float          responseTime;
	/// <summary>
	/// Filled from the reply by the subclass's OnSuccess, then copied to owner.LastActivity by
	/// ProcessResponse when auth is set and no error remains.
	/// </summary>
	public int lastActivity;
	public string         error;
	/// <summary>
	/// sb backs writer while the parameters are open; EndParams turns it into json and drops it.
	/// </summary>
	private System.Text.StringBuilder sb;
	private string        json;
	private JsonRpc.OnErrorCallback onError;
	public JsonRpcPacket(string _url, bool _auth, bool _https, JsonRpc.OnErrorCallback _onError) {
		url = _url;
		auth = _auth;
		https = _https;
		onError = _onError;
		isDone = false;
		isControlPacket = false;
		// Each packet gets its own header map, which SetDefaultHeader and CreateWWW fill before
		// the send.
		headers = new System.Collections.Generic.Dictionary<string, string>();
	}
	
	/// <summary>
	/// Starting a new builder discards anything written after an earlier BeginParams that was never
	/// closed.
	/// </summary>
	public void BeginParams() {
		sb = new System.Text.StringBuilder();
		writer = new LitJson.JsonWriter(sb);
		writer.WriteObjectStart();
	}
	
	public void EndParams() {
		// For auth packets the property is written with the string "placeholder". CreateWWW
		// replaces the exact text "last_activity":"placeholder" with the owner's value, so the
		// name and string here must match that Replace call. For example, LastActivity 42 turns it
		// into "last_activity":42.
		if(auth)
		{
			writer.WritePropertyName("last_activity");
			writer.Write("placeholder");// will replace
		}
		writer.WriteObjectEnd();
		// Clearing writer means every parameter must be written before this call; calling
		// EndParams again without BeginParams throws on the null writer.
		writer = null;
		json = sb.ToString();
		sb = null;
	}
	
	public UnityEngine.WWW CreateWWW(bool forceHTTP, bool outputJson, string authID, string saltKey, string loggedInAt, string _lastActivity) {
		WWWForm form = new WWWForm();
		string _url = (!forceHTTP && https) ? url.Replace("http://","https://") : url;
		if(auth) {
			// シリアルカウンタで書き換え
			string activityJson = json.Replace("\"last_activity\":\"placeholder\"",_lastActivity);
			
			// パケット暗号化鍵を作る
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			// The key is the MD5 of authID, saltKey and loggedInAt joined together, written as hex
			// without dashes, lowercased and cut to its first 16 characters, whose UTF-8 bytes
			// form a 16-byte key. The same three inputs always give the same key.
			string encryptKey = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(authID+saltKey+loggedInAt))).Replace("-", String.Empty).ToLower().Substring(0, 16);
			string IVKey = JsonRpc.CreateIV();
			// The IV string is sent in the session_id header, and its UTF-8 bytes are the IV given
			// to EncryptString, so body and IV travel together.
			headers["session_id"] = IVKey;
			if(outputJson) {
				// Logging happens before encryption, so the log shows the plain body with
				// last_activity already filled in.
				Debug.Log(_url+":"+activityJson);
				Debug.Log("headers:"+JsonRpc.DumpDictionary(headers));
			}
			byte[] encrypted = JsonRpc.EncryptString(Encoding.UTF8.GetBytes(encryptKey), Encoding.UTF8.GetBytes(IVKey), activityJson);
			// The encrypted bytes go out Base64-encoded in form field p; non-auth packets put
			// their plain json in the same field.
			form.AddField("p", Convert.ToBase64String(encrypted));
		} else {
			if(outputJson) {
				Debug.Log(_url+":"+json);
				Debug.Log("headers:"+JsonRpc.DumpDictionary(headers));
			}
			form.AddField("p", json);
		}
		// Passing form.data with the packet's own headers sends the form body together with the
		// headers gathered above, including session_id for auth packets.
		return new WWW(_url, form.data, headers);
	}
	
	/// <summary>
	/// Subclasses decode the reply here. ProcessResponse runs it inside SafeEnumerator and reads
	/// error afterwards to decide whether to update the owner's LastActivity.
	/// </summary>
	public abstract IEnumerator OnSuccess(WWW www, object json);
	
	public void OnError(WWW www, string error) {
		// This overload only forwards to the stored callback; retry and recovery are decided in
		// the coroutine OnError(string).
		if(onError != null) onError(error);
	}
	
	// The fields every reply carries.
	private class Reply {
		public int res;
		public string errmsg;
		public int last_activity;
	}
	/// <summary>
	/// owner is set by Communicate, and ProcessResponse and OnError(string) use it to decode, start
	/// coroutines and reach handlers, so they require Communicate to have run first.
	/// </summary>
	private JsonRpc owner;
	private WWW www;
	private string status;
	private int retry;
	/// <summary>
	/// Setting retry to retryMax (3) anywhere in this class means no further retry for this packet.
	/// </summary>
	private int retryMax = 3;
	
	public string GetError() {
		return error;
	}
	
	/// <summary>
	/// Returns a reference so the caller can change the counter in place; nothing in this class
	/// increments it.
	/// </summary>
	public ref int GetRetry() {
		return ref retry;
	}
	
	public int GetRetryMax() {
		return retryMax;
	}
	
	// Sends the request with the session's headers and keeps the reply; a failed transfer leaves its error and status code.
	public IEnumerator Communicate(JsonRpc rpc) {
		owner = rpc;
		error = null;
		status = null;
		rpc.SetDefaultHeader(this);
		float t = Time.realtimeSinceStartup;
		// The last_activity text is built from the owner's current value, for example
		// "last_activity":42, and CreateWWW ignores it for non-auth packets.
		www = CreateWWW(rpc.ForceHTTP, rpc.outputJson, rpc.AuthID, rpc.SaltKey, rpc.LoggedInAt, "\"last_activity\":" + rpc.LastActivity);
		yield return www;
		// responseTime is measured in seconds of real time and covers only the transfer, not the
		// decoding.
		responseTime = Time.realtimeSinceStartup - t;
		if(!string.IsNullOrEmpty(www.error)) {
			// status is set only on a transport failure, so OnError(string) sees null status for
			// replies that did arrive.
			status = JsonRpc.GetStatusCode(www);
			error = www.error;
		} else {
			// Cookies are stored only from a transfer that finished without error.
			rpc.UpdateCookieStore(www);
		}
	}
	
	// Decodes the reply (encrypted when it carries SESSION_ID; MessagePack when its type says so),
	// takes a protocol error "CODE:n" from errmsg, else hands the reply to OnSuccess.
	public IEnumerator ProcessResponse() {
		// Only containment is tested, so any content type that includes msgpack selects the byte
		// path.
		bool msg = www.responseHeaders.ContainsKey("CONTENT-TYPE") && www.responseHeaders["CONTENT-TYPE"].Contains("msgpack");
		object json;
		if(www.responseHeaders.ContainsKey("SESSION_ID")) {
			json = msg ? (object)owner.DecodeResponseMSG(www) : owner.DecodeResponseJson(www);
		} else {
			// Without SESSION_ID the reply goes to the decoder as it came: the raw bytes for
			// MessagePack, the text otherwise.
			json = msg ? (object)www.bytes : www.text;
		}
		// Decoding first into the private Reply, which has only the common fields, lets the CODE
		// check work for every packet type before its own OnSuccess decodes the same json again.
		JsonDecode<Reply> mdr = new JsonDecode<Reply>(json);
		while(!mdr.Finished()) yield return null;
		error = mdr.GetError();
		Reply reply = mdr.GetResult();
		// For example, errmsg "CODE:3" with no decode error becomes the error and OnSuccess is
		// skipped. An errmsg without that prefix, or a nonzero res, does not count as an error
		// here.
		if(error == null && reply != null && reply.errmsg != null && reply.errmsg.StartsWith("CODE:")) error = reply.errmsg;
		if(error == null) {
			// Yielding on the started coroutine makes this method wait until OnSuccess and its
			// callback finish, so the next line sees OnSuccess's outcome.
			yield return owner.StartCoroutine(new SafeEnumerator(OnSuccess(www, json)));
			// If the callback throws after lastActivity was set, SafeEnumerator only logs the
			// exception and error stays null, so the value is still written back.
			if(error == null && auth) owner.LastActivity = lastActivity;
		}
	}
	
	// A "CODE:n" goes to its policy handler (the assigned one, else the Def* one), which may recover
	// (log in again) before the retry; a retried status (408/502/503/504/509) waits for the next try;
	// the rest end the retries and reach the packet's own callback.
	public IEnumerator OnError(string error) {
		int code = 0;
		JsonRpcErrorPolicyHandler handler = null;
		// Only codes 1 to 9 select a handler. "CODE:3" tries index 11 and falls back to index 2.
		// "CODE:0", "CODE:10" or non-numeric text select none, and code 9 needs an array of at
		// least 18 entries.
		if(error.StartsWith("CODE:") && int.TryParse(error.Substring(5), out code) && 0 < code && code < 10) {
			JsonRpcErrorPolicyHandler[] handlers = owner.AllHandler();
			handler = handlers[code + 8] != null ? handlers[code + 8] : handlers[code - 1];
		}
		if(handler != null) {
			// With auto recovery the handler runs to completion first and may then supply a packet
			// to send. A failure of that packet goes to its own callback and stops retries for
			// this one.
			if(handler.autoRecovery()) {
				yield return owner.StartCoroutine(handler.Execute(code));
				JsonRpcPacket packet = handler.ProtocolInjection();
				if(packet != null) {
					yield return owner.StartCoroutine(packet.Communicate(owner));
					if(packet.GetError() == null) yield return owner.StartCoroutine(packet.ProcessResponse());
					if(packet.GetError() != null) {
						packet.OnError(packet.www, packet.GetError());
						retry = retryMax;
					}
				}
			} else {
				// Without auto recovery the handler is started but not awaited, and retries stop
				// at once.
				owner.StartCoroutine(handler.Execute(code));
				retry = retryMax;
			}
			// Unless the handler falls through, this packet's own error callback is skipped. After
			// a recovery that succeeded, retry is left as it was, so another try can follow.
			if(!handler.errorFallThrough()) yield break;
		} else if(status == "408" || status == "502" || status == "503" || status == "504" || status == "509") {
			// With retryMax 3, the method ends silently while retry is 0, 1 or 2, and once retry
			// reaches 3 the error goes on to the callback.
			if(retry < retryMax) yield break;
		} else {
			// Any other failure, including a CODE outside 1 to 9 on a reply that arrived and so
			// has null status, ends retries at once.
			retry = retryMax;
		}
		// The parameter error, which hides the field of the same name, is what reaches the
		// callback.
		OnError(www, error);
	}
}
