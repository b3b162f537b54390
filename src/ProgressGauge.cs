/*
 * Drives a fill sprite from two-level progress: a number of colonies, each split into cells, where
 * the current cell also has a fractional sub-progress. When m_Static is set, every method works on
 * static counters shared by all static gauges, and the S methods update the same values without
 * needing an instance. Otherwise each gauge keeps its own counters. Update recomputes the fraction
 * every frame. It fades the bar in and holds a SleepLock while progress is strictly between 0 and
 * 1, and fades it out and disposes the lock otherwise.
 */
using UnityEngine;

public class ProgressGauge : MonoBehaviour {
    [SerializeField]
    private UISprite m_ProgressBar;
    [SerializeField]
    private bool m_Static;

    private int m_CellCount = 1;
    private int m_ColonyCount = 1;
    /// <summary>
    /// These static values are shared by every gauge with m_Static set.
    /// </summary>
    private static int s_CellCount = 1;
    private static int s_ColonyCount = 1;

    private static float s_Progress = 0;
    private static float s_ProgressAlpha = 0;
    private float m_Progress = 0;
    private float m_ProgressAlpha = 0;

    private static int s_CellProgress = 0;
    private static float s_CellSubProgress = 0;
    private static int s_ColonyProgress = 0;
    private static SleepLock s_SleepLock = null;
    private int m_CellProgress = 0;
    private float m_CellSubProgress = 0;
    private int m_ColonyProgress = 0;
    private SleepLock m_SleepLock = null;

    static public void SProgressReset() {
        s_Progress = 0;
        s_ProgressAlpha = 0;
    }

    static public void SInitCell(int cellCount) {
        // A minimum of 1 prevents division by zero in Update.
        s_CellCount = Mathf.Max(1, cellCount);
        s_CellProgress = 0;
        s_CellSubProgress = 0;
    }
    static public void SInitColony(int colonyCount) {
        s_ColonyCount = Mathf.Max(1, colonyCount);
        s_ColonyProgress = 0;
        // Starting a new colony count also restarts the cells with a single cell.
        SInitCell(1);
    }
    static public void SResetColony() {
        s_ColonyProgress = 0;
        s_CellProgress = 0;
        s_CellSubProgress = 0;
    }
    static public void SCellSubProgress(float s) {
        s_CellSubProgress = s;
    }
    static public void SIncCell() {
        // The cell count is capped at its total, so extra calls do not push progress past the
        // colony.
        if (s_CellProgress < s_CellCount) s_CellProgress++;
        s_CellSubProgress = 0;
    }
    static public void SIncColony() {
        if (s_ColonyProgress < s_ColonyCount) s_ColonyProgress++;
        s_CellProgress = 0;
        s_CellSubProgress = 0;
    }

    public void ProgressReset() {
        if (m_Static) { SProgressReset(); }
        else  { m_Progress = 0; m_ProgressAlpha = 0; }
    }
    public void InitCell(int cellCount) {
        if (m_Static) { SInitCell(cellCount); }
        else  { m_CellCount = Mathf.Max(1, cellCount); m_CellProgress = 0; m_CellSubProgress = 0; }
    }
    public void InitColony(int colonyCount) {
        if (m_Static) { SInitColony(colonyCount); }
        else { m_ColonyCount = Mathf.Max(1, colonyCount); m_ColonyProgress = 0; }
        InitCell(1);
    }
    public void ResetColony() {
        if (m_Static) { SResetColony(); }
        else  { m_ColonyProgress = 0; m_CellProgress = 0; m_CellSubProgress = 0; }
    }
    public void CellSubProgress(float s) {
        if (m_Static) { SCellSubProgress(s); }
        else { m_CellSubProgress = s; }
    }
    public void IncCell() {
        if (m_Static) { SIncCell(); }
        else {
            if (m_CellProgress < m_CellCount) m_CellProgress++;
            m_CellSubProgress = 0;
        }
    }
    public void IncColony() {
        if (m_Static) { SIncColony(); }
        else {
            if (m_ColonyProgress < m_ColonyCount) m_ColonyProgress++;
            m_CellProgress = 0;
            m_CellSubProgress = 0;
        }
    }

    void Update () {
        if (m_Static) {
            // Overall progress is (colony + (cell + sub) / cells) / colonies. For example, colony
            // 1 of 4, cell 2 of 5 and sub 0.5 give (1 + 2.5 / 5) / 4 = 0.375.
            s_Progress = (float)(s_ColonyProgress + (float)(s_CellProgress + s_CellSubProgress) / s_CellCount) / s_ColonyCount;
            // Exactly 0 or exactly 1 counts as idle. The alpha changes by unscaled delta time, so
            // a full fade takes one second regardless of timeScale.
            if (0<s_Progress && s_Progress<1.0f) {
                // The lock is created once when progress enters the open range and kept until it
                // leaves.
                if (s_SleepLock == null) s_SleepLock = new SleepLock();
                s_ProgressAlpha = Mathf.Min(s_ProgressAlpha + Time.unscaledDeltaTime, 1.0f);
            } else {
                if (s_SleepLock != null) s_SleepLock.Dispose();
                s_SleepLock = null;
                s_ProgressAlpha = Mathf.Max(0.0f, s_ProgressAlpha - Time.unscaledDeltaTime);
            }
            // The fill is clamped because sub-progress is not bounded by the setters.
            m_ProgressBar.fillAmount = Mathf.Max(0.0f, Mathf.Min(s_Progress, 1.0f));
            m_ProgressBar.alpha = s_ProgressAlpha;
        } else {
            m_Progress = (float)(m_ColonyProgress + (float)(m_CellProgress + m_CellSubProgress) / m_CellCount) / m_ColonyCount;
            if (0 < m_Progress && m_Progress < 1.0f) {
                if (m_SleepLock == null) m_SleepLock = new SleepLock();
                m_ProgressAlpha = Mathf.Min(m_ProgressAlpha + Time.unscaledDeltaTime, 1.0f);
            } else {
                if (m_SleepLock != null) m_SleepLock.Dispose();
                m_SleepLock = null;
                m_ProgressAlpha = Mathf.Max(0.0f, m_ProgressAlpha - Time.unscaledDeltaTime);
            }
            m_ProgressBar.fillAmount = Mathf.Max(0.0f, Mathf.Min(m_Progress, 1.0f));
            m_ProgressBar.alpha = m_ProgressAlpha;
        }
    }

    /// <summary>
    /// Only the instance lock is disposed here. The static lock is left to the next static Update
    /// that sees idle progress.
    /// </summary>
    void OnDestroy() {
        if (m_SleepLock != null) m_SleepLock.Dispose();
        m_SleepLock = null;
    }
} // end of class
