// Stand-in for the game's server: its small data set (data/*.json) and the master file built from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json;

namespace GameServer
{
	public class MasterData
	{
		// Where the master file is served (data_dl_url).
		public const string FilePath = "master/masterdata";

		// data/mst_<table>.json: rows whose keys are those the client's Mst*.Unpacker reads.
		public readonly Dictionary<string, List<Dictionary<string, object>>> Tables = new Dictionary<string, List<Dictionary<string, object>>>();
		// The other data/*.json (newplayer, gacha, products, bundles, notices), by file name.
		public readonly Dictionary<string, object> Files = new Dictionary<string, object>();
		// data_dl_key: the file's AES key, made at start.
		public readonly byte[] Key = RandomNumberGenerator.GetBytes(16);
		public readonly string KeyHash;
		// A zip of "<table>.iv" + "<table>" entries, each AES-CBC(Key, iv, raw deflate(MessagePack rows)).
		public readonly byte[] Zip;

		public MasterData(string folder)
		{
			string[] files = Directory.GetFiles(folder, "*.json");
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				object value;
				using (JsonDocument doc = JsonDocument.Parse(System.IO.File.ReadAllBytes(file)))
				{
					value = FromJson(doc.RootElement);
				}
				string name = Path.GetFileNameWithoutExtension(file);
				if (name.StartsWith("mst_", StringComparison.Ordinal))
				{
					Tables[name] = ((List<object>)value).ConvertAll(it => (Dictionary<string, object>)it);
				}
				else
				{
					Files[name] = value;
				}
			}
			KeyHash = Server.Hex(MD5.HashData(Key));
			Zip = BuildZip();
		}

		// Numbers with a fraction or exponent are floats (double), the rest integers (long).
		public static object FromJson(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> map = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
					{
						map[p.Name] = FromJson(p.Value);
					}
					return map;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement it in e.EnumerateArray())
					{
						list.Add(FromJson(it));
					}
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 ? (object)e.GetInt64() : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public List<Dictionary<string, object>> Table(string name)
		{
			List<Dictionary<string, object>> rows;
			return Tables.TryGetValue(name, out rows) ? rows : new List<Dictionary<string, object>>();
		}

		public Dictionary<string, object> Row(string table, long id)
		{
			return Table(table).Find(it => Server.L(it["id"]) == id);
		}

		// A row's value, or 0 when the row or key is missing.
		public long Int(string table, long id, string key)
		{
			Dictionary<string, object> row = Row(table, id);
			object v;
			return row != null && row.TryGetValue(key, out v) ? Server.L(v) : 0;
		}

		public object File(string name)
		{
			object v;
			return Files.TryGetValue(name, out v) ? v : new List<object>();
		}

		private byte[] BuildZip()
		{
			MemoryStream ms = new MemoryStream();
			using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
			{
				foreach (KeyValuePair<string, List<Dictionary<string, object>>> table in Tables)
				{
					byte[] iv = RandomNumberGenerator.GetBytes(16);
					Entry(zip, table.Key + ".iv", iv);
					Entry(zip, table.Key, Server.Seal(Key, iv, Server.Deflate(Server.Pack(table.Value))));
				}
			}
			return ms.ToArray();
		}

		private static void Entry(ZipArchive zip, string name, byte[] data)
		{
			// Stored, so that one read of the entry gives all of it (MasterDecoder reads each entry once).
			using (Stream s = zip.CreateEntry(name, CompressionLevel.NoCompression).Open())
			{
				s.Write(data, 0, data.Length);
			}
		}
	}
}
