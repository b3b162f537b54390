/*
 * Shows event battle points, event action power with its maximum and recovery countdown, and the
 * winning streak for the event held in MenuGameData. SetEventInfo fills every label and arms
 * Update. From then on, Update refreshes the power value and countdown once per second of real
 * time. Power is the stored value plus the recoveries elapsed since the last recovery time,
 * limited to the maximum.
 */
using UnityEngine;

public class AdvanceEventBattleInfo : MonoBehaviour {

	[SerializeField]
	private GameObject _InfoAnchor;
	[SerializeField]
	private GameObject _UpdateAnchor;
    [SerializeField]
	private UILabel _TitleName;
	[SerializeField]
	private UILabel _Point;
	[SerializeField]
	private UILabel _Power;
	[SerializeField]
	private UILabel _PowerRecoveryTime;
	[SerializeField]
	private UILabel _MaxPower;
	[SerializeField]
	private UILabel _WinningStreak;
	[SerializeField]
	private GameObject _WinningStreakParent;

    private float		m_TimeSpan = 0;
    private float		m_Now = -1.0f;


    public void SetEventInfo(string titleName, bool isConfMenu)
	{
		_InfoAnchor.SetActive( true );
        _TitleName.text = titleName;

        EventBattleInfo eventData = MenuGameData.GetInstance().EventBattleInfo;

        _Point.text = eventData.EventPoint.ToString();
        _Power.text = GetActiveEventPower().ToString();
        _MaxPower.text = eventData.MaxEventActivePoint.ToString();
        SetRecoveryTime();

        // The streak appears only from two wins in a row upward.
        if( eventData.KeepWin > 1 ) {
            _WinningStreak.text = eventData.KeepWin.ToString();
            _WinningStreakParent.SetActive( true );
        } else {
            _WinningStreakParent.SetActive( false );
        }
        
        // 設定メニューなら、ポイント獲得終了ように作る
		if( isConfMenu ){
			_UpdateAnchor.SetActive(true);
		}
        // Placing m_Now two seconds back enables Update, which stays idle while m_Now is -1. It
        // also makes the first frame pass the one-second threshold at once.
        m_Now = Time.realtimeSinceStartup - 2.0f; // 2秒前に設定！はやくうごきだしてほしい
	}
	public void Disabled()
	{
		_InfoAnchor.SetActive( false );
		_UpdateAnchor.SetActive(false);
	}

    private void SetRecoveryTime() {
        double timeSpan = GetActiveRecoveryTime();
        // A negative span wraps into (0, interval]: interval 600 and span -700 give -700 % 600 =
        // -100, then 600 - 100 = 500.
        if( timeSpan < 0 ) {
            timeSpan = MenuGameData.GetInstance().EventBattleInfo.EventActivePointRecoverInterval - timeSpan % MenuGameData.GetInstance().EventBattleInfo.EventActivePointRecoverInterval * -1;
        }
		 _PowerRecoveryTime.text = Util.TimeToRemainingTimeDetail(timeSpan);
    }

    public double GetActiveRecoveryTime(){
        EventBattleInfo eventData = MenuGameData.GetInstance().EventBattleInfo;
        // At or above the maximum there is nothing to count down, so 0 is returned.
        if( GetActiveEventPower() >= eventData.MaxEventActivePoint ) {
            return 0;
        }

        string lastTimeStr = eventData.LastEventActivePointAt;
        System.DateTime lastTime = System.DateTime.Parse(lastTimeStr);
        string activeRecoverStr = lastTime.AddSeconds( eventData.EventActivePointRecoverInterval ).ToString("yyyy-MM-dd HH:mm:ss");
        double timeSpan = -PlayerUtils.ServerTimeSpan(activeRecoverStr);

        return timeSpan;
    }
    public int GetActiveEventPower(){
        EventBattleInfo eventData = MenuGameData.GetInstance().EventBattleInfo;
        // A stored value already above the maximum is returned unchanged, not clamped.
        if( eventData.MaxEventActivePoint < eventData.EventActivePoint ) {
            return eventData.EventActivePoint;
        }
        // Otherwise the span divided by the interval is added, floored, then clamped to [0, max].
        // Stored 3, span 650, interval 300 and max 10 give floor(3 + 2.17) = 5.
        return Mathf.Max( 0, Mathf.Min( Mathf.FloorToInt( eventData.EventActivePoint + Mathf.Max( 0, (float)PlayerUtils.ServerTimeSpan(eventData.LastEventActivePointAt) / (float)eventData.EventActivePointRecoverInterval ) ), eventData.MaxEventActivePoint ) );
    }
#region MonoBehaviour functions
	/// <summary>
	/// 毎フレーム実行される情報を置きます
	/// </summary>
	private void Update(){
        if (m_Now > -1)
        {
            float now = Time.realtimeSinceStartup;
            m_TimeSpan += Mathf.Max(0, now - m_Now);
            m_Now = now;
            if (m_TimeSpan >= 1.0f && Player.initialized)
            {
                m_TimeSpan = 0.0f;
                _Power.text = GetActiveEventPower().ToString();
                SetRecoveryTime();
            }
        }
	}
#endregion MonoBehaviour functions
}
