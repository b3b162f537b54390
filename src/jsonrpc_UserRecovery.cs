/*
 * Decodes the reply to the UserRecovery request, the User and an Itemlist array, into a
 * UserRecoveryRes. It updates the shared lastActivity and then passes the result to an
 * OnUserRecovery callback. OnSuccess polls the decoder once per frame and calls back only when
 * decoding reported no error.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
#pragma warning disable 162 // unreachable code
public partial class JsonRpc : MonoBehaviour
{
	
    #region UserRecoveryRes
	public class UserRecoveryRes
	{
		
		public int 		res;
		public string		errmsg;
		public User		user;
		public Itemlist[]		items;
		public int last_activity;
	}
    #endregion
	public class UserRecoveryPacket : JsonRpcPacket
	{
		private OnUserRecovery onSuccess = null;
		public UserRecoveryPacket( String _url,
		                          bool _auth,
		bool _https,
		                          OnUserRecovery _onSuccess,
		                          OnErrorCallback _onError ) 
			: base( _url, _auth,  _https, _onError )
		{
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess( WWW www, object json )
		{
			JsonDecode<UserRecoveryRes> mdr = new JsonDecode<UserRecoveryRes>( json );
			while( !( mdr.Finished() ) )
			{
				yield return null;
			}
			error = mdr.GetError();
			if( error == null )
			{
				UserRecoveryRes res = mdr.GetResult();
				// Because this runs only after a null error, a failed reply never resets
				// lastActivity.
				lastActivity = res.last_activity;
				if( onSuccess != null )
				{
					onSuccess( res );
				}
			}
		}
	}
}
