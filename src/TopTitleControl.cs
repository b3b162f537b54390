/*
 * Slides a title bar horizontally from x = -1280 to 0 on page-in and back to -1280 on page-out,
 * and shows the moniker's Caption in the optional label. Each phase records its stage in
 * _WindowState, which the read-only WindowState property makes available to other code.
 */
using UnityEngine;

public class TopTitleControl : WindowControl
{
    [SerializeField]
    GameObject m_Root;
    
    [SerializeField]
    GameObject m_Title;
    
    [SerializeField]
    UILabel m_TitleLabel;
    
    public WindowState WindowState
    {
        get { return _WindowState; }
    }

    WinMoniker _ThisMoniker;
    WindowState _WindowState;

    PositionSpring m_PageFadeOutSpring = new PositionSpring();
    PositionSpring m_PageFadeInSpring = new PositionSpring();

    void Start()
    {
        m_PageFadeOutSpring.SetKV(30, 14, 0, 320);
        m_PageFadeInSpring.SetKV(100, 14, 0, 0.5f);
    }

    public override bool isNeedToPageOut(WinMoniker thisMoniker, WinMoniker nextMoniker)
    {
        return false;
    }
    
    public override void BeginPageIn(WinMoniker thisMoniker, WinMoniker prevMoniker)
    {
        // The stage is recorded first, and WindowState keeps reporting BeginPageIn for the whole
        // slide-in until EndPageIn changes it.
        _WindowState = WindowState.BeginPageIn;
        
        // クライアント解像度が正しく取れないとき、バグるので直値で。
        Vector3 pos = m_Root.transform.localPosition;
        pos.x = -1280;
        m_Root.transform.localPosition = pos;
        
        m_Title.SetActive(true);
        
        m_PageFadeInSpring.Reset();
        
        if (m_TitleLabel != null) {
            // The caption is set at the start of every page-in, so the title follows whichever
            // moniker is being shown.
            m_TitleLabel.text = thisMoniker.Caption;
        }
    }

    public override bool PageIn(float dt, WinMoniker thisMoniker, bool skipTransition)
    {
        float dstPos = 0.0f;
        Vector3 pos = m_Root.transform.localPosition;
        
        pos.x = m_PageFadeInSpring.Update(dstPos, pos.x, dt, skipTransition);
        m_Root.transform.localPosition = pos;
        
        // Completion follows the spring's Snapped flag.
        return m_PageFadeInSpring.Snapped;
    }

    public override void EndPageIn(WinMoniker thisMoniker)
    {
        _WindowState = WindowState.EndPageIn;
    }

    public override void BeginPageOut(WinMoniker thisMoniker, WinMoniker nextMoniker)
    {
        _WindowState = WindowState.BeginPageOut;
        
        m_PageFadeOutSpring.Reset();
    }

    public override bool PageOut(float dt, WinMoniker thisMoniker, bool skipTransition)
    {
        // This is the same x as the page-in start, so the title leaves the way it came in.
        float dstPos = -1280.0f;
        Vector3 pos = m_Root.transform.localPosition;

        pos.x = m_PageFadeOutSpring.Update(dstPos, pos.x, dt, skipTransition);
        m_Root.transform.localPosition = pos;
        
        return m_PageFadeOutSpring.Snapped;
    }
    
    public override void EndPageOut(WinMoniker thisMoniker)
    {
        _WindowState = WindowState.EndPageOut;
        
        // The title is hidden only after the slide has finished.
        m_Title.SetActive(false);
    }
}
