/*
 * Holds login credentials in static state and chains asynchronous JsonRpc requests that sign a
 * device up, log it in and load startup data. The auth id and salt key are stored in SPlayerPrefs
 * under keys scoped by savePrefix, which combines the server id and the melrator user id. Login,
 * Continue and EasyDebugLogin run the same pipeline. It starts with AuthLogin, then sets up the
 * AutoReconnection handlers and the JsonRpc auth fields, then downloads the master data. It then
 * fetches user, friend and quest info in sequence. An optional ProgressGauge is advanced at each
 * step, and a non-zero res code is passed to onError as its errmsg.
 */
using UnityEngine;
using System;

public class LoginController
{
	/// <summary>
	/// These three values are passed unchanged to every auth request. melratorUserID also changes
	/// savePrefix, which in turn changes where authid and saltkey are read and written.
	/// </summary>
	public static string melratorUserID { get; set; }
	public static string melratorAppId { get; set; }
	public static string melratorAccessToken { get; set; }

	public static string savePrefix {
		get {
			// For example, server id "S" with user id "42" gives "S:42". A null or empty user id
			// gives just "S".
			return ServerAddress.ServerID + (!string.IsNullOrEmpty (melratorUserID) ? ":" + melratorUserID : string.Empty);
		}
	}

	public static string authid {
		get {
			// Returns an empty string when nothing is stored under the current prefix. The setter
			// saves immediately, so the value survives an app restart.
			return SPlayerPrefs.GetString ("authid:" + savePrefix, string.Empty);
		}
		set {
			SPlayerPrefs.SetString ("authid:" + savePrefix, value);
			SPlayerPrefs.Save ();
		}
	}

	public static string saltkey {
		get {
			return SPlayerPrefs.GetString ("saltkey:" + savePrefix, string.Empty);
		}
		set {
			SPlayerPrefs.SetString ("saltkey:" + savePrefix, value);
			SPlayerPrefs.Save ();
		}
	}

	public static bool isSignuped {	//ゲーム中にユーザー削除して再開することもあるので、savePrefixが付かないほうがいい
		get {
			// Result depends only on whether authid under the current savePrefix is non-empty.
			if (string.IsNullOrEmpty (authid)) {
				return false;
			}

			return true;
		}
	}

	public static bool debugStart { get; set; }
	public static string startName { get; set; }

	public static bool messagepack { get; set; }

	/// <summary>
	/// melratorAppId and the saved authid and saltkey are left as they are.
	/// </summary>
	public static void Init ()
	{
		// messagepack returns to false, so DownloadMst takes the MasterDownload path until the
		// flag is set again.
		melratorUserID = null;
		melratorAccessToken = null;
		debugStart = false;
		startName = null;
		messagepack = false;
	}

	public static void Signup (string name, UnitGenderType gender, Action onSuccess, JsonRpc.OnErrorCallback onError, ProgressGauge progress)
	{
		// A fresh GUID is generated for each call, so repeating a signup sends a different uuid
		// each time.
		string uuid = JsonRpc.NewGuid ();

		if (progress != null) {
			progress.IncColony ();
		}

		JsonRpc.instance.AuthSignup (name, uuid, gender, melratorUserID, melratorAccessToken, melratorAppId, (JsonRpc.AuthSignupRes res) => {
			if (res.res == 0) {
				// The keys are saved to prefs first and then copied into JsonRpc.instance, so
				// later requests in this run are authenticated. Note that onSuccess is
				// null-checked but onError is not.
				saltkey = res.skey;
				authid = res.aid;
				
				JsonRpc.instance.AuthID = res.aid;
				JsonRpc.instance.SaltKey = res.skey;

				if (progress != null) {
					progress.IncColony ();
				}

				if (onSuccess != null) {
					onSuccess ();
				}
			} else {
				onError (res.errmsg);
			}
		}, onError);
	}

