/*
 * Decodes the reply to the UnitSale request into a UnitSaleRes with sale_zec, the User and an
 * Equipment object. It then updates lastActivity and invokes the OnUnitSale callback. As in the
 * other handlers, OnSuccess yields until the decoder finishes and calls back only on a null error.
 */
using UnityEngine;
using System;
using System.Collections;
using LitJson;
#pragma warning disable 162 // unreachable code
public partial class JsonRpc : MonoBehaviour
{
	
    #region UnitSaleRes
	public class UnitSaleRes
	{
		
		public int 		res;
		public string		errmsg;
		public int 		sale_zec;
		public User		user;
		/// <summary>
		/// This is a single Equipment object, not an array, despite the plural name.
		/// </summary>
		public Equipment		equipments;
		public int last_activity;
	}
    #endregion
	public class UnitSalePacket : JsonRpcPacket
	{
		private OnUnitSale onSuccess = null;
		public UnitSalePacket( String _url,
		                      bool _auth,
		bool _https,
		                      OnUnitSale _onSuccess,
		                      OnErrorCallback _onError ) 
			: base( _url, _auth,  _https, _onError )
		{
			onSuccess = _onSuccess;
		}
		public override IEnumerator OnSuccess( WWW www, object json )
		{
			JsonDecode<UnitSaleRes> mdr = new JsonDecode<UnitSaleRes>( json );
			while( !( mdr.Finished() ) )
			{
				yield return null;
			}
			error = mdr.GetError();
			if( error == null )
			{
				UnitSaleRes res = mdr.GetResult();
				// Only successful replies update the shared value; on error lastActivity keeps
				// whatever the previous call stored.
				lastActivity = res.last_activity;
				if( onSuccess != null )
				{
					onSuccess( res );
				}
			}
		}
	}
}
