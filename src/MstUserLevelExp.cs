/*
 * Provides a Unity asset table of rows keyed by id, each pairing a level with exp and several max
 * limits held as integers. Decode unpacks a MessagePack array of maps through Unpacker, which the
 * static constructor registers with MsgPack.ObjectPacker for Param. Lookups go through Search, a
 * binary search over list by id. OnEnable makes the enabled asset reachable as instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MstUserLevelExp : ScriptableObject {
	[Serializable]
	public class Param : IComparable<Param> {
		public int id;
		public int level;
		public int exp;
		public int maxActivePoint;
		public int maxFriend;
		public int maxUnit;
		public int maxEquipment;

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
	public static MstUserLevelExp instance { get; private set; }

	public Param Search( int id )
	{
		int index = list.BinarySearch( Param.SearchThunk( id ));
		// Returns null when id is absent. list must be sorted by ascending id, or an id that is
		// present can also be missed.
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

	static MstUserLevelExp()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate( typeof( Param ), new MsgPack.ObjectPacker.UnpackDelegate( Unpacker ));
	}

	static object Unpacker( MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader )
	{
		// Read must first succeed on the map header. If it fails, or the value is not a map,
		// FormatException is thrown and no row is returned.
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
				case "level":
				{
					param.level = MsgPack.ObjectPacker.ReadInt( packer, reader );
					wasHit = true;
				}
				break;
				case "exp":
				{
					param.exp = MsgPack.ObjectPacker.ReadInt( packer, reader );
					wasHit = true;
				}
				break;
				case "maxActivePoint":
				{
					param.maxActivePoint = MsgPack.ObjectPacker.ReadInt( packer, reader );
					wasHit = true;
				}
				break;
				case "maxFriend":
				{
					param.maxFriend = MsgPack.ObjectPacker.ReadInt( packer, reader );
					wasHit = true;
				}
				break;
				case "maxUnit":
				{
					param.maxUnit = MsgPack.ObjectPacker.ReadInt( packer, reader );
					wasHit = true;
				}
				break;
				case "maxEquipment":
				{
					param.maxEquipment = MsgPack.ObjectPacker.ReadInt( packer, reader );
					wasHit = true;
				}
				break;
			}
			if( wasHit )
				continue;
			// An unknown key's value is read with ReadString and discarded, keeping the reader
			// aligned on the next key.
			MsgPack.ObjectPacker.ReadString( packer, reader );
		}
		return param;
	}
}
