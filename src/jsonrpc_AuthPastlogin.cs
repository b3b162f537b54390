/*
 * Decodes the reply to the AuthPastlogin request, whose payload is a list of AccountList entries,
 * and hands it to an OnAuthPastlogin callback. Decoding runs in the OnSuccess coroutine, one poll
 * per frame. The callback runs only after the decoder finishes without error.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
#pragma warning disable 162 // unreachable code
public partial class JsonRpc : MonoBehaviour
{
	
    #region AuthPastloginRes
	public class AuthPastloginRes
	{
		
		public int 		res;
		public string		errmsg;
		/// <summary>
		/// Passed to the callback exactly as decoded. Nothing here checks the array for null or
		/// empty before the callback reads it.
		/// </summary>
		public AccountList[]		account_list;
	}
    #endregion
	public class AuthPastloginPacket : JsonRpcPacket
	{
		private OnAuthPastlogin onSuccess = null;
		public AuthPastloginPacket( String _url,
		                           bool _auth,
		bool _https,
		                           OnAuthPastlogin _onSuccess,
		                           OnErrorCallback _onError ) 
			: base( _url, _auth, _https, _onError )
		{
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess( WWW www, object json )
		{
			JsonDecode<AuthPastloginRes> mdr = new JsonDecode<AuthPastloginRes>( json );
			while( !( mdr.Finished() ) )
			{
				yield return null;
			}
			error = mdr.GetError();
			if( error == null )
			{
				AuthPastloginRes res = mdr.GetResult();
				if( onSuccess != null )
				{
					onSuccess( res );
				}
			}
		}
	}
	
}
