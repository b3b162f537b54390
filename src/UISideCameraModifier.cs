/*
 * Sets this camera's viewport to the left or right side strip left over when the screen is wider
 * than 2:3, or deactivates m_Root when no strip wider than one pixel remains.
 */
using UnityEngine;
/// <summary>
/// 横に余ったスクリーン領域を黒表示指せるためのもの
/// </summary>

public class UISideCameraModifier : MonoBehaviour
{
    public enum POSITION
    {
        Left,
        Right,
    }
    public POSITION             m_Position;

    public GameObject           m_Root;

    void Awake()
    {
        Rect setRect;
        if (Screen.height * 2 < Screen.width * 3)
        {
            // Content width is the 2:3 width for this height, and each strip gets half of the
            // rest; e.g. 1920x1080 gives 720, so Left is x 0 width 600 and Right is x 1320 width
            // 600.
            float width = (Screen.height * 2f) / 3f;
            if (m_Position == POSITION.Left)
            {
                setRect = new Rect(
                    0, 
                    0, 
                    (Screen.width - width) * 0.5f, 
                    Screen.height
                    );
            }
            else
            {
                setRect = new Rect(
                    Screen.width - (Screen.width - width) * 0.5f,
                    0, 
                    (Screen.width - width) * 0.5f, 
                    Screen.height
                    );
            }
        }
        else
        {
            // ゼロ領域に落とす
            setRect = new Rect(0, 0, 0, Screen.height);
        }

        if (1f < setRect.width)
        {
            gameObject.GetComponent<Camera>().pixelRect = setRect;
        }
        else
        {
            //  非表示
            m_Root.SetActive(false);
        }
    }
}
