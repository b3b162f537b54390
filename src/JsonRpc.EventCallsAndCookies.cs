/*
 * Builds and queues the client's JSON-RPC requests for events, expeditions, the exchange shop,
 * profiles, login, invites, billing, continues, renaming and autowork, and holds the shared
 * machinery those requests use. Each request method appends its route to DomainName, creates a
 * typed packet, writes named parameters between BeginParams and EndParams, passes the packet to
 * MessageQueueing and returns it to the caller. Awake keeps a single instance alive across scenes
 * and starts a coroutine that registers the LitJson type converters. The cookie store m_Cookies is
 * keyed by domain plus path. UpdateCookieStore(WWW) fills it from each response's SET-COOKIE
 * header, and SetDefaultHeader reads matching records back into the next packet's Cookie header
 * along with fixed version headers.
 */
using System;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;
using Ionic.Zip;

/// <summary>
/// JSON-RPC 2.0クラス
/// </summary>
public partial class JsonRpc : MonoBehaviour
{
	/// <summary>
	/// イベント戦終了
	/// </summary>
	public JsonRpcPacket EventbattleFinish (int cleared, int[] enemy_ids, ParticipationUnit[] units, int quest_code, int continue_count, string option, OnEventbattleFinish onSuccess, OnErrorCallback onError)
	{
		// The route is concatenated straight onto DomainName, so DomainName must already end with
		// whatever separator the routes expect; if DomainName is null, C# concatenation yields
		// just the route.
		string url = DomainName + "eventbattle/finish";
		// Every request in this file passes the same two flags, true then false; only the packet
		// type and callback type change per route.
		var packet = new EventbattleFinishPacket (url, true, false, onSuccess, onError);

		// BeginParams and EndParams must bracket every property write; the writes between them
		// become the members of the request's params object.
		packet.BeginParams ();
		packet.writer.WritePropertyName ("cleared");
		packet.writer.Write (cleared);
		// A null enemy_ids omits the key entirely, while an empty array still sends "enemy_ids" as
		// an empty JSON array.
		if (enemy_ids != null) {
			packet.writer.WritePropertyName ("enemy_ids");
			packet.writer.WriteArrayStart ();
			for(int i=0; i<enemy_ids.Length; i++) {
				packet.writer.Write (enemy_ids[i]);
			}
			packet.writer.WriteArrayEnd ();
		}
		if (units != null) {
			packet.writer.WritePropertyName ("units");
			packet.writer.WriteArrayStart ();
			for(int i=0; i<units.Length; i++) {
				// Each unit writes itself into the shared writer; a null slot is written as JSON
				// null so positions in the sent array match the caller's array.
				if (units [i] != null) {
					units [i].WriteObject (packet.writer);
				} else {
					packet.writer.Write (null);
				}
			}
			packet.writer.WriteArrayEnd ();
		}
		packet.writer.WritePropertyName ("quest_code");
		packet.writer.Write (quest_code);
		packet.writer.WritePropertyName ("continue_count");
		packet.writer.Write (continue_count);
		packet.writer.WritePropertyName ("option");
		packet.writer.Write (option);
		packet.EndParams ();

		// The packet is queued here, not sent; the returned packet is the caller's handle to the
		// pending request.
		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// イベント戦リセット
	/// </summary>
	public JsonRpcPacket EventbattleReset (int event_id, CurrencyType use, OnEventbattleReset onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "eventbattle/reset";
		var packet = new EventbattleResetPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("event_id");
		packet.writer.Write (event_id);
		packet.writer.WritePropertyName ("use");
		// The currency enum is written through EnumExtentions.WriteObject instead of a plain
		// Write, so its wire form is whatever that helper emits.
		EnumExtentions.WriteObject (use, packet.writer);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// 遠征情報取得
	/// </summary>
	public JsonRpcPacket Expedition (OnExpedition onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "expedition";
		var packet = new ExpeditionPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		// Routes without arguments still send a placeholder member "_" with value 0, so their
		// params object is never empty.
		packet.writer.WritePropertyName ("_");
		packet.writer.Write (0);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// 遠征開始
	/// </summary>
	public JsonRpcPacket ExpeditionStart (long expedition_id, long[] unit_ids, OnExpeditionStart onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "expedition/start";
		var packet = new ExpeditionStartPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("expedition_id");
		packet.writer.Write (expedition_id);
		// As in EventbattleFinish, a null unit_ids drops the key and leaves only expedition_id in
		// params.
		if (unit_ids != null) {
			packet.writer.WritePropertyName ("unit_ids");
			packet.writer.WriteArrayStart ();
			for(int i=0; i<unit_ids.Length; i++) {
				packet.writer.Write (unit_ids[i]);
			}
			packet.writer.WriteArrayEnd ();
		}
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// 遠征終了
	/// </summary>
	public JsonRpcPacket ExpeditionFinish (long expedition_id, long[] unit_ids, string option, OnExpeditionFinish onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "expedition/finish";
		var packet = new ExpeditionFinishPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("expedition_id");
		packet.writer.Write (expedition_id);
		// Same id handling as ExpeditionStart; finish additionally sends option after the ids.
		if (unit_ids != null) {
			packet.writer.WritePropertyName ("unit_ids");
			packet.writer.WriteArrayStart ();
			for(int i=0; i<unit_ids.Length; i++) {
				packet.writer.Write (unit_ids[i]);
			}
			packet.writer.WriteArrayEnd ();
		}
		packet.writer.WritePropertyName ("option");
		packet.writer.Write (option);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// イベント情報
	/// </summary>
	public JsonRpcPacket Event (int event_id, OnEvent onSuccess, OnErrorCallback onError)
	{
		// Event, EventRanking and EventRewardlist each send only event_id and differ solely in
		// route and packet type.
		string url = DomainName + "event";
		var packet = new EventPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("event_id");
		packet.writer.Write (event_id);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// イベントランキング情報
	/// </summary>
	public JsonRpcPacket EventRanking (int event_id, OnEventRanking onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "event/ranking";
		var packet = new EventRankingPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("event_id");
		packet.writer.Write (event_id);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// イベント報酬一覧取得
	/// </summary>
	public JsonRpcPacket EventRewardlist (int event_id, OnEventRewardlist onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "event/rewardlist";
		var packet = new EventRewardlistPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("event_id");
		packet.writer.Write (event_id);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// 交換所一覧取得
	/// </summary>
	public JsonRpcPacket Exchangeshop (OnExchangeshop onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "exchangeshop";
		var packet = new ExchangeshopPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("_");
		packet.writer.Write (0);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// 交換所交換
	/// </summary>
	public JsonRpcPacket ExchangeshopExchange (int list_id, int amount, OnExchangeshopExchange onSuccess, OnErrorCallback onError)
	{
		// list_id and amount are sent as given; no range check happens here, so an amount of 0 or
		// below reaches the server unchanged.
		string url = DomainName + "exchangeshop/exchange";
		var packet = new ExchangeshopExchangePacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("list_id");
		packet.writer.Write (list_id);
		packet.writer.WritePropertyName ("amount");
		packet.writer.Write (amount);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// プロフィール情報
	/// </summary>
	public JsonRpcPacket Profile (long target_user_id, OnProfile onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "profile";
		var packet = new ProfilePacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("target_user_id");
		// target_user_id is a long and is written as a 64-bit number.
		packet.writer.Write (target_user_id);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// ひとこと設定
	/// </summary>
	public JsonRpcPacket ProfileWords (ProfileWordsType type, string words, OnProfileWords onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "profile/words";
		var packet = new ProfileWordsPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("type");
		// Like the currency in EventbattleReset, the words type is serialized through
		// EnumExtentions.WriteObject.
		EnumExtentions.WriteObject (type, packet.writer);
		packet.writer.WritePropertyName ("words");
		packet.writer.Write (words);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// ログインAPI
	/// </summary>
	public JsonRpcPacket Login (OnLogin onSuccess, OnErrorCallback onError)
	{
		// Login sends only the placeholder member.
		string url = DomainName + "login";
		var packet = new LoginPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("_");
		packet.writer.Write (0);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// Invite sends only the placeholder; InvitePost below is the route that carries a serial.
	/// </summary>
	public JsonRpcPacket Invite (OnInvite onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "invite";
		var packet = new InvitePacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName("_");
		packet.writer.Write(0);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}
	/// <summary>
	/// フレンド紹介
	/// </summary>
	public JsonRpcPacket InvitePost (string serial, OnInvitePost onSuccess, OnErrorCallback onError)
	{
		// serial is written as given, with no trimming or validation here.
		string url = DomainName + "invite/post";
		var packet = new InvitePostPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("serial");
		packet.writer.Write (serial);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}


	/// <summary>
	/// お知らせボード取得
	/// </summary>
	public JsonRpcPacket Notice_board (OnNotice_board onSuccess, OnErrorCallback onError)
	{
		// Notice board fetch sends only the placeholder member.
		string url = DomainName + "notice_board";
		var packet = new Notice_boardPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("_");
		packet.writer.Write (0);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// 課金API
	/// </summary>
	public JsonRpcPacket Billing (OnBilling onSuccess, OnErrorCallback onError)
	{
		// Billing fetch sends only the placeholder member; BillingOrder below carries the purchase
		// data.
		string url = DomainName + "billing";
		var packet = new BillingPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("_");
		packet.writer.Write (0);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// 課金の購買
	/// </summary>
	public JsonRpcPacket BillingOrder (string melratorUid, string melratorToken, string melratorAppId, string paymentId, string itemCode, OnBillingOrder onSuccess, OnErrorCallback onError)
	{
		// The five billing strings are written in this order, each under its own name, and none is
		// checked for null or empty here.
		string url = DomainName + "billing/order";
		var packet = new BillingOrderPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("melratorUid");
		packet.writer.Write (melratorUid);
		packet.writer.WritePropertyName ("melratorToken");
		packet.writer.Write (melratorToken);
		packet.writer.WritePropertyName ("melratorAppId");
		packet.writer.Write (melratorAppId);
		packet.writer.WritePropertyName ("paymentId");
		packet.writer.Write (paymentId);
		packet.writer.WritePropertyName ("itemCode");
		packet.writer.Write (itemCode);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// バナー情報
	/// </summary>
	public JsonRpcPacket BannerTop (OnBannerTop onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "banner/top";
		var packet = new BannerTopPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("_");
		packet.writer.Write (0);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// 星取引レビュー
	/// </summary>
	public JsonRpcPacket CustomerReview (int star, OnCustomerReview onSuccess, OnErrorCallback onError)
	{
		// star is sent as given; no bounds are enforced on this side.
		string url = DomainName + "customer/review";
		var packet = new CustomerReviewPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("star");
		packet.writer.Write (star);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// アプリ審査依頼
	/// </summary>
	public JsonRpcPacket CustomerAccept (OnCustomerAccept onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "customer/accept";
		var packet = new CustomerAcceptPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("_");
		packet.writer.Write (0);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// セーブステート通報
	/// </summary>
	public JsonRpcPacket SavestateActivate (int mst_stage_id, int quest_code, string save_hash, OnSavestateActivate onSuccess, OnErrorCallback onError)
	{
		// SavestateActivate and ContinueExecute send the same stage, quest and save_hash trio;
		// ContinueExecute puts use_vel before it.
		string url = DomainName + "savestate/activate";
		var packet = new SavestateActivatePacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("mst_stage_id");
		packet.writer.Write (mst_stage_id);
		packet.writer.WritePropertyName ("quest_code");
		packet.writer.Write (quest_code);
		packet.writer.WritePropertyName ("save_hash");
		packet.writer.Write (save_hash);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// コンティニュー確認情報最新化（画面のみ）
	/// </summary>
	public JsonRpcPacket Continue (OnContinue onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "continue";
		var packet = new ContinuePacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("_");
		packet.writer.Write (0);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// コンティニュー確定コマンド
	/// </summary>
	public JsonRpcPacket ContinueExecute (int use_vel, int mst_stage_id, int quest_code, string save_hash, OnContinueExecute onSuccess, OnErrorCallback onError)
	{
		// use_vel is written first, then the same three fields SavestateActivate sends.
		string url = DomainName + "continue/execute";
		var packet = new ContinueExecutePacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("use_vel");
		packet.writer.Write (use_vel);
		packet.writer.WritePropertyName ("mst_stage_id");
		packet.writer.Write (mst_stage_id);
		packet.writer.WritePropertyName ("quest_code");
		packet.writer.Write (quest_code);
		packet.writer.WritePropertyName ("save_hash");
		packet.writer.Write (save_hash);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// ユーザー名変更確認情報最新化（画面のみ）
	/// </summary>
	public JsonRpcPacket Changename (OnChangename onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "changename";
		var packet = new ChangenamePacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("_");
		packet.writer.Write (0);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// username変更
	/// </summary>
	public JsonRpcPacket ChangenameExecute (int use_vel, string username, OnChangenameExecute onSuccess, OnErrorCallback onError)
	{
		// use_vel precedes username, mirroring ContinueExecute.
		string url = DomainName + "changename/execute";
		var packet = new ChangenameExecutePacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("use_vel");
		packet.writer.Write (use_vel);
		packet.writer.WritePropertyName ("username");
		packet.writer.Write (username);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// オートワーク報酬情報API
	/// </summary>
	public JsonRpcPacket AutoworkCheck_reward (OnAutoworkCheck_reward onSuccess, OnErrorCallback onError)
	{
		// The autowork routes that take no arguments all send the placeholder member.
		string url = DomainName + "autowork/check_reward";
		var packet = new AutoworkCheck_rewardPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("_");
		packet.writer.Write (0);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// 静置ユニットリスト取得
	/// </summary>
	public JsonRpcPacket AutoworkGet_worker (OnAutoworkGet_worker onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "autowork/get_worker";
		var packet = new AutoworkGet_workerPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("_");
		packet.writer.Write (0);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// 静置ユニット設定
	/// </summary>
	public JsonRpcPacket AutoworkSet_worker (long[] workerunits, OnAutoworkSet_worker onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "autowork/set_worker";
		var packet = new AutoworkSet_workerPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		// With workerunits null, this route writes nothing between BeginParams and EndParams,
		// because it has no placeholder member.
		if (workerunits != null) {
			packet.writer.WritePropertyName ("workerunits");
			packet.writer.WriteArrayStart ();
			for(int i=0; i<workerunits.Length; i++) {
				packet.writer.Write (workerunits[i]);
			}
			packet.writer.WriteArrayEnd ();
		}
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// 遠征中断
	/// </summary>
	public JsonRpcPacket AutoworkCancel_expedition (OnAutoworkCancel_expedition onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "autowork/cancel_expedition";
		var packet = new AutoworkCancel_expeditionPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("_");
		packet.writer.Write (0);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// オートワーク報酬取得
	/// </summary>
	public JsonRpcPacket AutoworkGet_reward (OnAutoworkGet_reward onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "autowork/get_reward";
		var packet = new AutoworkGet_rewardPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("_");
		packet.writer.Write (0);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// オートワーク報酬取得数（最大）
	/// </summary>
	public JsonRpcPacket AutoworkGet_max_reward_num (OnAutoworkGet_max_reward_num onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "autowork/get_max_reward_num";
		var packet = new AutoworkGet_max_reward_numPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("_");
		packet.writer.Write (0);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// オートワーク報酬取得数
	/// </summary>
	public JsonRpcPacket AutoworkGet_reward_num (OnAutoworkGet_reward_num onSuccess, OnErrorCallback onError)
	{
		string url = DomainName + "autowork/get_reward_num";
		var packet = new AutoworkGet_reward_numPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("_");
		packet.writer.Write (0);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// オートワーク開始チェック（遠征終了）
	/// </summary>
	public JsonRpcPacket AutoworkIs_autowork_valid (OnAutoworkIs_autowork_valid onSuccess, OnErrorCallback onError)
	{
		// The route is spelled is_autoWork_valid, with a capital W, and is sent exactly as
		// written.
		string url = DomainName + "autowork/is_autoWork_valid";
		var packet = new AutoworkIs_autowork_validPacket (url, true, false, onSuccess, onError);

		packet.BeginParams ();
		packet.writer.WritePropertyName ("_");
		packet.writer.Write (0);
		packet.EndParams ();

		MessageQueueing (packet);

		return packet;
	}

	/// <summary>
	/// インスタンスを取得する
	/// </summary>
	public static JsonRpc instance { get; private set; }

	///Json json形式にして、int と long　の変更をする
	private static ExporterFunc<float> floatExporter;
	/// <summary>
	/// The converters are kept in static fields, so the null checks in InitJson reuse the same
	/// delegate instances whenever registration runs.
	/// </summary>
	private static ImporterFunc<double, float> doubleToFloat;
	private static ImporterFunc<double, string> doubleToString;
	private static ImporterFunc<int, long> intToLong;
	private static ImporterFunc<int, bool> intToBool;
	private static ImporterFunc<int, string> intToString;
	private static ImporterFunc<string, int> stringToInt;

	/// <summary>
	/// Registers LitJson conversions: floats export as doubles, and parsed JSON numbers or strings
	/// convert to the declared field types during import.
	/// </summary>
	public static void InitJson()
	{
		// The initJsion flag makes every call after the first skip registration entirely.
		if (!initJsion) {
			initJsion = true;
			if (floatExporter == null)
				floatExporter = (obj, writer) => { writer.Write(Convert.ToDouble(obj)); };
			JsonMapper.RegisterExporter<float>(floatExporter);
			if (doubleToFloat == null)
				doubleToFloat = input => Convert.ToSingle(input);
			JsonMapper.RegisterImporter<double, float>(doubleToFloat);
			if (doubleToString == null)
				doubleToString = input => Convert.ToString(input);
			JsonMapper.RegisterImporter<double, string>(doubleToString);
			if (intToLong == null)
				intToLong = input => Convert.ToInt64(input);
			JsonMapper.RegisterImporter<int, long>(intToLong);
			// Convert.ToBoolean on an int maps 0 to false and any other value, such as 2 or -1, to
			// true.
			if (intToBool == null)
				intToBool = input => Convert.ToBoolean(input);
			JsonMapper.RegisterImporter<int, bool>(intToBool);
			if (intToString == null)
				intToString = input => Convert.ToString(input);
			JsonMapper.RegisterImporter<int, string>(intToString);
			if (stringToInt == null)
				stringToInt = input => Convert.ToInt32(input);
			JsonMapper.RegisterImporter<string, int>(stringToInt);

		}
	}

	IEnumerator DoInitJson()
	{
		// Registration runs synchronously before the first yield, so it is done within the same
		// Awake call.
		InitJson();

		yield return 0;
		// Tracing the search: 102 is even and rejected; 103 passes the checks for 2 and 3, then
		// divisors 3, 5, 7 and 9 (9*9=81) fail to divide it and 11*11 exceeds 103, so the loop
		// stops at 103. E becomes 103 when Application.genuine is true, or 104 when it is false.
		int r = 102;
		while (r < 500) {
			if (IsPrime(r))
			{
				E = r + Convert.ToInt32(!Application.genuine);
				break;
			}
			r++;
		}
	}

	/// <summary>
	/// Trial division: rejects multiples of 2 and 3 other than themselves, then tries odd divisors
	/// from 3 while the divisor squared is at most r. For example, 121 passes the first two checks
	/// but 121 % 11 == 0 returns false.
	/// </summary>
	static bool IsPrime(int r)
	{
		if (r % 2 == 0 && r != 2)
		{
			return false;
		}
		if (r % 3 == 0 && r != 3)
		{
			return false;
		}
		int a = 3;
		while (a * a <= r)
		{
			if (r % a == 0)
			{
				return false;
			}
			a += 2;
		}
		return true;
	}


	/// <summary>
	/// Singleton setup: the first JsonRpc to wake becomes instance and survives scene loads.
	/// </summary>
	void Awake ()
	{
		if (instance == null) {
			// Time scale is reset to normal speed only when the first instance is created.
			Time.timeScale = 1.0f;
			instance = this;
			/// マネージャを生成しっぱなしにする
			DontDestroyOnLoad (gameObject);
			StartCoroutine(DoInitJson());
		} else {
			// A later copy destroys its whole GameObject, including any other components on it,
			// not just this script.
			Destroy (gameObject);
		}
	}

	/// <summary>
	/// Returns the raw difference, whose sign orders the pair; for example, Compare(5,3) gives 2
	/// and Compare(3,5) gives -2.
	/// </summary>
	public static int Compare(int l,int r)
	{
		return l - r;
	}
	
	public static int Compare(long l,long r)
	{
		// The long difference passes through Util.step, which turns it into the int this method
		// returns.
		return Util.step(l - r);
	}

	/// <summary>
	/// APIURLを指定
	/// </summary>
	public string DomainName { get; set; }

	/// <summary>
	/// 強制的にHTTPでアクセスするかどうか (デバッグ用)
	/// </summary>
	public bool ForceHTTP { get; set; }

	/// <summary>
	/// 引数エラーの時の処理
	/// </summary>
	public JsonRpcErrorPolicyHandler InvaliteParamater { get; set; }

	/// <summary>
	/// データベースエラーの時の処理
	/// </summary>
	public JsonRpcErrorPolicyHandler DatabaseError { get; set; }

	/// <summary>
	/// ユーザーIDエラーの時の処理
	/// </summary>
	public JsonRpcErrorPolicyHandler InvaliteUser { get; set; }

	/// <summary>
	/// サーバーでの暗号処理に失敗したときの処理
	/// </summary>
	public JsonRpcErrorPolicyHandler MCryptError { get; set; }

	/// <summary>
	/// 最終アクティビティ送付時のエラーの処理
	/// </summary>
	public JsonRpcErrorPolicyHandler LastActivityError { get; set; }

	/// <summary>
	/// セッション時間切れのエラーの処理
	/// </summary>
	public JsonRpcErrorPolicyHandler SessionTimeout { get; set; }

	/// <summary>
	/// メンテナンスの処理
	/// </summary>
	public JsonRpcErrorPolicyHandler Maintenance { get; set; }

	/// <summary>
	/// 多重ログインの処理
	/// </summary>
	public JsonRpcErrorPolicyHandler DuplicateLogin { get; set; }

	/// <summary>
	/// メンテナンス（ログインのみ可）の処理
	/// </summary>
	public JsonRpcErrorPolicyHandler MaintenanceLoginError { get; set; }

	/// <summary>
	/// エラーコードがこの値以上になったら例外を投げる
	/// </summary>
	public int CriticalErrorCode { get; set; }

	/// <summary>
	/// 全てのハンドラに対して同じ内容のハンドラを実行する
	/// </summary>
	public JsonRpcErrorPolicyHandler[] AllHandler()
	{
		// Returns 18 entries: the nine Def-prefixed handlers, then the nine settable properties in
		// the same order; any property left unset appears as a null entry.
		return new JsonRpcErrorPolicyHandler[] {
			DefInvaliteParamater,
			DefDatabaseError,
			DefInvaliteUser,
			DefMCryptError,
			DefLastActivityError,
			DefSessionTimeout,
			DefMaintenance,
			DefDuplicateLogin,
			DefMaintenanceLoginError,
			InvaliteParamater,
			DatabaseError,
			InvaliteUser,
			MCryptError,
			LastActivityError,
			SessionTimeout,
			Maintenance,
			DuplicateLogin,
			MaintenanceLoginError
		};
	}

	/// <summary>
	/// IVを作成する
	/// </summary>
	public static string CreateIV()
	{
		// Eight random bytes come from the cryptographic generator.
		byte[] bytes = new byte[8];
		new RNGCryptoServiceProvider ().GetBytes (bytes);
		// BitConverter gives text like "0A-FF-…"; removing the dashes and lowercasing leaves 16
		// hex characters for the 8 bytes.
		return BitConverter.ToString (bytes).Replace ("-", string.Empty).ToLower (); // 16Byte 
	}

	/// <summary>
	/// Dictionaryの中身を表示する
	/// </summary>
	public static string DumpDictionary(Dictionary<string,string> dic)
	{
		// Each pair is appended as "[key,value],", so {a:1,b:2} gives "[a,1],[b,2]," with a
		// trailing comma, and an empty dictionary gives an empty string.
		string log = string.Empty;

		foreach (KeyValuePair<string,string> pair in dic) {
			log += "[" + pair.Key + "," + pair.Value + "],";
		}
		return log;
	}

	/// <summary>
	/// URLからドメイン名を取得する
	/// </summary>
	private static string GetURLDomain(Uri u)
	{
		// DnsSafeHost returns the host only, without scheme or port, which is the form stored in
		// cookie records.
		return u.DnsSafeHost;
	}

	/// <summary>
	/// URLからパスを取得する（ファイルは外す）
	/// </summary>
	private static string GetURLPath(Uri u)
	{
		// Keeps everything up to and including the last slash; for example, "/api/event/ranking"
		// becomes "/api/event/" and "/" stays "/".
		string path = u.AbsolutePath;
		int index = path.LastIndexOf ('/');
		if (0 <= index) {
			path = path.Substring (0, index + 1);
		}
		return path;
	}

	/// <summary>
	/// ドメインとパスに合致するクッキー文字列を取得する
	/// </summary>
	private string GetCookieString(string domain, string path)
	{
		string cookie = String.Empty;
		// Every stored record is tested, so several records can contribute fields to one header,
		// in dictionary enumeration order.
		foreach (string key in m_Cookies.Keys) {
			CookieRecord rec = m_Cookies [key];
			// The domain test is a suffix match, so a record for "b.c" applies to "a.b.c"; the
			// path test is a prefix match, so "/api/" applies to "/api/event/".
			int index = domain.LastIndexOf (rec.domain);
			if (0 <= index && index + rec.domain.Length == domain.Length && path.IndexOf (rec.path) == 0) {			
				foreach (string fieldName in rec.fields.Keys) {
					// Fields are joined as "a=1; b=2", with no separator before the first one.
					if (cookie.Length == 0) {
						cookie = fieldName + "=" + rec.fields [fieldName];
					} else {
						cookie = cookie + "; " + fieldName + "=" + rec.fields [fieldName];
					}
				}
			}
		}
		return cookie;
	}

	/// <summary>
	/// ドメインとパスを指定してクッキーを新規作成または更新する
	/// </summary>
	private void UpdateCookieStore(WWW web, string domain, string path)
	{
		// Domain and path start from the request URL and are replaced only if the header supplies
		// its own attributes.
		CookieRecord new_cookie = new CookieRecord ();

		// ドメインとパスは指定しない場合もあるので、URLから取得したものを初期値とする
		new_cookie.domain = domain;
		new_cookie.path = path;
		// Without a SET-COOKIE header, a record with no fields is still stored or updated under
		// the URL's domain and path.
		if (web.responseHeaders.ContainsKey ("SET-COOKIE")) {
			// クッキー文字列を分割する
			String[] cookiefields = web.responseHeaders ["SET-COOKIE"].Split (new char[]{ ';' });
			foreach (string field in cookiefields) {
				// フィールド名とフィールド値に分割する
				string fieldname;
				string fieldvalue;
				// Only the first '=' splits, so "token=a=b" yields name "token" and value "a=b";
				// names are trimmed but values are not.
				int index = field.IndexOf ("=");
				if (index < 0) {
					fieldname = field.Trim ();
					fieldvalue = String.Empty;
				} else {
					fieldname = field.Substring (0, index).Trim ();
					fieldvalue = field.Substring (index + 1);
				}

				// フィールドを分類する
				string lower_fieldname = fieldname.ToLower ();
				if (lower_fieldname.CompareTo ("domain") == 0) {
					new_cookie.domain = fieldvalue;
				} else if (lower_fieldname.CompareTo ("path") == 0) {
					new_cookie.path = fieldvalue;
				} else if (lower_fieldname.CompareTo ("expires") == 0) {
					new_cookie.expires = fieldvalue;
				} else if (lower_fieldname.CompareTo ("max-age") == 0) {
					new_cookie.maxage = fieldvalue;
				} else if (lower_fieldname.CompareTo ("secure") == 0) {
					new_cookie.secure = true;
				} else if (lower_fieldname.CompareTo ("httponly") == 0) {
					new_cookie.httponly = true;
				} else {
					// Any other name is a cookie field; if a name repeats in one header, the last
					// value wins.
					new_cookie.fields [fieldname] = fieldvalue;
				}
			}
		}

		// ドメインとパスが一致するクッキーが以前存在すればそれを更新し、存在しなければ新規に作成する
		string new_cookie_key = new_cookie.domain + new_cookie.path;
		if (m_Cookies.ContainsKey (new_cookie_key)) {
			CookieRecord old_cookie = m_Cookies [new_cookie_key];
			// Metadata is overwritten wholesale, so expires or max-age absent from the new header
			// replace the old values with the new record's.
			old_cookie.domain = new_cookie.domain;
			old_cookie.path = new_cookie.path;
			old_cookie.expires = new_cookie.expires;
			old_cookie.maxage = new_cookie.maxage;
			old_cookie.secure = new_cookie.secure;
			old_cookie.httponly = new_cookie.httponly;
			foreach (string key in new_cookie.fields.Keys) {
				string value = new_cookie.fields [key];
				// Each field is removed and re-added only if non-empty: "sid=" deletes sid and
				// "sid=x" replaces it, while fields absent from the new header are kept.
				old_cookie.fields.Remove (key);
				if (value.CompareTo (String.Empty) != 0) {
					old_cookie.fields [key] = value;
				}
			}
		} else {
			// A new record is stored as built, even when it carries no fields.
			m_Cookies [new_cookie_key] = new_cookie;
		}
	}

	/// <summary>
	/// http受信完了後にクッキーを更新する
	/// </summary>
	internal void UpdateCookieStore(WWW www)
	{
		// The response URL is parsed again to get the domain and directory path the cookies belong
		// to.
		Uri uri = new Uri(www.url);
		UpdateCookieStore(www, GetURLDomain (uri), GetURLPath (uri));
	}

	/// <summary>
	/// リクエストヘッダ生成
	/// </summary>
	internal void SetDefaultHeader(JsonRpcPacket packet)
	{
		// The cookie lookup uses the same domain and path derivation as storage, so a response's
		// cookies are sent back to the same directory and below.
		Uri uri = new Uri(packet.url);
		string domain = GetURLDomain (uri);
		string path = GetURLPath (uri);
		string cookie = GetCookieString(domain,path);
		// The Cookie header is set only when some matching record contributed at least one field.
		if (0 < cookie.Length) {
			packet.headers ["Cookie"] = cookie;
		}
		// バージョン番号
		packet.headers ["np-version"] = "1.0.0";

		// バージョンブランチ名
		packet.headers ["np-branch"] = "master";
	}

	/// <summary>
	/// 認証IDを取得する
	/// </summary>
	public string AuthID { get; set; }

	/// <summary>
	/// 共通鍵を取得する
	/// </summary>
	public string SaltKey { get; set; }

	/// <summary>
	/// ログイン時刻を取得する
	/// </summary>
	public string LoggedInAt { get; set; }

	/// <summary>
	/// UUIDを返す
	/// </summary>
	public static string NewGuid()
	{
		// Gives 32 lowercase hex characters with no dashes.
		return Guid.NewGuid ().ToString ().Replace ("-", string.Empty).ToLower ();
	}

	/// <summary>
	/// ステータスコードをWWWから取得する
	/// </summary>
	internal static string GetStatusCode(WWW www)
	{
		// Sources are tried in order: the STATUS header, then a header keyed "NULL", then the
		// error text with a different pattern; the first present source decides the result.
		if (www.responseHeaders.ContainsKey ("STATUS")) {
			var m = status_code_ptn.Match(www.responseHeaders ["STATUS"]);
			// Two groups means the whole match plus one capture; the capture text is returned as
			// the code, and any other count yields "504".
			if (m.Groups.Count == 2) {
				return m.Groups[1].ToString();
			} else {
				return "504";
			}
		} else if (www.responseHeaders.ContainsKey ("NULL")) {
			var m = status_code_ptn.Match(www.responseHeaders ["NULL"]);
			if (m.Groups.Count == 2) {
				return m.Groups[1].ToString();
			} else {
				return "504";
			}
		} else if (!string.IsNullOrEmpty (www.error)) {
			// The error text is matched with ios_status_ptn instead of status_code_ptn.
			var m = ios_status_ptn.Match(www.error);
			if (m.Groups.Count == 2) {
				return m.Groups[1].ToString();
			} else {
				return "504";
			}
		} else {
			return "200"; // ステータス取得失敗した場合は、200のことにする（偽装）
		}
	}

	/// <summary>
	/// 秒数の計算をunitygameの時間を気にせずに計算する
	/// </summary>
	public static IEnumerator  WaitForSecondsRealtime(float seconds)
	{
		// realtimeSinceStartup does not depend on Time.timeScale, so the wait still elapses while
		// the game is paused at scale 0.
		float t = Time.realtimeSinceStartup;
		// A zero or negative duration ends without yielding even once.
		while(0.0f < seconds)
		{
			yield return null;
			
			float now = Time.realtimeSinceStartup;
			// Negative steps are clamped to 0, so the remaining time never grows.
			float dt = Mathf.Max(0.0f, now - t);
			t = now;
			// For example, 0.5 seconds at frames of about 0.016 seconds ends after roughly 32
			// frames, overshooting by at most one frame.
			seconds -= dt;
		}
	}

}
