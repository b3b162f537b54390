/*
 * Runs a horizontally scrolling row of page pivots, where the root's x, in steps of 640 units,
 * decides which page is in view. Page-in either springs a displaced pivot back to x = 0 or scrolls
 * the root to the target page. UpdateVisibleControl keeps only the pivots that overlap the view
 * active, and it starts or ends their SubPageContent as they appear or disappear. Page-out moves
 * anything only when the monikers' Group changes; then it slides the current pivot out to x =
 * 1280. m_GroupChange carries that decision from BeginPageOut to PageOut and EndPageOut.
 */
using UnityEngine;
using System;

public class TopPageControl : WindowControl
{
    [SerializeField]
    GameObject m_Root;

    [SerializeField]
    GameObject[] m_PagePivots = null;

    [SerializeField]
    SubPageContent[] m_PageContent = null;

    [SerializeField]
    MenuBackgroundController m_Background;

    /// <summary>
    /// Set in BeginPageOut and read by PageOut and EndPageOut within the same transition.
    /// </summary>
    bool m_GroupChange;

    PositionSpring m_PageFadeOutSpring = new PositionSpring();
    PositionSpring m_PageFadeInSpring = new PositionSpring();
    
    void UpdateVisibleControl()
    {
        // 見えるか
        float scrollValue = (-m_Root.transform.localPosition.x * 1.0f) / 640.0f;
        // For example, root x = -960 gives a scrollValue of 1.5, so pages 1 and 2 stay active; at
        // x = -640 both bounds are 1 and only page 1 is active. m_PageContent is read with the
        // same index i, so it needs at least as many entries as m_PagePivots.
        int tresholdLow = Mathf.FloorToInt(scrollValue);
        int tresholdHigh = Mathf.CeilToInt(scrollValue);
        
        for(int i = 0; i < m_PagePivots.Length;i++)
        {
            bool visible = (tresholdLow <= i) && (i <= tresholdHigh);
            
            // Content is started or ended only when the active state actually flips, so calling
            // this every frame does not restart pages that are already visible.
            if(m_PagePivots[i].gameObject.activeSelf != visible)
            {
                if(m_PageContent[i] != null)
                {
                    // 表示されたとき再初期化
                    // 見えなくなったとき破棄
                    if(visible)
                        m_PageContent[i].BeginPageIn(null);
                    else
                        m_PageContent[i].EndPageOut(null);
                }
            }
            
            m_PagePivots[i].gameObject.SetActive(visible);
        }
    }

    void Start()
    {
        // クライアント解像度が正しく取れないとき、バグるので直値で。
        m_PageFadeOutSpring.SetKV(40, 32, 0, 320);
        m_PageFadeInSpring.SetKV(100, 16, 0, 0.5f);
        m_Background.SetScroll(0.0f,m_PagePivots.Length);// スクロール値を表示数にあわせて設定
        UpdateVisibleControl();
        m_Background.NextBackground(0);
        SoundManager.PlayBGM(SoundManager.BGM_MENU);
    }

    public override bool isNeedToPageOut(WinMoniker thisMoniker, WinMoniker nextMoniker)
    {
        foreach (GameObject pivot in m_PagePivots) {
            // A pivot left away from x = 0, as happens after a group-change slide-out, makes this
            // control ask for a page-out.
            if (pivot.transform.localPosition.x != 0) {
                return true;
            }
        }

        return false;
    }
    
    public override void BeginPageIn(WinMoniker thisMoniker, WinMoniker prevMoniker)
    {
        m_PageFadeInSpring.Reset();
        
        // 見えるか
        UpdateVisibleControl();

        // バックグラウンド設定
        m_Background.NextBackground(0);
        SoundManager.PlayBGM(SoundManager.BGM_MENU);
    }

    public override bool PageIn(float dt, WinMoniker thisMoniker, bool skipTransition)
    {
        UpdateVisibleControl();

        // When the target pivot is displaced, only that pivot is sprung back to 0 and the root
        // stays where it is; otherwise the root scrolls to the page.
        if (m_PagePivots[thisMoniker.Index].transform.localPosition.x != 0)
        {
            float dstPos = 0.0f;
            
            Vector3 pos = m_PagePivots[thisMoniker.Index].transform.localPosition;
            pos.x = m_PageFadeInSpring.Update(dstPos, pos.x, dt, skipTransition);
            m_PagePivots[thisMoniker.Index].transform.localPosition = pos;

            return m_PageFadeInSpring.Snapped;
        }
        else
        {
            // For example, Index 2 gives a target root x of -1280, and the background receives the
            // matching fractional scroll value while the root moves.
            float dstPos = -thisMoniker.Index * 640;

            Vector3 pos = m_Root.transform.localPosition;
            pos.x = m_PageFadeInSpring.Update(dstPos, pos.x, dt, skipTransition);
            float scrollValue = (-pos.x * 1.0f) / 640.0f;
            m_Root.transform.localPosition = pos;
            m_Background.SetScroll(scrollValue,m_PagePivots.Length);// スクロール値を表示数にあわせて設定
            
            return m_PageFadeInSpring.Snapped;
        }
    }

    public override void EndPageIn(WinMoniker thisMoniker)
    {
        // Every pivot is reset to 0, so isNeedToPageOut returns false again after a page-in.
        foreach (GameObject pivot in m_PagePivots) {
            pivot.transform.localPosition = new Vector3(0,0,0);
        }
        
        UpdateVisibleControl();

        // Only the target page's content gets EndPageIn, and only if UpdateVisibleControl left its
        // pivot active.
        if(m_PagePivots[thisMoniker.Index].activeSelf == true && m_PageContent[thisMoniker.Index] != null)
            m_PageContent[thisMoniker.Index].EndPageIn(thisMoniker);
    }

    public override void BeginPageOut(WinMoniker thisMoniker, WinMoniker nextMoniker)
    {
        m_GroupChange = (thisMoniker.Group != nextMoniker.Group) ? true : false;
        
        // Within one group nothing moves on page-out, so the fade-out spring is left as it is.
        if(m_GroupChange)
            m_PageFadeOutSpring.Reset();

        if(m_PagePivots[thisMoniker.Index].activeSelf == true && m_PageContent[thisMoniker.Index] != null)
            m_PageContent[thisMoniker.Index].BeginPageOut(thisMoniker);
    }

    public override bool PageOut(float dt, WinMoniker thisMoniker, bool skipTransition)
    {
        if (m_GroupChange)
        {
            float dstPos = 1280.0f;
            
            Vector3 pos = m_PagePivots[thisMoniker.Index].transform.localPosition;
            pos.x = m_PageFadeOutSpring.Update(dstPos, pos.x, dt, skipTransition);
            m_PagePivots[thisMoniker.Index].transform.localPosition = pos;

            return m_PageFadeOutSpring.Snapped;
        }

        // A transition within the same group finishes at once, and the next page's PageIn then
        // scrolls the root from its current x.
        return true;
    }
    
    public override void EndPageOut(WinMoniker thisMoniker)
    {
        // visibleも、ここで処理しなくてよい。

        if (m_GroupChange)
        {
            if(m_PagePivots[thisMoniker.Index].activeSelf == true && m_PageContent[thisMoniker.Index] != null)
                m_PageContent[thisMoniker.Index].EndPageOut(thisMoniker);
            
            // A deactivated pivot is reactivated by UpdateVisibleControl, which also calls
            // BeginPageIn on its content once the pivot is visible again.
            m_PagePivots[thisMoniker.Index].SetActive(false);
        }
    }
}
