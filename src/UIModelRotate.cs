using UnityEngine;
/// <summary>
/// Attach this to a widget to forward its drag and click events to the specified target.
/// </summary>

public class UIModelRotate : MonoBehaviour
{
    // Target object on which SendMessage() will be called
    [SerializeField]
    private GameObject m_Target;

    /// <summary>
    /// Each handler relays the NGUI event under the same method name; DontRequireReceiver means a
    /// target with no matching method is not an error.
    /// </summary>
    private void OnDragStart()
    {
        if (m_Target != null)
        {
            m_Target.SendMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnDrag(Vector2 delta)
    {
        if (m_Target != null)
        {
            // The drag delta is passed on unchanged as the message argument.
            m_Target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnDragEnd()
    {
        if (m_Target != null)
        {
            m_Target.SendMessage("OnDragEnd", SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnClick()
    {
        if (m_Target != null)
        {
            m_Target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
    }
}