	private static void InitLoginErrorHandler(
			JsonRpcPacket _packet,string _authid,string _saltkey,
			string _melratorUid,string _melratorToken,string _melratorAppId,
			string _session_token){
		// Only handlers that are AutoReconnection receive the login packet, the credentials and
		// the session token; all other handlers are left untouched.
		foreach (JsonRpcErrorPolicyHandler handler in JsonRpc.instance.AllHandler()){
			if(handler is AutoReconnection){
				((AutoReconnection)handler).Init(
						_packet,_authid,_saltkey,
				        _melratorUid,_melratorToken,_melratorAppId,_session_token);
			}
		}
	}

	public static void Login (Action onSuccess, JsonRpc.OnErrorCallback onError, ProgressGauge progress)
	{
		if (progress != null) {
			progress.IncColony ();
		}
		// The callback reads packet when it runs. It therefore sees the returned packet only if
		// AuthLogin returns before it invokes the callback.
		JsonRpcPacket packet = null;
		packet = JsonRpc.instance.AuthLogin (authid, melratorUserID, melratorAccessToken, melratorAppId, null, (JsonRpc.AuthLoginRes res) => {
			if (res.res == 0) {
				InitLoginErrorHandler(packet,authid,saltkey,melratorUserID,melratorAccessToken,melratorAppId,res.session_token);
				
				JsonRpc.instance.AuthID = authid;
				JsonRpc.instance.SaltKey = saltkey;
				JsonRpc.instance.LoggedInAt = res.logged_in_at;
				JsonRpc.instance.LastActivity = res.last_activity;

				// res.cuid is converted to a string and registered with both VelnelinHandler and
				// ErrorLog.
				Player.Update(res);
				VelnelinHandler.RegistUserID (res.cuid.ToString ());
				ErrorLog.SSetUserId (res.cuid.ToString ());
				
				if (progress != null) {
					progress.IncColony ();
				}

				// Steps run strictly in order: masters, then user, then friend, then quest. The
				// next step starts only when the previous one has succeeded, and onSuccess is
				// reached only at the end.
				DownloadMst (()=>{
					if (progress != null) {
						progress.IncColony ();
					}

					GetUserData (onSuccess, onError, progress);
				}, onError, progress);
			} else {
				onError (res.errmsg);
			}
		}, onError);
	}

	public static void Continue (GameInfo gameinfo, Action onContinueSuccess, Action onNoSuccess, JsonRpc.OnErrorCallback onError, ProgressGauge progress)
	{
		if (progress != null) {
			progress.IncColony ();
		}
		JsonRpcPacket packet = null;
		packet = JsonRpc.instance.AuthLogin (authid, melratorUserID, melratorAccessToken, melratorAppId, null, (JsonRpc.AuthLoginRes res) => {
			if (res.res == 0) {
				InitLoginErrorHandler(packet,authid,saltkey,melratorUserID,melratorAccessToken,melratorAppId,res.session_token);
			
				JsonRpc.instance.AuthID = authid;
				JsonRpc.instance.SaltKey = saltkey;
				JsonRpc.instance.LoggedInAt = res.logged_in_at;
				JsonRpc.instance.LastActivity = res.last_activity;

				Player.Update(res);
				VelnelinHandler.RegistUserID (res.cuid.ToString ());
				ErrorLog.SSetUserId (res.cuid.ToString ());
				
				if (progress != null) {
					progress.IncColony ();
				}

				DownloadMst (() => {
					if (progress != null) {
						progress.IncColony ();
					}

					GetUserData (() => {
						string stageCode = GameStateSave.StageCode (gameinfo);
						// Continue succeeds only when the save hash and the stage code are both
						// non-empty and compare equal. If either is empty, onNoSuccess runs.
						if (!string.IsNullOrEmpty (Player.save_hash ()) && !string.IsNullOrEmpty (stageCode) && Player.save_hash ().CompareTo (stageCode) == 0) {
							onContinueSuccess ();
						} else {
							onNoSuccess ();
						}
					}, onError, progress);
				}, onError, progress);
			} else {
				onError (res.errmsg);
			}
		}, onError);
	}


