/*
 * Receives SDK callbacks on the Unity side and keeps one persistent instance of itself. didLogin
 * sets a shared static login flag, and the static ID and token getters check that flag. The
 * request token is cached after the first non-empty fetch, and TickTack refreshes it once an hour
 * of time between resumes has added up.
 */
using System;
using UnityEngine;

//SDK連携処理は直接記述ではなく、ここにコールバックが返ってきます。
public class MelratorDelegates : MonoBehaviour {    
	
	#region GGEEタマゴとRIGHTNOW共通定数	
	//RIGHTNOW共通定数
	public const string RIGHTNOW_CID = "TODO";
	/// <summary>
	/// Not const, because the first instance to register overwrites it with the text of the AppName
	/// resource.
	/// </summary>
	public static string RIGHTNOW_PRODUCT_NAME = "TODO";
	#endregion
	
	private static MelratorDelegates m_Instance;	
	private static bool m_Logined = false;
	private static string m_melratorRequestToken = null;

	private void Awake () {

		// The first instance to get here becomes the singleton; every later copy is renamed and
		// destroyed.
		if( this != GetInstanceBeforeStart() ){
			gameObject.name = gameObject.name + "_destroy";
			Destroy( gameObject );
		}
	}

    public static MelratorDelegates GetInstance()
    {
        return m_Instance;
    }

    // ライフサイクル的にAwake中に外からインスタンスを得られないの対処
    public MelratorDelegates GetInstanceBeforeStart()
    {
        if (m_Instance == null)
        {
            m_Instance = this;
            DontDestroyOnLoad(gameObject);

            // リソースフォルダ直下の「AppName」を RIGHTNOW_PRODUCT_NAME として読み取る。
            TextAsset GameNameText = Resources.Load("AppName") as TextAsset;
            RIGHTNOW_PRODUCT_NAME = GameNameText.text;
        }
        return m_Instance;
    }

	public static bool Logined {
		get { return m_Logined; }
	}

	/// <summary>
	/// Returns false with null until didLogin has run. After that it returns true only when the
	/// user number is non-empty, whatever code the call returns.
	/// </summary>
	public static bool GetMelraTorID(out string melratorUid) {

		melratorUid = null;

		if(!m_Logined) {
			return false;
		}

		Melrator.GetUserNumber (out melratorUid);

		return string.IsNullOrEmpty (melratorUid) == false;
	}

	public static bool GetAppId(out string melratorAppId) {

		melratorAppId = null;

		if(!m_Logined) {
			return false;
		}

		Melrator.GetAppId (out melratorAppId);

		return string.IsNullOrEmpty (melratorAppId) == false;
	}


	/// <summary>
	/// A cached token is returned even when not logged in. A new token is cached only when it is
	/// non-empty, so an empty result is fetched again on the next call.
	/// </summary>
	public static bool GetRequestToken(out string melratorRequestToken) {
		if( m_melratorRequestToken != null ){
			melratorRequestToken = m_melratorRequestToken;
			return true;
		}

		melratorRequestToken = null;

		if(!m_Logined) {
			return false;
		}

		Melrator.GetRequestToken (out melratorRequestToken);

		if( string.IsNullOrEmpty (melratorRequestToken) == false ){
			m_melratorRequestToken = melratorRequestToken;
			return true;
		}
		return false;
	}

	void Start () {        
        MelratorUtils.Log( "Start" );
		MelratorUtils.InitializeInMainThread();
    }
	
	DateTime m_PrevTime = new DateTime();
	float m_SumDT = 0;

	public void TickTack(){
		DateTime now = DateTime.Now;
		// Ticks are 100 ns, so multiplying by 1e-7 gives seconds. m_PrevTime starts at the default
		// DateTime, so the first dt is huge and triggers a refresh. A negative dt, such as from a
		// clock change, is ignored.
		float dt = now.Subtract(m_PrevTime).Ticks * 1e-7f;
		m_PrevTime = now;
		if( 0 < dt ){
			m_SumDT += dt;
		}

		// Resumes 40 and then 30 minutes apart add up to 4200 s, so the second resume triggers a
		// refresh and the sum resets.
		if( m_SumDT < 3600 )
			return;
		m_SumDT = 0;

		string melratorRequestToken;
		if( m_Logined ){
			Melrator.GetRequestToken(out melratorRequestToken);
			if( string.IsNullOrEmpty (melratorRequestToken) == false )
				m_melratorRequestToken = melratorRequestToken;
		}
	}

	// JsonRpc keeps its queue running while this is true. Every SDK call here returns at once (or runs on
	// its own thread), so no request is ever left pending.
	public bool TryCompleteRequest(){
		return false;
	}

	public System.Collections.IEnumerator Yield(){
		yield return null;
	}

	public void OnApplicationPause( bool paused ){
		if( false == paused )
			TickTack();
	}

	//******************** コールバックメッセージ
	void didLogin(string message)
	{
        MelratorUtils.Log("didLogin"+message);
        m_Logined = true;
	}

	void didActivated(string message)
	{
        MelratorUtils.Log("didActivated"+message);
	}

	void didInactivated(string message)
	{
        MelratorUtils.Log("didInactivated"+message);
	}

	void removeSessionData(string message)
	{
        MelratorUtils.Log("removeSessionData"+message);

	}

	void logEnable(string enable)
	{
		// Null or "0" turns logging off; any other integer turns it on.
		MelratorUtils.EnableLog ((enable == null || int.Parse(enable) == 0) ? false : true);
	}

	private void webToNativeMessage(string arg)
	{
		if( arg == null || arg == string.Empty ){
			return;
		}
		int cbPos = arg.IndexOf( ':' );
		string callback = null;
		// A colon at index 0 does not count as a separator: ":hi" stays whole, while "cb:hi" gives
		// callback "cb" and message "hi".
		if( 0 < cbPos ){
			callback = arg.Substring( 0, cbPos );
		}else{
			cbPos = -1;
		}
		string message = arg.Substring( cbPos + 1 );
		MelratorUtils.Log( "message = " + message );
		if( null != callback ){
			MelratorUtils.Log( "callback = " + callback );
		}
	}

	#region GGEEタマゴバナー系

	public void StartSocialDirectPageActivity()
	{
		// The worker thread pairs its own attach with detach around both SDK calls.
		System.Threading.Thread th = new System.Threading.Thread(startSocialDirectPageActivityProc);
		th.Start();
	}

	private void startSocialDirectPageActivityProc()
	{

		MelratorUtils.attach();

		//システムリソースサーバのURLを取得
		string urlPath = Melrator.getRightNowURLPath();

		Melrator.SocialDirectPage(urlPath);

		MelratorUtils.detach();
	}

	#endregion



}
