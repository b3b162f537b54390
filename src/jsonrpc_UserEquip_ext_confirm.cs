/*
 * Decodes the reply to the UserEquip_ext_confirm request, giving price, limit and addnum, and
 * hands it to an OnUserEquip_ext_confirm callback. On success last_activity is copied into the
 * shared lastActivity first. OnSuccess polls the decoder once per frame and does nothing further
 * when an error is reported.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
#pragma warning disable 162 // unreachable code
public partial class JsonRpc : MonoBehaviour
{
	
    #region UserEquip_ext_confirmRes
	/// <summary>
	/// Has no res or errmsg fields; success is judged only by the decoder's error.
	/// </summary>
	public class UserEquip_ext_confirmRes
	{
		
		public int 		price;
		public int 		limit;
		public int 		addnum;
		public int last_activity;
	}
    #endregion
	public class UserEquip_ext_confirmPacket : JsonRpcPacket
	{
		private OnUserEquip_ext_confirm onSuccess = null;
		public UserEquip_ext_confirmPacket( String _url,
		                                   bool _auth,
		bool _https,
		                                   OnUserEquip_ext_confirm _onSuccess,
		                                   OnErrorCallback _onError ) 
			: base( _url, _auth,  _https, _onError )
		{
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess( WWW www, object json )
		{
			JsonDecode<UserEquip_ext_confirmRes> mdr = new JsonDecode<UserEquip_ext_confirmRes>( json );
			while( !( mdr.Finished() ) )
			{
				yield return null;
			}
			error = mdr.GetError();
			if( error == null )
			{
				UserEquip_ext_confirmRes res = mdr.GetResult();
				lastActivity = res.last_activity;
				if( onSuccess != null )
				{
					onSuccess( res );
				}
			}
		}
	}
	
}
