/*
 * Decodes the reply to the User request, the largest reply here: the User, equipment, unit and
 * item lists, timestamps as strings, a save_hash and many integer counters and flags. On success
 * it copies last_activity into the shared lastActivity and then passes the whole UserRes to the
 * OnUser callback. OnSuccess polls the decoder once per frame before doing either.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
#pragma warning disable 162 // unreachable code
public partial class JsonRpc : MonoBehaviour
{
	
    #region UserRes
	public class UserRes
	{
		
		public int 		res;
		public string		errmsg;
		public User		user;
		public Equipment		equipments;
		public Unit[]		units;
		public Itemlist[]		items;
		/// <summary>
		/// Timestamps are kept as strings. Nothing here parses them, so any parsing happens in the
		/// callback's code.
		/// </summary>
		public string		update_news_at;
		public string last_quest_start_at;
		public string		save_hash;
		public int 		login_bonus;
		public int 		present_count;
		public int 		event_shop;
		public int		fusion_unit_evolution;
		public int event_panel;
		public int 		fusion_avater;
		public int work_shop;
		public int autoWork_valid;
		public ActiveLevel active_levels;
		public int last_activity;
	}
    #endregion
	public class UserPacket : JsonRpcPacket
	{
		private OnUser onSuccess = null;
		public UserPacket( String _url,
		                  bool _auth,
		bool _https,
		                  OnUser _onSuccess,
		                  OnErrorCallback _onError ) 
			: base( _url, _auth,  _https, _onError )
		{
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess( WWW www, object json )
		{
			JsonDecode<UserRes> mdr = new JsonDecode<UserRes>( json );
			while( !( mdr.Finished() ) )
			{
				yield return null;
			}
			error = mdr.GetError();
			if( error == null )
			{
				UserRes res = mdr.GetResult();
				// Set before the callback so code run from onSuccess already sees the new value.
				lastActivity = res.last_activity;
				if( onSuccess != null )
				{
					onSuccess( res );
				}
			}
		}
	}
}
