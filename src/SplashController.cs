/*
 * Runs the boot sequence as a state machine in Update, and network callbacks move it between
 * states. It first polls for a Melrator user ID and then sends a boot check. MaintenanceCheck then
 * compares the bundled client version with the server's allowed range, and either shows
 * maintenance or a version error, or points ServerAddress at the current or next servers and
 * starts the asset list download. A successful download leads to the token exchange; once SUCCESS
 * is reached and the minimum splash time has passed, the Title scene is loaded. Failures go
 * through RETRY back to PRECONNECT, while a coroutine started in Start fetches maintenance text
 * for the maintenance label.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Splash state machine: checks the client version and maintenance with the server, picks the
/// current or next server, loads the asset list, signs in through Melrator, then opens the Title scene.
/// </summary>
public class SplashController : MonoBehaviour
{
	public string m_StartUrlDevServer1;	// 開発鯖。
	public string m_StartUrlDevServer2;	// アップル審査鯖。
	public string m_StartUrlStaging;		// ステージング鯖。
	public string m_StartUrlRelease;		// リリース鯖。

	public UILabel m_Message;
	public GameObject	m_VersionError;
	public GameObject	m_MaintenanceError;
	public ProgressGauge m_ProgressBar;
	public GameObject m_DebugPanel;
	public GameObject snsButton;
	
	/// <summary>
	/// Starts as PRECONNECT because that is the enum's zero value; Update, the RPC callbacks, the
	/// asset list callbacks and OnScreenTap all change it.
	/// </summary>
	private STATE m_State;
	/// <summary>
	/// CONNECTTEST and CONNECTGGEE are waiting states: Update does nothing in them while a request
	/// is in flight, so each request is sent only once.
	/// </summary>
	private enum STATE
	{
		PRECONNECT = 0,
		IDLE,
		CONNECTTEST,
		RETRY,
		LOOKUPTOKEN,
		CONNECTGGEE,
		SUCCESS,
		MAINTENANCE,
		WITHDRAWAL,
	};

	/// <summary>
	/// When true, OnServer1 to OnServer4 return without changing the server.
	/// </summary>
	private bool		m_AddressInit = false;
	/// <summary>
	/// Earliest realtime at which SUCCESS may change scene; Start sets it two seconds ahead, while
	/// OnServer methods and OnScreenTap pull it to the current time.
	/// </summary>
	private float		m_SplashFinishTime;
	/// <summary>
	/// Shared timer: PRECONNECT and LOOKUPTOKEN count it down from 1 between polls, RETRY counts it
	/// up from 0, and callbacks zero it before entering those states.
	/// </summary>
	private float		m_Wait;
	/// <summary>
	/// Packed value from ParseVersion, compared as a plain int with the server's range.
	/// </summary>
	private int		m_CurrentVersion;
	/// <summary>
	/// Set only when the client is too old or not genuine; once non-empty, every tap opens this
	/// page and does nothing else.
	/// </summary>
	private string		m_DownloadPage;
	/// <summary>
	/// Kept so OnDestroy can stop the maintenance text coroutine.
	/// </summary>
	Coroutine _SetMaintenanceTextCallBack;

	private const string clientVersionFilePath = "ClientVersion";

	/// <summary>
	/// Packs "major.minor.patch" as major&lt;&lt;24 | minor&lt;&lt;16 | patch; missing or
	/// non-numeric parts count as 0. Example: "1.2.3" gives 16777216 + 131072 + 3 = 16908291, and
	/// "2.0" gives 33554432, so comparing ints orders by major first.
	/// </summary>
	private int ParseVersion(string str)
	{
		int result = 0;
		string[] seg = str.Trim().Split('.');
		int major = 0;
		if( 0 < seg.Length ) {
			if(int.TryParse(seg[0], out major) == false) { major = 0; }
		}
		int minor = 0;
		if( 1 < seg.Length ) {
			if(int.TryParse(seg[1], out minor) == false) { minor = 0; }
		}
		int patch = 0;
		if( 2 < seg.Length ) {
			if(int.TryParse(seg[2], out patch) == false) { patch = 0; }
		}
		result = (major << 24) | (minor << 16) | patch;
		return result;
	}
	/// <summary>
	/// Splits at the first ".." into a min and a max, so "1.0.0..1.2.0" gives both ends; a string
	/// without ".." gives min equal to max.
	/// </summary>
	private void ParseVersion(string str, out int minVer, out int maxVer)
	{
		int index;
		if(0 <= (index = str.IndexOf(".."))){
			minVer = ParseVersion(str.Substring(0, index));
			maxVer = ParseVersion(str.Substring(index+"..".Length));
		}else{
			maxVer = minVer = ParseVersion(str);
		}
	}

	/// <summary>
	/// Stops the maintenance text coroutine so it cannot write to the label after this object is
	/// gone.
	/// </summary>
	void OnDestroy()
	{
		if (null != _SetMaintenanceTextCallBack)
		{
			this.StopCoroutine(_SetMaintenanceTextCallBack);
		}
		_SetMaintenanceTextCallBack = null;
	}

	/// <summary>
	/// Reads the client version here so it is ready before any boot check response arrives; the
	/// crash report URL stays empty until a server is chosen.
	/// </summary>
	void Awake()
	{
		Application.backgroundLoadingPriority = ThreadPriority.High;
		ServerAddress.Init();
		LoginController.Init();
		ErrorLog.SSetUrl(string.Empty);
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = Player.DEFAULTFRAMERATE;
		Time.timeScale = 1.0f;

		TextAsset ver = Resources.Load(clientVersionFilePath) as TextAsset;

		m_CurrentVersion = ParseVersion(ver.text);
	}

	/// <summary>
	/// Resets every AutoReconnection handler and removes an earlier MenuGameData. When servers are
	/// not selectable, it picks one by build index; an index outside 1 to 4 leaves IDLE waiting
	/// until something sets an asset server address.
	/// </summary>
	void Start()
	{
	    snsButton.SetActive(false);
		foreach (var h in JsonRpc.instance.AllHandler())
		{
			var ar = h as AutoReconnection;
			if (ar != null) ar.Reset();
		}

		if (MenuGameData.GetInstance() != null)
		{
			MenuGameData.GetInstance().Suicide();
		}

		SoundManager.PlayBGM(SoundManager.BGM_NULL);
		
		if(!BuildConfig.ServerSelectable())
		{
			switch (BuildConfig.ServerIndex())
			{
			case 1:
				OnServer1();
				break;

			case 2:
				OnServer2();
				break;

			case 3:
				OnServer3();
				break;

			case 4:
				OnServer4();
				break;
			}
		}
		
		m_Message.text = "";
		m_ProgressBar.ProgressReset();
		// IncColony is called after the version check and after the login lookup, and SUCCESS also
		// calls it on every frame it runs.
		m_ProgressBar.InitColony(3);	// Title.バージョンチェック,ログインチェック,
		m_SplashFinishTime = Time.realtimeSinceStartup+2.0f;

		// Started here so the maintenance text download runs alongside the boot states.
		_SetMaintenanceTextCallBack = StartCoroutine(SetMaintenanceText());
	}
	
	void OnSuccessAssetListDownload()
	{
		// Zeroing m_Wait lets LOOKUPTOKEN poll on its first frame.
		m_Wait = 0;
		m_Message.text = "Gゲーに接続";
		m_State = STATE.LOOKUPTOKEN;
	}
	
	/// <summary>
	/// Each failure immediately starts a new asset list download with the same callbacks, but with
	/// AssetBundleController's own server name and postfix and the retry progress handler.
	/// </summary>
	void OnErrorAssetListDownload()
	{
		m_Message.text = "データ情報の取得 (code:3)";
		m_ProgressBar.InitCell(1);
		AssetBundleController.instance.Init(
			AssetBundleController.serverName,
			AssetBundleController.dirPostfix,
			ServerAddress.MaintenanceID,
			OnSuccessAssetListDownload,
			OnErrorAssetListDownload,
			OnVersionErrorAssetListDownload,
			OnVersionDownloadRetryProgress
		);
	}

	void OnVersionErrorAssetListDownload()
	{
		m_Message.text = "";
		m_ProgressBar.ResetColony();
		m_VersionError.SetActive(true);
	}
	
	void OnVersionDownloadProgress(float progress)
	{
		m_ProgressBar.CellSubProgress(progress);
	}
	
	void OnVersionDownloadRetryProgress(float progress)
	{
		m_ProgressBar.CellSubProgress(progress);
	}

	/// <summary>
	/// Checked in order: a pending download page wins, then maintenance or withdrawal returns to
	/// PRECONNECT to restart the whole sequence. Any tap that gets past the first check also
	/// removes the remaining splash wait.
	/// </summary>
	private void OnScreenTap()
	{
		if(false == string.IsNullOrEmpty(m_DownloadPage))
		{
			Application.OpenURL(m_DownloadPage);
			return;
		}else
		if(m_State == STATE.MAINTENANCE || m_State == STATE.WITHDRAWAL){
			m_MaintenanceError.SetActive(false);
			m_State = STATE.PRECONNECT;
		}
		m_SplashFinishTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Runs one frame after the boot check reply. Branches are tried in order: maintenance, then
	/// client older than the minimum or not genuine, then client newer than the maximum, then the
	/// current servers. Example: with range "1.0.0..1.2.0", client 1.3.0 goes to the next servers,
	/// 1.1.0 to the current ones, and 0.9.0 to the version error.
	/// </summary>
	private IEnumerator MaintenanceCheck(JsonRpc.BootCheckRes res)
	{
		yield return null;
		if(res.res == 0)
		{
			int jobs_flag;
			if( false == int.TryParse(res.jobs_flag, out jobs_flag) ) { jobs_flag = 0; }
			m_Message.text = "";
			int require_client_min_version;
			int require_client_max_version;
			ParseVersion(res.require_client_android_version, out require_client_min_version, out require_client_max_version);
			// Holds in the maintenance and version error branches; both server branches overwrite
			// it.
			ServerAddress.inNextServer  =  (require_client_max_version < m_CurrentVersion);
			ServerAddress.inBossFlag  =  false; // 間に合わない
			
			ServerAddress.disableCustomerReviewFlag     = (0 != res.customer_review_android);
			ServerAddress.disableCustomerRewardFlag     = (0 != res.customer_reward_android);
			ServerAddress.disableFriendInviteFlag       = (0 != res.friend_invite_android);
			ServerAddress.disableSerialFlag             = (0 != res.serial_android);
			ServerAddress.disableMelratorSnsFlag            = (0 != res.melrator_sns_android);
			ServerAddress.disableTutorialShortcut       = (0 != res.tutorial_shortcut_android);

			// A zero id is replaced by the current time in binary form, so it differs on each
			// boot.
			ServerAddress.MaintenanceID = (res.maintenance_id == 0) ? System.DateTime.Now.ToBinary() : res.maintenance_id; //サーバがまだ追従してない対処
			ServerAddress.ContinueID = res.continue_id;

			if (ServerAddress.disableMelratorSns())
		      snsButton.SetActive(false);
		    else
		      snsButton.SetActive(true);
			
			// メンテナンス中
			if (res.maintenance)
			{
				m_ProgressBar.ResetColony();
				m_MaintenanceError.SetActive(true);
				m_MaintenanceError.GetComponent<UILabel>().text = res.maintenance_message;
				m_State = STATE.MAINTENANCE;
			// クライアントバージョンが違う
			}else if (m_CurrentVersion < require_client_min_version || ! Application.genuine)
			{
				m_ProgressBar.ResetColony();
				m_VersionError.SetActive(true);
				m_DownloadPage = res.android_download_url;
			}else
			// リリースされたサーバ
			if (require_client_max_version < m_CurrentVersion)
			{
				m_ProgressBar.IncColony();
				m_ProgressBar.InitCell(1);
				m_Message.text = "データ情報の取得";
				ServerAddress.inNextServer = true;
				ServerAddress.ServerID = res.next_api_server;
				ServerAddress.AssetServerAddress = res.next_assets_url;
				ServerAddress.APIServerAddress = res.next_api_server;
				// Crash reports go to error/crashreport under the chosen API server.
				ErrorLog.SSetUrl(ServerAddress.APIServerAddress + "error/crashreport");

				// ForceHTTP is only ever set here, never cleared; IDLE copies it into JsonRpc on
				// the next boot check.
				if( ServerAddress.APIServerAddress.StartsWith("http://203.0.113.10/")
				 || ServerAddress.APIServerAddress.StartsWith("http://203.0.113.11/")
				 || ServerAddress.APIServerAddress.StartsWith("http://203.0.113.12:10080/")
				 || ServerAddress.APIServerAddress.StartsWith("http://203.0.113.12/")
				) {
					ServerAddress.ForceHTTP = true;
				}

				// The state stays CONNECTTEST; only the asset list callbacks move it on.
				AssetBundleController.instance.Init(
					ServerAddress.AssetServerAddress,
					ServerAddress.AssetDirPostfix,
					ServerAddress.MaintenanceID,
					OnSuccessAssetListDownload,
					OnErrorAssetListDownload,
					OnVersionErrorAssetListDownload,
					OnVersionDownloadProgress
				);
				
			}else
			// アップデート待ちのサーバ
			{
				m_ProgressBar.IncColony();
				m_ProgressBar.InitCell(1);
				m_Message.text = "データ情報の取得";
				// Unlike the next-server branch, this one leaves ServerID and ForceHTTP unchanged.
				ServerAddress.inNextServer = false;
				ServerAddress.AssetServerAddress = res.current_assets_url;
				ServerAddress.APIServerAddress = res.current_api_server;
				ErrorLog.SSetUrl(ServerAddress.APIServerAddress + "error/crashreport");
				
				AssetBundleController.instance.Init(
					ServerAddress.AssetServerAddress,
					ServerAddress.AssetDirPostfix,
					ServerAddress.MaintenanceID,
					OnSuccessAssetListDownload,
					OnErrorAssetListDownload,
					OnVersionErrorAssetListDownload,
					OnVersionDownloadProgress
				);
			}
			
		}else
		{
			m_Message.text = "バージョンチェック (code:1)";
			m_Wait = 0;
			// A nonzero res from the boot check is retried like a network error.
			m_State = STATE.RETRY;
		}
	}

	void Update()
	{
		switch(m_State)
		{
		case STATE.PRECONNECT:
			if(m_Wait <= 0)
			{
				string ggeeuserid;
				// While Melrator is not logged in, polls once per second; logged in but with no ID
				// counts as withdrawal and returns to the platform top.
				if(MelratorDelegates.GetMelraTorID(out ggeeuserid))
				{
					LoginController.melratorUserID = ggeeuserid;
					m_State = STATE.IDLE;
				}else
				if(!MelratorDelegates.Logined){
					m_Message.text = "Gゲーに接続";
					m_Wait = 1.0f;
				}else{
					m_Message.text = "";
					m_ProgressBar.ResetColony();
					MelratorJacket.RequestNavigateToTop();
					m_State = STATE.WITHDRAWAL;
				}
			}else
			{
				m_Wait -= RealTime.deltaTime;
			}
			break;
			
		case STATE.IDLE:
			// Waits until an asset server address exists; the state becomes CONNECTTEST before the
			// call, so the boot check is not sent again on later frames.
			if(false == string.IsNullOrEmpty(ServerAddress.AssetServerAddress))
			{
		 		m_Message.text = "バージョンチェック";
				m_ProgressBar.ResetColony();
				m_State = STATE.CONNECTTEST;
				JsonRpc.instance.DomainName = ServerAddress.APIServerAddress;
				JsonRpc.instance.ForceHTTP = ServerAddress.ForceHTTP;
				JsonRpc.instance.BootCheck(LoginController.authid, LoginController.melratorUserID, (res) =>
				{
					StartCoroutine(MaintenanceCheck(res));
				}, (error) =>
				{
					// Only the exact error string "CODE:7" leads to maintenance, which is not
					// retried; any other error goes to RETRY.
					if (string.Compare(error, "CODE:7") == 0)
					{
						// Gポイント連携の影響によるサーバ全止め
						// ゲームの状態を terminate に移行
						m_ProgressBar.ResetColony();
						m_MaintenanceError.SetActive(true);
						m_MaintenanceError.GetComponent<UILabel>().text = "メンテナンス中です。";
						m_State = STATE.MAINTENANCE;
					}else
					{
						m_Message.text = "バージョンチェック (code:2)";
						m_Wait = 0;
						m_State = STATE.RETRY;
					}
				});
			}
			break;
		
		case STATE.CONNECTTEST:
			break;
		
		// After more than 15 it returns to PRECONNECT with m_Wait still above 15. PRECONNECT then
		// counts that same amount back down before polling, so one retry waits about twice as long
		// in all.
		case STATE.RETRY:
			m_Wait += RealTime.deltaTime;
			if(15 < m_Wait)
			{
				m_State = STATE.PRECONNECT;
			}
			break;
		
		// All three Melrator values must be available at once. The state moves to CONNECTGGEE
		// before the token request so it is sent only once; a reply of "(error)" is code 6, a
		// nonzero res is code 5, another error string is code 4, and "CODE:7" means maintenance.
		case STATE.LOOKUPTOKEN:
		{
			if(m_Wait <= 0)
			{
				string melratorUserID;
				string melratorAppID;
				string requestToken;
				if(MelratorDelegates.GetMelraTorID(out melratorUserID) &&
				   MelratorDelegates.GetAppId(out melratorAppID) &&
				   MelratorDelegates.GetRequestToken(out requestToken))
				{
					LoginController.melratorUserID = melratorUserID;
					LoginController.melratorAppId = melratorAppID;
					m_ProgressBar.IncColony();
					m_Message.text = "Gゲーに接続";
					m_State = STATE.CONNECTGGEE;
					JsonRpc.instance.AuthRequest_token(LoginController.melratorUserID, requestToken, melratorAppID, (res) =>
					{
						if(res.res == 0)
						{
							if("(error)".CompareTo(res.melrator_token) == 0)
							{
								m_Message.text = "ログインチェック (code:6)";
								m_Wait = 0;
								m_State = STATE.RETRY;
							}else
							{
								LoginController.melratorAccessToken = res.melrator_token;
								m_State = STATE.SUCCESS;
							}
						}else
						{
							m_Message.text = "ログインチェック (code:5)";
							m_Wait = 0;
							m_State = STATE.RETRY;
						}
					},
					(error) =>
					{
						if (string.Compare(error, "CODE:7") == 0)
						{
							// Gポイント連携の影響によるサーバ全止め
							// ゲームの状態を terminate に移行
							m_ProgressBar.ResetColony();
							m_MaintenanceError.SetActive(true);
							m_MaintenanceError.GetComponent<UILabel>().text = "メンテナンス中です。";
							m_State = STATE.MAINTENANCE;
						}else
						{
							m_Message.text = "ログインチェック (code:4)";
							m_Wait = 0;
							m_State = STATE.RETRY;
						}
					});
				}else
				if(!MelratorDelegates.Logined){
					m_Message.text = "Gゲーに接続";
					m_Wait = 1.0f;
				}else{
					m_Message.text = "";
					m_ProgressBar.ResetColony();
					MelratorJacket.RequestNavigateToTop();
					m_State = STATE.WITHDRAWAL;
				}
			}else
			{
				m_Wait -= RealTime.deltaTime;
			}
			break;
			}
		
		case STATE.CONNECTGGEE:
			break;
		
		case STATE.MAINTENANCE:
			// Runs on every frame while in maintenance, until OnScreenTap sets PRECONNECT.
			JsonRpc.instance.CriticalErrorCode = 0;
			m_Message.text = "";
			break;
			
		case STATE.SUCCESS:
		{
			m_ProgressBar.IncColony();
			m_Message.text = "";
			// Disabling the component stops Update, so the scene change is requested only once.
			if(m_SplashFinishTime <= Time.realtimeSinceStartup)
			{
				SceneFade.instance.ChangeScene("Title");
				this.enabled = false;
			}
			break;
		}

		}
	}

	
	/// <summary>
	/// Hides the debug panel, sets the server from the build option and removes the splash wait;
	/// OnServer2 and OnServer3 follow the same pattern.
	/// </summary>
	public void OnServer1()
	{
		if(m_AddressInit) return;
		m_DebugPanel.SetActive(false);
		ServerAddress.SetDefaultServer1(BuildConfig.ServerOption());
		m_SplashFinishTime = Time.realtimeSinceStartup;
	}
	
	public void OnServer2()
	{
		if(m_AddressInit) return;
		m_DebugPanel.SetActive(false);
		ServerAddress.SetDefaultServer2(BuildConfig.ServerOption());
		m_SplashFinishTime = Time.realtimeSinceStartup;
	}
	
	public void OnServer3()
	{
		if(m_AddressInit) return;
		m_DebugPanel.SetActive(false);
		ServerAddress.SetDefaultServer3(BuildConfig.ServerOption());
		m_SplashFinishTime = Time.realtimeSinceStartup;
	}
	
	public void OnServer4()
	{
		if(m_AddressInit) return;
		m_DebugPanel.SetActive(false);
		// Unlike the other three, this server setup takes no build option.
		ServerAddress.SetDefaultServer4();
		m_SplashFinishTime = Time.realtimeSinceStartup;
	}	

	//運営バナーからの離脱
	public void OnButton_OfficialSite()
	{
		print("OnButton_OfficialSite");
		string title = "確認";
		string text = "姫王と最後の騎士団\n公式サイトを\nブラウザで開きますか？";
		// Passes this GameObject and the method name OpenBrowser to the dialog.
		MessageDialogSimple.instance.BeginOpen( title, text, 0.25f, gameObject, "OpenBrowser" );
	}

	//運営バナーからの離脱
	public void OpenBrowser()
	{
		Application.OpenURL(   "http://game.example/"   );	
	}

	/// <summary>
	/// Downloads the maintenance text and downloads again, right after each reply, until the body
	/// contains the word being searched for. It then waits until the state is MAINTENANCE and
	/// replaces whatever label text MaintenanceCheck or the CODE:7 handler wrote.
	/// </summary>
	public IEnumerator SetMaintenanceText()
	{
		string url = "http://www.game.example/maintenance.txt";
		var www = new WWW(url);

		yield return www;

		Debug.Log("url:" + www.url);

		// An error is only logged; the body is still searched.
		if (false == string.IsNullOrEmpty(www.error))
		{
			Debug.LogWarning("error:" + www.error);
		}
		var rtext = www.text;
		if (rtext.IndexOf("メンテナンス") < 0)
		{
			while (rtext.IndexOf("メンテナンス") < 0)
			{
				www.Dispose();
				www = new WWW(url);
				yield return www;
				rtext = www.text;
			}
		}
		www.Dispose();
		Debug.LogWarning("Finish:text=" + rtext);

		// Checks at the end of each frame, so the text lands after the Update or coroutine that
		// entered MAINTENANCE has written its own message.
		while (m_State != STATE.MAINTENANCE)
		{
			yield return new WaitForEndOfFrame();
		}

		m_MaintenanceError.GetComponent<UILabel>().text = rtext;
		yield return null;
		_SetMaintenanceTextCallBack = null;
	}

}
