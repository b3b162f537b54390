/*
 * Stretches a vertical scroll bar to span two anchor objects and centers it between them, one
 * frame after Start. The flag lets OnEnable restart that wait if it was cut short; once the work
 * has run, later enables do nothing.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// UIScrollbarのサイズを2つのアンカー間の距離によって調整
/// </summary>

public class UIScrollBarFittingV : MonoBehaviour
{
    public GameObject m_AnchorTop;
    public GameObject m_AnchorBottom;

    private UIScrollBar m_UIScrollBar;
    private BoxCollider m_BoxCollider;

    private bool m_DoStart;
    
    void Start()
    {
        m_DoStart = true;
        StartCoroutine(LateStart());
    }

    void OnEnable()
    {
        if (m_DoStart)
        {
            StartCoroutine(LateStart());
        }
    }

    IEnumerator LateStart()
    {
        yield return null;
        m_DoStart = false;

        m_UIScrollBar = gameObject.GetComponent<UIScrollBar>();

        Vector3 top = m_UIScrollBar.transform.worldToLocalMatrix.MultiplyPoint( m_AnchorTop.transform.position );
        Vector3 bottom = m_UIScrollBar.transform.worldToLocalMatrix.MultiplyPoint( m_AnchorBottom.transform.position );

        // Both anchors are in the bar's local space; e.g. top.y 200 and bottom.y -100 give a
        // height of 300, and the last step shifts the bar up by 50 to their midpoint.
        float height = top.y - bottom.y;

        UIWidget foreground = m_UIScrollBar.foregroundWidget;
        UIWidget background = m_UIScrollBar.backgroundWidget;

        foreground.height = Mathf.RoundToInt(height);
        background.height = Mathf.RoundToInt(height);

        // 当たり判定はY座標のみ始点を保ったまま変更する。
        BoxCollider box = (background.GetComponent<Collider>() as BoxCollider);
        Vector3 csz = box.size;
        Vector3 ct =  box.center;
        foreground.ResizeCollider();
        background.ResizeCollider();
        Vector3 dsz = box.size;
        // Keeps the background collider's old width and center, and takes only the new y and z
        // size from the resize.
        box.size = new Vector3(csz.x, dsz.y, dsz.z);
        box.center = ct;

        transform.localPosition += new Vector3( 0, (top.y+bottom.y)/2, 0 );

    }
}
