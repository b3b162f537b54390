/*
 * Decodes the reply to the DebugRegale request, a message string plus res and errmsg, into a
 * DebugRegaleRes and hands it to an OnDebugRegale callback. OnSuccess yields each frame until the
 * decoder finishes. It then records the decoder's error and calls back only when none occurred.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
#pragma warning disable 162 // unreachable code
public partial class JsonRpc : MonoBehaviour
{
	
    #region DebugRegaleRes
	public class DebugRegaleRes
	{
		
		public int 		res;
		public string		errmsg;
		public string		message;
	}
    #endregion
	public class DebugRegalePacket : JsonRpcPacket
	{
		private OnDebugRegale onSuccess = null;
		public DebugRegalePacket( String _url,
		                         bool _auth,
		bool _https,
		                         OnDebugRegale _onSuccess,
		                         OnErrorCallback _onError ) 
			: base( _url, _auth,  _https, _onError )
		{
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess( WWW www, object json )
		{
			JsonDecode<DebugRegaleRes> mdr = new JsonDecode<DebugRegaleRes>( json );
			while( !( mdr.Finished() ) )
			{
				yield return null;
			}
			// Assigned whether or not decoding succeeded, so a stale error from an earlier call is
			// replaced here.
			error = mdr.GetError();
			if( error == null )
			{
				DebugRegaleRes res = mdr.GetResult();
				if( onSuccess != null )
				{
					onSuccess( res );
				}
			}
		}
	}
	
}
