// Stand-in for the MsgPack library: MsgPackReader, one MessagePack item at a time (bytes read by the MessagePack package).
using System;
using System.Buffers;
using MessagePack;

namespace MsgPack
{
	public class MsgPackReader
	{
		readonly ReadOnlyMemory<byte> _data;
		int _pos;
		MessagePackType _type;

		internal MsgPackReader(byte[] data)
		{
			_data = data;
		}

		// Element count of the map or array header last read.
		public uint Length { get; private set; }

		// The scalar last read: null, bool, long, ulong, float, double, string or byte[].
		internal object Value { get; private set; }

		public bool IsMap()
		{
			return _type == MessagePackType.Map;
		}

		internal bool IsArray()
		{
			return _type == MessagePackType.Array;
		}

		// Reads one header (map, array) or one whole scalar; false at the end of the data.
		public bool Read()
		{
			if (_pos >= _data.Length)
			{
				return false;
			}
			var r = new MessagePackReader(_data.Slice(_pos));
			_type = r.NextMessagePackType;
			Value = null;
			Length = 0;
			switch (_type)
			{
				case MessagePackType.Map: Length = (uint)r.ReadMapHeader(); break;
				case MessagePackType.Array: Length = (uint)r.ReadArrayHeader(); break;
				case MessagePackType.Integer: Value = r.NextCode == MessagePackCode.UInt64 ? (object)r.ReadUInt64() : r.ReadInt64(); break;
				case MessagePackType.Float: Value = r.NextCode == MessagePackCode.Float32 ? (object)r.ReadSingle() : r.ReadDouble(); break;
				case MessagePackType.Boolean: Value = r.ReadBoolean(); break;
				case MessagePackType.String: Value = r.ReadString(); break;
				case MessagePackType.Binary: Value = r.ReadBytes()?.ToArray(); break;
				default: r.Skip(); break;
			}
			_pos += (int)r.Consumed;
			return true;
		}

		// Skips the items of the map or array whose header was just read.
		internal void SkipBody()
		{
			var r = new MessagePackReader(_data.Slice(_pos));
			for (long n = IsMap() ? 2L * Length : Length; 0 < n; n--)
			{
				r.Skip();
			}
			_pos += (int)r.Consumed;
			_type = MessagePackType.Nil;
		}
	}
}
