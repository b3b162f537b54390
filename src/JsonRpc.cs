/*
 * Builds requests for a server's HTTP endpoints and hands each one to a shared queue, with one
 * public method per endpoint. Each method appends a path to DomainName, creates the matching
 * packet type with two boolean flags and the caller's success and error callbacks, and writes the
 * parameters through the packet's LitJson writer between BeginParams and EndParams. It then passes
 * the finished packet to MessageQueueing and returns it to the caller. Optional array parameters
 * are written only when non-null, and endpoints with no inputs send a single "_": 0 entry. The
 * fields hold per-instance retry timing, cookies, a packet list and error policy handlers, plus
 * static patterns for reading HTTP status codes.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System.Text.RegularExpressions;

public partial class JsonRpc : MonoBehaviour
{
	public int timeout = 5;

	/// <summary>
	/// One CookieRecord per string key, owned by this component instance and empty when the
	/// component is created.
	/// </summary>
	private Dictionary<string, CookieRecord> m_Cookies = new Dictionary<string, CookieRecord>();
	/// <summary>
	/// This is instance state, so each JsonRpc component keeps its own back-off. It starts from 1
	/// and is bounded by RETRY_INTERVAL.
	/// </summary>
	private int error_interval = 1;			// エラー時の待ち時間は指数的に増加させる
	private const int RETRY_INTERVAL = 15;	// 最大待ち時間

	/// <summary>
	/// Per-instance packet list that starts empty. A LinkedList supports constant-time insertion
	/// and removal at either end or at a held node.
	/// </summary>
	private LinkedList<JsonRpcPacket> m_Messages = new LinkedList<JsonRpcPacket>();
	public bool outputJson = false;

	// JSON-RPCエラーポリシー：引数が不正
	public JsonRpcErrorPolicyHandler DefInvaliteParamater;
	// JSON-RPCエラーポリシー：DBエラー
	public JsonRpcErrorPolicyHandler DefDatabaseError;
	// JSON-RPCエラーポリシー：不正ユーザ
	public JsonRpcErrorPolicyHandler DefInvaliteUser;
	// JSON-RPCエラーポリシー：復号エラー
	public JsonRpcErrorPolicyHandler DefMCryptError;
	// JSON-RPCエラーポリシー：最終更新日時エラー
	public JsonRpcErrorPolicyHandler DefLastActivityError;
	// JSON-RPCエラーポリシー：セッション切れ
	public JsonRpcErrorPolicyHandler DefSessionTimeout;
	// JSON-RPCエラーポリシー：SERVER_ERROR
	public JsonRpcErrorPolicyHandler DefMaintenance;
	// JSON-RPCエラーポリシー：多重ログイン
	public JsonRpcErrorPolicyHandler DefDuplicateLogin;
	// JSON-RPCエラーポリシー：メンテナンス中ログイン
	public JsonRpcErrorPolicyHandler DefMaintenanceLoginError;

	private int E;

	public int LastActivity;

	private int m_Messageing;

	/// <summary>
	/// Static, so one flag is shared by every JsonRpc instance in the process, and it starts false.
	/// </summary>
	private static bool initJsion = false;
	/// <summary>
	/// Static, so all instances share one compiled pattern. Group 1 captures the three-digit code
	/// after an HTTP/1.x prefix. For example, "HTTP/1.1 503 Service Unavailable" yields "503".
	/// </summary>
	private static Regex status_code_ptn = new Regex(@"HTTP\/1\.[0|1|x] ([0-9]{3})");
	/// <summary>
	/// Captures the first three digits that are directly followed by a colon. For example, "404:
	/// not found" yields "404", while "404 not found" does not match.
	/// </summary>
	private static Regex ios_status_ptn = new Regex(@"([0-9]{3})[:]");
	/// <summary>
	/// Passes the flags false, true, the same pair used by every auth endpoint below; the session
	/// and game endpoints pass true, false instead.
	/// </summary>
	public JsonRpcPacket BootCheck( string aid,  string melratorUid,  OnBootCheck onSuccess, OnErrorCallback onError)
	{
		// The URL is built by plain concatenation, so DomainName must end with its own separator.
		// With DomainName "x/" this gives "x/boot/check"; with "x" it would give "xboot/check".
		string url = this.DomainName + "boot/check";
		BootCheckPacket request = new BootCheckPacket(url, false, true, onSuccess, onError);
		// BeginParams must come before any writer call and EndParams after the last one. Between
		// them, each WritePropertyName has to be followed by exactly one value, because LitJson's
		// writer rejects a property name or value written out of place.
		request.BeginParams();
		request.writer.WritePropertyName("aid");
		// aid and melratorUid are written as given, with no null check, so a null value becomes JSON
		// null.
		request.writer.Write(aid);
		request.writer.WritePropertyName("melratorUid");
		request.writer.Write(melratorUid);
		request.EndParams();
		// The packet is queued only after EndParams, so the queue never receives a half-written
		// parameter object. The same packet is returned so the caller holds a handle to the queued
		// request.
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// Writes six properties in a fixed order. Five of them are strings written as given.
	/// </summary>
	public JsonRpcPacket AuthSignup( string name,  string uid,  UnitGenderType gender,  string melratorUid,  string melratorToken,  string melratorAppId,  OnAuthSignup onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "auth/signup";
		AuthSignupPacket request = new AuthSignupPacket(url, false, true, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("name");
		request.writer.Write(name);
		request.writer.WritePropertyName("uid");
		request.writer.Write(uid);
		request.writer.WritePropertyName("gender");
		// gender is written through its own WriteObject rather than Write, so its JSON form is
		// whatever that method emits for the value.
		gender.WriteObject(request.writer);
		request.writer.WritePropertyName("melratorUid");
		request.writer.Write(melratorUid);
		request.writer.WritePropertyName("melratorToken");
		request.writer.Write(melratorToken);
		request.writer.WritePropertyName("melratorAppId");
		request.writer.Write(melratorAppId);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// Sends five string properties: aid, three melrator values and session_token. Like the other
	/// auth calls, a null string is serialized as JSON null rather than omitted.
	/// </summary>
	public JsonRpcPacket AuthLogin( string aid,  string melratorUid,  string melratorToken,  string melratorAppId,  string session_token,  OnAuthLogin onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "auth/login";
		AuthLoginPacket request = new AuthLoginPacket(url, false, true, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("aid");
		request.writer.Write(aid);
		request.writer.WritePropertyName("melratorUid");
		request.writer.Write(melratorUid);
		request.writer.WritePropertyName("melratorToken");
		request.writer.Write(melratorToken);
		request.writer.WritePropertyName("melratorAppId");
		request.writer.Write(melratorAppId);
		request.writer.WritePropertyName("session_token");
		request.writer.Write(session_token);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// Has the same shape as AuthLogin, except uid takes the place of aid and there is no
	/// session_token.
	/// </summary>
	public JsonRpcPacket AuthNologin( string uid,  string melratorUid,  string melratorToken,  string melratorAppId,  OnAuthNologin onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "auth/nologin";
		AuthNologinPacket request = new AuthNologinPacket(url, false, true, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("uid");
		request.writer.Write(uid);
		request.writer.WritePropertyName("melratorUid");
		request.writer.Write(melratorUid);
		request.writer.WritePropertyName("melratorToken");
		request.writer.Write(melratorToken);
		request.writer.WritePropertyName("melratorAppId");
		request.writer.Write(melratorAppId);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// Sends only the three melrator values, with no aid or uid.
	/// </summary>
	public JsonRpcPacket AuthPastlogin( string melratorUid,  string melratorToken,  string melratorAppId,  OnAuthPastlogin onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "auth/pastlogin";
		AuthPastloginPacket request = new AuthPastloginPacket(url, false, true, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("melratorUid");
		request.writer.Write(melratorUid);
		request.writer.WritePropertyName("melratorToken");
		request.writer.Write(melratorToken);
		request.writer.WritePropertyName("melratorAppId");
		request.writer.Write(melratorAppId);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// Takes a request token instead of the melratorToken sent by the other auth calls, and
	/// otherwise follows the same build-and-queue steps.
	/// </summary>
	public JsonRpcPacket AuthRequest_token( string melratorUid,  string melratorRequestToken,  string melratorAppId,  OnAuthRequest_token onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "auth/request_token";
		AuthRequest_tokenPacket request = new AuthRequest_tokenPacket(url, false, true, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("melratorUid");
		request.writer.Write(melratorUid);
		request.writer.WritePropertyName("melratorRequestToken");
		request.writer.Write(melratorRequestToken);
		request.writer.WritePropertyName("melratorAppId");
		request.writer.Write(melratorAppId);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// The only endpoint here that passes false for both packet flags.
	/// </summary>
	public JsonRpcPacket DebugRegale( OnDebugRegale onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "debug/regale";
		DebugRegalePacket request = new DebugRegalePacket(url, false, false, onSuccess, onError);
		request.BeginParams();
		// An endpoint with no inputs still writes one dummy property, so the params object always
		// has at least one member: {"_":0}.
		request.writer.WritePropertyName("_");
		request.writer.Write(0);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// The first method with the true, false flag pair. Every method from here to the end of the
	/// class uses that pair.
	/// </summary>
	public JsonRpcPacket SessionCheck( string uuid,  OnSessionCheck onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "session/check";
		// The caller's uuid is the only parameter and is written as a plain string.
		SessionCheckPacket request = new SessionCheckPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("uuid");
		request.writer.Write(uuid);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// Takes no inputs, so only the placeholder property is sent.
	/// </summary>
	public JsonRpcPacket User( OnUser onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "user";
		UserPacket request = new UserPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("_");
		request.writer.Write(0);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// The currency choice is serialized through CurrencyType's WriteObject, the same as in
	/// UserEvent_recovery and QuestTimecrunch.
	/// </summary>
	public JsonRpcPacket UserRecovery( CurrencyType use,  OnUserRecovery onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "user/recovery";
		UserRecoveryPacket request = new UserRecoveryPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("use");
		use.WriteObject(request.writer);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// Writes "use" first and "event_id" second. event_id is sent as given, with no range check.
	/// </summary>
	public JsonRpcPacket UserEvent_recovery( CurrencyType use,  int event_id,  OnUserEvent_recovery onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "user/event_recovery";
		UserEvent_recoveryPacket request = new UserEvent_recoveryPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("use");
		use.WriteObject(request.writer);
		request.writer.WritePropertyName("event_id");
		request.writer.Write(event_id);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// This and the next three user endpoints differ only in path and packet type; each sends the
	/// "_": 0 placeholder.
	/// </summary>
	public JsonRpcPacket UserBarrack_ext_confirm( OnUserBarrack_ext_confirm onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "user/barrack_ext_confirm";
		UserBarrack_ext_confirmPacket request = new UserBarrack_ext_confirmPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("_");
		request.writer.Write(0);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	public JsonRpcPacket UserBarrack_extension( OnUserBarrack_extension onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "user/barrack_extension";
		UserBarrack_extensionPacket request = new UserBarrack_extensionPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("_");
		request.writer.Write(0);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	public JsonRpcPacket UserEquip_ext_confirm( OnUserEquip_ext_confirm onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "user/equip_ext_confirm";
		UserEquip_ext_confirmPacket request = new UserEquip_ext_confirmPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("_");
		request.writer.Write(0);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	public JsonRpcPacket UserEquip_extension( OnUserEquip_extension onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "user/equip_extension";
		UserEquip_extensionPacket request = new UserEquip_extensionPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("_");
		request.writer.Write(0);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// Sends only the placeholder, like User, Equipment and Gacha.
	/// </summary>
	public JsonRpcPacket Unit( OnUnit onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "unit";
		UnitPacket request = new UnitPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("_");
		request.writer.Write(0);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// A null unit_ids omits the "unit_ids" key entirely, while an empty array sends "unit_ids":
	/// []. For example, {3, 7} is written as "unit_ids":[3,7].
	/// </summary>
	public JsonRpcPacket UnitSale( long[] unit_ids,  OnUnitSale onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "unit/sale";
		UnitSalePacket request = new UnitSalePacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		if (unit_ids != null) {
			request.writer.WritePropertyName("unit_ids");
			request.writer.WriteArrayStart();
			for (int i = 0; i < unit_ids.Length; i++) {
				request.writer.Write(unit_ids[i]);

			}
			request.writer.WriteArrayEnd();
		}
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// A null units array omits the key. Null entries inside the array are kept as JSON null so
	/// positions are preserved: [p0, null, p2] becomes [{...}, null, {...}].
	/// </summary>
	public JsonRpcPacket UnitProtect( Protect[] units,  OnUnitProtect onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "unit/protect";
		UnitProtectPacket request = new UnitProtectPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		if (units != null) {
			request.writer.WritePropertyName("units");
			request.writer.WriteArrayStart();
			for (int i = 0; i < units.Length; i++) {
				if (units[i] != null) {
					units[i].WriteObject(request.writer);
				} else {
					// The cast selects the Write(string) overload, which lets a null element be
					// written as a JSON null entry.
					request.writer.Write((string) null);
				}

			}
			request.writer.WriteArrayEnd();
		}
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// items and vels are written independently. Either key can be absent, and nothing checks that
	/// the two arrays have the same length.
	/// </summary>
	public JsonRpcPacket UnitRecovery( long[] items,  long[] vels,  OnUnitRecovery onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "unit/recovery";
		UnitRecoveryPacket request = new UnitRecoveryPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		if (items != null) {
			request.writer.WritePropertyName("items");
			request.writer.WriteArrayStart();
			for (int i = 0; i < items.Length; i++) {
				request.writer.Write(items[i]);

			}
			request.writer.WriteArrayEnd();
		}
		// With items = {1, 2} and vels null, the params are {"items":[1,2]} and there is no "vels"
		// key.
		if (vels != null) {
			request.writer.WritePropertyName("vels");
			request.writer.WriteArrayStart();
			for (int i = 0; i < vels.Length; i++) {
				request.writer.Write(vels[i]);

			}
			request.writer.WriteArrayEnd();
		}
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// Sends a single long; the server receives whatever unit_id is passed.
	/// </summary>
	public JsonRpcPacket UnitLeader( long unit_id,  OnUnitLeader onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "unit/leader";
		UnitLeaderPacket request = new UnitLeaderPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("unit_id");
		request.writer.Write(unit_id);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	public JsonRpcPacket Equipment( OnEquipment onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "equipment";
		EquipmentPacket request = new EquipmentPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("_");
		request.writer.Write(0);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// Uses the same null handling as UnitProtect: a null list drops the key, and a null entry
	/// becomes JSON null.
	/// </summary>
	public JsonRpcPacket EquipmentEquip( EquipmentList[] equipment_list,  OnEquipmentEquip onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "equipment/equip";
		EquipmentEquipPacket request = new EquipmentEquipPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		if (equipment_list != null) {
			request.writer.WritePropertyName("equipment_list");
			request.writer.WriteArrayStart();
			for (int i = 0; i < equipment_list.Length; i++) {
				if (equipment_list[i] != null) {
					equipment_list[i].WriteObject(request.writer);
				} else {
					request.writer.Write((string) null);
				}

			}
			request.writer.WriteArrayEnd();
		}
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// Follows the same omit-on-null array rule as UnitSale, under the key "equipment_ids".
	/// </summary>
	public JsonRpcPacket EquipmentSale( long[] equipment_ids,  OnEquipmentSale onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "equipment/sale";
		EquipmentSalePacket request = new EquipmentSalePacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		if (equipment_ids != null) {
			request.writer.WritePropertyName("equipment_ids");
			request.writer.WriteArrayStart();
			for (int i = 0; i < equipment_ids.Length; i++) {
				request.writer.Write(equipment_ids[i]);

			}
			request.writer.WriteArrayEnd();
		}
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// The element type is the same Protect used by UnitProtect, but here the array goes under the
	/// key "equipments".
	/// </summary>
	public JsonRpcPacket EquipmentProtect( Protect[] equipments,  OnEquipmentProtect onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "equipment/protect";
		EquipmentProtectPacket request = new EquipmentProtectPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		if (equipments != null) {
			request.writer.WritePropertyName("equipments");
			request.writer.WriteArrayStart();
			for (int i = 0; i < equipments.Length; i++) {
				if (equipments[i] != null) {
					equipments[i].WriteObject(request.writer);
				} else {
					request.writer.Write((string) null);
				}

			}
			request.writer.WriteArrayEnd();
		}
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// PartyEntry and PartyRelease both write the ids under the key "unit". Only the path and the
	/// packet type tell them apart.
	/// </summary>
	public JsonRpcPacket PartyEntry( long[] unit,  OnPartyEntry onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "party/entry";
		PartyEntryPacket request = new PartyEntryPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		if (unit != null) {
			request.writer.WritePropertyName("unit");
			request.writer.WriteArrayStart();
			for (int i = 0; i < unit.Length; i++) {
				request.writer.Write(unit[i]);

			}
			request.writer.WriteArrayEnd();
		}
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// A null unit array sends params with no keys at all, "{}", since no placeholder is added
	/// here.
	/// </summary>
	public JsonRpcPacket PartyRelease( long[] unit,  OnPartyRelease onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "party/release";
		PartyReleasePacket request = new PartyReleasePacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		if (unit != null) {
			request.writer.WritePropertyName("unit");
			request.writer.WriteArrayStart();
			for (int i = 0; i < unit.Length; i++) {
				request.writer.Write(unit[i]);

			}
			request.writer.WriteArrayEnd();
		}
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// Sends only the placeholder property.
	/// </summary>
	public JsonRpcPacket PartySkill( OnPartySkill onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "party/skill";
		PartySkillPacket request = new PartySkillPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("_");
		request.writer.Write(0);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// Sends a single user_id long.
	/// </summary>
	public JsonRpcPacket Friend( long user_id,  OnFriend onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "friend";
		FriendPacket request = new FriendPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("user_id");
		request.writer.Write(user_id);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// list_type is serialized through its WriteObject, and target_id follows it as a long.
	/// </summary>
	public JsonRpcPacket FriendSearch( FriendSearchType list_type,  long target_id,  OnFriendSearch onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "friend/search";
		FriendSearchPacket request = new FriendSearchPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("list_type");
		list_type.WriteObject(request.writer);
		request.writer.WritePropertyName("target_id");
		request.writer.Write(target_id);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	public JsonRpcPacket FriendOffer( long target_user_id,  OnFriendOffer onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "friend/offer";
		FriendOfferPacket request = new FriendOfferPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("target_user_id");
		request.writer.Write(target_user_id);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// accept is an int sent as given; the code applies no range or value check.
	/// </summary>
	public JsonRpcPacket FriendAccept( long target_user_id,  int accept,  OnFriendAccept onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "friend/accept";
		FriendAcceptPacket request = new FriendAcceptPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("target_user_id");
		request.writer.Write(target_user_id);
		request.writer.WritePropertyName("accept");
		request.writer.Write(accept);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// Sends only target_user_id, the same as FriendOffer and FriendDiscord.
	/// </summary>
	public JsonRpcPacket FriendCancel( long target_user_id,  OnFriendCancel onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "friend/cancel";
		FriendCancelPacket request = new FriendCancelPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("target_user_id");
		request.writer.Write(target_user_id);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	public JsonRpcPacket FriendDiscord( long target_user_id,  OnFriendDiscord onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "friend/discord";
		FriendDiscordPacket request = new FriendDiscordPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("target_user_id");
		request.writer.Write(target_user_id);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// Sends only the placeholder property.
	/// </summary>
	public JsonRpcPacket FriendQuest( OnFriendQuest onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "friend/quest";
		FriendQuestPacket request = new FriendQuestPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("_");
		request.writer.Write(0);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// Quest and QuestReload send identical params, world_type then world_id, and differ only in
	/// path and packet type.
	/// </summary>
	public JsonRpcPacket Quest( WorldType world_type,  int world_id,  OnQuest onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "quest";
		QuestPacket request = new QuestPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("world_type");
		world_type.WriteObject(request.writer);
		request.writer.WritePropertyName("world_id");
		request.writer.Write(world_id);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// Property order is stage_id, then unit_ids if non-null, then friend_data if non-null, then
	/// difficulty. For example, with unit_ids null and friend_data empty, the params are
	/// {"stage_id":..,"friend_data":[],"difficulty":..}.
	/// </summary>
	public JsonRpcPacket QuestStart( long stage_id,  long[] unit_ids,  Friend[] friend_data,  StageDifficulty difficulty,  OnQuestStart onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "quest/start";
		QuestStartPacket request = new QuestStartPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("stage_id");
		request.writer.Write(stage_id);
		if (unit_ids != null) {
			request.writer.WritePropertyName("unit_ids");
			request.writer.WriteArrayStart();
			for (int i = 0; i < unit_ids.Length; i++) {
				request.writer.Write(unit_ids[i]);

			}
			request.writer.WriteArrayEnd();
		}
		// A null Friend entry is written as JSON null, so its slot in the array is kept.
		if (friend_data != null) {
			request.writer.WritePropertyName("friend_data");
			request.writer.WriteArrayStart();
			for (int i = 0; i < friend_data.Length; i++) {
				if (friend_data[i] != null) {
					friend_data[i].WriteObject(request.writer);
				} else {
					request.writer.Write((string) null);
				}

			}
			request.writer.WriteArrayEnd();
		}
		request.writer.WritePropertyName("difficulty");
		difficulty.WriteObject(request.writer);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// cleared and the five trailing ints are always written. The three int arrays and units are
	/// each omitted when null, and a null option string becomes "option": null.
	/// </summary>
	public JsonRpcPacket QuestFinish( int cleared,  int[] enemy_ids,  int[] mimic_ids,  int[] treasure_ids,  ParticipationUnit[] units,  int raid_mst_stage_id,  int base_hp_max,  int base_hp_finish,  int quest_code,  int continue_count,  string option,  OnQuestFinish onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "quest/finish";
		QuestFinishPacket request = new QuestFinishPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("cleared");
		request.writer.Write(cleared);
		if (enemy_ids != null) {
			request.writer.WritePropertyName("enemy_ids");
			request.writer.WriteArrayStart();
			for (int i = 0; i < enemy_ids.Length; i++) {
				request.writer.Write(enemy_ids[i]);

			}
			request.writer.WriteArrayEnd();
		}
		if (mimic_ids != null) {
			request.writer.WritePropertyName("mimic_ids");
			request.writer.WriteArrayStart();
			for (int i = 0; i < mimic_ids.Length; i++) {
				request.writer.Write(mimic_ids[i]);

			}
			request.writer.WriteArrayEnd();
		}
		if (treasure_ids != null) {
			request.writer.WritePropertyName("treasure_ids");
			request.writer.WriteArrayStart();
			for (int i = 0; i < treasure_ids.Length; i++) {
				request.writer.Write(treasure_ids[i]);

			}
			request.writer.WriteArrayEnd();
		}
		// Null ParticipationUnit entries are written as JSON null, like the Protect arrays, so the
		// indexes still match the caller's array.
		if (units != null) {
			request.writer.WritePropertyName("units");
			request.writer.WriteArrayStart();
			for (int i = 0; i < units.Length; i++) {
				if (units[i] != null) {
					units[i].WriteObject(request.writer);
				} else {
					request.writer.Write((string) null);
				}

			}
			request.writer.WriteArrayEnd();
		}
		// These five ints are written after the arrays in a fixed order. The values are passed
		// through unchanged, so base_hp_finish is never compared with base_hp_max.
		request.writer.WritePropertyName("raid_mst_stage_id");
		request.writer.Write(raid_mst_stage_id);
		request.writer.WritePropertyName("base_hp_max");
		request.writer.Write(base_hp_max);
		request.writer.WritePropertyName("base_hp_finish");
		request.writer.Write(base_hp_finish);
		request.writer.WritePropertyName("quest_code");
		request.writer.Write(quest_code);
		request.writer.WritePropertyName("continue_count");
		request.writer.Write(continue_count);
		request.writer.WritePropertyName("option");
		request.writer.Write(option);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// Writes the currency through WriteObject, then mst_stage_id as an int.
	/// </summary>
	public JsonRpcPacket QuestTimecrunch( CurrencyType use,  int mst_stage_id,  OnQuestTimecrunch onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "quest/timecrunch";
		QuestTimecrunchPacket request = new QuestTimecrunchPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("use");
		use.WriteObject(request.writer);
		request.writer.WritePropertyName("mst_stage_id");
		request.writer.Write(mst_stage_id);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	public JsonRpcPacket QuestReload( WorldType world_type,  int world_id,  OnQuestReload onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "quest/reload";
		QuestReloadPacket request = new QuestReloadPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("world_type");
		world_type.WriteObject(request.writer);
		request.writer.WritePropertyName("world_id");
		request.writer.Write(world_id);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// Sends only the placeholder property.
	/// </summary>
	public JsonRpcPacket Gacha( OnGacha onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "gacha";
		GachaPacket request = new GachaPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("_");
		request.writer.Write(0);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// gacha_id and count are sent as given; a count of zero or below is not rejected here.
	/// </summary>
	public JsonRpcPacket GachaDraw( int gacha_id,  int count,  OnGachaDraw onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "gacha/draw";
		GachaDrawPacket request = new GachaDrawPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("gacha_id");
		request.writer.Write(gacha_id);
		request.writer.WritePropertyName("count");
		request.writer.Write(count);
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

	/// <summary>
	/// page and sort are always written. category and rarity are each omitted when null, and each
	/// element is written through its own WriteObject as one array entry.
	/// </summary>
	public JsonRpcPacket Present( int page,  PresentSort sort,  PresentCategory[] category,  PresentRarity[] rarity,  OnPresent onSuccess, OnErrorCallback onError)
	{
		string url = this.DomainName + "present";
		PresentPacket request = new PresentPacket(url, true, false, onSuccess, onError);
		request.BeginParams();
		request.writer.WritePropertyName("page");
		request.writer.Write(page);
		request.writer.WritePropertyName("sort");
		sort.WriteObject(request.writer);
		// For example, with category holding two values and rarity null, the params contain page,
		// sort and a two-entry "category" array, and no "rarity" key.
		if (category != null) {
			request.writer.WritePropertyName("category");
			request.writer.WriteArrayStart();
			for (int i = 0; i < category.Length; i++) {
				category[i].WriteObject(request.writer);

			}
			request.writer.WriteArrayEnd();
		}
		if (rarity != null) {
			request.writer.WritePropertyName("rarity");
			request.writer.WriteArrayStart();
			for (int i = 0; i < rarity.Length; i++) {
				rarity[i].WriteObject(request.writer);

			}
			request.writer.WriteArrayEnd();
		}
		request.EndParams();
		this.MessageQueueing(request);
		return request;
	}

}
