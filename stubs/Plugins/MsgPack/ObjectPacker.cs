// Stand-in for the MsgPack library: ObjectPacker, which maps MessagePack data onto objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace MsgPack
{
	public class ObjectPacker
	{
		public delegate object UnpackDelegate(ObjectPacker packer, MsgPackReader reader);

		static readonly Dictionary<Type, UnpackDelegate> s_Unpackers = new Dictionary<Type, UnpackDelegate>();

		public static void AddUnpackDelegate(Type type, UnpackDelegate unpacker)
		{
			lock (s_Unpackers)
			{
				s_Unpackers[type] = unpacker;
			}
		}

		public T Unpack<T>(byte[] buf)
		{
			return (T)Unpack(typeof(T), new MsgPackReader(buf));
		}

		object Unpack(Type t, MsgPackReader reader)
		{
			UnpackDelegate d;
			lock (s_Unpackers)
			{
				s_Unpackers.TryGetValue(t, out d);
			}
			if (d != null)
			{
				return d(this, reader);
			}
			if (!reader.Read())
			{
				throw new FormatException();
			}
			if (reader.IsArray())
			{
				Type elem = t.IsArray ? t.GetElementType() : IsGeneric(t, typeof(List<>)) ? t.GetGenericArguments()[0] : null;
				if (elem == null)
				{
					reader.SkipBody();
					return Default(t);
				}
				var items = Array.CreateInstance(elem, reader.Length);
				for (int i = 0; i < items.Length; i++)
				{
					items.SetValue(Unpack(elem, reader), i);
				}
				return t.IsArray ? items : Activator.CreateInstance(t, items);
			}
			if (reader.IsMap())
			{
				if (t.IsPrimitive || t.IsEnum || t == typeof(string))
				{
					reader.SkipBody();
					return Default(t);
				}
				object obj = Activator.CreateInstance(t, true);
				if (IsGeneric(t, typeof(Dictionary<,>)))
				{
					var kv = t.GetGenericArguments();
					var dict = (IDictionary)obj;
					for (var n = reader.Length; 0 < n; n--)
					{
						object key = Unpack(kv[0], reader);
						dict[key] = Unpack(kv[1], reader);
					}
					return obj;
				}
				var fields = ReflectionCache.Lookup(t).FieldMap;
				for (var n = reader.Length; 0 < n; n--)
				{
					FieldInfo f;
					if (fields.TryGetValue(ReadString(this, reader) ?? "", out f))
					{
						f.SetValue(obj, Unpack(f.FieldType, reader));
					}
					else
					{
						ReadString(this, reader);
					}
				}
				return obj;
			}
			return Convert(t, reader.Value);
		}

		static bool IsGeneric(Type t, Type def)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == def;
		}

		static object Default(Type t)
		{
			return t.IsValueType ? Activator.CreateInstance(t) : null;
		}

		// Converts a scalar to t: numbers to strings and back, ints to enums and bools, raw bytes to text.
		static object Convert(Type t, object v)
		{
			if (v is byte[] raw && t != typeof(byte[]))
			{
				v = Encoding.UTF8.GetString(raw);
			}
			if (v == null)
			{
				return Default(t);
			}
			if (t.IsInstanceOfType(v))
			{
				return v;
			}
			if (t == typeof(string))
			{
				return System.Convert.ToString(v, CultureInfo.InvariantCulture);
			}
			if (v is string s)
			{
				bool b;
				double num;
				if (bool.TryParse(s, out b))
				{
					v = b;
				}
				else
				{
					v = double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out num) ? num : 0.0;
				}
			}
			if (t.IsEnum)
			{
				return Enum.ToObject(t, System.Convert.ToInt64(v, CultureInfo.InvariantCulture));
			}
			if ((v is double || v is float) && t != typeof(double) && t != typeof(float) && t != typeof(decimal) && t != typeof(bool))
			{
				v = Math.Truncate(System.Convert.ToDouble(v, CultureInfo.InvariantCulture));
			}
			return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
		}

		// Reads one item; a map or array where a scalar is wanted is skipped whole and reads as null.
		static object ReadScalar(MsgPackReader reader)
		{
			if (!reader.Read())
			{
				throw new FormatException();
			}
			if (reader.IsMap() || reader.IsArray())
			{
				reader.SkipBody();
				return null;
			}
			return reader.Value;
		}

		public static int ReadInt(ObjectPacker packer, MsgPackReader reader)
		{
			return (int)Convert(typeof(int), ReadScalar(reader));
		}

		public static string ReadString(ObjectPacker packer, MsgPackReader reader)
		{
			return (string)Convert(typeof(string), ReadScalar(reader));
		}

		public static float ReadFloat(ObjectPacker packer, MsgPackReader reader)
		{
			return (float)Convert(typeof(float), ReadScalar(reader));
		}

		public static bool ReadBool(ObjectPacker packer, MsgPackReader reader)
		{
			return (bool)Convert(typeof(bool), ReadScalar(reader));
		}
	}
}
