/*
 * Decodes the reply to the AuthLogin request into an AuthLoginRes and passes it to a callback.
 * AuthLoginPacket keeps the callback given at construction. Its OnSuccess coroutine waits for the
 * decoder to finish, copies the decoder's error into the shared error field, and calls the
 * callback only when that error is null.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
#pragma warning disable 162 // unreachable code
public partial class JsonRpc : MonoBehaviour
{
	
    #region AuthLoginRes
	public class AuthLoginRes
	{
		
		public int 		res;
		public string		errmsg;
		public string		name;
		public long cuid;
		public string		session_token;
		public string		logged_in_at;
		/// <summary>
		/// This value is decoded, but this handler never copies it into lastActivity, unlike the
		/// session and unit handlers.
		/// </summary>
		public int   last_activity;
	}
    #endregion
	public class AuthLoginPacket : JsonRpcPacket
	{
		private OnAuthLogin onSuccess = null;
		public AuthLoginPacket( String _url,
		                       bool _auth,
		bool _https,
		                       OnAuthLogin _onSuccess,
		                       OnErrorCallback _onError ) 
			: base( _url, _auth,  _https, _onError )
		{
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess( WWW www, object json )
		{
			JsonDecode<AuthLoginRes> mdr = new JsonDecode<AuthLoginRes>( json );
			// Yielding null spreads the wait over frames. The loop exits only once Finished
			// returns true, so a decoder that never finishes keeps the coroutine running.
			while( !( mdr.Finished() ) )
			{
				yield return null;
			}
			error = mdr.GetError();
			if( error == null )
			{
				AuthLoginRes res = mdr.GetResult();
				if( onSuccess != null )
				{
					onSuccess( res );
				}
			}
		}
	}
}
