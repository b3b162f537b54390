using UnityEngine;

/// <summary>
/// Listens to the optional side and bottom progress bars and hands their values on as horizontal
/// and vertical drag amounts.
/// </summary>
public class AdvanceMapScrollController : MonoBehaviour {
  public UIProgressBar _SideScrollBar;
  public UIProgressBar _BottomScrollBar;

  Camera mCam;
  Transform mTrans;

  bool mPressed = false;
  Vector2 mMomentum = Vector2.zero;
  Bounds mBounds;
  float mScroll = 0f;
  UIRoot mRoot;
  /// <summary>
  /// While true, OnScrollBar skips its body; it starts out true.
  /// </summary>
  bool mIgnoreCallbacks = true;
  bool mDragStarted = false;
  UnityEngine.Rect mPrevCamRect = new UnityEngine.Rect(0, 0, 0, 0);
  bool mScrollReset = false;

  /// <summary>
  /// Only the bars that are assigned get OnScrollBar added to their change events.
  /// </summary>
  void Start() {
    if (_SideScrollBar != null) {
      EventDelegate.Add(_SideScrollBar.onChange, OnScrollBar);
    }

    if (_BottomScrollBar != null) {
      EventDelegate.Add(_BottomScrollBar.onChange, OnScrollBar);
    }
  }

  public void SetDragAmount (float x, float y) {
  }

  public void OnScrollBar () {
    print("+++++ OnScrollBar : " + mScrollBarCallCount);
    mScrollBarCallCount++;
    // The flag is held true during the body, so a re-entrant call raised meanwhile does nothing.
    if (!mIgnoreCallbacks) {
      mIgnoreCallbacks = true;
      // A missing bar counts as 0.
      float x = (_BottomScrollBar == null) ? 0f : _BottomScrollBar.value;
      float y = (_SideScrollBar == null) ? 0f : _SideScrollBar.value;
      SetDragAmount(x, y);
      // Clears leftover momentum and scroll and disables any SpringPosition on this object, so no
      // motion continues after the bar change.
      mMomentum = Vector2.zero;
      mScroll = 0f;
      SpringPosition springPosition = GetComponent<SpringPosition>();
      if (springPosition != null) {
        springPosition.enabled = false;
      }
      mIgnoreCallbacks = false;
    }
  }

  /// <summary>
  /// Counts every call, including ignored ones, for the log line.
  /// </summary>
  int mScrollBarCallCount = 0;

}
