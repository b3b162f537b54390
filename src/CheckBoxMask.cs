/*
 * Exposes the sibling UIToggle's checked state as a bool, reading false and ignoring writes when
 * no toggle is attached.
 */
using UnityEngine;

public class CheckBoxMask : MonoBehaviour {
	public bool CheckBox {
		get {
			return GetComponent<UIToggle>() && GetComponent<UIToggle>().value;
		}
		set {
			if(GetComponent<UIToggle>()){
				GetComponent<UIToggle>().value = value;
			}
		}
	}
}