	/// <summary>
	/// The aid and skey returned here go only into JsonRpc.instance and are not persisted to prefs.
	/// The chain also stops after the master download, with no Player.Update, no AutoReconnection
	/// setup and no user, friend or quest fetch.
	/// </summary>
	public static void Nologin (Action onSuccess, JsonRpc.OnErrorCallback onError, ProgressGauge progress)
	{
		string uuid = JsonRpc.NewGuid ();

		if (progress != null) {
			progress.IncColony ();
		}

		JsonRpc.instance.AuthNologin (uuid, melratorUserID, melratorAccessToken, melratorAppId, (JsonRpc.AuthNologinRes res) => {
			if (res.res == 0) {
				JsonRpc.instance.AuthID = res.aid;
				JsonRpc.instance.SaltKey = res.skey;
				JsonRpc.instance.LoggedInAt = res.logged_in_at;
				JsonRpc.instance.LastActivity = res.last_activity;

				if (progress != null) {
					progress.IncColony ();
				}

				DownloadMst (onSuccess, onError, progress);
			} else {
				onError (res.errmsg);
			}
		}, onError);
	}

	public static void Pastlogin (JsonRpc.OnAuthPastlogin onSuccess, JsonRpc.OnErrorCallback onError)
	{
		JsonRpc.instance.AuthPastlogin (melratorUserID, melratorAccessToken, melratorAppId, (JsonRpc.AuthPastloginRes res) => {
			if (res.res == 0) {	//OK
				onSuccess (res);
			} else if (res.res == 9) {	//アカウント無し
				res.account_list = new AccountList[]{ };
				onSuccess(res);
			} else {	//それ以外
				onError (res.errmsg);
			}
		}, onError);
	}

	//学サポーターでデバイス未登録の場合、エラーになるのを避ける、正規のログイン
	public static void EasyDebugLogin(Action onSuccess, JsonRpc.OnErrorCallback onError, ProgressGauge progress)
	{
		if (progress != null) {
			progress.IncColony ();
		}
		
		JsonRpcPacket packet = null;
		packet = JsonRpc.instance.AuthLogin (authid, melratorUserID, melratorAccessToken, melratorAppId, null, (JsonRpc.AuthLoginRes res) => {
			if (res.res == 0) {
				InitLoginErrorHandler(packet,authid,saltkey,melratorUserID,melratorAccessToken,melratorAppId,res.session_token);
				
				JsonRpc.instance.AuthID = authid;
				JsonRpc.instance.SaltKey = saltkey;
				JsonRpc.instance.LoggedInAt = res.logged_in_at;
				JsonRpc.instance.LastActivity = res.last_activity;
				
				Player.Update(res);
				VelnelinHandler.RegistUserID (res.cuid.ToString ());
				ErrorLog.SSetUserId (res.cuid.ToString ());
				
				if (progress != null) {
					progress.IncColony ();
				}
				
				// The only difference from Login is that a DebugRegale request runs between the
				// login and the master download.
				DebugRegale (onSuccess, onError, progress);
			} else {
				onError (res.errmsg);
			}
		}, onError);
	}
	
	private static void DebugRegale(Action onSuccess, JsonRpc.OnErrorCallback onError, ProgressGauge progress)
	{
		JsonRpc.instance.DebugRegale ((JsonRpc.DebugRegaleRes res) => {
			if (res.res == 0) {
				if (progress != null) {
					progress.IncColony ();
				}
				
				DownloadMst (() => {
					if (progress != null) {
						progress.IncColony ();
					}
					
					GetUserData (onSuccess, onError, progress);
				}, onError, progress);
			} else {
				onError (res.errmsg);
			}
		}, onError);
	}

	public static void SessionCheck (Action onSuccess, JsonRpc.OnErrorCallback onError)
	{
		Debug.Log ("----- SessionCheck");
		// The salt key value itself is never logged, only whether it is set; the auth id is logged
		// in full.
		Debug.Log ("----- saltkey : " + (string.IsNullOrEmpty (saltkey) ? "(empty)" : "(set)"));
		Debug.Log ("----- authid : " + authid);
		JsonRpc.instance.SessionCheck (authid, (JsonRpc.SessionCheckRes res) => {
			if (res.res == 0) {
				onSuccess ();
			} else {
				onError (res.errmsg);
			}
		}, onError);
	}

