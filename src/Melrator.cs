using System;
using UnityEngine;



public static partial class Melrator
{
	public static void melratorWebAppNativeToWebCallback( string callback, string message)
        {
        }

        public static void melratorWebAppNativeToWebMessage( string message)
        {
        }


	/// <summary>
	/// Layout values are single bits meant to be OR-ed: TOP | LEFT gives 0x03, CENTER_VERTICAL |
	/// CENTER_HORIZONTAL gives 0x30.
	/// </summary>
	public const int MELRATOR_LAYOUT_ALIGN_TOP = 0x00000001;
	public const int MELRATOR_LAYOUT_ALIGN_LEFT = 0x00000002;
	public const int MELRATOR_LAYOUT_ALIGN_RIGHT = 0x00000004;
	public const int MELRATOR_LAYOUT_ALIGN_BOTTOM = 0x00000008;
	public const int MELRATOR_LAYOUT_CENTER_VERTICAL = 0x00000010;
	public const int MELRATOR_LAYOUT_CENTER_HORIZONTAL = 0x00000020;

	public const int MELRATOR_DURATION_SHORT = 0;
	public const int MELRATOR_DURATION_LONG = 1;

	public const int MELRATOR_FACEBOOK_FLG_ACTIVITY_CON = 0x00000001;

	public enum ImagePickerType
	{
		GALLERY = 0,
		CAMERA
	}

	public enum AlarmActionType
	{
		NOTIFICATION,
		DIALOG
	}

	public enum AlarmLaunchType
	{
		SNS,
		GAME
	}






	/// <summary>
	/// 成功
	/// </summary>
	public const int MELRATOR_SUCCESS = 0;
	/// <summary>
	/// システム・エラー
	/// </summary>
	public const int MELRATOR_ERROR_SYSTEM = (-1);
	/// <summary>
	/// サポートしていない機能です。
	/// </summary>
	public const int MELRATOR_ERROR_NOT_SUPPORT = (-2);
	/// <summary>
	/// メモリー不足。
	/// </summary>
	public const int MELRATOR_ERROR_OUTOFMEMORY = (-3);
	/// <summary>
	/// ファイルI/O
	/// </summary>
	public const int MELRATOR_ERROR_FILE_IO = (-4);
	/// <summary>
	/// パラメーター不正
	/// </summary>
	public const int MELRATOR_ERROR_BAD_ARGUMENT = (-5);
	/// <summary>
	/// ネットワーク接続不可。(オフライン)
	/// </summary>
	public const int MELRATOR_ERROR_NETWORK = (-6);
	/// <summary>
	/// 会員情報が定義されていない。
	/// </summary>
	public const int MELRATOR_ERROR_NO_MEMBERSHIP = (-7);
	/// <summary>
	/// 未定義のサービス
	/// </summary>
	public const int MELRATOR_ERROR_NO_DEFINED = (-8);
	/// <summary>
	/// キャンセル
	/// </summary>
	public const int MELRATOR_ERROR_CANCEL = (-9);
	/// <summary>
	/// 不明
	/// </summary>
	public const int MELRATOR_ERROR_UNKNOWN = (-32768);

	/// <summary>
	/// 購入時、JSON解析に失敗した場合。
	/// </summary>
	public const int MELRATOR_ERROE_PURCHASE_BASE = (-100);
	/// <summary>
	/// Purchase JSON codes run down one by one from -100, so P(63+k) is -100-k: P70 is -107 and P83
	/// is -120. The base constant shares -100 with P63, and -199 is kept apart for the unknown
	/// case.
	/// </summary>
	public const int MELRATOR_ERROR_PURCHASE_JSON_P63 = (-100);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P64 = (-101);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P65 = (-102);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P66 = (-103);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P67 = (-104);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P68 = (-105);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P69 = (-106);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P70 = (-107);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P71 = (-108);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P72 = (-109);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P73 = (-110);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P74 = (-111);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P75 = (-112);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P76 = (-113);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P77 = (-114);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P78 = (-115);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P79 = (-116);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P80 = (-117);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P81 = (-118);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P82 = (-119);
	public const int MELRATOR_ERROR_PURCHASE_JSON_P83 = (-120);
	public const int MELRATOR_ERROR_PURCHASE_JSON_UNKNOWN = (-199);

	/// <summary>
	/// サーバID：ＡＰ
	/// </summary>
	public const int MELRATOR_NETWORK_SERVER_ID_AP = 0;
	/// <summary>
	/// サーバID：さんぼ
	/// </summary>
	public const int MELRATOR_NETWORK_SERVER_ID_SB = 1;





