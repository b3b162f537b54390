/*
 * Runs a multi-page rating popup: page 0 collects one to five stars, the choice is posted to the
 * server, and the dialog then fades to a follow-up page chosen by the star count. Page changes
 * ride on the fade: a successful server reply calls BeginClose and sets _IsNextPage, and
 * OnEndFadeOut then swaps _DialogWindow to the next page object, fills its texts and calls
 * BeginOpen instead of destroying the dialog. Titles and messages come from MstMessage, with
 * alternate IDs whenever ServerAddress.disableCustomerReward() is false. A single instance is
 * created from a Resources prefab on demand and destroyed after a final fade-out.
 */
using UnityEngine;

public class EvaluationDialog : PopupDialogBase
{

	[SerializeField]
	private GameObject[]	_PageObject;
	[SerializeField]
	private UILabel[]		_Title;
	[SerializeField]
	private UILabel[]		_Message;
	[SerializeField]
	private GameObject		_ButtonOK;
	[SerializeField]
	private GameObject		_ButtonClose;

	[SerializeField]
	private bool			_IsNextPage;
	private int				_NowPage = 0;

	//星ボタン関係
	[SerializeField]
	private SwitchUI[]		_StarsButton;
	private bool			_IsClickStar = false;
	private bool			_IsMaxEvaluation = false;

	//評価結果画面で星の数を保持しておくための変数
	private int			_EvaluationStarsNum = 0;
	//レビュー時とそれ以外の時の画面の判断
	private bool			_IsReviewPage = false;
	//評価結果画面のボタンのラベル設定
	[SerializeField]
	private UILabel			_ButtonEvaluationResult;

	private static GameObject                s_instance = null;
	private static string PrefabName = "Prefabs/EvaluationDialog";

	//
	// 更新.
	//
	public void Update()
	{
		// The OK button stays off until some star has been pressed.
		_ButtonOK.GetComponent<SwitchUI>().SwitchChange(_IsClickStar);

	}
	//
	// フェードアウト終了時の処理.
	//
	protected override void OnEndFadeOut()
	{
		if (_IsNextPage)
		{
			int messageID = 0;
			_PageObject[_NowPage].gameObject.SetActive(false);

			// Each completed fade with _IsNextPage set advances one page; _PageObject, _Title and
			// _Message share this index, so each needs an entry for every page reached.
			_NowPage++;
			_DialogWindow = _PageObject[_NowPage];

			// Cleared before BeginOpen so the next fade-out ends in the release path unless
			// another reply sets it again.
			_IsNextPage = false;

			switch (_NowPage)
			{
				case 1:
					_PageObject[_NowPage].gameObject.SetActive(true);

					// Example: five stars give message 10028 (or 10032) and a review-labelled
					// result button; any lower count gives 10029 (or 10033) and a support label.
					if (_EvaluationStarsNum == 5)
					{
						messageID = 10028;

						//カスタマーセンター稼働中なら別のメッセージを使う
						if (!ServerAddress.disableCustomerReward())
						{
							messageID = 10032;
						}

						_ButtonEvaluationResult.text = "レビュー";
					}
					else
					{
						messageID = 10029;

						//カスタマーセンター稼働中なら別のメッセージを使う
						if (!ServerAddress.disableCustomerReward())
						{
							messageID = 10033;
						}

						_ButtonEvaluationResult.text = "サポート";
					}

					_Title[_NowPage].text = MstMessage.instance.Search(messageID).title;
					_Message[_NowPage].text = MstMessage.instance.Search(messageID).message;
					break;
				case 2:
					messageID = 10030;

					//カスタマーセンター稼働中なら別のメッセージを使う
					if (!ServerAddress.disableCustomerReward())
					{
						messageID = 10034;
					}

					_PageObject[_NowPage].gameObject.SetActive(true);

					_Title[_NowPage].text = MstMessage.instance.Search(messageID).title;
					_Message[_NowPage].text = MstMessage.instance.Search(messageID).message;
					break;
				default:
					break;

			}

			BeginOpen();

			// Returning here skips ReleaseInstance, keeping the dialog alive across the page
			// change.
			return;
		}

		base.OnEndFadeOut();

		ReleaseInstance();
	}


