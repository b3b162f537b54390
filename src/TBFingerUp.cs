/*
 * Records a finger release, then notifies OnFingerUp subscribers and sends the OnFingerUp message.
 */
using UnityEngine;

[AddComponentMenu( "FingerGestures/Toolbox/FingerUp" )]
public class TBFingerUp : TBComponent
{
	public event EventHandler<TBFingerUp> OnFingerUp;

	float timeHeldDown;
	public float TimeHeldDown
	{
		get { return timeHeldDown; }
		private set { timeHeldDown = value; }
	}

	public Message message = new Message( "OnFingerUp" );


	#region Internal Methods

	/// <summary>
	/// The fields are set before notifying, so handlers read this release's index, position and
	/// hold time.
	/// </summary>
	public bool RaiseFingerUp( int fingerIndex, Vector2 fingerPos, float timeHeldDown )
	{
		FingerIndex = fingerIndex;
		FingerPos = fingerPos;
		TimeHeldDown = timeHeldDown;

		if( OnFingerUp != null )
			OnFingerUp( this );

		Send( message );

		return true;
	}

	#endregion
}
