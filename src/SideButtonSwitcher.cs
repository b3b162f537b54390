/*
 * Shows or hides a left and a right button, both hidden after Awake. If the approach side is Right
 * and only the left button is visible, the left button moves to the right button's base position.
 * Otherwise each visible button sits at the base position recorded in Awake.
 */
using UnityEngine;
public class SideButtonSwitcher : MonoBehaviour
{

	[SerializeField]
	private GameObject _LeftButton;

	[SerializeField]
	private GameObject _RightButton;

	[SerializeField]
	private ApproachSide _ApproachSide = ApproachSide.Right;


    public enum ApproachSide
    {
        Left,
        Right,
    }

    private Vector3 _BaseLeft;
    private Vector3 _BaseRight;

    //######################## mono function ########################

    void Awake()
    {
		_LeftButton.SetActive(false);
		_RightButton.SetActive(false);

		// Base positions are read before any move, so both buttons can always go back to their
		// original places.
		_BaseLeft = _LeftButton.transform.localPosition;
		_BaseRight = _RightButton.transform.localPosition;
	}

	public void SetActiveRight(bool flag)
	{
		_RightButton.SetActive(flag);

		if (_RightButton.activeSelf)
		{
			_RightButton.transform.localPosition = _BaseRight;
		}

		if (_LeftButton.activeSelf)
		{
			// Hiding the right button while the left one is shown moves the left button into the
			// right slot; showing the right button puts the left one back.
			if (_ApproachSide == ApproachSide.Right && !_RightButton.activeSelf)
			{
				_LeftButton.transform.localPosition = _BaseRight;
			}
			else
			{
				_LeftButton.transform.localPosition = _BaseLeft;
			}
		}
		
        print("Right : " + flag);
    }

	public void SetActiveLeft(bool flag)
	{
		_LeftButton.SetActive(flag);

		if (_LeftButton.activeSelf)
		{
			_LeftButton.transform.localPosition = _BaseLeft;
		}

		// Showing only the left button with approach side Right places it in the right slot
		// instead.
		if (_LeftButton.activeSelf && !_RightButton.activeSelf)
		{
			if (_ApproachSide == ApproachSide.Right)
			{
				_LeftButton.transform.localPosition = _BaseRight;
			}
		}

        print("Left : " + flag);
	}

	public void SetActive(bool flag)
	{
		// The order matters for SetActive(true): SetActiveLeft first moves the left button to the
		// right slot while the right one is hidden, and SetActiveRight then puts it back at its
		// base.
		SetActiveLeft(flag);
		SetActiveRight(flag);
	}
}
