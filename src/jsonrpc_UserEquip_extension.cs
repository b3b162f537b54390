/*
 * Decodes the reply to the UserEquip_extension request, carrying the updated User, into a
 * UserEquip_extensionRes. It then updates lastActivity from the reply and calls the
 * OnUserEquip_extension callback. The wait for the decoder runs as a coroutine that yields once
 * per frame, and the callback fires only on a null error.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
#pragma warning disable 162 // unreachable code
public partial class JsonRpc : MonoBehaviour
{
	
    #region UserEquip_extensionRes
	public class UserEquip_extensionRes
	{
		
		public int 		res;
		public string		errmsg;
		public User		user;
		public int last_activity;
	}
    #endregion
	public class UserEquip_extensionPacket : JsonRpcPacket
	{
		private OnUserEquip_extension onSuccess = null;
		public UserEquip_extensionPacket( String _url,
		                                 bool _auth,
		bool _https,
		                                 OnUserEquip_extension _onSuccess,
		                                 OnErrorCallback _onError ) 
			: base( _url, _auth,  _https, _onError )
		{
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess( WWW www, object json )
		{
			JsonDecode<UserEquip_extensionRes> mdr = new JsonDecode<UserEquip_extensionRes>( json );
			while( !( mdr.Finished() ) )
			{
				yield return null;
			}
			error = mdr.GetError();
			if( error == null )
			{
				UserEquip_extensionRes res = mdr.GetResult();
				// Skipped on a decode error, so lastActivity always reflects the last reply that
				// decoded successfully.
				lastActivity = res.last_activity;
				if( onSuccess != null )
				{
					onSuccess( res );
				}
			}
		}
	}
	
}
