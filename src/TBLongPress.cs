/*
 * Stores the long-press finger index and position, raises OnLongPress, then sends its message;
 * RaiseLongPress always returns true.
 */
using UnityEngine;

[AddComponentMenu( "FingerGestures/Toolbox/LongPress" )]
public class TBLongPress : TBComponent
{
	public event EventHandler<TBLongPress> OnLongPress;

	public Message message = new Message( "OnLongPress" );

	#region Internal Methods

	public bool RaiseLongPress( int fingerIndex, Vector2 fingerPos )
	{
		FingerIndex = fingerIndex;
		FingerPos = fingerPos;

		if( OnLongPress != null )
			OnLongPress( this );

		Send( message );

		return true;
	}

	#endregion
}
