/*
 * Runs a scrolling notice board label. It picks a random notice from MenuGameData, slides it in,
 * then scrolls it out or moves it off. ShowInformation is the entry point. The final tween calls
 * RestartInformation by name when it finishes; that starts ReadyInformation, which waits 0.2
 * seconds and calls ShowInformation again, so the cycle keeps going. When no notice qualifies, the
 * anchor is hidden and RestartInformationWaiting retries after _RestartWaitTime seconds.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 電光掲示板
/// </summary>
public class ElectricNoticeBoard : MonoBehaviour
{
	// 掲示板
	[SerializeField]
	private UILabel _NoticeBoard;

	// 掲示する情報のカテゴリー
	[SerializeField]
	List<int> _EffectiveCategories;

	// マスク
	[SerializeField]
	GameObject _Anchor;


	/// <summary>
	/// Minimum label width. Labels wider than this take the long scrolling path.
	/// </summary>
	float _PanelWidth = 380;

	// 流れるスピード
	private float _ScrollSpeed = 7.0f;

	// お知らせ間隔
	private float _RestartWaitTime = 5.0f;


	/// <summary>
	/// 掲示するお知らせを選ぶ
	/// 対象が無い場合には null を返す
	/// </summary>
	private NoticeBoardMessage GetRandomMessage()
	{
		if (MenuGameData.GetInstance() != null)
		{
			// A notice qualifies when its category is in _EffectiveCategories and ServerTimeSpan
			// is non-negative from start_at and non-positive from end_at. The category list is
			// sorted first because BinarySearch needs sorted input.
			if (MenuGameData.GetInstance().ElectricNoticeMessages.Count > 0)
			{
				// 掲示板に出せるお知らせ
				List<NoticeBoardMessage> noticeBoardMessages = new List<NoticeBoardMessage>();

				// 対象カテゴリをソートする
				_EffectiveCategories.Sort();

				// 現在時刻
				// .NET 3.5 対応で DateTimeOffset を使う
				DateTimeOffset now = DateTimeOffset.UtcNow;

				// 掲示板に出して大丈夫なお知らせを探す
				foreach (var message in MenuGameData.GetInstance().ElectricNoticeMessages)
				{
					// 対象カテゴリ
					bool isEffective = (_EffectiveCategories.BinarySearch(message.category) >= 0);

					// 現在時刻と掲示時間
					var sinceStartAt = PlayerUtils.ServerTimeSpan(message.start_at, now);
					var sinceEndAt = PlayerUtils.ServerTimeSpan(message.end_at, now);

					// 掲示時間が入っている
					bool isPeriod = (0 <= sinceStartAt) && (0 >= sinceEndAt);

					// 掲示できるか
					if (isEffective && isPeriod)
					{
						noticeBoardMessages.Add(message);
					}
				}

				// 掲示できるお知らせがある場合
				if (noticeBoardMessages.Count > 0)
				{
					// ランダムに抽選
					int index = UnityEngine.Random.Range(0, noticeBoardMessages.Count);
					// The anchor is shown only when a notice is picked; every path without one
					// hides it.
					_Anchor.SetActive(true);
					return noticeBoardMessages[index];
				}
			}
		}

		// 掲示できるお知らせがない場合、マスクを非表示にして null を返す
		_Anchor.SetActive(false);
		return null;
	}


	/// <summary>
	/// 情報を流す
	/// </summary>
	public void ShowInformation()
	{
		// リロード用の初期化を停止
		StopCoroutine("RestartInformationWaiting");

		// お知らせでランダムに抽選
		NoticeBoardMessage message = GetRandomMessage();

		// お知らせを取得できた場合
		if (message != null)
		{
			// テキストを設定
			_NoticeBoard.text = message.text;


			// 点滅表示モードを設定
			if (BoardDecoration.Flash == message.decoration)
			{
				// 再生を開始する前に初期化しておかないと、前回再生途中で停止時に透明なままになる。
				_NoticeBoard.GetComponent<TweenAlpha>().ResetToBeginning();
				// Flash notices restart the TweenAlpha from its beginning. Other notices are set
				// to white with the tween off, so an earlier flash does not carry over.
				_NoticeBoard.GetComponent<TweenAlpha>().enabled = true;
			}
			else
			{
				_NoticeBoard.color = Color.white;
				_NoticeBoard.GetComponent<TweenAlpha>().enabled = false;
			}
		}

		// 移動してお知らせを掲示する
		if (message != null)
		{
			StartCoroutine(RollInformation(_NoticeBoard));
		}
		else
		{
			// Started by name so that the same-name StopCoroutine at the top of this method can
			// cancel a pending retry.
			StartCoroutine("RestartInformationWaiting");
		}
	}


	/// <summary>
	/// 情報を流す Coroutine
	/// </summary>
	IEnumerator RollInformation(UILabel board)
	{
		// Each roll puts the label at x=10, then tweens it to -630 over 0.5 seconds.
		var infoLabelPosition = board.transform.localPosition;
		infoLabelPosition.x = 10;
		board.transform.localPosition = infoLabelPosition;

		board.gameObject.SetActive(true);

		// 画面向きに dependent な情報は取れない
		// なので、以前取れた値で良しとする
		float labelSize = board.drawingDimensions.z;

		// ぎりぎりにならないように、要素幅の指定
		float labelWidth = Mathf.Max(labelSize, _PanelWidth);

		// 入場
		UITweener TweenerTarget = TweenPosition.Begin(board.gameObject, 0.5f, new Vector3(-630, board.transform.localPosition.y, board.transform.localPosition.z));
		TweenerTarget.method = UITweener.Method.EaseOut;

		yield return new WaitForSeconds(1.5f);

		// 要素幅がパネル幅より大きい場合
		if (labelWidth > _PanelWidth)
		{
			// 移動速度調整
			float time = (labelWidth / 640) * _ScrollSpeed;

			// 長い場合には、左に消えるまで移動する
			TweenerTarget = TweenPosition.Begin(board.gameObject, time, new Vector3(-640 - labelSize, board.transform.localPosition.y, board.transform.localPosition.z));
			// Long labels scroll linearly to -640 minus their width, taking
			// labelWidth/640*_ScrollSpeed seconds; for example, width 640 at speed 7 takes 7
			// seconds.
			TweenerTarget.method = UITweener.Method.Linear;
			TweenerTarget.eventReceiver = gameObject;
			TweenerTarget.callWhenFinished = "RestartInformation";
		}
		else
		{
			//短い場合
			yield return new WaitForSeconds(3.0f);
			// 退場
			TweenerTarget = TweenPosition.Begin(board.gameObject, 0.4f, new Vector3(-1280, board.transform.localPosition.y, board.transform.localPosition.z));
			// Shorter labels hold for 3 seconds, then leave to x=-1280 in 0.4 seconds.
			TweenerTarget.method = UITweener.Method.EaseIn;
			TweenerTarget.eventReceiver = gameObject;
			TweenerTarget.callWhenFinished = "RestartInformation";
		}
	}


	/// <summary>
	/// リロード用の初期化
	/// </summary>
	IEnumerator RestartInformationWaiting()
	{
		// Delay before retrying when no notice was available.
		yield return new WaitForSeconds(_RestartWaitTime);

		RestartInformation();
	}


	/// <summary>
	/// 情報を再掲示する
	/// </summary>
	void RestartInformation()
	{
		// Called by name from the finished tween.
		StartCoroutine(ReadyInformation());
	}


	/// <summary>
	/// 情報を流す前の準備 Coroutine
	/// </summary>
	IEnumerator ReadyInformation()
	{
		yield return new WaitForSeconds(0.2f);
		ShowInformation();
	}
}
