/*
 * Uses the check mark object's active state as the box's checked value.
 */
using UnityEngine;

public class UICheckBox : MonoBehaviour
{
	[SerializeField]
	private GameObject	_Check;
	
	
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
	
	public void SetCheckBoxParam (bool isUse)
	{
		_Check.SetActive (isUse);
	}
	
	public bool IsCheckBoxUse ()
	{
		// activeInHierarchy reads false while any parent is inactive, even when the check is set.
		return _Check.activeInHierarchy;
	}
	
	public void OnClickBox ()
	{
		_Check.SetActive (!_Check.gameObject.activeInHierarchy);
	}
}
