/*
 * Decodes the reply to the Unit request, an array of Unit, into a UnitRes. On success it updates
 * the shared lastActivity from the reply and then calls the OnUnit callback. The decoder is polled
 * once per frame inside the OnSuccess coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
#pragma warning disable 162 // unreachable code
public partial class JsonRpc : MonoBehaviour
{
	
    #region UnitRes
	public class UnitRes
	{
		
		public int 		res;
		public string		errmsg;
		public Unit[]		units;
		public int last_activity;
	}
    #endregion
	public class UnitPacket : JsonRpcPacket
	{
		private OnUnit onSuccess = null;
		public UnitPacket( String _url,
		                  bool _auth,
		bool _https,
		                  OnUnit _onSuccess,
		                  OnErrorCallback _onError ) 
			: base( _url, _auth,  _https, _onError )
		{
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess( WWW www, object json )
		{
			JsonDecode<UnitRes> mdr = new JsonDecode<UnitRes>( json );
			while( !( mdr.Finished() ) )
			{
				yield return null;
			}
			error = mdr.GetError();
			if( error == null )
			{
				UnitRes res = mdr.GetResult();
				// Only a reply with no decode error reaches this line, so lastActivity is never
				// overwritten by a failed reply.
				lastActivity = res.last_activity;
				if( onSuccess != null )
				{
					onSuccess( res );
				}
			}
		}
	}
}