	/// <summary>
	/// サーバID
	/// </summary>
	public enum ServiceID
	{
		/// <summary>
		/// エラー
		/// </summary>
		ERROR = (-1),
		/// <summary>
		/// GAMECENTER
		/// </summary>
		GAMECENTER,
		/// <summary>
		/// TICKET JAPAN
		/// </summary>
		TICKET_JAPAN,
		/// <summary>
		/// TICKET GLOBAL
		/// </summary>
		TICKET_GLOBAL,
		/// <summary>
		/// TICKET AMAZON
		/// </summary>
		TICKET_AMAZON,
		/// <summary>
		/// GAMEBOX
		/// </summary>
		GAMEBOX,
		/// <summary>
		/// TICKET SAMSUNG
		/// </summary>
		TICKET_SAMSUNG,
		/// <summary>
		/// TICKET OPENSOCIAL
		/// </summary>
		TICKET_OPENSOCIAL,
		/// <summary>
		/// APPSTORE コンソール
		/// </summary>
		APPSTORE_CONSOLE,
		/// <summary>
		/// APPSTORE オープンソーシャル
		/// </summary>
		APPSTORE_OPENSOCIAL,
		/// <summary>
		/// WEBスタホ
		/// </summary>
		WEB,
		/// <summary>
		/// TICKET KOREA
		/// </summary>
		TICKET_KOREA,
		/// <summary>
		/// TICKET JAPAN-Amazon
		/// </summary>
		TICKET_JAPAN_AMAZON,
		/// <summary>
		/// TICKET JAPAN OS Amazon
		/// </summary>
		TICKET_JAPAN_AMAZON_OPENSOCIAL,
	};
	/// <summary>
	/// ソーシャルバーコード
	/// </summary>
	public enum SocialCode
	{
		/// <summary>
		/// 成功
		/// </summary>
		SOCIAL_Success =0,
		/// <summary>
		/// データがない
		/// </summary>
		SOCIAL_ERROR_NoData,
		/// <summary>
		/// メモリ不足
		/// </summary>
		SOCIAL_ERROR_OutOfMemory,
		/// <summary>
		/// ネットワークエラー
		/// </summary>
		SOCIAL_ERROR_Network,
		/// <summary>
		/// 不当な値
		/// </summary>
		SOCIAL_ERROR_BadArgument,
		/// <summary>
		/// 未認可
		/// </summary>
		SOCIAL_ERROR_Unauthorized,
		/// <summary>
		/// 禁止
		/// </summary>
		SOCIAL_ERROR_Forbidden,
	};


	/// <summary>
	/// Reports MELRATOR_ERROR_NOT_SUPPORT and leaves buf null, so callers must check the code
	/// before using buf.
	/// </summary>
	public static int GetAppBuildNumber(out string buf) {
		buf = null;
		return MELRATOR_ERROR_NOT_SUPPORT;
	}
	/// <summary>
	/// The native query is bracketed by attach and detach. The JSON output is discarded, and only
	/// the string result comes back in buf.
	/// </summary>
	public static int GetAppId(out string buf) {
		buf = null;
		MelratorUtils.attach ();
		string jsonData;
		int result = MelratorUtils.UnityToNativeOutputMessage ("getApplicationId", out buf, out jsonData);
		MelratorUtils.detach ();

		return result;
	}
	public static int GetAppVersion(out string buf) {
		buf = null;
		return MELRATOR_ERROR_NOT_SUPPORT;
	}

	/// <summary>
	/// Always returns ServiceID.ERROR, which is -1. The enum counts up from GAMECENTER at 0.
	/// </summary>
	public static ServiceID GetServiceId() {
		return ServiceID.ERROR;
	}

	public static int GetUserNumber(out string buf){
		buf = null;
		MelratorUtils.attach ();
		string jsonData;
		int result = MelratorUtils.UnityToNativeOutputMessage ("melratorUserId", out buf, out jsonData);
		MelratorUtils.detach ();

		return result;
	}

	/// <summary>
	/// Not cached, so each call goes to native. MelratorDelegates.GetRequestToken keeps the cached
	/// copy.
	/// </summary>
	public static int GetRequestToken(out string buf){
		buf = null;

		MelratorUtils.attach ();
		string jsonData;
		int result = MelratorUtils.UnityToNativeOutputMessage ("melratorRequestToken", out buf, out jsonData);
		MelratorUtils.detach ();

		return result;
	}

	





