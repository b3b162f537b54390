/*
 * Holds a table of Param rows, each keyed by id with integer experience and level fields, as a
 * Unity asset that can also be filled from MessagePack bytes. The static constructor registers
 * Unpacker with MsgPack.ObjectPacker, so Decode turns each map in the packed array into a Param
 * through it. Search finds a row by binary search over list, which must be sorted ascending by id.
 * OnEnable publishes the enabled asset through instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MstUnitSpecialExp : ScriptableObject {
	[Serializable]
	public class Param : IComparable<Param> {
		public int id;
		public int weaponType;
		public int type;
		public int mstUnitId;
		public int muchAddExp;
		public int muchAddLv;
		public int defaultAddExp;
		public int defaultAddLv;
		public int defaultAdditionalLv;
		public int muchAdditionalLv;

		/// <summary>
		/// Shared probe for Search. SearchThunk overwrites its id on each call, so the returned
		/// object reflects only the latest id passed.
		/// </summary>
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
	public static MstUnitSpecialExp instance { get; private set; }

	public Param Search( int id )
	{
		// On a miss, BinarySearch returns the bitwise complement of the insertion point. For
		// example, searching ids 1, 3 and 5 for 4 gives ~2 = -3, hence null, and an empty list
		// gives -1. With duplicate ids, any one match may come back.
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

	static MstUnitSpecialExp()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate( typeof( Param ), new MsgPack.ObjectPacker.UnpackDelegate( Unpacker ));
	}

	static object Unpacker( MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader )
	{
		// Each Param must arrive as one MessagePack map. A missing token or any other type raises
		// FormatException.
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
				case "weaponType":
				{
					param.weaponType = MsgPack.ObjectPacker.ReadInt( packer, reader );
					wasHit = true;
				}
				break;
				case "type":
				{
					param.type = MsgPack.ObjectPacker.ReadInt( packer, reader );
					wasHit = true;
				}
				break;
				case "mstUnitId":
				{
					param.mstUnitId = MsgPack.ObjectPacker.ReadInt( packer, reader );
					wasHit = true;
				}
				break;
				case "muchAddExp":
				{
					param.muchAddExp = MsgPack.ObjectPacker.ReadInt( packer, reader );
					wasHit = true;
				}
				break;
				case "muchAddLv":
				{
					param.muchAddLv = MsgPack.ObjectPacker.ReadInt( packer, reader );
					wasHit = true;
				}
				break;
				case "defaultAddExp":
				{
					param.defaultAddExp = MsgPack.ObjectPacker.ReadInt( packer, reader );
					wasHit = true;
				}
				break;
				case "defaultAddLv":
				{
					param.defaultAddLv = MsgPack.ObjectPacker.ReadInt( packer, reader );
					wasHit = true;
				}
				break;
				case "defaultAdditionalLv":
				{
					param.defaultAdditionalLv = MsgPack.ObjectPacker.ReadInt( packer, reader );
					wasHit = true;
				}
				break;
				case "muchAdditionalLv":
				{
					param.muchAdditionalLv = MsgPack.ObjectPacker.ReadInt( packer, reader );
					wasHit = true;
				}
				break;
			}
			if( wasHit )
				continue;
			// Keys with no case here have their value consumed with ReadString, so the next key is
			// read from the right position.
			MsgPack.ObjectPacker.ReadString( packer, reader );
		}
		return param;
	}
}
