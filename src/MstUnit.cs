/*
 * Keeps the unit stat table as a Unity ScriptableObject, with one Param row per unit filled from
 * MessagePack data. The static constructor registers Unpacker for Param, so Decode can turn a byte
 * array into a Param array. Search then finds a row in list by binary search on id, using the
 * shared probe from SearchThunk and the order given by CompareTo. OnEnable publishes the asset as
 * instance. Decode does not fill list, and Search works only once list holds rows sorted ascending
 * by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MstUnit : ScriptableObject
{
	[Serializable]
	public class Param : IComparable<Param>
	{
		public int      id;
		public string   name;
		public string   title;
		public int      rarity;
		public UnitType type;
		public GenderType   genderType;
		public WeaponType	weaponType;
		public ArmorType	headArmor;
		public ArmorType	upperArmor;
		public ArmorType	downerArmor;
		public int	cost;
		public int  attack;
		public int 	maxAttack;
		public int	plain;
		public int  wasteland;
		public int  desert;
		public int  water;
		public int  bush;
		public int  air;
		public int  model;
		public int  mstAttack;
		public int  weapon;
		public int  mstSubAttack;
		public int  subweapon;
		public int  skill;
		public int  skillCost;
		public int  passiveSkill1;
		public int  passiveSkill2;
		public int  passiveSkill3;
		public float  moveSpeed;
		public int  searchRange;
		public int  size;
		public int  hp;
		public int  maxHp;
		public int  kp;
		public int  maxKp;
		public int  knockback;
		public int  maxKnockback;
		public int  knockbackMove;
		public int  meleeResist;
		public int  rangeResist;
		public int  areaResist;
		public int  ai;
		public float offset;
		public float withdrawTime;
		public UnitTag tag1;
		public UnitTag tag2;
		public UnitTag tag3;
		public UnitTag tag4;
		public UnitTag tag5;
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
		public int  sellingPrice;
		public int  collection;
		public int dropEffect;

		/// <summary>
		/// One probe object is shared by every SearchThunk call, so a search allocates nothing. Its
		/// id is overwritten on each call.
		/// </summary>
		public static Param gSearchThunk = new Param();
		/// <summary>
		/// Orders rows by ascending id by subtracting: id 3 against id 7 gives -4, so 3 sorts
		/// first. Equal ids give 0, which BinarySearch takes as a match.
		/// </summary>
		public int CompareTo(Param other)
		{
			return this.id - other.id;
		}
		/// <summary>
		/// Returns the same shared object every time, so a caller that keeps it will see its id
		/// change on the next call. Two searches running at once would also share it.
		/// </summary>
		static public Param SearchThunk(int _id)
		{
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
	}

	/// <summary>
	/// Runs once, before Decode or any other static member is first used, so the Param delegate is
	/// registered before this class unpacks anything.
	/// </summary>
	static MstUnit()
	{
		MsgPack.ObjectPacker.AddUnpackDelegate(typeof(Param), Unpacker);
	}

	/// <summary>
	/// Only OnEnable sets this. It is null until Unity enables an MstUnit asset, and the last asset
	/// enabled replaces any earlier one.
	/// </summary>
	static public MstUnit instance { get; private set; }

	/// <summary>
	/// Must be sorted ascending by id, because BinarySearch gives undefined results on an unsorted
	/// list.
	/// </summary>
	public List<Param> list = new List<Param>();
	/// <summary>
	/// BinarySearch returns the index of a match, or the complement of the insertion point when
	/// there is none. With ids [1, 4, 9], Search(4) gets 1 and returns that row, while Search(5)
	/// gets ~2 = -3 and returns null. With duplicate ids, any one of them may come back.
	/// </summary>
	public Param Search(int id)
	{
		int index = list.BinarySearch(Param.SearchThunk(id));
		return 0 > index ? null : list[index];
	}

	void OnEnable()
	{
		instance = this;
	}

	/// <summary>
	/// Uses a fresh packer for each call and unpacks the whole payload as a Param array, each
	/// element going through the registered Unpacker.
	/// </summary>
	static public Param[] Decode(byte[] data)
	{
		var packer = new MsgPack.ObjectPacker();
		return packer.Unpack<Param[]>(data);
	}
	static object Unpacker(MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader)
	{
		// The next value must be a map of field name to value; anything else throws
		// FormatException.
		if (false == reader.Read() || false == reader.IsMap())
			throw new FormatException();

		var obj = new Param();
		// Reads exactly reader.Length key/value pairs, so an empty map yields a Param with all
		// defaults. If a key appears twice, the later value overwrites the earlier one.
		for (uint map_len = reader.Length, i = 0; i < map_len; ++i){
			var tmp_key = MsgPack.ObjectPacker.ReadString(packer, reader);
			switch(tmp_key){
			case "id": obj.id = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "name": obj.name = MsgPack.ObjectPacker.ReadString(packer, reader); break;
			case "title": obj.title = MsgPack.ObjectPacker.ReadString(packer, reader); break;
			case "rarity": obj.rarity = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			// Enum fields are read as ints and cast without a range check, so an undefined number
			// is stored as-is.
			case "type": obj.type = (UnitType)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "genderType": obj.genderType = (GenderType)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "weaponType": obj.weaponType = (WeaponType)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "headArmor": obj.headArmor = (ArmorType)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "upperArmor": obj.upperArmor = (ArmorType)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "downerArmor": obj.downerArmor = (ArmorType)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "cost": obj.cost = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "attack": obj.attack = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "maxAttack": obj.maxAttack = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "plain": obj.plain = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "wasteland": obj.wasteland = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "desert": obj.desert = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "water": obj.water = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "bush": obj.bush = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "air": obj.air = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "model": obj.model = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "mstAttack": obj.mstAttack = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "weapon": obj.weapon = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "mstSubAttack": obj.mstSubAttack = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "subweapon": obj.subweapon = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "skill": obj.skill = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "skillCost": obj.skillCost = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "passiveSkill1": obj.passiveSkill1 = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "passiveSkill2": obj.passiveSkill2 = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "passiveSkill3": obj.passiveSkill3 = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			// moveSpeed, offset and withdrawTime are the only fields read as floats.
			case "moveSpeed": obj.moveSpeed = MsgPack.ObjectPacker.ReadFloat(packer, reader); break;
			case "searchRange": obj.searchRange = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "size": obj.size = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "hp": obj.hp = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "maxHp": obj.maxHp = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "kp": obj.kp = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "maxKp": obj.maxKp = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "knockback": obj.knockback = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "maxKnockback": obj.maxKnockback = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "knockbackMove": obj.knockbackMove = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "meleeResist": obj.meleeResist = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "rangeResist": obj.rangeResist = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "areaResist": obj.areaResist = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "ai": obj.ai = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "offset": obj.offset = MsgPack.ObjectPacker.ReadFloat(packer, reader); break;
			case "withdrawTime": obj.withdrawTime = MsgPack.ObjectPacker.ReadFloat(packer, reader); break;
			case "tag1": obj.tag1 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "tag2": obj.tag2 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "tag3": obj.tag3 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "tag4": obj.tag4 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "tag5": obj.tag5 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "tagEffect1": obj.tagEffect1 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "tagEffectP1": obj.tagEffectP1 = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "tagEffect2": obj.tagEffect2 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "tagEffectP2": obj.tagEffectP2 = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "tagEffect3": obj.tagEffect3 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "tagEffectP3": obj.tagEffectP3 = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "tagEffect4": obj.tagEffect4 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "tagEffectP4": obj.tagEffectP4 = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "tagEffect5": obj.tagEffect5 = (UnitTag)MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "tagEffectP5": obj.tagEffectP5 = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "sellingPrice": obj.sellingPrice = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "collection": obj.collection = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			case "dropEffect": obj.dropEffect = MsgPack.ObjectPacker.ReadInt(packer, reader); break;
			// An unknown key still has its value read as a string and discarded, so the next
			// iteration starts at the next key.
			default: MsgPack.ObjectPacker.ReadString(packer, reader); break;
			}
		}
		return obj;
	}
}
