/*
 * Spins a target around its Y axis at the speed of the last horizontal drag, using unscaled time.
 */
using UnityEngine;

public class UIDragRotate : MonoBehaviour
{
	public GameObject m_Target;
	private float m_Speed = -10.0f;
	void OnDragStart()
	{
	}

	void OnDrag(Vector2 delta)
	{
		// Degrees per second: a 2-pixel drag in a 0.016 s frame gives -32.
		m_Speed = -delta.x * Time.unscaledDeltaTime * 1000.0f;
	}

	void OnDragEnd()
	{
	}

	void OnPress(bool isPressed)
	{
		if(isPressed)
		{
			m_Speed = 0.0f;
		}
	}

	void Update()
	{
		m_Target.transform.localRotation = m_Target.transform.localRotation * 
							Quaternion.Euler(0.0f, m_Speed * Time.unscaledDeltaTime, 0.0f);
	}

	void OnDisable()
	{
		m_Speed = -10.0f;
	}

}
