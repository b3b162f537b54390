/*
 * Shows or hides this button's components and children to follow VelnelinHandler's online state,
 * and calls VelnelinHandler.Delete when clicked.
 */
using UnityEngine;

public class VelnelinDelUserButton : MonoBehaviour
{
	/// <summary>
	/// Starts true, so if the first Update finds the handler offline, the button is hidden.
	/// </summary>
	private bool m_Shown = true;

	/// <summary>
	/// Shown only while VelnelinHandler reports online, checked every frame while active.
	/// </summary>
	void Update () 
	{
		if (VelnelinHandler.NowOnline () != m_Shown)
		{
			m_Shown = !m_Shown;
			SetShown( m_Shown );
		}
	}
	
	private void SetShown (bool shown)
	{
		// This script is skipped so that Update keeps polling while everything else is off.
		foreach (Behaviour b in GetComponents<Behaviour> ())
			if (b != this) b.enabled = shown;
		foreach (Collider c in GetComponents<Collider> ())
			c.enabled = shown;
		foreach (Renderer r in GetComponents<Renderer> ())
			r.enabled = shown;
		foreach (Transform child in transform)
			child.gameObject.SetActive( shown );
	}
	
	void OnClick()
	{
		VelnelinHandler.Delete();
	}
}
