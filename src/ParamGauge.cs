/*
 * Colors and fills a gauge sprite from a percentage. The fill is percent over 100, and the color
 * steps through five bands split at 25, 50, 75 and 100, with values below 1 left black.
 */
using UnityEngine;

public class ParamGauge : MonoBehaviour
{
    [SerializeField] private UISprite _Slider;
    [SerializeField] private UILabel _Label;

    public static float GetFillAmount(int percent)
    {
        // For example, 60 gives 0.6, and values above 100 give more than 1.
        return (float)percent / 100;
    }

    public static Color GetColor(int percent)
    {
        Color _color = new Color(0f, 0f, 0f);
        if (percent >= 1 && percent < 25)
        {
            _color = new Color(0.99f, 0.13f, 0.13f);
        }
        else if (percent >= 25 && percent < 50)
        {
            _color = new Color(0.99f, 0.68f, 0.13f);
        }
        else if (percent >= 50 && percent < 75)
        {
            _color = new Color(0.15f, 0.55f, 1f);
        }
        else if (percent >= 75 && percent < 100)
        {
            _color = new Color(0.19f, 0.89f, 0.74f);
        }
        else if (percent >= 100)
        {
            _color = new Color(0.31f, 0.94f, 0.15f);
        }
        return _color;
    }

    public static void SetGaugeParam(UISprite sprite, int percent)
    {
        sprite.color = GetColor(percent);
        sprite.fillAmount = GetFillAmount(percent);
    }

    public void Set(int percent)
    {
        // The label shows the raw percent, such as 60, while the sprite gets the fill and band
        // color.
        _Label.text = System.Convert.ToString(percent);
        SetGaugeParam(_Slider, percent);
    }
}
