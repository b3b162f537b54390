/*
 * Keeps weapon master records as Param entries inside a ScriptableObject asset and exposes the
 * most recently enabled asset through the static instance. The static constructor registers
 * Unpacker with MsgPack.ObjectPacker, so Decode turns MessagePack bytes into Param objects one map
 * at a time. Decode only returns the array and does not fill list. Search finds records by id with
 * a binary search, which works only while list is sorted by ascending id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MstWeapon : ScriptableObject
{
	/// <summary>
	/// Set in OnEnable, so if several MstWeapon assets are enabled, the last one wins. It stays
	/// null until an asset has been enabled.
	/// </summary>
	public static MstWeapon instance
	{
		get; private set;
	}

	public List<Param> list = new List<Param>();

	/// <summary>
	/// Serializable so Unity saves the list inside the asset. CompareTo orders records by id alone,
	/// which is what List.BinarySearch relies on.
	/// </summary>
	[Serializable]
	public class Param: IComparable<Param>
	{
		public int id;
		public string name;
		public int bestMuchWeaponId;
		public int rarity;
		public WeaponType weaponType;
		public int model;
		public float range;
		public float speed;
		public int cost;
		public int attack;
		public int maxAttack;
		public int knockback;
		public int defense;
		public int attackSpeed;
		public UnitTag tag1;
		public UnitTag tag2;
		public UnitTag tag3;
		public UnitTag tag4;
		public UnitTag tag5;
		/// <summary>
		/// Each tagEffectN is read next to the tagEffectPN with the same number. Unpacker fills
		/// them independently, so one of a pair can be set while the other stays 0.
		/// </summary>
		public UnitTag tagEffect1;
		public int tagEffectP1;
		public UnitTag tagEffect2;
		public int tagEffectP2;
		public UnitTag tagEffect3;
		public int tagEffectP3;
		public UnitTag tagEffect4;
		public int tagEffectP4;
		public UnitTag tagEffect5;
		public int tagEffectP5;
		public int plain;
		public int wasteland;
		public int desert;
		public int water;
		public int bush;
		public int air;
		public int sellingPrice;
		public int collection;
		public int dropEffect;

		/// <summary>
		/// Only the sign matters. Ids 3 and 7 give -4, so 3 sorts first. Equal ids give 0, which
		/// BinarySearch treats as a match.
		/// </summary>
		public int CompareTo(Param other)
		{
			return id - other.id;
		}

		/// <summary>
		/// A single shared probe object. Each SearchThunk call overwrites its id, so a reference
		/// returned earlier changes on the next call.
		/// </summary>
		public static Param gSearchThunk = new Param();

		public static Param SearchThunk(int _id)
		{
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
		
	}

	/// <summary>
	/// Runs before the first use of any static member, Decode included, so the custom unpacker is
	/// registered before Unpack&lt;Param[]&gt; needs it.
	/// </summary>
	static MstWeapon()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), new MsgPack.ObjectPacker.UnpackDelegate(Unpacker));
	}

	public Param Search(int id)
	{
		// The probe carries only an id, which is all CompareTo reads. A miss gives a negative
		// index: searching 5 in ids 1, 3, 8 returns the complement of insertion point 2, which is
		// -3, and that becomes null.
		int index = list.BinarySearch(Param.SearchThunk(id));
		return (0 > index)
			? null
			: list[index];
	}

	void OnEnable()
	{
		instance = this;
	}

	public static Param[] Decode(byte[] data)
	{
		var packer = new MsgPack.ObjectPacker();
		return packer.Unpack<Param[]>(data);
	}

	static object Unpacker(MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader)
	{
		// Read moves to the next value. End of data, or any value that is not a map, raises
		// FormatException.
		if(!reader.Read() || !reader.IsMap())
		{
			throw(new FormatException());
		}
		var instance = new Param();
		// Length is the number of key/value pairs. Keys missing from the map leave their fields at
		// default values, and a repeated key keeps its last value.
		var count    = reader.Length;
		for(uint i = 0; i < count; ++i)
		{
			var key = MsgPack.ObjectPacker.ReadString(packer, reader);
			switch(key)
			{
			case    "id":
				instance.id = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "name":
				instance.name = MsgPack.ObjectPacker.ReadString(packer, reader);
				break;
			case    "bestMuchWeaponId":
				instance.bestMuchWeaponId = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "rarity":
				instance.rarity = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "weaponType":
				instance.weaponType = (WeaponType)MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "model":
				instance.model = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "range":
				instance.range = MsgPack.ObjectPacker.ReadFloat(packer, reader);
				break;
			case    "speed":
				instance.speed = MsgPack.ObjectPacker.ReadFloat(packer, reader);
				break;
			case    "cost":
				instance.cost = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "attack":
				instance.attack = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "maxAttack":
				instance.maxAttack = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "knockback":
				instance.knockback = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "defense":
				instance.defense = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "attackSpeed":
				instance.attackSpeed = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "tag1":
				instance.tag1 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "tag2":
				instance.tag2 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "tag3":
				instance.tag3 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "tag4":
				instance.tag4 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "tag5":
				instance.tag5 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "tagEffect1":
				instance.tagEffect1 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "tagEffectP1":
				instance.tagEffectP1 = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "tagEffect2":
				instance.tagEffect2 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "tagEffectP2":
				instance.tagEffectP2 = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "tagEffect3":
				instance.tagEffect3 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "tagEffectP3":
				instance.tagEffectP3 = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "tagEffect4":
				instance.tagEffect4 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "tagEffectP4":
				instance.tagEffectP4 = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "tagEffect5":
				instance.tagEffect5 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "tagEffectP5":
				instance.tagEffectP5 = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "plain":
				instance.plain = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "wasteland":
				instance.wasteland = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "desert":
				instance.desert = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "water":
				instance.water = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "bush":
				instance.bush = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "air":
				instance.air = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "sellingPrice":
				instance.sellingPrice = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "collection":
				instance.collection = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			case    "dropEffect":
				instance.dropEffect = MsgPack.ObjectPacker.ReadInt(packer, reader);
				break;
			default:
				// The value is still consumed, so the reader stays aligned on the next key.
				MsgPack.ObjectPacker.ReadString(packer, reader); // ignore value
				break;
			}
		}
		return instance;
	}
}
