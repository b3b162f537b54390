/*
 * Decodes the reply to the UnitRecovery request into a UnitRecoveryRes carrying the User, a Unit
 * array and an Itemlist array. On success it records last_activity in lastActivity and then calls
 * the OnUnitRecovery callback. OnSuccess polls the decoder each frame and stops without calling
 * back if an error was reported.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
#pragma warning disable 162 // unreachable code
public partial class JsonRpc : MonoBehaviour
{
	
    #region UnitRecoveryRes
	public class UnitRecoveryRes
	{
		
		public int 		res;
		public string		errmsg;
		public User		user;
		public Unit[]		units;
		public Itemlist[]		items;
		public int last_activity;
	}
    #endregion
	public class UnitRecoveryPacket : JsonRpcPacket
	{
		private OnUnitRecovery onSuccess = null;
		public UnitRecoveryPacket( String _url,
		                          bool _auth,
		bool _https,
		                          OnUnitRecovery _onSuccess,
		                          OnErrorCallback _onError ) 
			: base( _url, _auth,  _https, _onError )
		{
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess( WWW www, object json )
		{
			JsonDecode<UnitRecoveryRes> mdr = new JsonDecode<UnitRecoveryRes>( json );
			while( !( mdr.Finished() ) )
			{
				yield return null;
			}
			// Storing the error first lets whatever inspects error after the coroutine ends tell
			// success from failure.
			error = mdr.GetError();
			if( error == null )
			{
				UnitRecoveryRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if( onSuccess != null )
				{
					onSuccess( res );
				}
			}
		}
	}
}
