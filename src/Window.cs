/*
 * Gives a window a close-button handler that deactivates its GameObject.
 */
using UnityEngine;

public class Window : MonoBehaviour
{
	// ウィンドウを消す
	public void OnCloseButtonClicked()
	{
		gameObject.SetActive(false);
	}
}
