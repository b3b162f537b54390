/*
 * Runs page transitions between windows registered as StaticWindowMoniker children. Awake sorts
 * them by moniker Address so they can be found by binary search, binds each to this host and hides
 * it. NextWindow only records a request. Update drives the current page out and then the requested
 * page in through the WindowControl calls, one frame step at a time. A request made mid-transition
 * either redirects the page coming in or is chained after it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class WindowHost : MonoBehaviour {
    /// <summary>
    /// Kept sorted by Address; SearchStaticWindow depends on that order.
    /// </summary>
    StaticWindowMoniker[] m_StaticWindows;
    // 現在表示しているウィンド
    WindowControl   m_CurrentWindow;
    WinMoniker      m_CurrentMoniker;
    // 現在移動中のページ
    WindowControl   m_PageInWindow;
    WinMoniker      m_PageInMoniker;
    // 次に移動したいウィンドウ
    WindowControl   m_PageOutWindow;
    WinMoniker      m_PageOutMoniker;

    /// <summary>
    /// The requested target. It stays set until a transition to it completes, and null means no
    /// request is pending.
    /// </summary>
    WindowControl   m_NextWindow;
    WinMoniker      m_NextMoniker;

	bool			m_SkipTransition;

	private class WindowMonikerComparer : System.Collections.IComparer {
        public static WindowMonikerComparer g_Comparer = new WindowMonikerComparer();

        /// <summary>
        /// Array elements are StaticWindowMoniker while the search key is a WinMoniker, so either
        /// kind is reduced to its Address. Awake sorts with the same string comparison, so the sort
        /// and the search agree.
        /// </summary>
        public int Compare(object x, object y)
        {
            WindowMoniker cx = x as WindowMoniker;
            WindowMoniker cy = y as WindowMoniker;
            string rx = cx!=null? cx.Moniker().Address : (x as WinMoniker).Address;
            string ry = cy!=null? cy.Moniker().Address : (y as WinMoniker).Address;
            return rx.CompareTo( ry );
        }
    }

    private StaticWindowMoniker SearchStaticWindow( WinMoniker wm )
    {
        int index = System.Array.BinarySearch( m_StaticWindows, wm, WindowMonikerComparer.g_Comparer );
        if ( 0 <= index )
        {
            return m_StaticWindows[ index ];
        }
        return null;
    }

    void Awake()
    {
        // With no argument, GetComponentsInChildren finds components only on active objects, so
        // windows must be active when Awake runs.
        m_StaticWindows = gameObject.GetComponentsInChildren<StaticWindowMoniker>();
        System.Array.Sort( m_StaticWindows, delegate (StaticWindowMoniker l, StaticWindowMoniker r){
            return l.Moniker().Address.CompareTo( r.Moniker().Address );
        });
        // WindowMoniker.Address の名前衝突チェック
        for( int i = 0 ; i < m_StaticWindows.Length - 1 ; i++ )
        {
            // A duplicate is only logged, and a search for that Address may then return either
            // window.
            if ( m_StaticWindows[i].Moniker().Address.CompareTo( m_StaticWindows[i+1].Moniker().Address ) == 0 )
            {
                Debug.LogError("Moniker Address Collision : " + m_StaticWindows[i].Moniker().Address );
            }
        }
        foreach( StaticWindowMoniker win in m_StaticWindows )
        {
            win.BindHost( this );
            win.gameObject.SetActive( false );
        }
    }

    // ゲーム起動直後に表示したいウィンドウを指定
    public void NextWindow( WinMoniker wm, bool skipTransition )
    {
        // The moniker must match a registered Address, because the result is used without a null
        // check.
        StaticWindowMoniker smw = SearchStaticWindow( wm );
        if ( m_CurrentMoniker == null ) {
            // 現在見てるページがなかった（起動した直後）は即表示
            m_CurrentWindow = smw.Control();
            m_CurrentMoniker = smw.Moniker();
            m_NextWindow = null;
            m_NextMoniker = null;
        } else if ( m_NextMoniker == null ) {
            // 次に見たいページが指定されてないのであれば追加
            if ( m_CurrentMoniker != smw.Moniker() )
            {
                m_NextWindow = smw.Control();
                m_NextMoniker = smw.Moniker();
            }
        } else {
            // ページ遷移中
            m_NextWindow = smw.Control();
            m_NextMoniker = smw.Moniker();
        }
		// The skip flag is stored even when the request is ignored. It applies to every PageOut
		// and PageIn until the next call.
		m_SkipTransition = skipTransition;
    }

	public void NextWindow(WinMoniker wm)
	{
		NextWindow(wm, false);
	}

    // 毎フレームウィンドウの状態を管理します
    void Update()
    {
        float dt = Time.deltaTime;
        // Clamps the frame step to 1/15 s. For example, a 0.2 s hitch advances the transition by
        // only about 0.067 s.
        if ( 1.0f / 15 < dt )
        {
            dt = 1.0f / 15;
        }

		// 移動中でなく、次に移動したいページがあるのであれば移動の準備
        if ( m_PageOutMoniker == null && m_PageInMoniker == null && m_NextMoniker != null )
        {
        	m_PageOutWindow     = m_CurrentWindow;
        	m_PageOutMoniker    = m_CurrentMoniker;
        	m_PageInWindow      = m_NextWindow;
        	m_PageInMoniker     = m_NextMoniker;
        	m_PageOutWindow.BeginPageOut( m_PageOutMoniker, m_PageInMoniker );
        }
        
        // ページをアウトさせる
        if ( m_PageOutMoniker != null )
        {
        	// ページをアウト完了したら次はページをインさせる
            if ( m_PageOutWindow.PageOut( dt, m_PageOutMoniker, m_SkipTransition ) )
            {
                m_PageOutWindow.EndPageOut( m_PageOutMoniker );
                m_PageInWindow.BeginPageIn( m_PageInMoniker, m_PageOutMoniker );
                m_PageOutWindow = null;
                m_PageOutMoniker = null;
            }
            else
            {
		        // Page-in waits until page-out reports completion. On the frame that page-out
		        // finishes, control falls through and page-in starts at once.
		        return;
            }
        }

        // ページをインさせる
        if ( m_PageInMoniker != null )
        {
        	// ページインの完了
            if ( m_PageInWindow.PageIn( dt, m_PageInMoniker, m_SkipTransition ) )
            {
                m_PageInWindow.EndPageIn( m_PageInMoniker );
                
                // 完了したのが要求していたページならば移動の終了
                if ( m_PageInMoniker == m_NextMoniker )
                {
                    m_PageInWindow      = null;
                    m_PageInMoniker     = null;
                    
                    m_CurrentWindow = m_NextWindow;
                    m_CurrentMoniker = m_NextMoniker;
                    m_NextWindow = null;
                    m_NextMoniker = null;
                    
                }
                // 完了したページは要求していなかったので
                // 次は本来見たかったページに行きたい（次々と移りたいページが存在する
                else
                {
                    m_PageOutWindow     = m_PageInWindow;
                    m_PageOutMoniker    = m_PageInMoniker;
                    m_PageInWindow      = m_NextWindow;
                    m_PageInMoniker     = m_NextMoniker;
                    m_PageOutWindow.BeginPageOut( m_PageOutMoniker, m_PageInMoniker );
                }
            }
            // 移動完了待ち中

            // 移動中途中で別のページに移動が要求された場合
            else if ( m_PageInMoniker != m_NextMoniker )
            {
            	// インさせているページがそもそも移動してはいけないのであれば中断
                if ( ! m_PageInWindow.isNeedToPageOut( m_PageInMoniker, m_NextMoniker ) )
                {
                    m_PageInWindow.EndPageIn( m_PageInMoniker );
                    
                    // この見ていたページを始めに移動させて
                    m_PageOutWindow     = m_PageInWindow;
                    m_PageOutMoniker    = m_PageInMoniker;
                    // 本来見たかったページに行きたい（次々と移りたいページが存在する
                    m_PageInWindow      = m_NextWindow;
                    m_PageInMoniker     = m_NextMoniker;
                    m_PageOutWindow.BeginPageOut( m_PageOutMoniker, m_PageInMoniker );
                }
            }
        }
    }
}
