/*
 * For each game endpoint named in the comment above it, defines a reply class with the fields the
 * server returns and a JsonRpcPacket subclass that decodes that reply and hands it on. Each packet
 * keeps its success callback from the constructor and passes everything else to the base class.
 * The base class sends the request, rejects replies whose errmsg starts with CODE:, and only then
 * runs the packet's OnSuccess. OnSuccess leaves lastActivity for ProcessResponse to copy to the
 * session on authenticated requests.
 */
using Ionic.Zlib;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class JsonRpc : MonoBehaviour
{
	// screen/start
	public partial class MasterStartupPacket : JsonRpcPacket
	{
		/// <summary>
		/// Same decode, record, hand-off sequence as every packet below: wait for the decoder, keep
		/// its error, and only on success record last_activity and pass the reply to onSuccess.
		/// </summary>
		public override IEnumerator OnSuccess(WWW www, object json)
		{
			// The json here already passed ProcessResponse's check for a CODE: errmsg, so this
			// decode only ever sees replies without that error.
			JsonDecode<MasterStartupRes> mdr = new JsonDecode<MasterStartupRes>(json);
			// Decoding runs over several frames, so the coroutine yields once per frame until the
			// decoder reports it has finished; reading the result earlier would see an incomplete
			// object.
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			// The error is stored before anything else so the caller can tell failure from success
			// even when no callback runs; on error, lastActivity keeps its previous value and
			// onSuccess is never called.
			this.error = mdr.GetError();
			if (this.error == null)
			{
				// GetResult is read only when error is null, so a failed decode never reaches the
				// result.
				MasterStartupRes res = mdr.GetResult();
				// lastActivity is taken from the decoded reply before the callback runs, so code
				// inside onSuccess already sees the server's latest activity time.
				this.lastActivity = res.last_activity;
				// A null callback is allowed: the reply is still decoded and lastActivity still
				// recorded, only the hand-off is skipped.
				if (this.onSuccess != null)
				{
					// The callback runs inside ProcessResponse's SafeEnumerator, so an exception
					// thrown here is logged and ends this coroutine without reaching the caller.
					this.onSuccess(res);
				}
			}
		}
	}


	// fusion/unitCheck
	public class Fusion_unitCheckRes
	{
		/// <summary>
		/// res and errmsg arrive in every reply type; this handler passes them through without
		/// inspecting them, so any check on res belongs to the callback.
		/// </summary>
		public int res;
		public string errmsg;
		/// <summary>
		/// unit is a single Unit object, unlike the unit arrays in the battle and collection
		/// replies.
		/// </summary>
		public Unit unit;
		/// <summary>
		/// Arrays arrive as decoded from the JSON and may be null when the server omits the key;
		/// callbacks should not assume an empty array.
		/// </summary>
		public long[] fusion_ids;
		public long[] equipment_ids;
		/// <summary>
		/// use_zec, no_match_flag and probability are ints that nothing here reads; only the
		/// callback gives them meaning.
		/// </summary>
		public int use_zec;
		public int no_match_flag;
		public int probability;
		public int coeficent_default_zec;
		/// <summary>
		/// Most of these fields recur in Fusion_unitStartRes, which has success instead of
		/// probability and adds equipments and item_list; the two are separate types, so a change
		/// to one does not reach the other.
		/// </summary>
		public int coeficent_setting_zec;
		/// <summary>
		/// last_activity is an int here and in every reply type; it is copied unchanged into
		/// lastActivity.
		/// </summary>
		public int last_activity;
	}
	/// <summary>
	/// The base class sends this request and runs OnSuccess only after the common fields decoded
	/// without error and without a CODE: errmsg.
	/// </summary>
	public class Fusion_unitCheckPacket : JsonRpcPacket
	{
		/// <summary>
		/// Held only to forward the decoded reply; set once by the constructor.
		/// </summary>
		OnFusion_unitCheck onSuccess = null;

		/// <summary>
		/// _url, _auth, _https and _onError go to the base packet; only the success callback is
		/// kept here.
		/// </summary>
		public Fusion_unitCheckPacket(string _url, bool _auth, bool _https, OnFusion_unitCheck _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			// The json object is handed to the decoder as received; this method does no parsing of
			// its own.
			JsonDecode<Fusion_unitCheckRes> mdr = new JsonDecode<Fusion_unitCheckRes>(json);
			// If the decoder never reports finished, this loop yields every frame indefinitely and
			// neither error nor the callback is ever set.
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			// A non-null error ends the coroutine here with no callback, so callers must handle
			// failure through the error callback given to the base constructor.
			this.error = mdr.GetError();
			if (this.error == null)
			{
				Fusion_unitCheckRes res = mdr.GetResult();
				// Every reply type carries last_activity, and every handler copies it in this same
				// position, before the callback.
				this.lastActivity = res.last_activity;
				// The callback is optional; passing null still decodes the reply and updates
				// lastActivity.
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// fusion/unitStart
	public class Fusion_unitStartRes
	{
		public int res;
		public string errmsg;
		public Unit unit;
		public long[] fusion_ids;
		public long[] equipment_ids;
		public int use_zec;
		public int no_match_flag;
		public int success;
		public int coeficent_default_zec;
		public int coeficent_setting_zec;
		/// <summary>
		/// equipments holds one Equipment object, and item_list holds an array of Itemlist.
		/// </summary>
		public Equipment equipments;
		public Itemlist[] item_list;
		public int last_activity;
	}
	/// <summary>
	/// This packet's OnSuccess differs from its neighbours only in the reply type it decodes and
	/// the callback it calls.
	/// </summary>
	public class Fusion_unitStartPacket : JsonRpcPacket
	{
		OnFusion_unitStart onSuccess = null;

		public Fusion_unitStartPacket(string _url, bool _auth, bool _https, OnFusion_unitStart _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			// success is not read here, so the callback gets the reply whatever that value is.
			JsonDecode<Fusion_unitStartRes> mdr = new JsonDecode<Fusion_unitStartRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				Fusion_unitStartRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// fusion/unitEvolution
	public class Fusion_unitEvolutionRes
	{
		public int res;
		public string errmsg;
		/// <summary>
		/// units is an EvolutionUnit array, a type no other reply here uses.
		/// </summary>
		public EvolutionUnit[] units;
		public int last_activity;
	}
	public class Fusion_unitEvolutionPacket : JsonRpcPacket
	{
		OnFusion_unitEvolution onSuccess = null;

		public Fusion_unitEvolutionPacket(string _url, bool _auth, bool _https, OnFusion_unitEvolution _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    /// <summary>
	    /// Once this coroutine ends without error, ProcessResponse copies lastActivity to the owner
	    /// for auth packets, so the next request carries this reply's value.
	    /// </summary>
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<Fusion_unitEvolutionRes> mdr = new JsonDecode<Fusion_unitEvolutionRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				Fusion_unitEvolutionRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// fusion/equipmentCheck
	public class Fusion_equipmentCheckRes
	{
		public int res;
		public string errmsg;
		/// <summary>
		/// Fusion_equipmentCheckRes and Fusion_equipmentStartRes have the same fields yet are
		/// separate types; in both, equipment is one Equipmenttem object.
		/// </summary>
		public Equipmenttem equipment;
		public long[] fusion_ids;
		public int use_zec;
		public int success;
		public int last_activity;
	}
	public class Fusion_equipmentCheckPacket : JsonRpcPacket
	{
		OnFusion_equipmentCheck onSuccess = null;

		public Fusion_equipmentCheckPacket(string _url, bool _auth, bool _https, OnFusion_equipmentCheck _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			// A decode error stored here makes ProcessResponse skip the LastActivity update,
			// leaving the owner's previous value for the next request.
			JsonDecode<Fusion_equipmentCheckRes> mdr = new JsonDecode<Fusion_equipmentCheckRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				Fusion_equipmentCheckRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// fusion/equipmentStart
	public class Fusion_equipmentStartRes
	{
		public int res;
		public string errmsg;
		public Equipmenttem equipment;
		public long[] fusion_ids;
		public int use_zec;
		/// <summary>
		/// success and use_zec reach the callback unread, as in the check reply.
		/// </summary>
		public int success;
		public int last_activity;
	}
	public class Fusion_equipmentStartPacket : JsonRpcPacket
	{
		OnFusion_equipmentStart onSuccess = null;

		public Fusion_equipmentStartPacket(string _url, bool _auth, bool _https, OnFusion_equipmentStart _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<Fusion_equipmentStartRes> mdr = new JsonDecode<Fusion_equipmentStartRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				Fusion_equipmentStartRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// collection/unit
	public class CollectionUnitRes
	{
		public int res;
		public string errmsg;
		/// <summary>
		/// units holds UnitCollection objects rather than the UnitBase arrays of the battle
		/// replies.
		/// </summary>
		public UnitCollection[] units;
		public int last_activity;
	}
	public class CollectionUnitPacket : JsonRpcPacket
	{
		OnCollectionUnit onSuccess = null;

		public CollectionUnitPacket(string _url, bool _auth, bool _https, OnCollectionUnit _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<CollectionUnitRes> mdr = new JsonDecode<CollectionUnitRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			// error is written on every run: a successful decode resets it to null, so a stale
			// error from an earlier attempt cannot survive.
			this.error = mdr.GetError();
			if (this.error == null)
			{
				CollectionUnitRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// bbs/
	public class BbsRes
	{
		public int res;
		public string errmsg;
		/// <summary>
		/// BbsRes and BbsWriteRes both carry one BbsData under bbs, so a write reply has the same
		/// shape as a read.
		/// </summary>
		public BbsData bbs;
		public int last_activity;
	}
	public class BbsPacket : JsonRpcPacket
	{
		OnBbs onSuccess = null;

		public BbsPacket(string _url, bool _auth, bool _https, OnBbs _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<BbsRes> mdr = new JsonDecode<BbsRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				BbsRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// bbs/write
	public class BbsWriteRes
	{
		public int res;
		public string errmsg;
		public BbsData bbs;
		public int last_activity;
	}
	public class BbsWritePacket : JsonRpcPacket
	{
		OnBbsWrite onSuccess = null;

		public BbsWritePacket(string _url, bool _auth, bool _https, OnBbsWrite _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			// The write reply is decoded and handed on just as the read reply is; nothing here
			// compares the two.
			JsonDecode<BbsWriteRes> mdr = new JsonDecode<BbsWriteRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				BbsWriteRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// friendbattle/entry
	public class FriendbattleEntryRes
	{
		public int res;
		public string errmsg;
		/// <summary>
		/// Only the common fields, so reaching the callback is the whole sign of success.
		/// </summary>
		public int last_activity;
	}
	public class FriendbattleEntryPacket : JsonRpcPacket
	{
		OnFriendbattleEntry onSuccess = null;

		public FriendbattleEntryPacket(string _url, bool _auth, bool _https, OnFriendbattleEntry _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<FriendbattleEntryRes> mdr = new JsonDecode<FriendbattleEntryRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				FriendbattleEntryRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// friendbattle/start
	public class FriendbattleStartRes
	{
		public int res;
		public string errmsg;
		/// <summary>
		/// FriendbattleStartRes and MatchingbattleStartRes share units, enemies and quest_code but
		/// are separate types.
		/// </summary>
		public UnitBase[] units;
		public TeamBattleEnemy[] enemies;
		public int quest_code;
		public int last_activity;
	}
	public class FriendbattleStartPacket : JsonRpcPacket
	{
		OnFriendbattleStart onSuccess = null;

		public FriendbattleStartPacket(string _url, bool _auth, bool _https, OnFriendbattleStart _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			// quest_code and the unit and enemy arrays are passed on as decoded; nothing here
			// checks that the arrays are non-null.
			JsonDecode<FriendbattleStartRes> mdr = new JsonDecode<FriendbattleStartRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				FriendbattleStartRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// friendbattle/finish
	public class FriendbattleFinishRes
	{
		public int res;
		public string errmsg;
		/// <summary>
		/// Same fields as MatchingbattleFinishRes: user, rewards, units and exp beside the common
		/// three.
		/// </summary>
		public User user;
		public Reward[] rewards;
		public UnitBase[] units;
		public int exp;
		public int last_activity;
	}
	public class FriendbattleFinishPacket : JsonRpcPacket
	{
		OnFriendbattleFinish onSuccess = null;

		public FriendbattleFinishPacket(string _url, bool _auth, bool _https, OnFriendbattleFinish _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			// The callback is invoked synchronously within this coroutine, and ProcessResponse
			// waits for it before touching LastActivity.
			JsonDecode<FriendbattleFinishRes> mdr = new JsonDecode<FriendbattleFinishRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				FriendbattleFinishRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// matchingbattle
	public class MatchingbattleRes
	{
		public int res;
		public string errmsg;
		public MatchingBattleList[] matching_list;
		/// <summary>
		/// end_at is kept as the string the server sent; no parsing happens in this handler.
		/// </summary>
		public string end_at;
		public BattleStatus daily_status;
		/// <summary>
		/// daily_status and weekly_status are two separate BattleStatus objects decoded from the
		/// same reply.
		/// </summary>
		public BattleStatus weekly_status;
		public int last_activity;
	}
	public class MatchingbattlePacket : JsonRpcPacket
	{
		OnMatchingbattle onSuccess = null;

		public MatchingbattlePacket(string _url, bool _auth, bool _https, OnMatchingbattle _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			// The base class checks only errmsg for CODE:, so a reply with a nonzero res still
			// arrives in this callback.
			JsonDecode<MatchingbattleRes> mdr = new JsonDecode<MatchingbattleRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				MatchingbattleRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// matchingbattle/start
	public class MatchingbattleStartRes
	{
		public int res;
		public string errmsg;
		public UnitBase[] units;
		public TeamBattleEnemy[] enemies;
		public int quest_code;
		public int last_activity;
	}
	/// <summary>
	/// Mirrors FriendbattleStartPacket except for its callback type and reply type.
	/// </summary>
	public class MatchingbattleStartPacket : JsonRpcPacket
	{
		OnMatchingbattleStart onSuccess = null;

		public MatchingbattleStartPacket(string _url, bool _auth, bool _https, OnMatchingbattleStart _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<MatchingbattleStartRes> mdr = new JsonDecode<MatchingbattleStartRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				MatchingbattleStartRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// matchingbattle/finish
	public class MatchingbattleFinishRes
	{
		public int res;
		public string errmsg;
		public User user;
		public Reward[] rewards;
		public UnitBase[] units;
		public int exp;
		public int last_activity;
	}
	public class MatchingbattleFinishPacket : JsonRpcPacket
	{
		OnMatchingbattleFinish onSuccess = null;

		public MatchingbattleFinishPacket(string _url, bool _auth, bool _https, OnMatchingbattleFinish _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			// Handling is identical to FriendbattleFinishPacket; only the decoded type and the
			// callback type differ.
			JsonDecode<MatchingbattleFinishRes> mdr = new JsonDecode<MatchingbattleFinishRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				MatchingbattleFinishRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// matchingbattle/debug/
	public class MatchingbattleDebugRes
	{
		/// <summary>
		/// Only the common fields, as in FriendbattleEntryRes.
		/// </summary>
		public int res;
		public string errmsg;
		public int last_activity;
	}
	public class MatchingbattleDebugPacket : JsonRpcPacket
	{
		OnMatchingbattleDebug onSuccess = null;

		public MatchingbattleDebugPacket(string _url, bool _auth, bool _https, OnMatchingbattleDebug _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<MatchingbattleDebugRes> mdr = new JsonDecode<MatchingbattleDebugRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				MatchingbattleDebugRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// matchingbattle/reset/
	public class MatchingbattleResetRes
	{
		public int res;
		public string errmsg;
		public User user;
		/// <summary>
		/// items is an Itemlist array next to user; RaidTimecrunchRes carries the same fields.
		/// </summary>
		public Itemlist[] items;
		public int last_activity;
	}
	public class MatchingbattleResetPacket : JsonRpcPacket
	{
		OnMatchingbattleReset onSuccess = null;

		public MatchingbattleResetPacket(string _url, bool _auth, bool _https, OnMatchingbattleReset _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<MatchingbattleResetRes> mdr = new JsonDecode<MatchingbattleResetRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				MatchingbattleResetRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// mission
	public class MissionRes
	{
		public int res;
		public string errmsg;
		/// <summary>
		/// mission is a MissionList array; MissionClearRes repeats it and adds one Rewardlist under
		/// reward.
		/// </summary>
		public MissionList[] mission;
		public int last_activity;
	}
	public class MissionPacket : JsonRpcPacket
	{
		OnMission onSuccess = null;

		public MissionPacket(string _url, bool _auth, bool _https, OnMission _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			// The mission list reaches the callback as one array, neither filtered nor sorted
			// here.
			JsonDecode<MissionRes> mdr = new JsonDecode<MissionRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				MissionRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// mission/clear/
	public class MissionClearRes
	{
		public int res;
		public string errmsg;
		public MissionList[] mission;
		public Rewardlist reward;
		public int last_activity;
	}
	public class MissionClearPacket : JsonRpcPacket
	{
		OnMissionClear onSuccess = null;

		public MissionClearPacket(string _url, bool _auth, bool _https, OnMissionClear _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			// The reward and the mission list are decoded together, so the callback sees both from
			// the same reply.
			JsonDecode<MissionClearRes> mdr = new JsonDecode<MissionClearRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				MissionClearRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// tutorial
	public class TutorialRes
	{
		public int res;
		public string errmsg;
		/// <summary>
		/// TutorialRes and TutorialClearRes share the single int progress; SerialRes also carries
		/// progress, alongside serial_items.
		/// </summary>
		public int progress;
		public int last_activity;
	}
	public class TutorialPacket : JsonRpcPacket
	{
		OnTutorial onSuccess = null;

		public TutorialPacket(string _url, bool _auth, bool _https, OnTutorial _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			// progress reaches the callback exactly as decoded; nothing here compares it with an
			// earlier value.
			JsonDecode<TutorialRes> mdr = new JsonDecode<TutorialRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				TutorialRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// tutorial/clear/
	public class TutorialClearRes
	{
		public int res;
		public string errmsg;
		public int progress;
		public int last_activity;
	}
	public class TutorialClearPacket : JsonRpcPacket
	{
		OnTutorialClear onSuccess = null;

		public TutorialClearPacket(string _url, bool _auth, bool _https, OnTutorialClear _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<TutorialClearRes> mdr = new JsonDecode<TutorialClearRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				TutorialClearRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// serial/
	public class SerialRes
	{
		public int res;
		public string errmsg;
		public int progress;
		/// <summary>
		/// serial_items is a SerialItem array handed on as decoded.
		/// </summary>
		public SerialItem[] serial_items;
		public int last_activity;
	}
	public class SerialPacket : JsonRpcPacket
	{
		OnSerial onSuccess = null;

		public SerialPacket(string _url, bool _auth, bool _https, OnSerial _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			// The whole SerialRes is decoded before the callback, so serial_items is complete by
			// the time the callback reads it.
			JsonDecode<SerialRes> mdr = new JsonDecode<SerialRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				SerialRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// raid/
	public class RaidRes
	{
		public int res;
		public string errmsg;
		/// <summary>
		/// raid_stages is an array here, while RaidStartRes carries a single RaidStage under
		/// raid_stage.
		/// </summary>
		public RaidStage[] raid_stages;
		public int last_activity;
	}
	public class RaidPacket : JsonRpcPacket
	{
		OnRaid onSuccess = null;

		public RaidPacket(string _url, bool _auth, bool _https, OnRaid _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			// When onSuccess is null, raid_stages is decoded and then dropped, with only
			// lastActivity kept.
			JsonDecode<RaidRes> mdr = new JsonDecode<RaidRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				RaidRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// raid/status/
	public class RaidStatusRes
	{
		public int res;
		public string errmsg;
		/// <summary>
		/// valid and raid_stage_exist are ints passed through unread, and their meaning is left to
		/// the callback.
		/// </summary>
		public int valid;
		public int raid_stage_exist;
		public int last_activity;
	}
	public class RaidStatusPacket : JsonRpcPacket
	{
		OnRaidStatus onSuccess = null;

		public RaidStatusPacket(string _url, bool _auth, bool _https, OnRaidStatus _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<RaidStatusRes> mdr = new JsonDecode<RaidStatusRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				RaidStatusRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// raid/start/
	public class RaidStartRes
	{
		public int res;
		public string errmsg;
		/// <summary>
		/// The widest reply in this file: units, friends, treasures, help users and the party skill
		/// arrive with active_point, item_damage and quest_code, all passed through unread.
		/// </summary>
		public UnitBase[] units;
		public Friend[] friends;
		public Treasure[] treasures;
		public int active_point;
		public RaidStage raid_stage;
		/// <summary>
		/// help_users is a RaidHelpUser array here but a RaidHelpUserSimple array in RaidRewardRes.
		/// </summary>
		public RaidHelpUser[] help_users;
		public int item_damage;
		public PartySkill party_skill;
		public int quest_code;
		public int last_activity;
	}
	public class RaidStartPacket : JsonRpcPacket
	{
		OnRaidStart onSuccess = null;

		public RaidStartPacket(string _url, bool _auth, bool _https, OnRaidStart _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			// A reply with this many nested arrays may take the decoder several frames, and the
			// wait loop yields each of them back to the engine.
			JsonDecode<RaidStartRes> mdr = new JsonDecode<RaidStartRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				RaidStartRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// raid/finish/
	public class RaidFinishRes
	{
		public int res;
		public string errmsg;
		public User user;
		public UnitBase[] units;
		public Reward[] rewards;
		public int exp;
		/// <summary>
		/// Adds gold and two respect point values to the user, units, rewards and exp seen in the
		/// battle finish replies.
		/// </summary>
		public int gold;
		public int my_respect_point;
		public int friend_respect_point;
		public int last_activity;
	}
	public class RaidFinishPacket : JsonRpcPacket
	{
		OnRaidFinish onSuccess = null;

		public RaidFinishPacket(string _url, bool _auth, bool _https, OnRaidFinish _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			// The lastActivity from a finish reply is what the next request sends, once
			// ProcessResponse has copied it for auth packets.
			JsonDecode<RaidFinishRes> mdr = new JsonDecode<RaidFinishRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				RaidFinishRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// raid/reward/
	public class RaidRewardRes
	{
		public int res;
		public string errmsg;
		public int event_point;
		/// <summary>
		/// stage_rewards and event_rewards are two separate Reward arrays, and the four point ints
		/// beside them are not combined here.
		/// </summary>
		public Reward[] stage_rewards;
		public Reward[] event_rewards;
		public int get_event_point;
		public int found_bonus_point;
		public int mvp_bonus_point;
		public RaidHelpUserSimple[] help_users;
		public int last_activity;
	}
	public class RaidRewardPacket : JsonRpcPacket
	{
		OnRaidReward onSuccess = null;

		public RaidRewardPacket(string _url, bool _auth, bool _https, OnRaidReward _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			JsonDecode<RaidRewardRes> mdr = new JsonDecode<RaidRewardRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				RaidRewardRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}


	// raid/request/
	public class RaidRequestRes
	{
		public int res;
		public string errmsg;
		/// <summary>
		/// request_num is a plain int handed to the callback unread.
		/// </summary>
		public int request_num;
		public int last_activity;
	}
	public class RaidRequestPacket : JsonRpcPacket
	{
		OnRaidRequest onSuccess = null;

		public RaidRequestPacket(string _url, bool _auth, bool _https, OnRaidRequest _onSuccess, OnErrorCallback _onError) : base(_url, _auth, _https, _onError)
		{
			this.onSuccess = _onSuccess;
		}
	    public override IEnumerator OnSuccess(WWW www, object json)
		{
			// Like every handler here, this one ignores the www argument and works only from json.
			JsonDecode<RaidRequestRes> mdr = new JsonDecode<RaidRequestRes>(json);
			while (mdr.Finished() == false)
			{
				yield return null;
			}

			this.error = mdr.GetError();
			if (this.error == null)
			{
				RaidRequestRes res = mdr.GetResult();
				this.lastActivity = res.last_activity;
				if (this.onSuccess != null)
				{
					this.onSuccess(res);
				}
			}
    	}
	}

	// raid/timecrunch/
	public class RaidTimecrunchRes
	{
		/// <summary>
		/// Same fields as MatchingbattleResetRes: user, an Itemlist array under items, and the
		/// common three.
		/// </summary>
		public int res;
		public string errmsg;
		public User user;
		public Itemlist[] items;
		public int last_activity;
	}
}
