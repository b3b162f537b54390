/*
 * Shows a player ID with an input field for a friend search by ID, and forwards the search press
 * to the GameObject given to Open.
 */
using UnityEngine;

public class FriendIDSearchDialog : PopupDialogBase
{
	[SerializeField]
	private UIInput		_Input;
	[SerializeField]
	private UILabel		_PlayerID;
	[SerializeField]
	private UILabel		_Comment;

	public UIInput UIInput{
		get{ return _Input; }
	}

	public void Open( GameObject owner, string playerID )
	{
		BeginOpen();

		MessageTarget	= owner;

		_PlayerID.text	= playerID;
		_Comment.text	= string.Empty;
	}

	public void Close()
	{
		BeginClose();
	}
	
	public void SetComment( Color color, string comment ){
		_Comment.color	= color;
		_Comment.text	= comment;
	}

	public void OnInputSearchClicked(){
		// MessageTarget is set in Open, so with no owner the click goes nowhere.
		if( _MessageTarget != null )
			_MessageTarget.SendMessage( "OnInputSearchClicked" );
	}
}
