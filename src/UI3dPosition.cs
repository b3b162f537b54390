/*
 * Keeps a UI object over a world point: each LateUpdate projects targetPosition to screen space
 * with the game camera, then back into the UI camera's world.
 */
using UnityEngine;

public class UI3dPosition : MonoBehaviour
{
    Transform mTrans;
    public Vector3 targetPosition { get; set; }

    public Transform cachedTransform
    {
        get
        {
            if (mTrans == null) mTrans = transform;
            return mTrans;
        }
    }

    void LateUpdate()
    {
        Vector3 vector = CameraController.instance.WorldToScreen(targetPosition);
        vector.z = 0;
        cachedTransform.position = StageInterfaceController.instance.uiCamera.ScreenToWorldPoint(vector);
    }
}
