/*
 * Slides a knock-out banner with a unit's name and icon across the screen. Each banner claims the
 * lowest free row from a static sorted list shared by all banners. It waits until no skill movie
 * is playing, then moves from one side to the other and frees its row. It is destroyed early when
 * the game controller is gone or the game is won or lost.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitKnockOutBanner : MonoBehaviour
{
    [SerializeField]
    UILabel m_UnitName;
    [SerializeField]
    UILabel m_Text;
    [SerializeField]
    UIIcon m_Icon; //キャラクターアイコン

    const float m_V0 = 0.125f;
    [SerializeField]
    float m_Dir;        // x軸移動方向.
    bool m_Action;      // 現在演出中か.
    int m_Line;         // banner段数.
    float m_T;          // 媒介変数.
    /// <summary>
    /// Maps m_T from 0..1 to -1..1 on an odd curve that is slow in the middle. For example, m_T
    /// 0.25 gives s -0.5 and a result of -0.28125, so x is -144 times m_Dir.
    /// </summary>
    float XPos()
    {
        float s = (m_T * 2 - 1);                                // s = { -1 ~ 1 }.
        return (0.875f * Mathf.Abs(s) * s + m_V0 * s);         // 2次関数.
    }

    void OnDestroy()
    {
		if(m_Icon != null) {
        	m_Icon.IconDataRef = null;
	        IconManager.GetInstance().DelegateUnlink(OnLoadIcon);
		}
    }

	void OnLoadIcon(IconDataRef icon) {
		if(icon != null) {
			m_Icon.IconDataRef = icon;
		}
	}

    static List<int> m_Lines = new List<int>();
    public static void Reset()
    {
        m_Lines = new List<int>();
    }
    public void Init(UnitController uc)
    {
        int n = (StageInterfaceController.instance.NowShowingFairySpeech() ? 1 : 0);
        // Row 0 is skipped while the fairy speech is shown. The binary search finds the first row
        // not in the list and inserts it in sorted place; if rows 0 to 3 are all taken, n ends as
        // 4 and nothing is recorded.
        for (; n < 4; ++n)
        {
            int i = m_Lines.BinarySearch(n);
            if (i < 0)
            {
                m_Lines.Insert(~i, n);
                break;
            }
        }
        m_Line = n;
        m_T = 0;
        m_Action = false;
        // Each row sits 116 lower than the one above, starting at y -172.
        transform.localPosition    = new Vector3(m_Dir * 512 * XPos(), -172 - 116 * m_Line, 0);
        transform.localRotation    = Quaternion.identity;
        transform.localScale       = Vector3.one;
        m_UnitName.text            = uc.mstUnit.name;

		if(m_Icon != null) {
			IconManager.GetInstance().LoadIcon(ResourceNames.UnitIcon(uc.mstUnit.id), string.Empty, OnLoadIcon);
		}
    }

    void Update()
    {
        if (m_Action)
        {
            // At 0.6 per second, the banner crosses in about 1.7 seconds.
            m_T += TimeProxy.deltaTime * 0.6f;
            transform.localPosition = new Vector3(m_Dir * 512 * XPos(), -172 - 116 * m_Line, 0);
            if (1 < m_T)
            {
                int i = m_Lines.BinarySearch(m_Line);
                if (0 <= i)
                {
                    m_Lines.RemoveAt(i);
                }
                Destroy(gameObject);
            }
        } else if(!SkillMovieController.instance.Playing)
            m_Action = true;

        if (GameController.instance == null || GameController.instance.state == GameController.State.Defeat || GameController.instance.state == GameController.State.Victory)
        {
            Destroy(gameObject);
        }
    }
}
