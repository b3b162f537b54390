/*
 * Slides a header bar vertically in from y = 400 to 0 on page-in and back to 400 on page-out,
 * moving one of the two springs set up in Start on each frame. The header object is shown at the
 * start of page-in and hidden at the end of page-out, and each phase is passed on to an optional
 * SubPageContent.
 */
using UnityEngine;

public class TopHeaderControl : WindowControl
{
    [SerializeField]
    GameObject m_Root;
    
    [SerializeField]
    GameObject m_Header;

    [SerializeField]
    SubPageContent m_Content;

    PositionSpring m_PageFadeOutSpring = new PositionSpring();
    PositionSpring m_PageFadeInSpring = new PositionSpring();

    void Start()
    {
        // クライアント解像度が正しく取れないとき、バグるので直値で。
        m_PageFadeOutSpring.SetKV(30, 32, 0, 100);
        m_PageFadeInSpring.SetKV(100, 32, 0, 0.5f);
    }

    /// <summary>
    /// Never requests a page-out, whatever the next moniker is.
    /// </summary>
    public override bool isNeedToPageOut(WinMoniker thisMoniker, WinMoniker nextMoniker)
    {
        return false;
    }
    
    public override void BeginPageIn(WinMoniker thisMoniker, WinMoniker prevMoniker)
    {
        // クライアント解像度が正しく取れないとき、バグるので直値で。
        Vector3 pos = m_Root.transform.localPosition;
        // The start position equals PageOut's target, so a header that is paged out and back in
        // follows the same path both ways.
        pos.y = 400;
        m_Root.transform.localPosition = pos;
        
        // Unlike m_Root, m_Header and m_Content are optional and are checked for null in every
        // phase.
        if (m_Header != null) {
            m_Header.SetActive(true);
        }
        
        m_PageFadeInSpring.Reset();

        if (m_Content != null) {
            m_Content.BeginPageIn(thisMoniker);
        }
    }

    public override bool PageIn(float dt, WinMoniker thisMoniker, bool skipTransition)
    {
        float dstPos = 0.0f;
        
        Vector3 pos = m_Root.transform.localPosition;
        // Moves one spring step toward 0, and the spring's Snapped flag then serves as the
        // completion result.
        pos.y = m_PageFadeInSpring.Update(dstPos, pos.y, dt, skipTransition);
        m_Root.transform.localPosition = pos;
        return m_PageFadeInSpring.Snapped;
    }

    public override void EndPageIn(WinMoniker thisMoniker)
    {
        if (m_Content != null) {
            m_Content.EndPageIn(thisMoniker);
        }
    }

    public override void BeginPageOut(WinMoniker thisMoniker, WinMoniker nextMoniker)
    {
        m_PageFadeOutSpring.Reset();
        
        if (m_Content != null) {
            m_Content.BeginPageOut(thisMoniker);
        }
    }

    public override bool PageOut(float dt, WinMoniker thisMoniker, bool skipTransition)
    {
        // This is the fade-out target. After the phase ends, EndPageOut hides the header, but the
        // root stays at 400 until the next BeginPageIn.
        float dstPos = 400.0f;
        
        Vector3 pos = m_Root.transform.localPosition;
        pos.y = m_PageFadeOutSpring.Update(dstPos, pos.y, dt, skipTransition);
        m_Root.transform.localPosition = pos;
        
        return m_PageFadeOutSpring.Snapped;
    }
    
    public override void EndPageOut(WinMoniker thisMoniker)
    {
        if (m_Header != null) {
            m_Header.SetActive(false);
        }
        
        if (m_Content != null) {
            m_Content.EndPageOut(thisMoniker);
        }
    }
}
