/*
 * Decodes the reply to the BootCheck request into a BootCheckRes and passes it to an OnBootCheck
 * callback. The reply carries maintenance state, required client versions, download URLs, current
 * and next server and assets URLs, and a set of integer settings split per platform. OnSuccess
 * polls the decoder once per frame, stores its error, and invokes the callback only when decoding
 * reported no error.
 */
using UnityEngine;
using System.Collections;
using LitJson;
#pragma warning disable 162 // unreachable code
public partial class JsonRpc : MonoBehaviour
{
	
	#region BootCheckRes
	public class BootCheckRes
	{
		
		public int 		res;
		public string 		errmsg;
		public bool		maintenance;
		public string 		maintenance_message;
		/// <summary>
		/// Versions arrive as strings, and a separate value exists for each platform as well as
		/// this general one. Nothing here compares them; any comparison happens in the callback's
		/// code.
		/// </summary>
		public string		require_client_version;
		public string		require_client_android_version;
		public string		require_client_ios_version;
		public string		ios_download_url;
		public string		android_download_url;
		public string		current_api_server;
		public string		current_assets_url;
		public string		next_api_server;
		public string		next_assets_url;
		public string		jobs_flag;
		
		/// <summary>
		/// From here the integers come in _ios and _android pairs, so code reading them must pick
		/// the field for its own platform.
		/// </summary>
		public int 		customer_review_ios;
		public int 		customer_review_android;
		public int 		customer_reward_ios;
		public int 		customer_reward_android;
		public int friend_invite_ios;
		public int friend_invite_android;
		public int serial_ios;
		public int serial_android;
		public int melrator_sns_ios;
		public int melrator_sns_android;
		public int tutorial_shortcut_ios;
		public int tutorial_shortcut_android;
		public int maintenance_id;
		public int			continue_id;
	}
	#endregion
	public class BootCheckPacket : JsonRpcPacket
	{
		private OnBootCheck onSuccess = null;
		public BootCheckPacket( string _url, bool _auth,
		 bool _https,
		 OnBootCheck _onSuccess,
		 OnErrorCallback _onError )
			: base( _url, _auth,  _https, _onError )
		{
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess( WWW www, object json )
		{
			JsonDecode<BootCheckRes> mdr = new JsonDecode<BootCheckRes>( json );
			while( !( mdr.Finished() ) )
			{
				yield return null;
			}
			error = mdr.GetError();
			// Unlike most data handlers, BootCheck does not touch lastActivity, because
			// BootCheckRes has no last_activity field.
			if( error == null )
			{
				BootCheckRes res = mdr.GetResult();
				if( onSuccess != null )
				{
					onSuccess( res );
				}
			}
		}
	}
}
