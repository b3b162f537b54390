/*
 * Decodes the reply to the UnitProtect request, an array of Protect, into a UnitProtectRes. It
 * copies last_activity into the shared lastActivity and then passes the result to an OnUnitProtect
 * callback. The wait for the decoder is spread over frames by the OnSuccess coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
#pragma warning disable 162 // unreachable code
public partial class JsonRpc : MonoBehaviour
{
	
    #region UnitProtectRes
	public class UnitProtectRes
	{
		
		public int 		res;
		public string		errmsg;
		public Protect[]		units;
		public int last_activity;
	}
    #endregion
	public class UnitProtectPacket : JsonRpcPacket
	{
		private OnUnitProtect onSuccess = null;
		public UnitProtectPacket( String _url,
		                         bool _auth,
		bool _https,
		                         OnUnitProtect _onSuccess,
		                         OnErrorCallback _onError ) 
			: base( _url, _auth,  _https, _onError )
		{
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess( WWW www, object json )
		{
			JsonDecode<UnitProtectRes> mdr = new JsonDecode<UnitProtectRes>( json );
			while( !( mdr.Finished() ) )
			{
				yield return null;
			}
			error = mdr.GetError();
			if( error == null )
			{
				UnitProtectRes res = mdr.GetResult();
				// Updated before onSuccess so the callback observes the server's latest value. A
				// failed decode skips both this update and the callback.
				lastActivity = res.last_activity;
				if( onSuccess != null )
				{
					onSuccess( res );
				}
			}
		}
	}
	
}