	//
	// インスタンス作成.
	//
	public static EvaluationDialog CreateInstance(string prefabName)
	{
		s_instance = (GameObject)GameObject.Instantiate(Resources.Load(prefabName));

		return s_instance.GetComponent<EvaluationDialog>();
	}

	//
	// シングルトン.
	//
	static public EvaluationDialog instance
	{
		get
		{
			if (s_instance == null) CreateInstance(PrefabName);

			return s_instance.GetComponent<EvaluationDialog>();
		}
	}

	//	
	// インスタンス破棄.
	//
	private static void ReleaseInstance()
	{
		if (s_instance != null)
		{
			GameObject.Destroy(s_instance);

			s_instance = null;
		}
	}

	//
	// ダイアログ開く.
	//
	public void Open()
	{
		int messageID = 10027;

		//カスタマーセンター稼働中なら別のメッセージを使う
		if (!ServerAddress.disableCustomerReward())
		{
			messageID = 10031;
		}

		_Title[0].text = MstMessage.instance.Search(messageID).title;
		_Message[0].text = MstMessage.instance.Search(messageID).message;

		//ボタンのスイッチ全部切る
		foreach(var item in _StarsButton)
		{
			item.SwitchChange(false);
		}

		//１ページ目以外は消しとく
		foreach(GameObject item in _PageObject)
		{
			item.SetActive(false);
		}

		_PageObject[0].SetActive(true);



		//ダイアログがダメ押しで起動する前に実行されるように
		_IsClickStar = false;
		_IsMaxEvaluation = false;
		// Resetting page, stars and flags lets a reopened dialog start on page 0 with nothing
		// selected.
		_NowPage = 0;

		//リセット
		_EvaluationStarsNum = 0;

		BeginOpen();
	}

	//
	// 星1ボタン.
	//
	public void StarButton1()
	{
		Debug.Log("Button");
		_IsClickStar = true;

		foreach(SwitchUI t in _StarsButton)
		{

			// Stars are matched by SwitchUI._Index, not array position: StarButton1 lights indices
			// below 2, StarButton2 below 3, and so on, so with indices 1 to 5 button N lights
			// stars 1 to N.
			if (t._Index < 2)
			{
				t.SwitchChange(SwitchUI.UITypeSwitch.On);

				//これを毎回しないとアニメーションしない
				t.gameObject.GetComponent<TweenScale>().PlayForward();
			}
			else
			{
				t.SwitchChange(SwitchUI.UITypeSwitch.Off);
			}
		}

	}

	//
	// 星2ボタン.
	//
	public void StarButton2()
	{
		Debug.Log("Button");
		_IsClickStar = true;

		foreach(SwitchUI t in _StarsButton)
		{

			if (t._Index < 3)
			{
				t.SwitchChange(SwitchUI.UITypeSwitch.On);

				//これを毎回しないとアニメーションしない
				t.gameObject.GetComponent<TweenScale>().PlayForward();
			}
			else
			{
				t.SwitchChange(SwitchUI.UITypeSwitch.Off);
			}
		}
	}

	//
	// 星3ボタン.
	//
	public void StarButton3()
	{
		Debug.Log("Button");
		_IsClickStar = true;

		foreach(SwitchUI t in _StarsButton)
		{

			if (t._Index < 4)
			{
				t.SwitchChange(SwitchUI.UITypeSwitch.On);

				//これを毎回しないとアニメーションしない
				t.gameObject.GetComponent<TweenScale>().PlayForward();
			}
			else
			{
				t.SwitchChange(SwitchUI.UITypeSwitch.Off);
			}
		}
	}

