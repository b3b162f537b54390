/*
 * Animates a mastery gauge from a before value to an after value, with rank-ups in between.
 * SetGaugeParam shows before modulo 100 on both sprites and arms the animation to start half a
 * second later. Update then runs ProcResultAnimation each frame, which grows the upper sprite
 * toward the target capped at 100. Reaching 100 with rank-ups allowed calls SpawnRankUp, which
 * empties the gauge, subtracts 100 from the target and raises OnLevelUpEvent. The run ends through
 * Stop, which raises OnAnimationEndEvent.
 */
using UnityEngine;

public class MasteryGauge : MonoBehaviour
{
    public delegate void EventHandler_LevelUp(int level);
    public event EventHandler_LevelUp OnLevelUpEvent = null;

    public delegate void EventHandler_AnimationEnd();
    public event EventHandler_AnimationEnd OnAnimationEndEvent = null;

    #region SerializeField

    // ゲージベースのスプライト
    [SerializeField] private UISprite _GaugeBase;
    // ゲージ上スプライト
    [SerializeField] private UISprite _GaugeUp;
    #endregion
    // ゲージの増加スピード
    private float _FillAmountSpeed = 5f;
    // リザルト画面でのアニメーション開始するまでの時間
    private float _AnimWaitTime = 0.0f;
    private float _NowMastery;
    // 熟練度ゲージのMAXを超えた分
    private float _SurplusTargetMastery;
    private int _NowStep;
    private int _RankupCount = 0;
    private bool _IsPermitRankUp = true;

    enum State
    {
        Waiting,
        Playing,
        End,
    }

    private State _State;

    public void SetGaugeParam(float beforeValue, float afterValue, bool isPermitRankUp = true)
    {
        _IsPermitRankUp = isPermitRankUp;
        _NowStep = 0;
        _NowMastery = beforeValue % 100;
        _SurplusTargetMastery = afterValue;
        _GaugeBase.fillAmount = _NowMastery / 100;
        _GaugeUp.fillAmount = _NowMastery / 100;
        _State = State.Playing;
        _AnimWaitTime = Time.unscaledTime + 0.5f;
    }

    public void SetGaugeParamF(float beforeValue, float afterValue, bool isPermitRankUp = true)
    {
        _IsPermitRankUp = isPermitRankUp;
        _NowStep = 0;
        _NowMastery = beforeValue % 100;
        _SurplusTargetMastery = afterValue;
        _GaugeBase.fillAmount = _NowMastery / 100;
        _GaugeUp.fillAmount = _NowMastery / 100;
        _State = State.Playing;
        _AnimWaitTime = Time.unscaledTime + 0.5f;
    }
    public void SetAnimWaitTime(float time)
    {
        // SetGaugeParam overwrites this with a 0.5 s delay, so call this method afterwards to
        // change the delay.
        _AnimWaitTime = Time.unscaledTime + time;
    }

    public void Stop()
    {
        _State = State.End;
        if (OnAnimationEndEvent != null)
        {
            OnAnimationEndEvent();
        }
    }


    // レベル(ランク)アップ
    void SpawnRankUp(Vector3 pos)
    {
        _RankupCount++;
        _NowMastery = 0;
        _NowStep++;
        _SurplusTargetMastery -= 100;
        _GaugeBase.fillAmount = 0;
        if (OnLevelUpEvent != null)
        {
            OnLevelUpEvent(_NowStep);
        }

    }
    // アニメーションの結果の条件を元計算して設定
    void ProcResultAnimation()
    {
        // For before 40 and after 130, the gauge fills from 40 to 100, ranks up with the target
        // now 30, fills from 0 to 30, then stops. With rank-ups off, filling stops at 100 and Stop
        // is called on the next frame.
        if (_NowMastery < _SurplusTargetMastery && (_IsPermitRankUp || _NowMastery < 100))
        {
            float _overmasterytarget = (_SurplusTargetMastery > 100) ? 100 : _SurplusTargetMastery;
            _NowMastery = MathUtil.LerpNearFix(_NowMastery, _overmasterytarget, Time.unscaledDeltaTime * _FillAmountSpeed, 0.2000f);
            _GaugeUp.fillAmount = _NowMastery / 100;
        }
        else
        {
            Stop();
        }

        if (_IsPermitRankUp && _NowMastery >= 100)
        {
            SpawnRankUp(transform.localPosition);
        }
    }

#region Public Function
    public bool IsResultAnimation()
    {
        // An _AnimWaitTime of 0 means disarmed; EndResultAnimation uses this to halt without
        // raising OnAnimationEndEvent.
        return (_AnimWaitTime > 0 && Time.unscaledTime > _AnimWaitTime && _State == State.Playing);
    }
#endregion

#region MonoBehaviour
    void Update()
    {
        if (IsResultAnimation())
        {
            ProcResultAnimation();
        }
    }
#endregion


#region ResultAnimation
    public void EndResultAnimation()
    {
        _AnimWaitTime = 0f;
        _State = State.End;
    }

    public void SetGaugeOldMax()
    {
        _GaugeBase.fillAmount = 1f;
    }

    public void SetGaugeNowMax()
    {
        _GaugeUp.fillAmount = 1f;
        _GaugeBase.fillAmount = 0f;
    }
#endregion
}
