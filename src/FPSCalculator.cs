/*
 * Shows a frames-per-second readout. Update counts frames and turns each span of at least one
 * real-time second into a rate; after five such rates it writes their truncated average to the
 * label.
 */
using UnityEngine;

public class FPSCalculator : MonoBehaviour
{
    #region const
    const float INTERVAL = 1f;
    #endregion
    #region SerializeField
    [SerializeField] private UILabel _Label;
    #endregion

    #region private
    private float oldTime;
    private int frame;
    private float frameRate;

    int count;
    float totalFrameRate;
    #endregion

    #region Mono
    void Start()
    {
        oldTime = Time.realtimeSinceStartup;
    }

    void Update()
    {
        frame++;
        float f = Time.realtimeSinceStartup - oldTime;
        if (f >= INTERVAL)
        {
            // Divides by the actual elapsed time rather than INTERVAL; 62 frames over 1.03 s gives
            // about 60.2.
            frameRate = frame / f;
            oldTime = Time.realtimeSinceStartup;
            frame = 0;
            totalFrameRate += frameRate;
            count++;
        }

        // The label shows the average of five one-second rates, truncated; for
        // example five samples of 60 show 60.
        if (count >= 5)
        {
            _Label.text = ((int)(totalFrameRate / count)).ToString();
            totalFrameRate = 0;
            count = 0;
        }
    }
    #endregion

}
