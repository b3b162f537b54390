/*
 * Decodes the reply to the UserEvent_recovery request, the User and an Itemlist array, into a
 * UserEvent_recoveryRes. On success it records last_activity in lastActivity and then calls the
 * OnUserEvent_recovery callback. OnSuccess yields until JsonDecode finishes and stores its error
 * before deciding.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
#pragma warning disable 162 // unreachable code
public partial class JsonRpc : MonoBehaviour
{
	
    #region UserEvent_recoveryRes
	public class UserEvent_recoveryRes
	{
		
		public int 		res;
		public string		errmsg;
		public User		user;
		public Itemlist[]		items;
		public int last_activity;
	}
    #endregion
	public class UserEvent_recoveryPacket : JsonRpcPacket
	{
		private OnUserEvent_recovery onSuccess = null;
		public UserEvent_recoveryPacket( String _url,
		                                bool _auth,
		bool _https,
		                                OnUserEvent_recovery _onSuccess,
		                                OnErrorCallback _onError ) 
			: base( _url, _auth,  _https, _onError )
		{
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess( WWW www, object json )
		{
			JsonDecode<UserEvent_recoveryRes> mdr = new JsonDecode<UserEvent_recoveryRes>( json );
			while( !( mdr.Finished() ) )
			{
				yield return null;
			}
			error = mdr.GetError();
			if( error == null )
			{
				UserEvent_recoveryRes res = mdr.GetResult();
				// Set before onSuccess so the callback sees the updated value. A null callback
				// still gets this update.
				lastActivity = res.last_activity;
				if( onSuccess != null )
				{
					onSuccess( res );
				}
			}
		}
	}
}
