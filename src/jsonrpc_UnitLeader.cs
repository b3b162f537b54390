/*
 * Declares the reply shape for the UnitLeader request, an array of Protect plus a User, and a
 * packet class that keeps an OnUnitLeader callback. The constructor hands URL, auth, https and
 * error callback to JsonRpcPacket.
 */
using UnityEngine;
using System;
using LitJson;
#pragma warning disable 162 // unreachable code
public partial class JsonRpc : MonoBehaviour
{
	
    #region UnitLeaderRes
	public class UnitLeaderRes
	{
		
		public int 		res;
		public string		errmsg;
		/// <summary>
		/// Typed as Protect, not Unit, even though the field is named units.
		/// </summary>
		public Protect[]		units;
		public User		user;
		public int last_activity;
	}
    #endregion
	public partial class UnitLeaderPacket : JsonRpcPacket
	{
		private OnUnitLeader onSuccess = null;
		public UnitLeaderPacket( String _url,
		                        bool _auth,
		bool _https,
		                        OnUnitLeader _onSuccess,
		                        OnErrorCallback _onError ) 
			: base( _url, _auth, _https, _onError )
		{
			onSuccess = _onSuccess;
		}
		
	}
}