	//マスター１つダウンロードして読み込む（ログイン用）
	public static void DownloadMst(Action onSuccess, JsonRpc.OnErrorCallback onError, ProgressGauge progress){
		if(messagepack){
			JsonRpc.instance.MasterStartup((JsonRpc.MasterStartupRes res)=>{
				if(res.res == 0){
					byte[]key = new byte[16];
					// Only the first 16 decoded bytes are used as the key. Array.Copy throws if
					// the decoded data is shorter than 16 bytes.
					Array.Copy(Convert.FromBase64String(res.data_dl_key),key,16);
					
					Func<int,string>bytes2str = delegate(int i) {
						// The int argument is ignored. The function always returns the lowercase
						// hex MD5 of the key, which is 32 characters long.
						return BitConverter.ToString(new System.Security.Cryptography.MD5CryptoServiceProvider().ComputeHash(key)).Replace("-", "").ToLower();
					};
					
					string save_keyname = res.data_dl_url + "?d=" + bytes2str(0); //ダウンロードファイル名
					
					if (progress != null) {
						progress.IncColony ();
					}
					
					//ダウンロード
					JsonRpc.instance.DownloadSignleFile(save_keyname,(WWW www)=>{
						if (progress != null) {
							progress.IncColony ();
						}
						
						// The same 16-byte key is passed to the decoder. Including the increments
						// at 500 and 506, this branch advances the gauge three times before
						// onSuccess runs.
						MasterDecoder.Decode(www.bytes, key,(JsonRpc.MasterDownloadRes res2)=>{
							if (progress != null) {
								progress.IncColony ();
							}
							
							//初期セットアップ
							MasterDecoder.SetupMaster(res2);
							onSuccess ();
						},onError);
					},onError);
				}else{
					onError(res.errmsg);
				}
			}, onError);
		}else{
			// This branch advances no progress step of its own.
			JsonRpc.instance.MasterDownload ((JsonRpc.MasterDownloadRes res) => {
				if (res.res == 0) {
					MasterDecoder.SetupMaster (res);
					onSuccess ();
				} else {
					onError (res.errmsg);
				}
			}, onError);
		}
	}

	private static void GetUserData (Action onSuccess, JsonRpc.OnErrorCallback onError, ProgressGauge progress)
	{
		// The response objects are not read here; each step only advances the gauge and starts the
		// next one.
		Player.GetUserInfo ((JsonRpc.UserRes res) => {
			if (progress != null) {
				progress.IncColony ();
			}

			GetFriendData (onSuccess, onError, progress);
		}, onError);
	}

	private static void GetFriendData (Action onSuccess, JsonRpc.OnErrorCallback onError, ProgressGauge progress)
	{
		Player.GetFriendInfo (0L, (JsonRpc.FriendRes res) => {
			if (progress != null) {
				progress.IncColony ();
			}

			GetQuestData (WorldType.Normal, 0, onSuccess, onError, progress);
		}, onError);
	}

	private static void GetQuestData (WorldType world_type, int world_id, Action onSuccess, JsonRpc.OnErrorCallback onError, ProgressGauge progress)
	{
		Player.GetQuestInfo (world_type, world_id, (JsonRpc.QuestRes res) => {
			if (progress != null) {
				progress.IncColony ();
			}

		// Because this null check is the last step of the chain, a null onSuccess lets the whole
		// login complete silently.
		if(onSuccess!=null){
			onSuccess ();
		}
		}, onError);
	}

	/// <summary>
	/// テスト用
	/// UUID削除
	/// </summary>
	public static void DeleteUUID ()
	{
		// Both stores are wiped, which removes authid and saltkey under every prefix, so
		// isSignuped becomes false.
		PlayerPrefs.DeleteAll ();
		SPlayerPrefs.DeleteAll ();
		
		PlayerPrefs.Save ();
		SPlayerPrefs.Save ();
	}
}
