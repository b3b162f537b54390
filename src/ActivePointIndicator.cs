/*
 * Displays the player's active points, their maximum, a fill bar and the time to the next
 * recovery. Text refreshes about once per second of real time. Update adds up elapsed real time
 * and can animate the shown value down from BeforeActivePoint after DropAminaton. On the first
 * refresh after Initialize or OnDisable it colors the label and makes it blink when points exceed
 * the maximum. Subclasses override GetActivePoint and GetActiveMaxPoint to show other values.
 */
using UnityEngine;

public class ActivePointIndicator : MonoBehaviour {

    // INSPECTOR
	[SerializeField]
	protected UILabel _ActivePoint;
    [SerializeField]
	protected UILabel _MaxActivePoint;
	[SerializeField]
	protected UISprite _ActivePointBar;

    [SerializeField]
    protected UILabel _ActiveRecoveryTime;

    /// <summary>
    /// Real time of the previous frame. A value of -1 makes the next Update add at least one
    /// second, so the labels refresh on that frame.
    /// </summary>
    private float		m_Now = -1.0f;

    // TimeSpan(float型が不正確なため、積算計算をしていき定期処理を入れるための変数)
    private float		m_TimeSpan = 0;

    // コスト表記のなめらかな減算処理用
    float _Duration = 0.5f;
    /// <summary>
    /// Seconds into the drop animation. A negative value means no animation is running.
    /// </summary>
    float _ElapsedTime = -1f;

    // 初期化フラグ
    bool _IsInitialize = false;
    int _BeforeActivePoint = 0;

    public bool _UpdateStop = false;
    public virtual int GetActivePoint(){
        return Player.ActivePoint(Player.user);
    }
    protected virtual int GetActiveMaxPoint(){
        return Player.user.max_active_point;
    }

    public int BeforeActivePoint
    {
        get{
            return _BeforeActivePoint;
        }
        set{
            _BeforeActivePoint = value;
        }
    }

    /// <summary>
    /// Starts the drop animation, which moves the shown value from BeforeActivePoint to the current
    /// points over duration seconds.
    /// </summary>
    public void DropAminaton(float duration)
    {
        _Duration = duration;
        _ElapsedTime = 0f;
    }

    /// <summary>
    /// Resets state so that the next Update refreshes at once and chooses color and blinking again.
    /// </summary>
    public void Initialize(){
        _IsInitialize = false;
        var wink_controller = _ActivePoint.gameObject.GetComponent<WinkController>();
        if (wink_controller != null)
        {
            wink_controller.StopWink();
        }

        m_Now = -1;
        _UpdateStop = false;

        if( _ActiveRecoveryTime != null ){
            _ActiveRecoveryTime.text = string.Empty;
        }
    }

    /// <summary>
    /// アクティブポイントが最大値を超えているならポインタを点滅させます
    /// </summary>
    private void WinkActivePoint(int active_point , int max_active_point)
    {
        //　アクティブポイントが最大値を超えている場合
        if (active_point > max_active_point)
        {
            //　アクティブポイントの最大表示を点滅させます
            if (_ActivePoint != null)
            {
                var wink_controller = _ActivePoint.gameObject.GetComponent<WinkController>();
                if (wink_controller != null)
                {
                    wink_controller.BeginWink();
                }
                _ActivePoint.color = new Color(1, 0, 0, 1);
            }
        }
        else if( _ActivePoint != null )
        {
            _ActivePoint.color = new Color(1, 1, 1, 1);
        }

        // Set in every case, so color and blinking are chosen once until Initialize or OnDisable
        // clears the flag.
        _IsInitialize = true;
    }
	
    /// <summary>
    /// Returns 0 at or above the maximum. Otherwise it returns the negated
    /// PlayerUtils.ServerTimeSpan of last_active_point_at plus the recovery interval in seconds.
    /// </summary>
    public double GetActiveRecoveryTime(){
        if( GetActivePoint() >= Player.user.max_active_point ) {
            return 0;
        }
        System.DateTime lastTime = System.DateTime.Parse(Player.user.last_active_point_at);
        string activeRecoverStr = lastTime.AddSeconds(Player.user.active_point_recover_interval).ToString("yyyy-MM-dd HH:mm:ss");
        double timeSpan = -PlayerUtils.ServerTimeSpan(activeRecoverStr);

        return timeSpan;
    }
    
    void OnDisable()
    {
        _IsInitialize = false;

        if( _ActivePoint != null )
        {
            var wink_controller = _ActivePoint.gameObject.GetComponent<WinkController>();
            if (wink_controller != null)
            {
                wink_controller.StopWink();
            }
        }
    }
    /// <summary>
    /// アクティブポイントの更新
    /// </summary>
    void Update()
    {
        if( _UpdateStop ){
            return;
        }
        float now = Time.realtimeSinceStartup;
        m_TimeSpan += Mathf.Max(0,now - m_Now);
        m_Now = now;
		
    	int ap = GetActivePoint();

        // コストが減っていく演出用にapをいじります
        if (_ElapsedTime >= 0f)
        {
            _ElapsedTime += Time.deltaTime;
            if (_ElapsedTime >= _Duration)
            {
                _ElapsedTime = -1f;
            }
            else
            {
                // Linear step from the start value: start 50, current 30, duration 0.5 and elapsed
                // 0.25 give 50 - (int)(20 * 0.5) = 40.
                ap = _BeforeActivePoint - (int)((_BeforeActivePoint - ap) * (_ElapsedTime / _Duration));
            }
            _ActivePoint.text = ap.ToString();
        }

		// Refreshes only once a second has built up and player data is ready. The counter then
		// restarts from zero.
		if( m_TimeSpan >= 1.0f && Player.initialized ){
			m_TimeSpan = 0.0f;

			// 現在の表示内容を反映させます
			int mp = GetActiveMaxPoint();

            if (_IsInitialize == false)
            {
                // 表示を点滅させます
                WinkActivePoint(ap, mp);
            }

            if ( _ActivePoint != null ) {
				_ActivePoint.text = ap.ToString();
			}
			
			if( _MaxActivePoint != null )
			{
				_MaxActivePoint.text = System.Convert.ToString(mp);
			}

            if( _ActiveRecoveryTime != null ) {
                // アクティブポイント回復時間
                double timeSpan = GetActiveRecoveryTime();
                if( timeSpan < 0 ) {
                    // A negative span is folded into (0, interval]. For example, interval 300 and
                    // span -420 give -420 % 300 = -120, then 300 - 120 = 180.
                    timeSpan = Player.user.active_point_recover_interval - timeSpan % Player.user.active_point_recover_interval * -1;
				}
				_ActiveRecoveryTime.text = Util.TimeToRemainingTimeDetail(timeSpan).ToString();
            }
		}
		if( null != _ActivePointBar )
		{
			int maxAP = GetActiveMaxPoint();
			// A maximum of zero or less shows an empty bar instead of dividing by zero. Points
			// above the maximum give a ratio above 1.
			_ActivePointBar.fillAmount = maxAP <= 0 ? 0.0f : (float)ap / (float)maxAP;
		}
	}
}
