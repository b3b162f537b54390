/*
 * Turns a held UIButton into repeated clicks: while it is pressed, it sends OnClick to the button
 * every half second of real time. Release, drag start, enable and disable all reset the timer.
 */
using UnityEngine;

public class ButtonAutoRepeat : MonoBehaviour 
{
	private UIButton m_UIButton;
	private bool     m_OnPress;
	private float    m_Counter;
	
	
	
	void Start () 
	{
		m_UIButton = gameObject.GetComponent<UIButton>();
		m_OnPress = false;
		m_Counter = 0.0f;
	}
	
	void OnEnable()
	{
		m_OnPress = false;
		m_Counter = 0.0f;
	}
	
	void OnDisable()
	{
		m_OnPress = false;
		m_Counter = 0.0f;
	}
	
	void OnPress( bool isPressed )
	{
		m_OnPress = isPressed && m_UIButton != null;
		m_Counter = 0.0f;
	}
	
	void OnDragStart()
	{
		m_OnPress = false;
		m_Counter = 0.0f;
	}
	
	void Update () 
	{
		if( m_OnPress )
		{
			m_Counter += RealTime.deltaTime;
			if( 0.5f < m_Counter )
			{
				// The counter resets to zero instead of subtracting 0.5, so any overshoot is
				// dropped.
				m_Counter = 0.0f;
				m_UIButton.SendMessage( "OnClick", SendMessageOptions.DontRequireReceiver );
			}
		}
	}
}
