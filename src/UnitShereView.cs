/*
 * Slide-in share popup whose two labels receive fixed texts on every Open; Close only deactivates
 * the object.
 */
using UnityEngine;

/// <summary>
/// シェアビュー
/// </summary>
public class UnitShereView : MonoBehaviour
{
    [SerializeField]
    private TweenPosition _PopupWindow;

	[SerializeField]
    private UILabel _TopText;

	[SerializeField]
    private UILabel _BottomText;

    public void Open()
	{
        // Placed at the tween's start before replaying, so the popup slides in from there every
        // time it opens.
        _PopupWindow.transform.localPosition = new Vector3(0, _PopupWindow.from.y, 0);
        _PopupWindow.ResetToBeginning();
        _PopupWindow.PlayForward();
		_TopText.text = @"このゲームいいね！";
		_BottomText.text = "いいね！を受けると何かメリットとか。\nそういう。";

		gameObject.SetActive(true);
	}
	
	public void Close()
	{
		gameObject.SetActive(false);
	}
}
