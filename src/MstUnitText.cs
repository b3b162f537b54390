/*
 * Keeps per-unit text rows as a Unity asset, keyed by id: display strings, string fields for voice
 * entries in A, B and C variants, two frequency integers and rarity. Decode unpacks a MessagePack
 * array, and because the static constructor has registered Unpacker for Param, each element is
 * read as a map whose keys select the field to fill. Search then finds a row by id through binary
 * search on list, which has to be sorted by id. OnEnable sets instance to whichever asset was
 * enabled last.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MstUnitText : ScriptableObject {
	[Serializable]
	public class Param : IComparable<Param> {
		public int id;
		public string name;
		public string title;
		public int rarity;
		public string lv1;
		public string lvMax;
		public string limitBreakMax;
		public string sortie;
		public string skill;
		public string relief;
		public string dead;
		public string illustrator;
		public string voice;
		public string voiceSortieA;
		public string voiceSortieB;
		public string voiceSortieC;
		public string voiceSkillA;
		public string voiceSkillB;
		public string voiceSkillC;
		public string voiceDeadA;
		public string voiceDeadB;
		public string voiceDeadC;
		/// <summary>
		/// This is one of three integer fields besides id, together with rarity and
		/// damageVoiceFreq. Unpacker reads these three and id with ReadInt and every other field
		/// with ReadString.
		/// </summary>
		public int attackVoiceFreq;
		public string voiceAttackA;
		public string voiceAttackB;
		public string voiceAttackC;
		public int damageVoiceFreq;
		public string voiceDamageA;
		public string voiceDamageB;
		public string voiceDamageC;
		public string aiMessage;
		public string skillMessage;
		public string gachaRareVoice;
		public string gachaResultVoice;

		/// <summary>
		/// A single static probe object is reused by every SearchThunk call. Its id is replaced
		/// each time, so a reference kept from an earlier call changes value later.
		/// </summary>
		public static Param gSearchThunk = new Param();
		public int CompareTo( Param other )
		{
			// Subtraction gives the sign BinarySearch needs: id 7 against id 12 yields -5, so row
			// 7 sorts first.
			return id - other.id;
		}
		public static Param SearchThunk( int _id )
		{
			gSearchThunk.id = _id;
			return gSearchThunk;
		}
	}

	public List<Param> list = new List<Param>();
	public static MstUnitText instance { get; private set; }

	public Param Search( int id )
	{
		// A miss yields a negative complement index and is returned as null rather than thrown.
		// For example, searching for 2 in ids 1 and 4 gives ~1 = -2.
		int index = list.BinarySearch( Param.SearchThunk( id ));
		return index < 0 ? null : list[index];
	}

	void OnEnable()
	{
		// Unity calls OnEnable when the asset loads, so with several assets of this type loaded,
		// instance points at the one enabled most recently.
		instance = this;
	}

	public static Param[] Decode( byte[] data )
	{
		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
		// Unpacking each Param element relies on the delegate registered in the static
		// constructor.
		return packer.Unpack<Param[]>( data );
	}

	static MstUnitText()
	{
		// Runs once before the first use of the class, such as the first Decode call, so Unpacker
		// is in place before any Param is unpacked.
		MsgPack.ObjectPacker.AddUnpackDelegate( typeof( Param ), new MsgPack.ObjectPacker.UnpackDelegate( Unpacker ));
	}

	static object Unpacker( MsgPack.ObjectPacker packer, MsgPack.MsgPackReader reader )
	{
		// Read advances to the row's header token. False means the data ended, and a non-map value
		// cannot be matched to fields, so both cases throw FormatException.
		if( !reader.Read() || !reader.IsMap() ) {
			throw new System.FormatException();
		}

		var param = new Param();
		// Length is the number of key/value pairs in the map, and each pass of the loop consumes
		// one key and one value.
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
				case "title":
				{
					param.title = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "rarity":
				{
					param.rarity = MsgPack.ObjectPacker.ReadInt( packer, reader );
					wasHit = true;
				}
				break;
				case "lv1":
				{
					param.lv1 = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "lvMax":
				{
					param.lvMax = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "limitBreakMax":
				{
					param.limitBreakMax = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "sortie":
				{
					param.sortie = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "skill":
				{
					param.skill = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "relief":
				{
					param.relief = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "dead":
				{
					param.dead = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "illustrator":
				{
					param.illustrator = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "voice":
				{
					param.voice = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "voiceSortieA":
				{
					param.voiceSortieA = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "voiceSortieB":
				{
					param.voiceSortieB = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "voiceSortieC":
				{
					param.voiceSortieC = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "voiceSkillA":
				{
					param.voiceSkillA = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "voiceSkillB":
				{
					param.voiceSkillB = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "voiceSkillC":
				{
					param.voiceSkillC = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "voiceDeadA":
				{
					param.voiceDeadA = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "voiceDeadB":
				{
					param.voiceDeadB = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "voiceDeadC":
				{
					param.voiceDeadC = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "attackVoiceFreq":
				{
					param.attackVoiceFreq = MsgPack.ObjectPacker.ReadInt( packer, reader );
					wasHit = true;
				}
				break;
				case "voiceAttackA":
				{
					param.voiceAttackA = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "voiceAttackB":
				{
					param.voiceAttackB = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "voiceAttackC":
				{
					param.voiceAttackC = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "damageVoiceFreq":
				{
					param.damageVoiceFreq = MsgPack.ObjectPacker.ReadInt( packer, reader );
					wasHit = true;
				}
				break;
				case "voiceDamageA":
				{
					param.voiceDamageA = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "voiceDamageB":
				{
					param.voiceDamageB = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "voiceDamageC":
				{
					param.voiceDamageC = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "aiMessage":
				{
					param.aiMessage = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "skillMessage":
				{
					param.skillMessage = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "gachaRareVoice":
				{
					param.gachaRareVoice = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
				case "gachaResultVoice":
				{
					param.gachaResultVoice = MsgPack.ObjectPacker.ReadString( packer, reader );
					wasHit = true;
				}
				break;
			}
			if( wasHit )
				continue;
			// An unmatched key still has a value following it. Reading that value as a string
			// skips it, so the next iteration starts at a key.
			MsgPack.ObjectPacker.ReadString( packer, reader );
		}
		// Keys that never appeared leave strings null and integers 0 in the returned row.
		return param;
	}
}
