/*
 * After the base setup, turns off box collider auto-resizing on the foreground and background
 * widgets, so the colliders keep their size when the bar changes size.
 */
using UnityEngine;

/// <summary>
/// ScrollBarのサイズがスクロールに影響を及ぼさないようにするコード
/// </summary>

public class UIScrollBar2 : UIScrollBar
{
    protected override void OnStart ()
    {
        base.OnStart ();
        if ( mFG != null )
        {
            mFG.autoResizeBoxCollider = false;
        }

        if ( mBG != null )
        {
            mBG.autoResizeBoxCollider = false;
        }
    }
}