	//
	// 星4ボタン.
	//
	public void StarButton4()
	{
		Debug.Log("Button");
		_IsClickStar = true;

		foreach(SwitchUI t in _StarsButton)
		{

			if (t._Index < 5)
			{
				t.SwitchChange(SwitchUI.UITypeSwitch.On);

				//これを毎回しないとアニメーションしない
				t.gameObject.GetComponent<TweenScale>().PlayForward();
			}
			else
			{
				t.SwitchChange(SwitchUI.UITypeSwitch.Off);
			}
		}
	}

	//
	// 星５ボタン.
	//
	public void StarButton5()
	{
		Debug.Log("Button");
		_IsClickStar = true;

		foreach(SwitchUI t in _StarsButton)
		{

			// The fifth button lights every star regardless of index.
			t.SwitchChange(SwitchUI.UITypeSwitch.On);

			//これを毎回しないとアニメーションしない
			t.gameObject.GetComponent<TweenScale>().PlayForward();
		}
	}

	//
	// 閉じるボタン.
	//
	public void ButtonClose()
	{
		Debug.Log("Button");

		// Presses are ignored while IsOpened is false.
		if (!this.IsOpened)
		{
			print("Not IsOpened");
			return;
		}

		BeginClose();
	}

	//
	// レビューボタン.
	//
	public void ButtonReview()
	{
		Debug.Log("Button");
		//通信が行われる（送信：評価星の数）
		//どのスイッチが付いているかで送る評価を決める

		//評価数を送信
		JsonRpc.OnCustomerReview onfunc = delegate(JsonRpc.CustomerReviewRes res) {
			// Only an empty errmsg counts as success here, so a null errmsg is also treated as an
			// error; on error the dialog stays on its current page.
			if (res.errmsg != string.Empty)
			{
				Debug.Log("エラー:" + res.errmsg);
				return;
			}

			if (!this.IsOpened)
			{
				print("Not IsOpened");
				return;
			}

			// BeginClose starts the fade and _IsNextPage is set right after; OnEndFadeOut reads it
			// when the fade finishes.
			BeginClose();
			_IsNextPage = true;
		};

		foreach (SwitchUI item in _StarsButton)
		{
			// The rating is the highest _Index among lit switches, e.g. indices 1, 2 and 3 lit
			// give 3.
			if (item.GetNowSwitch() == SwitchUI.UITypeSwitch.Off)
			{
				continue;
			}


			//評価を記録
			//別に前が５ついて後で4ついても何もしない
			if (item._Index > _EvaluationStarsNum)
			{
				_EvaluationStarsNum = item._Index;
			}

		}

		// This flag picks the branch in ButtonEvaluationResult.
		if (_EvaluationStarsNum == 5)
		{
			_IsMaxEvaluation = true;
		}

		// The reply arrives in onfunc; page 1 appears only after the fade that reply starts.
		MenuNetworkManager.PostCustomerReview(_EvaluationStarsNum, gameObject, onfunc);
	}

	//
	// 評価結果ボタン.
	//
	public void ButtonEvaluationResult()
	{
		string url = string.Empty;

		// Five stars post an accept to the server and open the store page only after a successful
		// reply; lower ratings close at once and start an external page activity through the
		// delegate singleton when it exists.
		if (_IsMaxEvaluation)
		{
			Debug.Log("ButtonReview");
			JsonRpc.OnCustomerAccept oncall = delegate(JsonRpc.CustomerAcceptRes res) {
				if (!string.IsNullOrEmpty(res.errmsg))
				{
					Debug.Log("エラー:" + res.errmsg);
					return;
				}

				BeginClose();
				// Set while on page 1, so the fade leads to page 2.
				_IsNextPage = true;

				url = "https://play.google.com/store/apps/details?id=APP_ID_PLACEHOLDER";

				Application.OpenURL(url);
			};
			MenuNetworkManager.PostCustomerAccept(gameObject, oncall);
		}
		else
		{
			// No _IsNextPage is set here, so this fade ends in ReleaseInstance.
			BeginClose();
			Debug.Log("ButtonSupport");
            // GGEE起動
            if( MelratorDelegates.GetInstance() != null ){
                MelratorDelegates.GetInstance().StartSocialDirectPageActivity();
            }
		}
	}
}
