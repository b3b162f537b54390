/*
 * Runs the troop auto-work screen. It resets the view on page entry, then either restores a party
 * just picked on the party-select page or asks the server for the current workers. From that it
 * picks one of four label patterns: no party, ready to dispatch, dispatched, or reward ready.
 * Update reads the static AutoWorkingManager every frame for the time left and the reward count,
 * and moves to the reward pattern once a reward is ready. Button handlers post dispatch, reward
 * and cancel requests; their callbacks write TroopsWorkPartySelect's shared unit arrays, refresh
 * the icons and restart the reward checker. Dialogs are given this gameObject and a method name,
 * which chains dispatch, experience and reward dialogs back into the cart and label methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// 騎士団運営画面クラス
/// </summary>
public class TroopsWorkingMenuView : SubPageContent
{
	
	#region 状態ステートマシン
	/// <summary>
	/// Each SetLabelPattern method writes the current state. Only SetLabelPattern_GetReward reads
	/// it, to skip work when it is already showing the reward pattern.
	/// </summary>
	private enum State
	{
		None = 0, //何も決まってない状態
		NoEntry,  //パーティー未編成
		StartWait,//派遣待ち
		Waiting,//報酬ためてます
		GetReward,//報酬を受け取ってます
	};
	#endregion

	#region インスペクタからアタッチしたもの

	[SerializeField]
	MyRoomTop _MyRoomTop;
	[SerializeField]
	GameObject _UIRoot;
	[SerializeField]
	WinMoniker _ThisMoniker;

	[SerializeField]
	PartyScrollListElement _PartyScrollListElement;
	[SerializeField]
	SwitchUI _ActiveEntryLabel;
	[SerializeField]
	UILabel _TimeCountLabel;
	[SerializeField]
	UILabel _RewardCountLabel;

	[SerializeField]
	UIIconData _EmptyIcon;

	[SerializeField]
	UILabel _MessageLabel;
	[SerializeField]
	GameObject _MessageView;

	[SerializeField]
	SwitchUI _ButtonIsEntry;
	[SerializeField]
	SwitchUI _ButtonSwitchEntry;
	[SerializeField]
	SwitchUI _ButtonSwitchGetReward;
	[SerializeField]
	SwitchUI _HelpLabel;

	/// <summary>
	/// Static, so the flag outlives this page and is shared by all instances. BeginPageIn reads it
	/// once and clears it.
	/// </summary>
	static bool _IsShiftPartySelect = false;
	/// <summary>
	/// Set by SetLabelPattern_Waiting and cleared on page entry. While true, Update switches to the
	/// reward pattern only once the reward becomes ready, then clears it.
	/// </summary>
	bool _IsPageInCountDown = false;
	/// <summary>
	/// Holds the reward response from OnButtonGetReward until OpenRewardDialog runs after the
	/// experience dialog closes. EndPageOut clears it.
	/// </summary>
	JsonRpc.AutoworkGet_rewardRes _KeepRes = null;

	[SerializeField]
	UIIcon _NaviIcon = null;

	[SerializeField]
	TweenPosition _PartyWindowTween;
	[SerializeField]
	TweenPosition _ActivePartyWindowTween;

	[SerializeField]
	BoxCollider _IconMask_TapGuard;
	#endregion

	#region 遷移ステート保持値
	State _NowState = State.None;
	#endregion

	#region 経験値リザルト用
	/// <summary>
	/// Levels and experience captured by SetExpWorkBefore before the reward request. OpenExpDialog
	/// pairs them with the values read after the response.
	/// </summary>
	List<ExpWork> _BeforeExpWork = new List<ExpWork>();
	#endregion

	#region 台車
	/// <summary>
	/// Looked up by name in SearchCar. Every cart method returns early while this is null.
	/// </summary>
	public GameObject _Car = null;
	string _CarObjectName = "CarriageA";
	#endregion

	#region お知らせリンクバナー
	[SerializeField]
	GameObject _BannerRoot;
	[SerializeField]
	GameObject _NoticeBannerPrefb;
	NoticeLinkBanner _NoticeLinkBanner;
	#endregion

    #region ボイス
    [SerializeField]
    VoiceAudioClip _VoiceClip;
    /// <summary>
    /// PushVoice picks one of these at random and prefixes it with "Voice_" to form the clip name.
    /// </summary>
    string[] _VoiceFileNames = new string[]
    {
        "009_045000_01_01",
        "009_045000_02_11",
        "009_045000_07_01",
        "009_045000_01_02",
        "009_045000_12_05",
        "009_045000_14_01",
    };
    #endregion

    #region Property
    /// <summary>
    /// こちらも遷移によりパーティを変更したか
    /// </summary>
	public static bool IsShiftPartySelect
	{
		get{ return _IsShiftPartySelect; }
		set{ _IsShiftPartySelect = value; }
	}
    #endregion

    #region Unityの関数を使いたい場合は、ここに記述

	/// <summary>
	/// ページ遷移でこのゲームオブジェクトが表示されたとき
	/// </summary>
	/// <param name='thisMoniker'>
	/// This moniker.
	/// </param>
	public override void BeginPageIn(WinMoniker thisMoniker)
	{
		MenuGameData.GetInstance().PrevSubMoniker.Clear();
		_ThisMoniker = thisMoniker;
		// Resetting to None matters. SetLabelPattern_GetReward returns early when the state is
		// already GetReward, so a value left from an earlier visit would stop the reward labels
		// from being applied.
		_NowState = State.None;
		// The tap guard stays on until a pattern decides. NoEntry and StartWait turn it off so the
		// icons can be tapped; Waiting and GetReward keep it on.
		_IconMask_TapGuard.enabled = true;
		_IsPageInCountDown = false;

		//台車検出
		SearchCar();

		MenuViewInit();

		SetIconImage();

		SetBannerData();
		
		// PlayForward, then ResetToBeginning, then enable: this restarts the party window slide
		// from its start position on every page entry.
		var tween = _PartyWindowTween;
		if (tween)
		{
			tween.PlayForward();
			tween.ResetToBeginning();
			tween.enabled = true;
		}

		Debug.Log("TroopsWorkingMenuView");
		//一度このページに入ったら、遷移は発生しない。
		if(IsShiftPartySelect == true)
		{
			Debug.Log("TroopsWorkingMenuView --- ");
			UnitIconUpdate();
			IsShiftPartySelect = false;
            SetLabelPattern_NoEntry();

            ViewCar(true);

            // Moves up to the ready pattern when any slot holds a nonzero id that Player still
            // owns. For example, with slots {0, 123, 0, 0, 0} and unit 123 found, the page shows
            // StartWait.
            foreach (long id in TroopsWorkPartySelect.PartyUnitID)
            {
                if (id != 0 && Player.SearchUnit(id) != null)
                {
                    SetLabelPattern_StartWait();
                    break;
                }
            }

            // Returning here skips the worker request and the reward checker start below.
            return;
		}

		Debug.Log("TroopsWorkingMenuView ====");

		//全ユニットの自動労働フラグ受け取り
		AutoWorkingManager.StartCoroutine_RewardChecker(gameObject);

		//どうか死なないで
		MenuNetworkManager.PostAutoworkGet_worker(gameObject,
		delegate(JsonRpc.AutoworkGet_workerRes res)
		{
			// On a server error the page keeps its reset state, with the tap guard still enabled.
			if (!string.IsNullOrEmpty(res.errmsg))
			{
				Debug.Log("エラー:" + res.errmsg);
				return;
			}
			// The server's worker list replaces the shared party selection before the pattern is
			// chosen, so UnitIconUpdate below draws the server's party.
			TroopsWorkPartySelect.SetUnitSelectData(res.workerunits);
			
			// The checks run in order of precedence. A ready reward wins, a nonempty time-left
			// string means dispatched, and otherwise the party exists but has not been sent.
			if(res.workerunits != null && res.workerunits.Length > 0)
			{
				//報酬状態チェッカー動作中
				if(AutoWorkingManager.IsGetRewardCheck == true)
				{
					//報酬受け取り可能
					SetLabelPattern_GetReward();
                    _ActivePartyWindowTween.PlayForward();
				}
				else if(string.IsNullOrEmpty(AutoWorkingManager.GetTimeLeft) == false)
				{
					//派遣中
					SetLabelPattern_Waiting();
                    _ActivePartyWindowTween.PlayForward();
                }
				else
				{
					//派遣前
					SetLabelPattern_StartWait();
				}
			}
			else
			{
				//派遣が一切されてない
				SetLabelPattern_NoEntry();
				// With no workers, the reward tracking in AutoWorkingManager is reset so no stale
				// count or time remains.
				AutoWorkingManager.InitGetReward();
			}


			UnitIconUpdate();
		});
	}
	/// <summary>
	/// ページ遷移で別のページに遷移した時
	/// (遷移ボタンが押された段階で実行)
	/// </summary>
	/// <param name='thisMoniker'>
	/// This moniker.
	/// </param>
	public override void EndPageIn(WinMoniker thisMoniker)
	{
	}
	public override void BeginPageOut(WinMoniker thisMoniker)
	{
		if (_PartyWindowTween != null)
		{
			// Slides the party window back out, mirroring the PlayForward in BeginPageIn.
			_PartyWindowTween.PlayReverse();
		}
	}
	public override void EndPageOut(WinMoniker thisMoniker)
	{
		_KeepRes = null;
		_BeforeExpWork.Clear();


		StopCoroutine(Car_CheckGoFinish());

		// Plays the guide icon tween forward, the same direction OnCloseDialog_GetRewardAfter
		// uses.
		if (_NaviIcon.GetComponent<TweenPosition>() != null)
		{
			_NaviIcon.GetComponent<TweenPosition>().PlayForward();
		}

		ReleaseBanner();
	}

	public void OnEnable()
	{
	}
	
	public void Awake()
	{
	}
	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update()
	{
		// Rewritten every frame, so the countdown text follows the clock and the reward state
		// without any timer of its own.
		_TimeCountLabel.text = GetTimeText();

		// The count is yellow, and red once it equals LimitCount. For example, with LimitCount 10,
		// a count of 10 gives "[FF0000]10[-]…" and a count of 7 gives yellow. At zero the label
		// text is left untouched.
		if(AutoWorkingManager.GetRewardNum > 0)
		{
			string color = "[-]";
			if(AutoWorkingManager.GetRewardNum == AutoWorkingManager.LimitCount)
			{
				color = "[FF0000]";
			}
			else
			{
				color = "[FFFF00]";
			}

			string text = color + AutoWorkingManager.GetRewardNum + "[-]個の報酬を受け取れます";
			_RewardCountLabel.text = text;
		}


		// A nonempty time-left string means a dispatch is running.
		if(string.IsNullOrEmpty(AutoWorkingManager.GetTimeLeft) == false)
		{
			//派遣中です
			_ActiveEntryLabel.SwitchChange(true);
		}
		else
		{
			//派遣していません
			if(_IsPageInCountDown == true)
			{
				//ページ開いてるときから受け取り可能になっちゃった時です
				if(AutoWorkingManager.IsGetRewardCheck == true)
				{
					SetLabelPattern_GetReward();
					_IsPageInCountDown = false;
				}
			}
			else
			{
				// This branch runs every frame while a reward is ready. The State guard in
				// SetLabelPattern_GetReward keeps the repeat calls from redoing the labels.
				if(AutoWorkingManager.IsGetRewardCheck == true)
				{
					_ActiveEntryLabel.SwitchChange(true);

					SetLabelPattern_GetReward();
				}
				else
				{
					_ActiveEntryLabel.SwitchChange(false);
				}
			}
		}
	}
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	public void OnDestroy()
	{
	}

	/// <summary>
	/// ユニットアイコンの初期化
	/// </summary>
	public void UnitIconInit()
	{
		// Returns without touching the icons if either inspector reference is missing.
		if (_EmptyIcon == null || _PartyScrollListElement == null)
		{
			return;
		}

		foreach (UnitIcon icon in _PartyScrollListElement.UnitIcons)
		{
			icon.Clear();
			icon.IconData = _EmptyIcon;
            icon.EffectSetNonActive();
			icon.SetEject(false);
		}
	}

	/// <summary>
	/// ユニットアイコンの更新
	/// </summary>
	void UnitIconUpdate()
	{
		// First blanks every icon, so slots no longer in the party do not keep an old unit.
		foreach (UnitIcon icon in _PartyScrollListElement.UnitIcons)
		{
			icon.Clear();
			icon.IconData = _EmptyIcon;
            icon.EffectSetNonActive();
			icon.SetEject(false);
		}

		// The index moves forward even for ids that find no unit, so each unit keeps its slot
		// position. UnitIcons must have at least as many entries as PartyUnitID.
		int index = 0;
		foreach (long id in TroopsWorkPartySelect.PartyUnitID)
		{
			Unit unit = Player.SearchUnit(id);
			if (unit != null)
			{
				_PartyScrollListElement.UnitIcons[index].SetUnit(unit);
			}
			index++;
		}
	}
	/// <summary>
	/// 残り時間取得
	/// </summary>
	/// <returns>
	/// The time text.
	/// </returns>
	string GetTimeText()
	{
		// Order matters. "Reward ready" wins over any countdown, and an empty time-left string
		// gives empty text.
		if(AutoWorkingManager.IsGetRewardCheck == true)
		{
			return "報酬受け取り可能";
		}


		if(string.IsNullOrEmpty(AutoWorkingManager.GetTimeLeft) == true)
		{
			return string.Empty;
		}

		// The current time is taken as UTC plus nine hours, and the parsed end-time string is
		// measured against it.
		System.DateTime serverTime = DateTime.UtcNow.Add(new TimeSpan(9, 0, 0));
		
		// The time-left string must be in a form DateTime.Parse accepts under the current culture,
		// or a FormatException is thrown inside Update.
		TimeSpan timeLeft = System.DateTime.Parse(AutoWorkingManager.GetTimeLeft) - serverTime;

		string text = string.Empty;
		// Very large spans show no text.
		if (timeLeft.Days > 9999)
		{
			text = string.Empty;
		}
		else
		{
			int hourSum = 0;
			int minutesSum = 0;
			int secondsSum = 0;
			// Days and hours fold into minutes. For example, 1 day 2 h 3 m 5 s gives hourSum 26
			// and minutesSum 3 + 1560 = 1563, and the text ends "1563:05".
			if (timeLeft.Days > 0)
			{
				hourSum = (24 * timeLeft.Days);
			}
			hourSum += timeLeft.Hours;

			minutesSum = timeLeft.Minutes + (hourSum * 60);
			secondsSum = timeLeft.Seconds;
			text = "報酬獲得まで ";


			// Below ten seconds with zero minutes, the text shows "soon" instead of digits. A
			// small negative span such as -5 s lands here too.
			if(secondsSum < 10 && minutesSum == 0)
			{
				text = "間もなく報酬を受け取れます。";
			}
			else if(secondsSum < 10)
			{
				// Pads single-digit seconds, so 5 seconds shows as ":05".
				text = text + minutesSum + ":0" + secondsSum;
			}
			else
			{
				text = text + minutesSum + ":" + secondsSum;
			}
		}

		return text;
	}

	/// <summary>
	/// Raises the unit icon long press event.
	/// </summary>
	/// <param name='icon'>
	/// Icon.
	/// </param>
	public void OnUnitIconLongPress(UnitIcon icon)
	{
	}
	/// <summary>
	/// Raises the click unit icon event.
	/// </summary>
	public void OnClickUnitIcon()
	{
		Debug.Log("OnClickUnitIcon");

		// Opens party selection through MyRoomTop, restarts the reward checker and hides the cart
		// while choosing.
		_MyRoomTop.OnTroopsWorkPartySelectClick();

		//全ユニットの自動労働フラグチェック
		AutoWorkingManager.StartCoroutine_RewardChecker(gameObject);

        //台車呼び出し
        ViewCar(false);
	}

	/// <summary>
	/// 自動労働開始ボタン
	/// </summary>
	public void OnButtonWorkStart()
	{
		Debug.Log("OnButtonStartWork");


		//まさかの同じ名前チェック
		List<string> sameNameList = AdvanceMapSelectSideMenuContent.PartyMemberCheck(TroopsWorkPartySelect.PartyUnitID);
		// Any name in the duplicate list shows an error dialog listing the names, one per line,
		// and stops before anything is posted.
		string nameList = string.Empty;
		foreach(string name in sameNameList)
		{
			nameList = nameList + name + "\n";
		}
		if(string.IsNullOrEmpty(nameList) == false)
		{
			MessageDialog.OpenOK("ユニット選択エラー", "同じ名前のユニットでパーティを組むことはできません。\n\n" + nameList);

			return;
		}

        //パーティにいれたユニットのリストを作る
        List<long> memberId = new List<long>();
        // Empty slots (id 0) are dropped, so the posted array holds only chosen units.
        foreach (long id in TroopsWorkPartySelect.PartyUnitID)
        {
            if (id != 0)
            {
                memberId.Add(id);
            }
        }


		//派遣中
		if(AutoWorkingManager.IsGetRewardCheck == true)
		{
			GetRewardAndGO(memberId.ToArray());
			return;
		}


		//どうか死なないで
		MenuNetworkManager.PostAutoworkSet_worker(gameObject, memberId.ToArray(),
		delegate(JsonRpc.AutoworkSet_workerRes res)
		{
			if (!string.IsNullOrEmpty(res.errmsg))
			{
				Debug.LogError("エラー:" + res.errmsg);
				return;
			}

			// If MessageManager has no entry for this id, the placeholder title and text are
			// shown.
			int id = 20003;

			string title = "(テスト)";
			string message = "(テスト)";

			if (MessageManager.GetParam(id) != null)
			{
				title = MessageManager.GetTitle(id, null);
				message = MessageManager.GetMessage(id, null);
			}

			// Closing this dialog calls OnClosedDialog on this object, which starts the cart
			// animation.
			MessageDialog.OpenOK(
				title,
				message,
				0.15f, gameObject, "OnClosedDialog");


			SetLabelPattern_Waiting();

			//格納してるリストの期待の新星リストを生成
			long[] unitIDs = new long[5];
			// Copies the first five slots, zeros included. PartyUnitID must have at least five
			// entries.
			for (int i = 0; i < unitIDs.Length; ++i)
			{
				unitIDs[i] = TroopsWorkPartySelect.PartyUnitID[i];
			}
			TroopsWorkPartySelect.SetUnitSelectData(unitIDs);

			UnitIconUpdate();

			// Reward tracking is reset and the checker restarted so they follow the new dispatch.
			AutoWorkingManager.InitGetReward();

			AutoWorkingManager.StartCoroutine_RewardChecker(gameObject);


			// The entry button stays hidden until Car_CheckGoFinish sees the cart reach its final
			// state.
			_ButtonIsEntry.gameObject.SetActive(false);
            _ActivePartyWindowTween.PlayForward();
		});
	}
	/// <summary>
	/// Dialog-close callback after a dispatch. It sends the cart off and slides the guide icon
	/// back.
	/// </summary>
	void OnClosedDialog()
	{
		PlayCar();

		if (_NaviIcon.GetComponent<TweenPosition>() != null)
		{
			_NaviIcon.GetComponent<TweenPosition>().PlayReverse();
		}
	}

	/// <summary>
	/// Called by name when the reward dialog from OpenRewardDialog closes, and directly after a
	/// cancel. It returns the cart and goes back to the ready pattern.
	/// </summary>
	void OnCloseDialog_GetRewardAfter()
	{
		BackCar();

		SetLabelPattern_StartWait();

		AutoWorkingManager.StartCoroutine_RewardChecker(gameObject);

		if (_NaviIcon.GetComponent<TweenPosition>() != null)
		{
			_NaviIcon.GetComponent<TweenPosition>().PlayForward();
		}
	}



	/// <summary>
	/// Raises the button get reward event.
	/// 報酬受け取りボタン
	/// </summary>
	public void OnButtonGetReward()
	{
		Debug.Log("OnButtonGetReward");

		//経験値格納
		SetExpWorkBefore();
		
		MenuNetworkManager.PostAutoworkGet_reward(gameObject,
		delegate(JsonRpc.AutoworkGet_rewardRes res)
		{
			if (!string.IsNullOrEmpty(res.errmsg))
			{
				Debug.Log("エラー:" + res.errmsg);
				return;
			}

			
			// The response is kept, because the reward dialog opens only after the experience
			// dialog closes and calls OpenRewardDialog by name.
			_KeepRes = res;
			AutoWorkingManager.InitGetReward();

			OpenExpDialog(res, "OpenRewardDialog");

			_ButtonIsEntry.gameObject.SetActive(false);

            _ActivePartyWindowTween.PlayReverse();
		});
	}

	/// <summary>
	/// Raises the button_ help event.
	/// </summary>
	public void OnButton_Help()
	{
		Debug.Log("OnButton_Help");
		WebViewManager.Instance.OpenBrowser(gameObject, "http://www.game.example/ingame/help/009.aspx", "騎士団運営について", WebViewPanel.FooterType.Default);
	}
	/// <summary>
	/// Raises the button_ cancel event.
	/// </summary>
	public void OnButton_Cancel()
	{
		Debug.Log("OnButton_Cancel");

		// Only a confirm dialog opens here. The cancel request is posted later, by
		// OnButton_Cancel_OK, when the dialog calls it by name.
		int id = 20004;

		string title = "(テスト)";
		string message = "(テスト)";

		if (MessageManager.GetParam(id) != null)
		{
			title = MessageManager.GetTitle(id, null);
			message = MessageManager.GetMessage(id, null);
		}

		MessageDialog.Open(
			title,
			message,
			0.15f, gameObject, "OnButton_Cancel_OK");
	}
	void OnButton_Cancel_OK()
	{
		Debug.Log("OnButton_Cancel_OK");
		
		MenuNetworkManager.PostAutoworkCancel_expedition(gameObject,
		delegate(JsonRpc.AutoworkCancel_expeditionRes res)
		{
			if (!string.IsNullOrEmpty(res.errmsg))
			{
				Debug.Log("エラー:" + res.errmsg);
				return;
			}

			int id = 20005;

			string title = "(テスト)";
			string message = "(テスト)";

			if (MessageManager.GetParam(id) != null)
			{
				title = MessageManager.GetTitle(id, null);
				message = MessageManager.GetMessage(id, null);
			}

			MessageDialog.OpenOK(
				title,
				message,
				0.15f, gameObject, string.Empty);


			// Beyond the pattern and checker reset here, OnCloseDialog_GetRewardAfter also brings
			// the cart back and moves the guide icon.
			SetLabelPattern_StartWait();
			AutoWorkingManager.InitGetReward();
			AutoWorkingManager.StartCoroutine_RewardChecker(gameObject);

			_ButtonIsEntry.gameObject.SetActive(false);

			OnCloseDialog_GetRewardAfter();
            _ActivePartyWindowTween.PlayReverse();
		});
	}

	/// <summary>
	/// 派遣終了して新しいパーティを送るとき
	/// </summary>
	/// <param name="memberID">Member I.</param>
	bool GetRewardAndGO(long[] memberID)
	{
		// Nothing is posted unless a reward is ready.
		if (AutoWorkingManager.IsGetRewardCheck == false)
		{
			return false;
		}


		MenuNetworkManager.PostAutoworkGet_reward(gameObject,
		delegate(JsonRpc.AutoworkGet_rewardRes res)
		{
			if (!string.IsNullOrEmpty(res.errmsg))
			{
				Debug.Log("エラー:" + res.errmsg);
				return;
			}
			
			// Rewards from every work entry are merged into one flat list for a single dialog.
			List<Reward> getReward = new List<Reward>();

			RewardDialog.instance.Open("労働報酬");
			foreach (AutoWorkRewardlist workReward in res.work_reward)
			{
				Debug.LogWarning
					("依頼名:" + workReward.requestname
					 + "\n達成回数:" + workReward.runcount
					 + "\n1回辺りの経験値:" + workReward.exp
					 + "\n1回辺りのゴールド:" + workReward.gold);

				foreach (Reward reward in workReward.rewards)
				{
					// Gold amounts are multiplied by the entry's gold value and written back onto
					// the response's reward object. For example, amount 3 with gold 50 becomes
					// 150.
					if (reward.type == RewardType.Gold)
					{
						reward.amount = workReward.gold * reward.amount;
					}
					getReward.Add(reward);
				}

				AutoWorkingManager.InitGetReward();
			}

			RewardDialog.instance.SetRewardData(getReward.ToArray());
			RewardDialog.instance.SetContents();

			// The new party is sent only after the reward dialog closes, which PartyEntry waits
			// for.
			StartCoroutine(PartyEntry(memberID));
		});

		return false;
	}
	/// <summary>
	/// 派遣終了して新しいパーティを送るとき
	/// 報酬獲得ウィンドウが閉じるのを監視して次派遣開始します
	/// </summary>
	/// <returns>The entry.</returns>
	/// <param name="memberID">Member I.</param>
	IEnumerator PartyEntry(long[] memberID)
	{
		//報酬獲得ウィンドウが閉じるのを監視
		while ((RewardDialog.IsInstance() != null))
		{
			yield return new WaitForEndOfFrame();
		}

		//検出されなくなったので次の派遣開始ポストゾーンへ
		MenuNetworkManager.PostAutoworkSet_worker(gameObject, memberID,
		delegate(JsonRpc.AutoworkSet_workerRes res)
		{
			//報酬受け取りで派遣終了してそのままパーティ１を送るぜ
			if (!string.IsNullOrEmpty(res.errmsg))
			{
				Debug.LogError("エラー:" + res.errmsg);
				return;
			}
			
			
			int id = 20003;
			string title = "(テスト)";
			string message = "(テスト)";
			
			if (MessageManager.GetParam(id) != null)
			{
				title = MessageManager.GetTitle(id, null);
				message = MessageManager.GetMessage(id, null);
			}
			
			MessageDialog.OpenOK(
				title,
				message,
				0.15f, gameObject, "OnClosedDialog");
			
			
			SetLabelPattern_Waiting();
			
			//全体のリストにも反映
			TroopsWorkPartySelect.SetUnitSelectData(memberID);
			UnitIconUpdate();
			
			AutoWorkingManager.InitGetReward();
			AutoWorkingManager.StartCoroutine_RewardChecker(gameObject);
		});


		yield return new WaitForSeconds(1f);
	}

	void SetExpWorkBefore()
	{
		_BeforeExpWork.Clear();

		// Reads ActivePartyUnitID, not PartyUnitID, and skips empty slots and units the player no
		// longer has.
		foreach(long id in TroopsWorkPartySelect.ActivePartyUnitID)
		{
			if (id != 0 && Player.SearchUnit(id) != null)
			{
				Unit unit = Player.SearchUnit(id);

				ExpWork work = new ExpWork();
				work.unitID = id;
				work.level = unit.level;
				work.exp = unit.exp;
				_BeforeExpWork.Add(work);
			}
		}
	}


	/// <summary>
	/// ページ遷移直後の初期化
	/// </summary>
	void MenuViewInit()
	{
		// Puts the buttons, message and reward label back to their default visibility before any
		// pattern is applied.
		_ButtonIsEntry.gameObject.SetActive(true);

		_ButtonSwitchEntry.gameObject.SetActive(false);
		_ButtonSwitchGetReward.gameObject.SetActive(false);

		_MessageView.SetActive(false);

		_RewardCountLabel.gameObject.SetActive(false);



		//ユニットアイコンの初期化
		UnitIconInit();
		UnitIconUpdate();

		// The active party window is rewound and disabled, so it stays at its start until a
		// Waiting or GetReward caller plays it forward.
		var tween = _ActivePartyWindowTween;
		if (tween)
		{
			tween.PlayForward();
			tween.ResetToBeginning();
			tween.enabled = false;
		}
	}

	/// <summary>
	/// パーティウィンドウはでてない。いったいこれから何が始まるんですか
	/// </summary>
	void SetLabelPattern_NoEntry()
	{
		Debug.Log("SetLabelPattern_NoEntry");


		int id = 20000;

		string title = "担当メンバーを選択してください(テスト)";
		string message = "アイコンを\nタップしてメンバー選択へ(テスト)";
		
		if (MessageManager.GetParam(id) != null)
		{
			// The player's name, wrapped in yellow color tags, replaces the UserName placeholder
			// in the message text.
			string userName = "[FFFF00]" + Player.name + "[-]";
			title = MessageManager.GetTitle(id, null);

			Dictionary<string, string> change = new Dictionary<string, string>();
			change.Add("UserName", userName);
			message = MessageManager.GetMessage(id, change);
		}



		_MessageView.SetActive(true);
		_MessageLabel.text = message;

		_RewardCountLabel.gameObject.SetActive(false);



		_ButtonIsEntry.SwitchChange(false);

		_ButtonSwitchEntry.gameObject.SetActive(true);
		_ButtonSwitchEntry.SwitchChange(false);

		_NowState = State.NoEntry;

		_HelpLabel.SwitchChange(false);

		// The tap guard is lifted so the empty icons can be tapped to open party selection.
		_IconMask_TapGuard.enabled = false;

		ViewCar(true);
	}
	/// <summary>
	/// 派遣待ち
	/// </summary>
	void SetLabelPattern_StartWait()
	{
		Debug.Log("SetLabelPattern_StartWait");


		int id = 20001;

		string title = string.Empty;
		string message = "出撃シタマエ（テスト）";
		
		if (MessageManager.GetParam(id) != null)
		{
			title = MessageManager.GetTitle(id, null);
			message = MessageManager.GetMessage(id, null);
		}


		_MessageView.SetActive(true);
		_MessageLabel.text = message;

		_RewardCountLabel.gameObject.SetActive(false);


		_ButtonIsEntry.SwitchChange(false);
		
		_ButtonSwitchEntry.gameObject.SetActive(true);
		_ButtonSwitchEntry.SwitchChange(true);

		_NowState = State.StartWait;

		_HelpLabel.SwitchChange(false);
		
		_IconMask_TapGuard.enabled = false;

		ViewCar(true);
	}
	/// <summary>
	/// 派遣中です。待ってください。おれたちはいま　
	/// </summary>
	void SetLabelPattern_Waiting()
	{
		Debug.Log("SetLabelPattern_Waiting");

		_MessageView.SetActive(false);

		_RewardCountLabel.gameObject.SetActive(false);



		_ButtonIsEntry.SwitchChange(true);

		_ButtonSwitchGetReward.SwitchChange(false);

		// Lets Update notice when this dispatch's reward becomes ready while the page is open.
		_IsPageInCountDown = true;

		_NowState = State.Waiting;

		_HelpLabel.SwitchChange(true);
		
		_IconMask_TapGuard.enabled = true;
	}
	/// <summary>
	/// 報酬受け取り可能
	/// </summary>
	void SetLabelPattern_GetReward()
	{
		// Update calls this every frame while a reward is ready, so repeats return here.
		if(_NowState == State.GetReward)
			return;

		Debug.Log("SetLabelPattern_GetReward");

		int id = 20002;

		string title = "受取り可能な報酬があります。(テスト)";
		string message = "さらに放置してても\n報酬は蓄積されます。(テスト)";
		
		if (MessageManager.GetParam(id) != null)
		{
			title = MessageManager.GetTitle(id, null);
			message = MessageManager.GetMessage(id, null);
		}
		

		// Set without color. Update rewrites this label with the colored count on the next frame.
		string text = AutoWorkingManager.GetRewardNum + "個の報酬を受け取れます";


		_MessageView.SetActive(true);
		_MessageLabel.text = message;

		_RewardCountLabel.gameObject.SetActive(true);
		_RewardCountLabel.text = text;



		_ButtonIsEntry.SwitchChange(true);

		_ButtonSwitchGetReward.SwitchChange(true);

		_NowState = State.GetReward;

		_HelpLabel.SwitchChange(true);
		
		_IconMask_TapGuard.enabled = true;
	}

	/// <summary>
	/// 台車を捜す
	/// </summary>
	void SearchCar()
	{
		// The cart is found only once and then cached. GameObject.Find returns only active
		// objects, and this method hides the cart right after the lookup.
		if(_Car == null)
		{
			_Car = GameObject.Find(_CarObjectName);

			if(_Car == null)
			{
				return;
			}
		}

		ViewCar(false);

	}
	/// <summary>
	/// 台車を動かす
	/// </summary>
	void PlayCar()
	{
		if(_Car == null)
		{
			return;
		}

		// Fires the go trigger, then a coroutine watches for the animation's end.
		_Car.GetComponent<Animator>().SetTrigger("To_Go");
		StartCoroutine(Car_CheckGoFinish());
	}
	/// <summary>
	/// 台車を戻す
	/// </summary>
	public void BackCar()
	{
		Debug.Log("BackCar");
		if(_Car == null)
		{
			return;
		}

		// The cart is made visible first, because the go animation ends with it hidden.
		ViewCar(true);

		_Car.GetComponent<Animator>().SetTrigger("To_Back");
		StartCoroutine(Car_CheckBackFinish());
	}
	/// <summary>
	/// 台車の表示切替
	/// </summary>
	void ViewCar(bool isView)
	{
		if(_Car == null)
		{
			return;
		}

		_Car.SetActive(isView);
	}

	/// <summary>
	/// 台車が行き切る時間格納
	/// </summary>
	/// <returns>The go finish.</returns>
	IEnumerator Car_CheckGoFinish()
	{
		// Compares the layer 0 state hash with the target every frame. On a match it hides the
		// cart and shows the entry button again.
		string target = "Base Layer.Fin";


		while (true)
		{
			//行き先のステートに切り替わったら修了
			if (_Car.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(target))
			{
				ViewCar(false);
				_ButtonIsEntry.gameObject.SetActive(true);
				break;
			}

			yield return new WaitForEndOfFrame();
		}
	}
	IEnumerator Car_CheckBackFinish()
	{
		// Like Car_CheckGoFinish, but it waits for the idle state and leaves the cart visible.
		string target = "Base Layer.CarriageA_Idle";
		
		
		while (true)
		{
			//行き先のステートに切り替わったら修了
			if (_Car.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash(target))
			{
				_ButtonIsEntry.gameObject.SetActive(true);
				break;
			}
			
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Builds the after-values from the response's worker ids and skips ids with no unit.
	/// threadName is the method called on this object when the dialog closes; OnButtonGetReward
	/// passes OpenRewardDialog.
	/// </summary>
	void OpenExpDialog(JsonRpc.AutoworkGet_rewardRes res, string threadName)
	{
		Debug.Log("OpenExpDialog");

		List<ExpWork> afterExpWork = new List<ExpWork>();
		foreach(long workUnitID in res.workerunits)
		{
			Unit unit = Player.SearchUnit(workUnitID);
			Debug.Log("workUnitID="+workUnitID);
			if(unit != null)
			{
				ExpWork work = new ExpWork();
				work.unitID = unit.id;
				work.exp = unit.exp;
				work.level = unit.level;
				afterExpWork.Add(work);
			}
		}

		
		SimpleExpViewDialog.instance.Open("経験値リザルト");
		SimpleExpViewDialog.instance.SetWorkData(_BeforeExpWork.ToArray(), afterExpWork.ToArray());
		SimpleExpViewDialog.instance.SetContents();
		SimpleExpViewDialog.instance.SetCloseThread(gameObject, threadName);
	}

	void OpenRewardDialog()
	{
		// Does nothing without a response kept by OnButtonGetReward.
		if(_KeepRes == null)
			return;

		JsonRpc.AutoworkGet_rewardRes res = _KeepRes;
		List<RewardDataTroopsWork> getRewardTroopsWork = new List<RewardDataTroopsWork>();
		// Unlike GetRewardAndGO, rewards are grouped per request name. Gold is scaled by the
		// entry's gold value in the same way.
		foreach (AutoWorkRewardlist workReward in res.work_reward)
		{
			Debug.LogWarning
				("依頼名:" + workReward.requestname
				 + "\n達成回数:" + workReward.runcount
				 + "\n1回辺りの経験値:" + workReward.exp
				 + "\n1回辺りのゴールド:" + workReward.gold);

			List<Reward> getReward = new List<Reward>();
			RewardDataTroopsWork work = new RewardDataTroopsWork();
			work.requestname = workReward.requestname;
			work.reward = new List<Reward>();
			foreach (Reward reward in workReward.rewards)
			{
				if (reward.type == RewardType.Gold)
				{
					reward.amount = workReward.gold * reward.amount;
				}
				work.reward.Add(reward);
			}

			getRewardTroopsWork.Add(work);
		}

		
		RewardDialog.instance.Open("労働報酬");
		RewardDialog.instance.SetRewardData(getRewardTroopsWork.ToArray());
		RewardDialog.instance.SetContents();
		// Closing the reward dialog calls OnCloseDialog_GetRewardAfter by name.
		RewardDialog.instance.SetCloseThread(gameObject, "OnCloseDialog_GetRewardAfter");
	}

	/// <summary>
	/// アイコンイメージを作ります
	/// </summary>
	void SetIconImage()
	{
		if (_NaviIcon == null)
		{
			return;
		}

		// The icon stays hidden until OnLoadIcon receives a loaded image.
		_NaviIcon.gameObject.SetActive(false);

		Debug.Log("SetIconImage");
		// 画像読み込み開始
		if (IconManager.GetInstance() != null)
		{
			_NaviIcon.IconData = IconManager.GetInstance().m_EmptyUnitIcon;


			
			string iconName = ResourceNames.ModelFull(45000);//mastercharacter
			Debug.Log("iconName=" + iconName);
			if (iconName != string.Empty)
			{
				IconManager.GetInstance().LoadFull(iconName, string.Empty, new IconData.OnLoadIcon(OnLoadIcon));
			}
		}

		// アニメーション
		if (_NaviIcon.GetComponent<TweenPosition>() != null)
		{
			// Rewound and disabled, so the icon sits at its start until a dialog callback or page
			// exit plays the tween.
			_NaviIcon.GetComponent<TweenPosition>().ResetToBeginning();
			_NaviIcon.GetComponent<TweenPosition>().enabled = false;
		}
	}
	/// <summary>
	/// Raises the load icon event.
	/// アイコンイメージをつくって終わりです
	/// </summary>
	/// <param name='icon'>
	/// Icon.
	/// </param>
	void OnLoadIcon(IconDataRef icon)
	{
		// On a failed load the icon stays hidden.
		if (icon == null)
		{
			return;
		}

		_NaviIcon.IconDataRef = icon;
		_NaviIcon.gameObject.SetActive(true);
	}

	void ReleaseBanner()
	{
		if (_NoticeLinkBanner != null)
		{
			GameObject.Destroy(_NoticeLinkBanner.gameObject);
		}
	}
	/// <summary>
	/// バナーがクリックされたイベント
	/// </summary>
	/// <param name="sender">Sender.</param>
	void OnNoticeLinkBannerClicked(NoticeLinkBanner sender)
	{
		// Opens the banner's detail link in the web view, using the banner name as the title.
		string url = sender.GetBannerList().detail_url;
		Debug.Log("URL:" + url);
		WebViewManager.Instance.OpenBrowser(gameObject, url, sender.GetBannerList().name, WebViewPanel.FooterType.Default);
	}

	void SetBannerData()
	{
		// The old banner is released first, so repeated page entries do not stack banners under
		// the root.
		ReleaseBanner();
		
		
		GameObject obj = Util.Instantiate(_NoticeBannerPrefb, _BannerRoot.transform);
		_NoticeLinkBanner = obj.GetComponent<NoticeLinkBanner>();


		//サーバー側無しのクライアントだけです。
		string url = string.Empty;
		url = "http://www.game.example/upload/image/banner_kishidanunei.png";


		BannerList banner = new BannerList();
		banner.img_url = url;
		banner.detail_url = "http://www.game.example/ingame/help/009.aspx";
		banner.name = "騎士団運営について";
		// Clicks are routed by name to OnNoticeLinkBannerClicked on this object.
		_NoticeLinkBanner.Init(null, banner, gameObject, "OnNoticeLinkBannerClicked");

	}

    #region ボイス
    /// <summary>
    /// 音声再生
    /// </summary>
    public void PushVoice()
    {
        string voiceName = string.Empty;

        // Random.Range with int arguments excludes the maximum, so the index runs from 0 to Length
        // - 1.
        int index = UnityEngine.Random.Range(0, _VoiceFileNames.Length);
        voiceName = _VoiceFileNames[index];

        // The clip is cleared, renamed and preloaded before the coroutine waits for it to finish
        // loading.
        _VoiceClip.Clear();
        _VoiceClip.m_ClipName = "Voice_" + voiceName;
        _VoiceClip.PreLoad();

        Debug.Log("voiceName:" + _VoiceClip.m_ClipName);

        StopCoroutine(PlayVoice());
        StartCoroutine(PlayVoice());
    }
    IEnumerator PlayVoice()
    {
        // Waits one frame before checking the clip.
        yield return new WaitForEndOfFrame();


        VoiceAudioClip clip = _VoiceClip;

        if (clip == null)
        {
            Debug.LogWarning("VoiceAudioClipが設定されていません");
            yield break;
        }

        if (string.IsNullOrEmpty(clip.m_ClipName))
        {
            yield break;
        }

        // Plays only when Loading() reports a load in progress, and then waits frame by frame
        // until Loaded() is true.
        if (clip.Loading())
        {
            while (!clip.Loaded())
            {
                yield return new WaitForEndOfFrame();
            }

            clip.Play();
            Debug.Log("VoicePlay");
        }

        yield return null;
    }
    #endregion
    #endregion
}
