/*
 * Tracks whether an auto-work reward is ready by polling the server, and keeps the answers in
 * static fields that other code reads through the static properties. Start and each app resume
 * post a reward check. When the server returns a time left, CheckerRetake waits until about that
 * moment and checks again. When it returns none, the reward count is fetched, and a zero count
 * re-enters CheckerRetake. InitGetReward clears all reward state and stops CheckerRetake before a
 * new check, and the maximum reward count is fetched once on Start.
 */
using UnityEngine;
using System.Collections;
using System;
using static JsonRpc;

public class AutoWorkingManager : MonoBehaviour {	
	private static AutoWorkingManager	_Instance  = null;	
	private static bool _IsGetRewardCheck = false;
	/// <summary>
	/// Set true once a check hands off to CheckerRetake, and set false after CheckerRetake posts
	/// its own check; while it is true, AutoWorkRewardChecker returns without posting.
	/// </summary>
	private static bool _IsPlayAutoWorkRewardChecker = false;	
	/// <summary>
	/// Time-left string from the server. An empty string means no wait is pending; otherwise
	/// CheckerRetake parses it with DateTime.Parse.
	/// </summary>
	private static string _TimeLeft = string.Empty ;
    private static int _RewardNum = 0;
	//指定回数の取得
	private static int _LimitCount = 0;


	public static AutoWorkingManager Instance{
		get{ return _Instance; }
	}
	
	public static bool IsGetRewardCheck{
		get{ return _IsGetRewardCheck; }
	}
	public static bool IsPlayAutoWorkRewardChecker{
		get{
			return _IsPlayAutoWorkRewardChecker;
		}
	}
		
	public static string GetTimeLeft{
		get{
			return _TimeLeft;
		}
	}
    public static int GetRewardNum
    {
        get {
            return _RewardNum;
        }
    }

	void Start () {
		_Instance = this;
		
		//サーバにポストして報酬フラグをチェック　⇒　リロード
		StartCoroutine(AutoWorkRewardChecker(this.gameObject));

		// 上限数をループしてつなぎ込む
		StartCoroutine( GetLimitCount() );
		
	}

	void Update () {
	}
	
	public void Awake(){
		_Instance = this;
	}
	
	public void OnDestroy(){
		StopCoroutine(AutoWorkRewardChecker(this.gameObject));
	}

	void OnApplicationPause(bool pauseStatus) {
		//スリープ
		if(pauseStatus){
			Debug.Log("applicationWillResignActive or onPause");
		}
		//アプリ復帰
		else{
			Debug.Log("applicationDidBecomeActive or onResume");

			// Clears the old flag and time and stops any pending CheckerRetake, so the resumed
			// check starts from a blank state.
			InitGetReward();
			StartCoroutine_RewardChecker (this.gameObject);
		}
	}

	IEnumerator CheckerRetake(){
		// The current time is shifted nine hours ahead of UTC, and the server's time-left value is
		// compared against this clock.
		DateTime now = DateTime.UtcNow.Add(new TimeSpan(9,0,0));
		//残り時間が無い(おつかい中でない)ときは待つものが無いので終了
		if (string.IsNullOrEmpty(GetTimeLeft)) yield break;
		TimeSpan duration = DateTime.Parse(GetTimeLeft) - now;
		// Only the hours, minutes and seconds of the gap are summed; a gap of 1:02:03 gives 3723
		// s, plus the 5 s margin makes 3728 s.
		float second = duration.Seconds;
		second += ( duration.Minutes * 60 );
		second += ( duration.Hours * 60 * 60 );
		//約5秒後
		second += 5.0f;
		yield return new WaitForSeconds(second);
        MenuNetworkManager.PostAutoworkCheck_reward(this.gameObject, delegate(AutoworkCheck_rewardRes res) {
            if (!string.IsNullOrEmpty(res.errmsg))
                Debug.Log("エラー:" + res.errmsg);
            Debug.LogWarning("PostAutoworkCheck_reward:" + res.rewardflg + ",timeleft=" + res.time_left);
            _IsGetRewardCheck = res.rewardflg;
            _TimeLeft = res.time_left;
            //取得可能か判定
            if (!string.IsNullOrEmpty(_TimeLeft) )
            {
                // Started by name so that StopCoroutine("CheckerRetake") in InitGetReward can
                // cancel it.
                _Instance.StartCoroutine("CheckerRetake");
            }
            else {
                MenuNetworkManager.PostAutoworkGet_reward_num(this.gameObject, delegate(AutoworkGet_reward_numRes numres) {
                    Debug.Log("rewardNum=" + numres.rewardnum);
                    _RewardNum = numres.rewardnum;
                    if (_RewardNum == 0) {
                        _Instance.StartCoroutine("CheckerRetake");
                    }
                });
            }
        }, false);
		// Runs right after the post is sent and before its callback, so a later
		// AutoWorkRewardChecker call can post again.
		_IsPlayAutoWorkRewardChecker = false;
		Debug.LogWarning("Fin CheckerRetake");
		yield return null;
	}
	
