/*
 * Holds id-to-name rows as a Unity asset, loadable from MessagePack through Decode once the static
 * constructor has registered Unpacker for Param. Search binary-searches list by id and gives null
 * when nothing matches. OnEnable publishes the asset as instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MstUserName : ScriptableObject {
	[Serializable]
	public class Param : IComparable<Param> {
		public int id;
		public string name;

		public static Param gSearchThunk = new Param();
		public int CompareTo( Param other )
		{
			return id - other.id;
		}
		public static Param SearchThunk( int _id )
		{
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
	}

	public List<Param> list = new List<Param>();
	public static MstUserName instance { get; private set; }

	public Param Search( int id )
	{
		// SearchThunk fills the shared static probe with id. list has to be sorted ascending by id
		// for BinarySearch to find it.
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

	static MstUserName()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate( typeof( Param ), new MsgPack.ObjectPacker.UnpackDelegate( Unpacker ));
	}

	static object Unpacker( MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader )
	{
		if( !reader.Read() || !reader.IsMap() ) {
			throw new System.FormatException();
		}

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
				case "name":
				{
					param.name = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
			}
			if( wasHit )
				continue;
			// Skips the value of any key other than id or name, so reading stays in step with the
			// map.
			MsgPack.ObjectPacker.ReadString( packer, reader );
		}
		return param;
	}
}
