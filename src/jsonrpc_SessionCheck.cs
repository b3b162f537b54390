/*
 * Decodes the reply to the SessionCheck request and, on success, records its last_activity in the
 * shared lastActivity before calling the OnSessionCheck callback. OnSuccess waits frame by frame
 * for JsonDecode, copies its error into error, and leaves lastActivity unchanged when decoding
 * fails.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
#pragma warning disable 162 // unreachable code
public partial class JsonRpc : MonoBehaviour
{
	
    #region SessionCheckRes
	public class SessionCheckRes
	{
		
		public int 		res;
		public string		errmsg;
		public string		message;
		public int last_activity;
	}
    #endregion
	public class SessionCheckPacket : JsonRpcPacket
	{
		private OnSessionCheck onSuccess = null;
		public SessionCheckPacket( String _url,
		                          bool _auth,
		bool _https,
		                          OnSessionCheck _onSuccess,
		                          OnErrorCallback _onError ) 
			: base( _url, _auth,  _https, _onError )
		{
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess( WWW www, object json )
		{
			JsonDecode<SessionCheckRes> mdr = new JsonDecode<SessionCheckRes>( json );
			while( !( mdr.Finished() ) )
			{
				yield return null;
			}
			error = mdr.GetError();
			if( error == null )
			{
				SessionCheckRes res = mdr.GetResult();
				// Set before the callback runs, so the callback and anything it triggers already
				// see the new value. For example, if the reply has last_activity 120, lastActivity
				// is 120 when onSuccess starts.
				lastActivity = res.last_activity;
				if( onSuccess != null )
				{
					onSuccess( res );
				}
			}
		}
	}
}
