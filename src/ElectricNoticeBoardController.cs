/*
 * Starts both notice boards half a second after this object is enabled, but only when the player
 * is online and stage 10020 is cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ElectricNoticeBoardController : MonoBehaviour
{
	// 掲示板(上)
	[SerializeField]
	private ElectricNoticeBoard _Top_Board;

	// 掲示板(中ほど)
	[SerializeField]
	private ElectricNoticeBoard _Center_Board;


	// 掲示できる情報を再掲示
	private void OnEnable()
	{
		// オンラインで対象ステージをクリア済みか?
		bool isEnableOffLine = (false == Player.offline) && (PlayerManager.IsStageCleared(10020));

		if (isEnableOffLine)
		{
			// Checked on every enable, so the boards start again each time the object is
			// re-enabled.
			StartCoroutine(LoadWaiting());
		}
	}


	/// <summary>
	/// リロード
	/// </summary>
	public void Reflesh()
	{
		Debug.Log("Reflesh");
	}


	/// <summary>
	/// 容量カバー用
	/// </summary>
	IEnumerator LoadWaiting()
	{
		yield return new WaitForSeconds(0.5f);

		// offline
		if (Player.offline)
		{
			List<NoticeBoardMessage> msgs = new List<NoticeBoardMessage>();
			for (int i = 1; i <= 5;i++)
			{
				var msg = new NoticeBoardMessage();
				msg.category = i;
				msg.text = i.ToString() + "messagemessagemessagemessagemessage" + i.ToString();
				msgs.Add(msg);
			}
		}

		// After this call, each board runs its own cycle independently.
		_Top_Board.ShowInformation();
		_Center_Board.ShowInformation();
	}
}
