/*
 * Slides a footer bar and an optional side menu on and off screen during one window's page-in and
 * page-out steps. Each Begin step places the root or resets a spring. Each PageIn or PageOut call
 * then moves the spring one frame toward a fixed y target, and the End steps turn visibility on or
 * off. Every phase is also passed on to the optional SubPageContent children. Whenever the root
 * moves, the side menu's x is recomputed from the root's y, so the two always move together.
 */
using UnityEngine;

public class TopFooterControl : WindowControl
{
    [SerializeField]
    GameObject m_Root;
    
    [SerializeField]
    GameObject m_Footer;
    
    [SerializeField]
    SubPageContent m_Content;

    [SerializeField]
    GameObject m_SideMenu;

    [SerializeField]
    SubPageContent m_SideMenuContent;

    /// <summary>
    /// Leaving and entering use separate springs, and each is reset only at the start of its own
    /// phase.
    /// </summary>
    PositionSpring m_PageFadeOutSpring = new PositionSpring();
    PositionSpring m_PageFadeInSpring = new PositionSpring();

    void Start()
    {
        m_PageFadeOutSpring.SetKV(30, 32, 0, 80);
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
        // Page-in starts at y = -320, the same value PageOut drives toward, so the footer enters
        // from where it last came to rest.
        pos.y = -320;
        m_Root.transform.localPosition = pos;
        
        if (m_SideMenu != null) {
            Vector3 sidePos = m_SideMenu.transform.localPosition;
            // The side menu's x is the root's y doubled and negated: y = -320 gives x = 640 and y
            // = 0 gives x = 0, so the menu slides in sideways while the footer rises.
            sidePos.x = -pos.y * 2;
            m_SideMenu.transform.localPosition = sidePos;
        }
        
        m_Footer.SetActive(true);
        
        if (m_SideMenu != null) {
            m_SideMenu.SetActive(true);
        }
        
        m_PageFadeInSpring.Reset();

        if (m_Content != null) {
            m_Content.BeginPageIn(thisMoniker);
        }
        
        if (m_SideMenuContent != null) {
            m_SideMenuContent.BeginPageIn(thisMoniker);
        }
    }

    public override bool PageIn(float dt, WinMoniker thisMoniker, bool skipTransition)
    {
        float dstPos = 0.0f;
        
        Vector3 pos = m_Root.transform.localPosition;
        // Moves one spring step from the current y toward 0, with skipTransition passed straight
        // to the spring.
        pos.y = m_PageFadeInSpring.Update(dstPos, pos.y, dt, skipTransition);
        
        if (m_SideMenu != null) {
            Vector3 sidePos = m_SideMenu.transform.localPosition;
            sidePos.x = -pos.y * 2;
            m_SideMenu.transform.localPosition = sidePos;
        }
        
        // The root is written after the side menu, but both use the same new y, so their order
        // does not change the result.
        m_Root.transform.localPosition = pos;
        // Completion is the spring's Snapped flag, so one spring drives both the motion and the
        // end of the phase.
        return m_PageFadeInSpring.Snapped;
    }

    public override void EndPageIn(WinMoniker thisMoniker)
    {
        if (m_Content != null) {
            m_Content.EndPageIn(thisMoniker);
        }
        
        if (m_SideMenuContent != null) {
            m_SideMenuContent.EndPageIn(thisMoniker);
        }
    }

    public override void BeginPageOut(WinMoniker thisMoniker, WinMoniker nextMoniker)
    {
        // This spring uses different constants from the fade-in spring set up in Start, so
        // page-out has its own motion.
        m_PageFadeOutSpring.Reset();
        
        if (m_Content != null) {
            m_Content.BeginPageOut(thisMoniker);
        }
        
        if (m_SideMenuContent != null) {
            m_SideMenuContent.BeginPageOut(thisMoniker);
        }
    }

    public override bool PageOut(float dt, WinMoniker thisMoniker, bool skipTransition)
    {
        // This target matches the start position set in BeginPageIn.
        float dstPos = -320.0f;

        Vector3 pos = m_Root.transform.localPosition;
        pos.y = m_PageFadeOutSpring.Update(dstPos, pos.y, dt, skipTransition);
        
        if (m_SideMenu != null) {
            Vector3 sidePos = m_SideMenu.transform.localPosition;
            // The mapping is the same as in page-in: as y falls back to -320, the side menu
            // returns to x = 640.
            sidePos.x = -pos.y * 2;
            m_SideMenu.transform.localPosition = sidePos;
        }
        
        m_Root.transform.localPosition = pos;
        
        return m_PageFadeOutSpring.Snapped;
    }
    
    public override void EndPageOut(WinMoniker thisMoniker)
    {
        // The objects are hidden only after the slide has finished, which is why BeginPageOut
        // leaves them active.
        m_Footer.SetActive(false);
        
        if (m_SideMenu != null) {
            m_SideMenu.SetActive(false);
        }
        
        if (m_Content != null) {
            m_Content.EndPageOut(thisMoniker);
        }
        
        if (m_SideMenuContent != null) {
            m_SideMenuContent.EndPageOut(thisMoniker);
        }
    }
}
