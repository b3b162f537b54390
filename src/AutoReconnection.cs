/*
 * Keeps a login's connection settings and credentials so a failed JSON-RPC call can be recovered
 * by logging in again. Init fills the fields, and autoRecovery allows recovery only while url is
 * set, so Reset turns it off. ProtocolInjection builds a control packet that carries the stored
 * credentials. Execute supplies a five-second wait. The nested packet's OnSuccess then either
 * stores the new session token and credentials on JsonRpc.instance or sends the app back to scene
 * 0.
 */
using System.Collections;
using UnityEngine;

public class AutoReconnection : JsonRpcErrorPolicyHandler
{
	internal string url;
	internal bool auth;
	internal bool https;
	internal string authid;
	internal string saltkey;
	internal string melratorUid;
	internal string melratorToken;
	internal string melratorAppId;
	internal string session_token;

	public AutoReconnection()
	{
	}
	
	/// <summary>
	/// Lets a newer token obtained elsewhere replace the one sent on the next reconnection.
	/// </summary>
	public void SetSessionToken(string _session_token)
	{
	    session_token = _session_token;
	}
	
	public void Init(JsonRpcPacket _packet, string _authid, string _saltkey, string _melratorUid, string _melratorToken, string _melratorAppId, string _session_token)
	{
		url = _packet.url;
		auth = _packet.auth;
		https = _packet.https;
		authid = _authid;
		saltkey = _saltkey;
		melratorUid = _melratorUid;
		melratorToken = _melratorToken;
        melratorAppId = _melratorAppId;
        session_token = _session_token;
	}
	
	/// <summary>
	/// After this url is null, so autoRecovery returns false until Init runs again.
	/// </summary>
	public void Reset()
	{
		url = null;
		auth = false;
		https = false;
		authid = null;
		saltkey = null;
		melratorUid = null;
		melratorToken = null;
		melratorAppId = null;
	}
	
	/// <summary>
	/// Error callback passed to the reconnection packet: returns to scene 0, drops queued messages
	/// and sets CriticalErrorCode to 8, as a rejected login does in OnSuccess.
	/// </summary>
	public void OnError(string error)
	{
		Debug.Log(error);
		Application.LoadLevel(0);
		JsonRpc.instance.ClearMessageQueueing();
		JsonRpc.instance.CriticalErrorCode = 8;
	}
	
	
	public override bool autoRecovery(){
		if( url != null )
			return true;
		return false;
	}
	
	public override JsonRpcPacket ProtocolInjection(){
		JsonRpcPacket packet = new ReconnectionPacket( this, url, auth, https, authid, saltkey, OnError );
		packet.BeginParams();

		packet.writer.WritePropertyName("aid");
		packet.writer.Write( authid );
		packet.writer.WritePropertyName("melratorUid");
		packet.writer.Write( melratorUid );
		packet.writer.WritePropertyName("melratorToken");
		packet.writer.Write( melratorToken );
		packet.writer.WritePropertyName("melratorAppId");
		packet.writer.Write( melratorAppId );
        packet.writer.WritePropertyName("session_token");
        packet.writer.Write(session_token);
		
		packet.EndParams();
		
		packet.isControlPacket = true;
		return packet;
	}
	
	/// <summary>
	/// Yields one frame per step until TimeProxy.deltaTime has added up to five seconds; the code
	/// argument is not read.
	/// </summary>
	public override IEnumerator Execute( int code ){

		var seconds = 5.0f;
		while( 0.0f < seconds ){
			yield return null;
			seconds -= TimeProxy.deltaTime;
		}
	}

	public override bool errorFallThrough()
	{
		return false;
	}

	private class ReconnectionPacket : JsonRpcPacket{
		private AutoReconnection owner;

		/// <summary>
		/// The base packet's url, auth and https are read from the owner's fields.
		/// </summary>
		public ReconnectionPacket( AutoReconnection _owner, string _url, bool _auth, bool _https, string _authid, string _saltkey, JsonRpc.OnErrorCallback _onError ) : base( _owner.url, _owner.auth, _owner.https, _onError ){
			owner = _owner;
		}

		public override IEnumerator OnSuccess( WWW www, object json ){

			var mdr = new JsonDecode<JsonRpc.AuthLoginRes>( json );
			while( !mdr.Finished() ){
				yield return null;
			}

			// A decode error stays in error and skips both branches; only a result with res 0
			// counts as a successful login.
			error = mdr.GetError();
			if( error == null ){
				var res = mdr.GetResult();
				if( res.res == 0 ){
                    owner.session_token = res.session_token;
					JsonRpc.instance.AuthID    = owner.authid;
					JsonRpc.instance.SaltKey   = owner.saltkey;
					JsonRpc.instance.LoggedInAt = res.logged_in_at;
					JsonRpc.instance.LastActivity = res.last_activity;
				}
				else{
					Application.LoadLevel(0);
					JsonRpc.instance.ClearMessageQueueing();
					JsonRpc.instance.CriticalErrorCode = 8;
				}
			}
		}


	}

}
