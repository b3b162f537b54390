/*
 * Stores tag rows with an id and three text fields as a Unity asset, filled either in the editor
 * or by Decode from a MessagePack array of maps. Decode relies on the static constructor having
 * hooked Unpacker into MsgPack.ObjectPacker for Param. Search looks rows up by id, and OnEnable
 * exposes the loaded asset as instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MstUnitTag : ScriptableObject {
	[Serializable]
	public class Param : IComparable<Param> {
		public int id;
		public string tag;
		public string description;
		public string effective;

		public static Param gSearchThunk = new Param();
		public int CompareTo( Param other )
		{
			// Orders rows by ascending id, and Search depends on list already being in this order.
			return id - other.id;
		}
		public static Param SearchThunk( int _id )
		{
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
	}

	public List<Param> list = new List<Param>();
	public static MstUnitTag instance { get; private set; }

	public Param Search( int id )
	{
		int index = list.BinarySearch( Param.SearchThunk( id ));
		return index < 0 ? null : list[index];
	}

	void OnEnable()
	{
		instance = this;
	}

	public static Param[] Decode( byte[] data )
	{
		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
		return packer.Unpack<Param[]>( data );
	}

	static MstUnitTag()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate( typeof( Param ), new MsgPack.ObjectPacker.UnpackDelegate( Unpacker ));
	}

	static object Unpacker( MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader )
	{
		if( !reader.Read() || !reader.IsMap() ) {
			throw new System.FormatException();
		}

		// Fields whose key is absent from the map keep their defaults: null for the strings and 0
		// for id. A repeated key overwrites the earlier value.
		var param = new Param();
		uint length = reader.Length;
		for( uint index = 0; index < length; ++index )
		{
			string key = MsgPack.ObjectPacker.ReadString( packer, reader );
			bool wasHit = false;
			switch( key )
			{
				case "id":
				{
					param.id = MsgPack.ObjectPacker.ReadInt( packer, reader );
					wasHit = true;
				}
				break;
				case "tag":
				{
					param.tag = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "description":
				{
					param.description = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "effective":
				{
					param.effective = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
			}
			if( wasHit )
				continue;
			MsgPack.ObjectPacker.ReadString( packer, reader );
		}
		return param;
	}
}
