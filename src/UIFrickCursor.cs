/*
 * Enables or disables a cursor sprite and its box collider together.
 */
using UnityEngine;

public class UIFrickCursor : MonoBehaviour
{
	[SerializeField]
	private UISprite _Cursor;
	
	public UIFrickCursor()
	{
	}
	
	/// <summary>
	/// The setter leaves this component's own enabled state unchanged, and that state is what the
	/// getter returns.
	/// </summary>
	public new bool enabled
	{
		get
		{
			return base.enabled;
		}
		set
		{
			if(_Cursor != null)
				_Cursor.enabled = value;
			
			GetComponent<BoxCollider>().enabled = value;
		}
	}
}
