/*
 * Decodes the reply to the AuthRequest_token request, which carries a single token string, and
 * gives it to an OnAuthRequest_token callback. OnSuccess waits frame by frame for JsonDecode to
 * finish. It records the decoder's error, then invokes the callback only on a null error.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
#pragma warning disable 162 // unreachable code
public partial class JsonRpc : MonoBehaviour
{
	
    #region AuthRequest_tokenRes
	public class AuthRequest_tokenRes
	{
		
		public int 		res;
		public string		errmsg;
		public string		melrator_token;
	}
    #endregion
	public class AuthRequest_tokenPacket : JsonRpcPacket
	{
		private OnAuthRequest_token onSuccess = null;
		public AuthRequest_tokenPacket( String _url,
		                               bool _auth,
		bool _https,
		                               OnAuthRequest_token _onSuccess,
		                               OnErrorCallback _onError ) 
			: base( _url, _auth,  _https, _onError )
		{
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess( WWW www, object json )
		{
			JsonDecode<AuthRequest_tokenRes> mdr = new JsonDecode<AuthRequest_tokenRes>( json );
			while( !( mdr.Finished() ) )
			{
				yield return null;
			}
			// A non-null error ends the coroutine without calling onSuccess. The error stays in
			// the error field for whatever reads it next.
			error = mdr.GetError();
			if( error == null )
			{
				AuthRequest_tokenRes res = mdr.GetResult();
				if( onSuccess != null )
				{
					onSuccess( res );
				}
			}
		}
	}
	
}
