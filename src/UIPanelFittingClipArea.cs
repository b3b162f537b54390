/*
 * Fits the clip region of this object's UIPanel to the area the UI camera sees, measured in the
 * panel's local space, once at Start.
 */
using UnityEngine;
/// <summary>
/// Panel内のClipareaをカメラの表示範囲に合わせる
/// </summary>

public class UIPanelFittingClipArea : MonoBehaviour
{
    public Camera uiCamera;
    public UIAnchor.Side Anchor = UIAnchor.Side.Center;
    
	void Start 	() {
	    
        Vector3 tltl = gameObject.transform.worldToLocalMatrix.MultiplyPoint( uiCamera.ViewportToWorldPoint(new Vector3(1, 1, 1)) );
        Vector3 brbr = gameObject.transform.worldToLocalMatrix.MultiplyPoint( uiCamera.ViewportToWorldPoint(new Vector3(0, 0, 0)) );

        UIPanel panel = gameObject.GetComponent<UIPanel>();
        // Only Top shifts the clip offset, down by half the height, so the region's top edge sits
        // at the panel origin; other sides keep the existing offset.
        switch (Anchor)
        {
        case UIAnchor.Side.Top:
            panel.clipOffset = new Vector2(0, -((tltl.y - brbr.y) / 2));
            break;
        }
        panel.baseClipRegion = new Vector4(0, 0, tltl.x - brbr.x, tltl.y - brbr.y);
    }
}
