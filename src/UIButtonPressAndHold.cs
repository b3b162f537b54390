/*
 * Sends functionName to target, or to this object when target is unset, once a press has lasted
 * longer than holdTime in real time. Releasing or starting a drag before then cancels it, and it
 * fires at most once per press.
 */
using UnityEngine;


public class UIButtonPressAndHold : MonoBehaviour 
{
	public float holdTime = 0.5f;
	public GameObject target;
	public string functionName;
	
	private bool m_Press;
	private float m_PressStart;

	void OnPress( bool isPressed )
	{
		m_Press = isPressed;
		m_PressStart = RealTime.time;
	}
		
	void OnDragStart()
	{
		m_Press = false;
	}
	
	void Update()
	{
		// m_PressStart is also stamped on release, but m_Press is then false, so only a live press
		// can fire.
		if ( m_Press && m_PressStart + holdTime < RealTime.time )
		{	
			m_Press = false;
			
			if( string.IsNullOrEmpty( functionName ) )
				return;
			
			if( target == null )
				target = gameObject;
			
			target.SendMessage( functionName, gameObject, SendMessageOptions.DontRequireReceiver );
			
			
		}
	}
	
}
