/*
 * Decodes the reply to the AuthSignup request into an AuthSignupRes holding aid and skey, and
 * passes it to an OnAuthSignup callback. The constructor only stores the callback and forwards the
 * rest to the base. OnSuccess polls the decoder, sets error, and calls back only on success.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
#pragma warning disable 162 // unreachable code
public partial class JsonRpc : MonoBehaviour
{
	
    #region AuthSignupRes
	public class AuthSignupRes
	{
		
		public int 		res;
		public string		errmsg;
		public string		aid;
		public string		skey;
	}
    #endregion
	public class AuthSignupPacket : JsonRpcPacket
	{
		private OnAuthSignup onSuccess = null;
		public AuthSignupPacket( String _url,
		                        bool _auth,
		bool _https,
		                        OnAuthSignup _onSuccess,
		                        OnErrorCallback _onError ) 
			: base( _url, _auth,  _https, _onError )
		{
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess( WWW www, object json )
		{
			JsonDecode<AuthSignupRes> mdr = new JsonDecode<AuthSignupRes>( json );
			while( !( mdr.Finished() ) )
			{
				yield return null;
			}
			// On failure the callback is skipped entirely, so the caller learns of the error only
			// through the error field.
			error = mdr.GetError();
			if( error == null )
			{
				AuthSignupRes res = mdr.GetResult();
				if( onSuccess != null )
				{
					onSuccess( res );
				}
			}
		}
	}
}
