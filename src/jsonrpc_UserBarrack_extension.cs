/*
 * Decodes the reply to the UserBarrack_extension request, the updated User plus res and errmsg,
 * into a UserBarrack_extensionRes. On success it stores last_activity in lastActivity and then
 * calls the OnUserBarrack_extension callback. The OnSuccess coroutine waits frame by frame for
 * JsonDecode and calls back only when no error was recorded.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
#pragma warning disable 162 // unreachable code
public partial class JsonRpc : MonoBehaviour
{
	
    #region UserBarrack_extensionRes
	public class UserBarrack_extensionRes
	{
		
		public int 		res;
		public string		errmsg;
		public User		user;
		public int last_activity;
	}
    #endregion
	public class UserBarrack_extensionPacket : JsonRpcPacket
	{
		private OnUserBarrack_extension onSuccess = null;
		public UserBarrack_extensionPacket( String _url,
		                                   bool _auth,
		bool _https,
		                                   OnUserBarrack_extension _onSuccess,
		                                   OnErrorCallback _onError ) 
			: base( _url, _auth,  _https, _onError )
		{
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess( WWW www, object json )
		{
			JsonDecode<UserBarrack_extensionRes> mdr = new JsonDecode<UserBarrack_extensionRes>( json );
			while( !( mdr.Finished() ) )
			{
				yield return null;
			}
			error = mdr.GetError();
			if( error == null )
			{
				UserBarrack_extensionRes res = mdr.GetResult();
				// Updating before the callback means the callback reads the post-request activity
				// value.
				lastActivity = res.last_activity;
				if( onSuccess != null )
				{
					onSuccess( res );
				}
			}
		}
	}
	
}
