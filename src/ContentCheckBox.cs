/*
 * Shows or hides a check mark to match a selection flag.
 */
using UnityEngine;


public class ContentCheckBox : MonoBehaviour
{
	[SerializeField]
	private GameObject _CheckMask;

	public void Activate(bool isSelected)
	{
		_CheckMask.SetActive(isSelected);
	}
}
