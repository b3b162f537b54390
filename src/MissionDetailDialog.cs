/*
 * Fills a popup with one mission's master data and progress, and passes button presses to an owner
 * object by SendMessage. Open stores the mission and looks up its master row. It then sets the
 * title, remaining time, description, reward, detail-link button and progress bar while the base
 * class animates the dialog in. After a reward claim, Update_ResultWindowText shows a result
 * window. Update then runs a timed sequence: it waits for the scale tween, waits out
 * _WaitTimeSecond unless OnResultWindowEnd was called, plays the tween in reverse, and on the next
 * finished pass hides the window and closes the dialog.
 */
using System;
using UnityEngine;

public class MissionDetailDialog : PopupDialogBase {
	[SerializeField] private UISprite		_ProgressBar;
	[SerializeField] private UILabel 		_Title;
	[SerializeField] private UILabel		_TimeLimit;
	[SerializeField] private UILabel 		_Description;
	[SerializeField] private UILabel 		_Reward;
	[SerializeField] private UIButton		_GetRewardButton;
	[SerializeField] private UIButton		_DetailButton;

	private GameObject	_Owner = null;

	private MissionList _Mission;

	private string		_UrlData;

	[SerializeField] private GameObject _ResultWindow_ParentObject;
	[SerializeField] private float      _WaitTimeSecond;
	private float       _StartTimeSecond;
	[SerializeField] private TweenScale _DetailWindow;

	[SerializeField]
	private UILabel _ResultTitle;
	[SerializeField]
	private UILabel _ResultText;
	
	/// <summary>
	/// Second-stage flag for Update. It is false until the reverse tween has been started and true
	/// afterwards, so the next finished pass closes the dialog.
	/// </summary>
	private bool	_CloseDetailWindow;

	[SerializeField]
	private string	_DetailWindowTitle;

	/// <summary>
	/// Set by OnResultWindowEnd. It skips the rest of the wait in Update and makes OnGetRewardClick
	/// ignore further presses.
	/// </summary>
	private bool	_IsCloseWindow;

	public UILabel _ProgressBarLabel_Mission;

	public void Open(GameObject owner, MissionList mission) {
		_Owner = owner;
		_Mission = mission;

		// Set before BeginOpen so the base class's open tweens use 0.15 seconds instead of the
		// serialized value.
		_Duration = 0.15f;

		_ResultWindow_ParentObject.SetActive(false);

		_IsCloseWindow = false;

		BeginOpen ();

		if (mission != null) 
		{
			print("mission : "+mission.mid);
			print("clear : "+mission.clear);
			MstMission mstMission = MstMission.instance;
			MstMission.Param param = mstMission.Search(mission.mid);
			// タイトル
            _Title.text = param.name;

			//遂行終了時間計算
			DateTime Now = DateTime.UtcNow.Add(new TimeSpan(9, 0, 0));	//JST = UTC + 9
			// end_at is parsed and compared to a JST "now", so the span stays positive while the
			// mission is still running.
			TimeSpan span = DateTime.Parse(mission.end_at) - Now;

			string len = string.Empty;
			// Picks the largest nonzero unit: 2 days 5 hours shows days, and 0 days 3 hours shows
			// hours. A span under one minute, or one already past, leaves the text empty.
			if (span.Days > 9999) {
				len = "時間制限なし";
			} else if (span.Days > 0) {
				len = "あと" + span.Days.ToString () + "日";
			} else if (span.Hours > 0) {
				len = "あと" + span.Hours.ToString () + "時間";
			} else if (span.Minutes > 0) {
				len = "あと" + span.Minutes.ToString () + "分";
			}
			_TimeLimit.text = "[222222]"+len;

			// 説明
			_Description.text = "[222222]"+param.text;

			// 報酬
			_Reward.text = "[222222]"+param.rewardText;

			// The claim button only takes clicks once the mission is cleared (clear > 0).
			_GetRewardButton.GetComponent<BoxCollider> ().enabled = mission.clear > 0 ? true : false;
			// Deactivating and reactivating the object makes Unity run OnDisable and then OnEnable
			// on the button's components after the collider change.
			_GetRewardButton.gameObject.SetActive (false);
			_GetRewardButton.gameObject.SetActive (true);

			// 詳細URL
			_UrlData = param.detailUrl;
			if (_UrlData != string.Empty) {
				_DetailButton.gameObject.SetActive (true);
			} else {
				_DetailButton.gameObject.SetActive (false);
			}

			// progress is read as a percentage, so 40 gives a fill of 0.4. A mission with clear ==
			// 1 overrides this with a full bar below.
			_ProgressBar.fillAmount = _Mission.progress / 100.0f;

			if (_Mission.clear == 1){
				_ProgressBarLabel_Mission.text	="完了";
				_ProgressBar.fillAmount		= 1.0f;
			}
			else{
				_ProgressBarLabel_Mission.text	="遂行中";
			}

		}
	}

	//　と閉じる
	public void Close() {
		BeginClosePanel ();
	}

	public void OnSortieClick() {
		if (_Owner != null) {
			print ("OnSortieClick");
		}
	}

	public void OnDetailClick() {
		if (_Owner != null) {
			print ("OnDetailClick");
			Debug.Log("URL:"+_UrlData);
			// Opens the detail URL in the in-game browser first, then lets the owner react with
			// the mission as the argument.
			WebViewManager.Instance.OpenBrowser(this.gameObject,_UrlData,"任務詳細",WebViewPanel.FooterType.Default);

			_Owner.SendMessage ("OnDetailClick", _Mission, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnGetRewardClick() {

		if(_IsCloseWindow)
		{	//処理ずみ
			return;
		}

		Debug.Log("mission:"+_Mission.clear);

		if (_Owner != null) {
			_Owner.SendMessage ("OnGetRewardClick", _Mission, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// 報酬受け取り完了時に呼ばれる
	/// </summary>
	public void OnResultWindowEnd()
	{
		_IsCloseWindow = true;
	}

	/// <summary>
	/// 自身の表示文章を変更し、報酬受け取り完了時に呼ばれるメッセージを送信する
	/// </summary>
	/// <param name="_text">_text.</param>
	public void Update_ResultWindowText(string _text)
	{
		_ResultTitle.text = _DetailWindowTitle;
		_ResultText.text = "[222222]" + _text;

		// Showing the result window makes Update start its close sequence, timed from
		// _StartTimeSecond.
		_ResultWindow_ParentObject.SetActive(true);
		
		_StartTimeSecond = Time.time;
		_CloseDetailWindow = false;

		_IsCloseWindow = false;
		

		if (_DetailWindow != null)
		{
			_DetailWindow.PlayForward();
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update()
	{

		if(_ResultWindow_ParentObject.activeInHierarchy)
		{
			// Waits while the scale tween still runs, both after PlayForward and after
			// PlayReverse.
			if (_DetailWindow != null && _DetailWindow.enabled == true) {
				return;
			}

			//ここまで来たら演出終了
			if(Time.time < _StartTimeSecond + _WaitTimeSecond && !_IsCloseWindow)
			{	//待機時間を超えた場合受付を終了する
				return;
			}
	
			// Second pass: the reverse tween has finished, so the result window is hidden and the
			// dialog closes through BeginClosePanel.
			if(_CloseDetailWindow)
			{
				_ResultWindow_ParentObject.SetActive(false);
				this.Close();
				_CloseDetailWindow = false;
			}
			else
			{
				
				if (_DetailWindow != null)
				{
					// First pass after the wait: shrinks the window and marks the next finished
					// pass to close.
					_DetailWindow.PlayReverse();
				}

				_CloseDetailWindow = true;
			}
		}
	}
}
