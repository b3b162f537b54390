/*
 * Turns parsed JSON-RPC replies into typed result objects and passes them to per-request success
 * callbacks. Each response class mirrors one reply shape, and each packet class pairs with one of
 * them. A packet's constructor forwards the URL, auth, HTTPS and error-callback settings to the
 * JsonRpcPacket base and keeps only the typed success delegate. When the base delivers a
 * successful reply, OnSuccess decodes the JSON over as many frames as the decoder needs and stores
 * any decode error in the shared error field. On a clean decode it copies last_activity into the
 * shared lastActivity field before invoking the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class JsonRpc : MonoBehaviour
{
///////////////////////////////////////////////
//コールバック用デリゲートとクラスの定義
//受け取るJSONの型と同じ構造クラスを定義してパケットのサクセス関数で
//レスポンスされたオブジェクトからのキャストに使用

	public  class RaidTimecrunchPacket : JsonRpcPacket
	{
		/// <summary>
		/// Typed success delegate for this request. It stays null when the caller passes none; a
		/// decoded reply then still updates lastActivity, but no code is notified.
		/// </summary>
		private OnRaidTimecrunch onSuccess = null;
		/// <summary>
		/// Transport settings and the error callback go to the JsonRpcPacket base unchanged. Only
		/// the success delegate is kept here, because its type is tied to RaidTimecrunchRes.
		/// </summary>
		public RaidTimecrunchPacket(string _url, bool _auth, bool _https, OnRaidTimecrunch _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		/// <summary>
		/// Runs as a coroutine, so it must be iterated to completion, for example through
		/// StartCoroutine. Otherwise the decode result is never read and the callback never fires.
		/// </summary>
		public override IEnumerator OnSuccess(WWW www, object json)
		{
			// The decoder is built from the already-parsed JSON object, not from raw text, and
			// produces a RaidTimecrunchRes.
			JsonDecode<RaidTimecrunchRes> mdr = new JsonDecode<RaidTimecrunchRes>(json);
			// Polls once per frame: yielding null resumes on the next frame. A decoder that
			// reports unfinished three times therefore costs three frames before GetError and
			// GetResult are read. Both are consulted only after Finished returns true.
			while(mdr.Finished() == false) { yield return null; }
			// Overwrites the shared error field on every run, so afterwards it reflects this
			// decode alone, whatever it held before.
			error = mdr.GetError();
			// On a decode error the method ends without touching lastActivity and without calling
			// the success delegate. The error callback is not called from this method either.
			if (error == null)
			{
				RaidTimecrunchRes res = mdr.GetResult();
				// Copied before the callback, so lastActivity already holds the new value while
				// the callback runs. A reply with last_activity 120 sets lastActivity to 120 even
				// when no callback was supplied.
				lastActivity = res.last_activity;
				// The null check allows a packet with no success handler. The handler runs
				// synchronously inside this coroutine step, so a slow handler delays that frame.
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Reply for the capture-event listing. Fields keep the reply's snake_case key names so the
	/// class matches the received JSON structure; renaming a field breaks that match.
	/// </summary>
	public class EventcaptureRes
	{
		/// <summary>
		/// Decoded and passed through, but the packet never branches on it; only the decoder's own
		/// error decides whether the callback runs.
		/// </summary>
		public int     res;
		public string  errmsg;
		public CaptureStage[]     capture_stages;
		/// <summary>
		/// Must stay declared: OnSuccess reads it after every clean decode to refresh lastActivity.
		/// </summary>
		public int     last_activity;
	}

	/// <summary>
	/// Same decode-then-notify flow as RaidTimecrunchPacket, typed to EventcaptureRes and
	/// OnEventcapture.
	/// </summary>
	public  class EventcapturePacket : JsonRpcPacket
	{
		private OnEventcapture onSuccess = null;
		public EventcapturePacket(string _url, bool _auth, bool _https, OnEventcapture _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<EventcaptureRes> mdr = new JsonDecode<EventcaptureRes>(json);
			// If Finished never returns true, the coroutine never ends, and neither the error
			// field nor lastActivity is set.
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				EventcaptureRes res = mdr.GetResult();
				// The shared field is written only here, on success, so a failed capture listing
				// leaves the previous value in place.
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Has the same field layout as EventbattleStartRes. It remains a separate type because each
	/// packet's decoder and delegate are typed to their own response class.
	/// </summary>
	public class EventcaptureStartRes
	{
		public int     res;
		public string  errmsg;
		public UnitBase[]     units;
		public TeamBattleEnemy[]     enemies;
		public int     quest_code;
		public int     last_activity;
	}

	/// <summary>
	/// Decodes EventcaptureStartRes and forwards it to OnEventcaptureStart once decoding reports
	/// finished without error.
	/// </summary>
	public  class EventcaptureStartPacket : JsonRpcPacket
	{
		private OnEventcaptureStart onSuccess = null;
		public EventcaptureStartPacket(string _url, bool _auth, bool _https, OnEventcaptureStart _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<EventcaptureStartRes> mdr = new JsonDecode<EventcaptureStartRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				EventcaptureStartRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				// Units, enemies and quest_code reach the callback exactly as decoded; nothing
				// here validates or copies them.
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Finish reply carrying an updated User, two reward arrays, units, event_point,
	/// get_event_point and exp. It matches EventbattleFinishRes except that it has no
	/// keepwin_bonus_point.
	/// </summary>
	public class EventcaptureFinishRes
	{
		public int     res;
		public string  errmsg;
		public User     user;
		public Reward[]     rewards;
		public UnitBase[]     units;
		public int     event_point;
		public int     get_event_point;
		public Reward[]     event_rewards;
		public int     exp;
		public int     last_activity;
	}

	/// <summary>
	/// Packet for the capture-finish request. Its coroutine decodes EventcaptureFinishRes and hands
	/// it to OnEventcaptureFinish.
	/// </summary>
	public  class EventcaptureFinishPacket : JsonRpcPacket
	{
		private OnEventcaptureFinish onSuccess = null;
		public EventcaptureFinishPacket(string _url, bool _auth, bool _https, OnEventcaptureFinish _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<EventcaptureFinishRes> mdr = new JsonDecode<EventcaptureFinishRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				EventcaptureFinishRes res = mdr.GetResult();
				// Only last_activity is taken from this larger reply. Applying the User, rewards
				// and exp is left to the callback.
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Identical fields to EventcaptureRes. It is kept as its own class so EventcaptureStatusPacket
	/// can pair it with OnEventcaptureStatus.
	/// </summary>
	public class EventcaptureStatusRes
	{
		public int     res;
		public string  errmsg;
		public CaptureStage[]     capture_stages;
		public int     last_activity;
	}

	/// <summary>
	/// Same decode flow, typed to EventcaptureStatusRes.
	/// </summary>
	public  class EventcaptureStatusPacket : JsonRpcPacket
	{
		private OnEventcaptureStatus onSuccess = null;
		public EventcaptureStatusPacket(string _url, bool _auth, bool _https, OnEventcaptureStatus _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<EventcaptureStatusRes> mdr = new JsonDecode<EventcaptureStatusRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				EventcaptureStatusRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Carries nothing beyond the status fields. A clean decode still refreshes lastActivity before
	/// OnEventcaptureGiveup fires.
	/// </summary>
	public class EventcaptureGiveupRes
	{
		public int     res;
		public string  errmsg;
		public int     last_activity;
	}

	/// <summary>
	/// Even with an empty payload, the callback is the only signal the success path gives its
	/// caller.
	/// </summary>
	public  class EventcaptureGiveupPacket : JsonRpcPacket
	{
		private OnEventcaptureGiveup onSuccess = null;
		public EventcaptureGiveupPacket(string _url, bool _auth, bool _https, OnEventcaptureGiveup _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<EventcaptureGiveupRes> mdr = new JsonDecode<EventcaptureGiveupRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				EventcaptureGiveupRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Event battle overview reply. end_at and last_event_active_point_at stay strings, and no date
	/// parsing happens in this file. Any time arithmetic with event_active_point_recover_interval
	/// is therefore left to the callback.
	/// </summary>
	public class EventbattleRes
	{
		public int     res;
		public string  errmsg;
		public MatchingBattleList[]     matching_list;
		public string  end_at;
		public int     keep_win;
		public int     event_point;
		public int     event_active_point;
		public int     max_event_active_point;
		public string  last_event_active_point_at;
		public int     event_active_point_recover_interval;
		public int     complete_bonus;
		public Reward[]     event_rewards;
		public int     last_activity;
	}

	/// <summary>
	/// Decodes EventbattleRes and forwards it to OnEventbattle. As in every packet here, the
	/// success delegate is called at most once per coroutine run.
	/// </summary>
	public  class EventbattlePacket : JsonRpcPacket
	{
		private OnEventbattle onSuccess = null;
		public EventbattlePacket(string _url, bool _auth, bool _https, OnEventbattle _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<EventbattleRes> mdr = new JsonDecode<EventbattleRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				EventbattleRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Same layout as EventcaptureStartRes: units, enemies and quest_code.
	/// </summary>
	public class EventbattleStartRes
	{
		public int     res;
		public string  errmsg;
		public UnitBase[]     units;
		public TeamBattleEnemy[]     enemies;
		public int     quest_code;
		public int     last_activity;
	}

	/// <summary>
	/// Packet for starting an event battle; its flow is unchanged apart from the response and
	/// delegate types.
	/// </summary>
	public  class EventbattleStartPacket : JsonRpcPacket
	{
		private OnEventbattleStart onSuccess = null;
		public EventbattleStartPacket(string _url, bool _auth, bool _https, OnEventbattleStart _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<EventbattleStartRes> mdr = new JsonDecode<EventbattleStartRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				EventbattleStartRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Extends the capture-finish layout with keepwin_bonus_point.
	/// </summary>
	public class EventbattleFinishRes
	{
		public int     res;
		public string  errmsg;
		public User     user;
		public Reward[]     rewards;
		public UnitBase[]     units;
		public int     event_point;
		public int     get_event_point;
		public int     keepwin_bonus_point;
		public Reward[]     event_rewards;
		public int     exp;
		public int     last_activity;
	}

	/// <summary>
	/// Decodes EventbattleFinishRes; on a decode error, none of the reward data reaches
	/// OnEventbattleFinish.
	/// </summary>
	public  class EventbattleFinishPacket : JsonRpcPacket
	{
		private OnEventbattleFinish onSuccess = null;
		public EventbattleFinishPacket(string _url, bool _auth, bool _https, OnEventbattleFinish _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<EventbattleFinishRes> mdr = new JsonDecode<EventbattleFinishRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				EventbattleFinishRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Reset reply with a User and an Itemlist array, the same shape as ExchangeshopExchangeRes.
	/// </summary>
	public class EventbattleResetRes
	{
		public int     res;
		public string  errmsg;
		public User     user;
		public Itemlist[]     items;
		public int     last_activity;
	}

	/// <summary>
	/// Packet for the event battle reset request, typed to EventbattleResetRes.
	/// </summary>
	public  class EventbattleResetPacket : JsonRpcPacket
	{
		private OnEventbattleReset onSuccess = null;
		public EventbattleResetPacket(string _url, bool _auth, bool _https, OnEventbattleReset _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<EventbattleResetRes> mdr = new JsonDecode<EventbattleResetRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				EventbattleResetRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Expedition listing reply, with the same fields as ExpeditionStartRes.
	/// </summary>
	public class ExpeditionRes
	{
		public int     res;
		public string  errmsg;
		public Expedition[]     stages;
		public User     user;
		public int     last_activity;
	}

	/// <summary>
	/// Decodes ExpeditionRes and forwards it to OnExpedition.
	/// </summary>
	public  class ExpeditionPacket : JsonRpcPacket
	{
		private OnExpedition onSuccess = null;
		public ExpeditionPacket(string _url, bool _auth, bool _https, OnExpedition _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<ExpeditionRes> mdr = new JsonDecode<ExpeditionRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				ExpeditionRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Kept separate from ExpeditionRes only so that its packet and delegate types stay distinct.
	/// </summary>
	public class ExpeditionStartRes
	{
		public int     res;
		public string  errmsg;
		public Expedition[]     stages;
		public User     user;
		public int     last_activity;
	}

	/// <summary>
	/// Packet for starting an expedition, typed to ExpeditionStartRes.
	/// </summary>
	public  class ExpeditionStartPacket : JsonRpcPacket
	{
		private OnExpeditionStart onSuccess = null;
		public ExpeditionStartPacket(string _url, bool _auth, bool _https, OnExpeditionStart _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<ExpeditionStartRes> mdr = new JsonDecode<ExpeditionStartRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				ExpeditionStartRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// success is a bool separate from res, and reward is a single Rewardlist rather than an array.
	/// </summary>
	public class ExpeditionFinishRes
	{
		public int     res;
		public string  errmsg;
		public Expedition[]     stages;
		public Rewardlist     reward;
		/// <summary>
		/// The packet does not read this flag, so a decoded reply with success false still reaches
		/// OnExpeditionFinish.
		/// </summary>
		public bool     success;
		public User     user;
		public int     last_activity;
	}

	/// <summary>
	/// Decodes ExpeditionFinishRes. The error field reflects only decoding, not the success flag.
	/// </summary>
	public  class ExpeditionFinishPacket : JsonRpcPacket
	{
		private OnExpeditionFinish onSuccess = null;
		public ExpeditionFinishPacket(string _url, bool _auth, bool _https, OnExpeditionFinish _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<ExpeditionFinishRes> mdr = new JsonDecode<ExpeditionFinishRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				ExpeditionFinishRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// raid_stage_exist is declared as an int, not a bool, so the callback has to test it
	/// numerically.
	/// </summary>
	public class EventRes
	{
		public int     res;
		public string  errmsg;
		public int     event_point;
		public int     raid_stage_exist;
		public int     last_activity;
	}

	/// <summary>
	/// Packet for the event summary request, typed to EventRes.
	/// </summary>
	public  class EventPacket : JsonRpcPacket
	{
		private OnEvent onSuccess = null;
		public EventPacket(string _url, bool _auth, bool _https, OnEvent _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<EventRes> mdr = new JsonDecode<EventRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				EventRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Ranking reply split into two EventRanking arrays, upper_users and near_users, passed through
	/// as decoded.
	/// </summary>
	public class EventRankingRes
	{
		public int     res;
		public string  errmsg;
		public EventRanking[]     upper_users;
		public EventRanking[]     near_users;
		public int     last_activity;
	}

	/// <summary>
	/// Decodes EventRankingRes; the order of entries in either array is whatever the decoder
	/// produced.
	/// </summary>
	public  class EventRankingPacket : JsonRpcPacket
	{
		private OnEventRanking onSuccess = null;
		public EventRankingPacket(string _url, bool _auth, bool _https, OnEventRanking _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<EventRankingRes> mdr = new JsonDecode<EventRankingRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				EventRankingRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Reward list reply holding two EventRewardList arrays with matching point totals, plus
	/// reward_banner as a plain string.
	/// </summary>
	public class EventRewardlistRes
	{
		public int     res;
		public string  errmsg;
		public EventRewardList[]     all_list;
		public EventRewardList[]     private_list;
		public int     all_event_point;
		public int     private_event_point;
		public string  reward_banner;
		public int     last_activity;
	}

	/// <summary>
	/// Packet for the event reward list, typed to EventRewardlistRes.
	/// </summary>
	public  class EventRewardlistPacket : JsonRpcPacket
	{
		private OnEventRewardlist onSuccess = null;
		public EventRewardlistPacket(string _url, bool _auth, bool _https, OnEventRewardlist _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<EventRewardlistRes> mdr = new JsonDecode<EventRewardlistRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				EventRewardlistRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Exchange shop listing: an ExchangeShopList array alongside the status fields.
	/// </summary>
	public class ExchangeshopRes
	{
		public int     res;
		public string  errmsg;
		public ExchangeShopList[]     exchange_list;
		public int     last_activity;
	}

	/// <summary>
	/// Decodes ExchangeshopRes and forwards it to OnExchangeshop.
	/// </summary>
	public  class ExchangeshopPacket : JsonRpcPacket
	{
		private OnExchangeshop onSuccess = null;
		public ExchangeshopPacket(string _url, bool _auth, bool _https, OnExchangeshop _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<ExchangeshopRes> mdr = new JsonDecode<ExchangeshopRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				ExchangeshopRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Exchange result with the updated User and an Itemlist array.
	/// </summary>
	public class ExchangeshopExchangeRes
	{
		public int     res;
		public string  errmsg;
		public User     user;
		public Itemlist[]     items;
		public int     last_activity;
	}

	/// <summary>
	/// Packet for an exchange request. A decode error leaves lastActivity unchanged and skips
	/// OnExchangeshopExchange.
	/// </summary>
	public  class ExchangeshopExchangePacket : JsonRpcPacket
	{
		private OnExchangeshopExchange onSuccess = null;
		public ExchangeshopExchangePacket(string _url, bool _auth, bool _https, OnExchangeshopExchange _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<ExchangeshopExchangeRes> mdr = new JsonDecode<ExchangeshopExchangeRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				ExchangeshopExchangeRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Wraps a single Profile object rather than an array.
	/// </summary>
	public class ProfileRes
	{
		public int     res;
		public string  errmsg;
		public Profile     profile;
		public int     last_activity;
	}

	/// <summary>
	/// Decodes ProfileRes and forwards it to OnProfile.
	/// </summary>
	public  class ProfilePacket : JsonRpcPacket
	{
		private OnProfile onSuccess = null;
		public ProfilePacket(string _url, bool _auth, bool _https, OnProfile _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<ProfileRes> mdr = new JsonDecode<ProfileRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				ProfileRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Status-only reply, so the callback learns only that decoding succeeded.
	/// </summary>
	public class ProfileWordsRes
	{
		public int     res;
		public string  errmsg;
		public int     last_activity;
	}

	/// <summary>
	/// Packet for the profile words update, typed to ProfileWordsRes.
	/// </summary>
	public  class ProfileWordsPacket : JsonRpcPacket
	{
		private OnProfileWords onSuccess = null;
		public ProfileWordsPacket(string _url, bool _auth, bool _https, OnProfileWords _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<ProfileWordsRes> mdr = new JsonDecode<ProfileWordsRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				ProfileWordsRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Login reply; last_update_at is kept as a string, and login_bonus is a single LoginBonus
	/// object.
	/// </summary>
	public class LoginRes
	{
		public int     res;
		public string  errmsg;
		public LoginBonus     login_bonus;
		public string  last_update_at;
		public Itemlist[]     items;
		public int     last_activity;
	}

	/// <summary>
	/// Decodes LoginRes. lastActivity is set from the login reply before OnLogin runs.
	/// </summary>
	public  class LoginPacket : JsonRpcPacket
	{
		private OnLogin onSuccess = null;
		public LoginPacket(string _url, bool _auth, bool _https, OnLogin _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<LoginRes> mdr = new JsonDecode<LoginRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				LoginRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Unlike the surrounding response classes, it declares serial, receive and invite, and has no
	/// errmsg field.
	/// </summary>
	public class InviteRes
	{
		public int     res;
		public string  serial;
		public int     receive;
		public int     invite;
		public int     last_activity;
	}

	/// <summary>
	/// Packet for the invite request; its flow is the same even though InviteRes has a different
	/// status layout.
	/// </summary>
	public  class InvitePacket : JsonRpcPacket
	{
		private OnInvite onSuccess = null;
		public InvitePacket(string _url, bool _auth, bool _https, OnInvite _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<InviteRes> mdr = new JsonDecode<InviteRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				InviteRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Reply carrying a single InviteItem.
	/// </summary>
	public class InvitePostRes
	{
		public int     res;
		public string  errmsg;
		public InviteItem     invite_item;
		public int     last_activity;
	}

	/// <summary>
	/// Decodes InvitePostRes and forwards it to OnInvitePost.
	/// </summary>
	public  class InvitePostPacket : JsonRpcPacket
	{
		private OnInvitePost onSuccess = null;
		public InvitePostPacket(string _url, bool _auth, bool _https, OnInvitePost _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<InvitePostRes> mdr = new JsonDecode<InvitePostRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				InvitePostRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Notice board reply: a NoticeBoardMessage array, named message, plus respect_point.
	/// </summary>
	public class Notice_boardRes
	{
		public int     res;
		public string  errmsg;
		public NoticeBoardMessage[]     message;
		public int     respect_point;
		public int     last_activity;
	}

	/// <summary>
	/// Packet for the notice board request, typed to Notice_boardRes.
	/// </summary>
	public  class Notice_boardPacket : JsonRpcPacket
	{
		private OnNotice_board onSuccess = null;
		public Notice_boardPacket(string _url, bool _auth, bool _https, OnNotice_board _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<Notice_boardRes> mdr = new JsonDecode<Notice_boardRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				Notice_boardRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Billing catalogue reply holding a ProductList array.
	/// </summary>
	public class BillingRes
	{
		public int     res;
		public string  errmsg;
		public ProductList[]     product_list;
		public int     last_activity;
	}

	/// <summary>
	/// Decodes BillingRes and forwards it to OnBilling.
	/// </summary>
	public  class BillingPacket : JsonRpcPacket
	{
		private OnBilling onSuccess = null;
		public BillingPacket(string _url, bool _auth, bool _https, OnBilling _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<BillingRes> mdr = new JsonDecode<BillingRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				BillingRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Order reply with vel and free_vel as separate ints alongside the updated User.
	/// </summary>
	public class BillingOrderRes
	{
		public int     res;
		public string  errmsg;
		public int     vel;
		public int     free_vel;
		public User     user;
		public int     last_activity;
	}

	/// <summary>
	/// Packet for a billing order. The values in the reply reach OnBillingOrder only after a clean
	/// decode.
	/// </summary>
	public  class BillingOrderPacket : JsonRpcPacket
	{
		private OnBillingOrder onSuccess = null;
		public BillingOrderPacket(string _url, bool _auth, bool _https, OnBillingOrder _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<BillingOrderRes> mdr = new JsonDecode<BillingOrderRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				BillingOrderRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Top banner reply with a BannerList array and gacha_icon_url as a plain string.
	/// </summary>
	public class BannerTopRes
	{
		public int     res;
		public string  errmsg;
		public BannerList[]     banner_list;
		public string  gacha_icon_url;
		public int     last_activity;
	}

	/// <summary>
	/// Decodes BannerTopRes and forwards it to OnBannerTop.
	/// </summary>
	public  class BannerTopPacket : JsonRpcPacket
	{
		private OnBannerTop onSuccess = null;
		public BannerTopPacket(string _url, bool _auth, bool _https, OnBannerTop _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<BannerTopRes> mdr = new JsonDecode<BannerTopRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				BannerTopRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Reply holding a single free_vel value.
	/// </summary>
	public class CustomerReviewRes
	{
		public int     res;
		public string  errmsg;
		public int     free_vel;
		public int     last_activity;
	}

	/// <summary>
	/// Packet for the customer review request, typed to CustomerReviewRes.
	/// </summary>
	public  class CustomerReviewPacket : JsonRpcPacket
	{
		private OnCustomerReview onSuccess = null;
		public CustomerReviewPacket(string _url, bool _auth, bool _https, OnCustomerReview _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }

		public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<CustomerReviewRes> mdr = new JsonDecode<CustomerReviewRes>(json);
			while(mdr.Finished() == false) { yield return null; }
			error = mdr.GetError();
			if (error == null)
			{
				CustomerReviewRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if(onSuccess != null) onSuccess(res);
			}
		}
	}

	/// <summary>
	/// Same fields as CustomerReviewRes, kept separate so CustomerAcceptPacket can use its own
	/// delegate type.
	/// </summary>
	public class CustomerAcceptRes
	{
		public int     res;
		public string  errmsg;
		public int     free_vel;
		public int     last_activity;
	}

	public  partial class CustomerAcceptPacket : JsonRpcPacket
	{
		/// <summary>
		/// Declared as partial, like JsonRpc itself. The delegate defaults to null until the
		/// constructor stores the caller's OnCustomerAccept.
		/// </summary>
		private OnCustomerAccept onSuccess = null;
		/// <summary>
		/// Transport settings and the error callback go to the base, and the success delegate is
		/// stored, exactly as in the other packets.
		/// </summary>
		public CustomerAcceptPacket(string _url, bool _auth, bool _https, OnCustomerAccept _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError) 
		{ 	onSuccess = _onSuccess; }
	}
}
