/*
 * Locks or unlocks a battle button. The mask is shown unless a given stage is cleared or the
 * player is offline, and clicks are forwarded by method name to MyRoomTop through SendMessage.
 */
using UnityEngine;

/// <summary>
/// アドバンス部屋対戦ボタン
/// </summary>
public class AdvanceVsButton : MonoBehaviour 
{
    // 前面にマスク表示させるいろいい場合の表示用オブジェクト
    [SerializeField]
	private GameObject _MaskFilter;

	// MyRoomTopスクリプト（呼び出し用に使う）
	private MyRoomTop m_MyRoomTop;
	// 呼び出すメソッド名
	private string m_Method;

    /// <summary>
    /// ロック用マスクの表示を変える
    /// </summary>
    /// <param name="isLock"></param>
    public void SetLockMask(bool isLock)
    {
        _MaskFilter.SetActive(isLock);
    }

    public void Init(MyRoomTop myRoomTop, string method)
	{
		m_MyRoomTop = myRoomTop;
		m_Method = method;

		// Init always disables the button; the mask only changes what is drawn.
		this.GetComponent<UIButton>().isEnabled = false;

		//ステージをクリアしていたら、マスクを外す。
		if (PlayerManager.IsStageCleared(10020)
			// offlineモードの場合はマスクを表示しない
			|| Player.offline
			)
		{
			SetLockMask(false);
		}
		else
		{
            
			SetLockMask(true);
		}
	}
	
	public void OnButtonClick()
	{
		// DontRequireReceiver means nothing happens, with no error, if MyRoomTop has no method
		// with that name.
		m_MyRoomTop.SendMessage(m_Method, SendMessageOptions.DontRequireReceiver);
	}
}
