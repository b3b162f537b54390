/*
 * Scales the UIRoot manual height up on screens narrower than 2:3, using a ratio computed on first
 * use and cached in static fields shared by every instance.
 */
using UnityEngine;
/// <summary>
/// UIRootのHeightをスクリーン比率に応じて補正する
/// </summary>

public class UIRootHeightModifier : MonoBehaviour
{
    /// <summary>
    /// 高さの補正値
    /// </summary>
    private static bool init = false;

    private static float mHeightScale;
    public static float heightScale
    {
        get
        {
            if (!init)
            {
                init = true;
                //  初回のみ算出
                if (Screen.width * 3 < Screen.height * 2)
                {
                    // This is the actual height over the height a 2:3 screen of this width would
                    // have; e.g. 1080x1920 gives 3840/1080/3 ≈ 1.185, so a manual height of 960
                    // becomes 1137.
                    mHeightScale = (Screen.height * 2f / Screen.width) / 3f;
                }
                else
                {
                    mHeightScale = 1f;
                }
            }

            return mHeightScale;
        }
    }

    void Awake()
    {
        UIRoot uiRoot = gameObject.GetComponent<UIRoot>();
        if (uiRoot == null)
        {
            return;
        }

        uiRoot.manualHeight = (int)(uiRoot.manualHeight * heightScale);
    }
}
