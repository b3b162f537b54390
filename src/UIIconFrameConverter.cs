/*
 * Keeps inspector references to a frame master asset and to texture arrays for range, rarity and
 * option marks and frames.
 */
using UnityEngine;

public class UIIconFrameConverter : MonoBehaviour {
  public UIIconFrameMaster m_UIIconFrameMaster;

  public Texture2D[] m_RangeMarks;
  public Texture2D[] m_RarityMarks;
  public Texture2D[] m_OptionMarks;

  public Texture2D[] m_Frames;

  public void OutputImage() {
  }
}
