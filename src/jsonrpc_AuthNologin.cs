/*
 * Turns the reply to the AuthNologin request into an AuthNologinRes and delivers it through an
 * OnAuthNologin callback. The packet passes URL, auth, https and error callback to the
 * JsonRpcPacket base. OnSuccess polls the decoder once per frame and forwards the result only if
 * no decode error was recorded.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
#pragma warning disable 162 // unreachable code
public partial class JsonRpc : MonoBehaviour
{
	
    #region AuthNologinRes
	public class AuthNologinRes
	{
		
		public int 		res;
		public string		errmsg;
		public string		aid;
		public string		skey;
		public string		logged_in_at;	
		public int last_activity;
	}
    #endregion
	public class AuthNologinPacket : JsonRpcPacket
	{
		private OnAuthNologin onSuccess = null;
		public AuthNologinPacket( String _url,
		                         bool _auth,
		bool _https,
		                         OnAuthNologin _onSuccess,
		                         OnErrorCallback _onError ) 
			: base( _url, _auth, _https, _onError )
		{
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess( WWW www, object json )
		{
			JsonDecode<AuthNologinRes> mdr = new JsonDecode<AuthNologinRes>( json );
			while( !( mdr.Finished() ) )
			{
				yield return null;
			}
			// The error is stored before the check, so a later reader of error sees this request's
			// outcome whether it succeeded or not.
			error = mdr.GetError();
			if( error == null )
			{
				AuthNologinRes res = mdr.GetResult();
				// A null callback is allowed; the reply is then decoded and dropped.
				if( onSuccess != null )
				{
					onSuccess( res );
				}
			}
		}
	}
	
}
