/*
 * Splits a progress value from 0 to 300 across three flag sprites, each filling over its own band
 * of 100.
 */
using UnityEngine;

public class ProgressStarFlag : MonoBehaviour {

    [SerializeField]
    private UISprite _NormalFlag;
    [SerializeField]
    private UISprite _HardFlag;
    [SerializeField]
    private UISprite _MaxFlag;


    public void SetProgressFlag(int progress_300) {

        _NormalFlag.fillAmount = (progress_300 < 100) ? (progress_300 / 100f) : 1f;

        // Below a band's start the fill is negative: a value of 150 gives a normal fill of 1, a
        // hard fill of 0.5 and a max fill of -0.5.
        _HardFlag.fillAmount = (progress_300 < 200) ? ((progress_300 - 100) / 100f) : 1f;

        _MaxFlag.fillAmount = (progress_300 < 300) ? ((progress_300 - 200) / 100f) : 1f;

    }
} // end of class