	public static int SetProgressVisibility(bool isVisible) {
		return MELRATOR_ERROR_NOT_SUPPORT;
	}
	public static void SetProgressLayout(int layout) {
	}
	public static int SetProgressAnimation(string filepath) {
		return MELRATOR_ERROR_NOT_SUPPORT;
	}


	public static int GalleryAddFile(string filepath) {
		return MELRATOR_ERROR_NOT_SUPPORT;
	}

	public static int SetClipboardText(String text) {

		return MELRATOR_ERROR_NOT_SUPPORT;
	}

	public static int ShowToast(string msg, int duration) {
		return MELRATOR_ERROR_NOT_SUPPORT;
	}

	public static int FacebookFeedMe(string json, bool isDialog) {
		return MELRATOR_ERROR_NOT_SUPPORT;
	}

	public static int AlarmSet(int time,
		int id, AlarmActionType atype, AlarmLaunchType ltype, string msg) {
		return MELRATOR_ERROR_NOT_SUPPORT;
	}

	public static int AlarmCancel(int id) {
		return MELRATOR_ERROR_NOT_SUPPORT;
	}

	/// <summary>
	/// appId is the message argument, and no callback is passed.
	/// </summary>
	public static int LaunchStore(string appId) {
		MelratorUtils.attach();
		int result = MelratorUtils.UnityToNativeMessage ("launchStore", appId, null);
		MelratorUtils.detach();
		return result;
	}

	public static int LaunchAppReview(string appId) {
		MelratorUtils.attach ();
		int result = MelratorUtils.UnityToNativeMessage ("launchStore", appId, null);
		MelratorUtils.detach ();
		return result;
	}

	public static int LaunchApp(string appId) {
		// Android Nativeからも呼ばれる場合があるのでattach detachをしない
		return MELRATOR_ERROR_NOT_SUPPORT;
	}

	public static int SendTextTwitter(String text) {
		return MELRATOR_ERROR_NOT_SUPPORT;
	}

	public static int SendTextTwitterIsAvailable() {
		return MELRATOR_ERROR_NOT_SUPPORT;
	}

	public static int ImagePicker( string savePath, ImagePickerType sourceType) {
		return MELRATOR_ERROR_NOT_SUPPORT;
	}








	//RIGHTNOWのURLパスを取得
	public static string getRightNowURLPath()
	{
		string urlPath = string.Empty;
		string uid = string.Empty;

		//MelratorUtilsとのattach/detachの競合の為
		MelratorUtils.detach();

		// GetUserNumber attaches and detaches on its own. The caller's attach is dropped first and
		// restored afterwards, so the caller's later detach stays balanced.
		int result = GetUserNumber(out uid);

		MelratorUtils.attach();

		// uid is used whatever the result code; if it stays null it concatenates as an empty
		// string. Only the product name is URI-escaped, while cid and uid go in as they are. For
		// example, product "My Game", cid 12 and uid 34 give
		// "rnHelp?appName=My%20Game&cid=12&uid=34".
		urlPath = "rnHelp?appName=" +System.Uri.EscapeUriString(MelratorDelegates.RIGHTNOW_PRODUCT_NAME) + "&cid=" + MelratorDelegates.RIGHTNOW_CID + "&uid=" + uid;
		return urlPath;
	}


	/// <summary>
	/// Returns MELRATOR_ERROR_SYSTEM when the SDK class or its instance is missing. Returns
	/// MELRATOR_SUCCESS when the activity starts, and MELRATOR_ERROR_BAD_ARGUMENT otherwise.
	/// </summary>
	public static int SocialDirectPage( string socialDirectPage ){
		if( MelratorUtils.getMelratorSDK() == null )
			return MELRATOR_ERROR_SYSTEM;

		AndroidJavaObject javaClass = MelratorUtils.getMelratorSDK().CallStatic<AndroidJavaObject>( "getInstance" );
		if( javaClass == null )
	  		return MELRATOR_ERROR_SYSTEM;

		string directUrl;
		int serverId = javaClass.Call<int>("getServerId");
		// Only server id AP selects the first base; every other id, not just SB, selects the
		// second. Both bases end in '/', so socialDirectPage is appended as a relative path.
		if( serverId == MELRATOR_NETWORK_SERVER_ID_AP ){
			directUrl = "https://portal.example/";
		}else{
			directUrl = "https://portal.sb.example/";
		}
		directUrl += socialDirectPage;

		bool result = javaClass.Call<bool>("startSocialDirectPageActivity", directUrl);			
		if (result) {
			return MELRATOR_SUCCESS;
		} else {
			return MELRATOR_ERROR_BAD_ARGUMENT;
		}
	}
};
