/*
 * Levels this object each frame by zeroing the vertical part of its forward direction.
 */
using UnityEngine;

public class BankCancel : MonoBehaviour
{
    void LateUpdate()
    {
        Vector3 fwd = transform.forward;
        fwd.y = 0;
        fwd.Normalize();
        transform.forward = fwd;
    }
}