	static IEnumerator AutoWorkRewardChecker(GameObject gameObject){
		//サーバに問い合わせ中 or すでに取得中はチェック入らない
		if( _IsPlayAutoWorkRewardChecker){
			yield break;
		}
		//サーバにポストして報酬フラグをチェック　⇒　リロード
        MenuNetworkManager.PostAutoworkCheck_reward(gameObject, delegate (AutoworkCheck_rewardRes res) {
            if (!string.IsNullOrEmpty(res.errmsg))
                Debug.Log("エラー:" + res.errmsg);
            _IsGetRewardCheck = res.rewardflg;
            _TimeLeft = res.time_left;
            //取得可能か判定
            if (!string.IsNullOrEmpty(_TimeLeft) )
            {
                _Instance.StartCoroutine("CheckerRetake");
                //common_requestされるのでこの後はコルーチンを開始しない
                _IsPlayAutoWorkRewardChecker = true;
            }
            else
            {
                MenuNetworkManager.PostAutoworkGet_reward_num(gameObject, delegate (AutoworkGet_reward_numRes numres) {
                    Debug.Log("rewardNum=" + numres.rewardnum);
                    _RewardNum = numres.rewardnum;
                    if (_RewardNum == 0) {
                        _Instance.StartCoroutine("CheckerRetake");
                    }
                });
            }
        }, false);
		yield return null;
	}
	
	public static void StartCoroutine_RewardChecker(GameObject gameObject){
		//オートワーク開放前はチェックしない
		if( !Player.IsOpen_AutoWork ){
			return;	
		}
		
		// Without an instance there is no MonoBehaviour to run the coroutine, so the call does
		// nothing.
		if( _Instance != null ){
			_Instance.StartCoroutine(AutoWorkRewardChecker(gameObject));
		}
	}
	
	public static void StopCoroutine_RewardChecker(){
		if( _Instance != null ){
			_Instance.StopCoroutine(AutoWorkRewardChecker(null));
		}
	}
	
	public static void InitGetReward(){
		if( _Instance != null ){
			_IsGetRewardCheck = false;
			_TimeLeft = string.Empty;
			_Instance.StopCoroutine(AutoWorkRewardChecker(null));
			_Instance.StopCoroutine("CheckerRetake");
			_IsPlayAutoWorkRewardChecker = false;
            _RewardNum = 0;
		}
	}
	
	public static int LimitCount {
		get {
			return _LimitCount;
		}
	}
	
	IEnumerator GetLimitCount(){
		// LimitCount reads 0 until the server answer arrives and the callback stores the maximum.
		_LimitCount = 0;
        MenuNetworkManager.PostAutoworkGet_max_reward_num(this.gameObject, delegate (AutoworkGet_max_reward_numRes res) {
            _LimitCount  = res.maxrewardnum;
        });
		yield return null ;
	}
}
