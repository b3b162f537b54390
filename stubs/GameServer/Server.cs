// Stand-in for the game's server: a small HTTP server on 127.0.0.1, the table of paths, the packet crypto and the reply writers.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using MessagePack;

namespace GameServer
{
	public delegate Dictionary<string, object> Handler(Call call);

	// One API call: its arguments and, for a session packet, the player who sent it.
	public class Call
	{
		public string Path;
		public JsonElement Args;
		public Player Player;
		public string Cookie;	// set by a handler to start a session cookie (the player's aid)

		public JsonElement Arg(string name)
		{
			JsonElement e;
			return Args.ValueKind == JsonValueKind.Object && Args.TryGetProperty(name, out e) ? e : default(JsonElement);
		}

		public string Str(string name)
		{
			JsonElement e = Arg(name);
			return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Undefined || e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
		}

		public long Long(string name)
		{
			long v;
			long.TryParse(Str(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out v);
			return v;
		}

		public long[] Longs(string name)
		{
			JsonElement e = Arg(name);
			List<long> list = new List<long>();
			if (e.ValueKind == JsonValueKind.Array)
			{
				foreach (JsonElement it in e.EnumerateArray())
				{
					long v;
					if (it.ValueKind == JsonValueKind.Number && it.TryGetInt64(out v))
					{
						list.Add(v);
					}
				}
			}
			return list.ToArray();
		}
	}

	// A protocol error, answered as a plain reply whose errmsg is "CODE:n" (ProtocolError.cs).
	public class ProtocolException : Exception
	{
		public int Code;

		public ProtocolException(int code) : base("CODE:" + code)
		{
			Code = code;
		}
	}

	public class Route
	{
		public bool Session;	// sent encrypted with the player's key (the client's auth packets)
		public Handler Handler;
	}

	public partial class Server
	{
		public const string ZeroTime = "0000-00-00 00:00:00";

		// Path (after the API address, e.g. "user") -> handler; other helpers add the home-menu jobs here.
		public readonly Dictionary<string, Route> Routes = new Dictionary<string, Route>();
		public readonly MasterData Data;
		public readonly Players Players = new Players();
		// Replies in MessagePack (Content-Type application/x-msgpack) or else JSON.
		public bool MessagePack = true;
		// Set: in maintenance (boot/check says so, other calls answer CODE:7).
		public string MaintenanceMessage;
		public readonly int MaintenanceId = (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() & 0x7fffffff);
		public readonly string StartedAt = Now();
		public int Port { get; private set; }
		public string Address { get { return "http://127.0.0.1:" + Port + "/"; } }

		private readonly object m_Lock = new object();
		private TcpListener m_Listener;
		private readonly List<TcpClient> m_Clients = new List<TcpClient>();

		public Server(string dataFolder)
		{
			Data = new MasterData(dataFolder);
			AddStartHandlers();
			AddHomeHandlers();
			AddJobHandlers();
		}

		public void Add(string path, bool session, Handler handler)
		{
			Routes[path] = new Route { Session = session, Handler = handler };
		}

		public void Start(int port)
		{
			m_Listener = new TcpListener(IPAddress.Loopback, port);
			m_Listener.Start();
			Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
			new Thread(AcceptLoop) { IsBackground = true, Name = "GameServer" }.Start();
		}

		public void Stop()
		{
			if (m_Listener == null)
			{
				return;
			}
			m_Listener.Stop();
			m_Listener = null;
			lock (m_Clients)
			{
				foreach (TcpClient c in m_Clients)
				{
					c.Close();
				}
				m_Clients.Clear();
			}
		}

		private void AcceptLoop()
		{
			TcpListener listener = m_Listener;
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					lock (m_Clients)
					{
						m_Clients.Add(client);
					}
					new Thread(() => Serve(client)) { IsBackground = true }.Start();
				}
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		// HTTP/1.1 with keep-alive: one request after another on the connection.
		private void Serve(TcpClient client)
		{
			try
			{
				using (client)
				{
					Stream s = new BufferedStream(client.GetStream());
					while (true)
					{
						string line = ReadLine(s);
						if (string.IsNullOrEmpty(line))
						{
							break;
						}
						string[] parts = line.Split(' ');
						Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						for (string h = ReadLine(s); !string.IsNullOrEmpty(h); h = ReadLine(s))
						{
							int c = h.IndexOf(':');
							if (0 < c)
							{
								headers[h.Substring(0, c).Trim()] = h.Substring(c + 1).Trim();
							}
						}
						byte[] body = ReadBody(s, headers);
						string target = parts.Length > 1 ? parts[1] : "/";
						Reply reply;
						try
						{
							lock (m_Lock)
							{
								reply = Dispatch(parts[0], target, headers, body);
							}
						}
						catch (Exception e)
						{
							Console.Error.WriteLine(target + ": " + e);
							reply = new Reply(500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
						}
						string v;
						bool close = (headers.TryGetValue("Connection", out v) && v.Equals("close", StringComparison.OrdinalIgnoreCase)) || (parts.Length > 2 && parts[2] == "HTTP/1.0");
						StringBuilder sb = new StringBuilder();
						sb.Append("HTTP/1.1 ").Append(reply.Status).Append(reply.Status == 200 ? " OK" : reply.Status == 404 ? " Not Found" : " Error").Append("\r\n");
						sb.Append("Content-Type: ").Append(reply.ContentType).Append("\r\n");
						foreach (KeyValuePair<string, string> h in reply.Headers)
						{
							sb.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
						}
						sb.Append("Content-Length: ").Append(reply.Body.Length).Append("\r\n");
						sb.Append(close ? "Connection: close\r\n\r\n" : "Connection: keep-alive\r\n\r\n");
						byte[] head = Encoding.UTF8.GetBytes(sb.ToString());
						s.Write(head, 0, head.Length);
						s.Write(reply.Body, 0, reply.Body.Length);
						s.Flush();
						if (close)
						{
							break;
						}
					}
				}
			}
			catch (Exception)
			{
				// The connection closed or broke; a call's own errors are answered in Dispatch.
			}
			finally
			{
				lock (m_Clients)
				{
					m_Clients.Remove(client);
				}
			}
		}

		private static string ReadLine(Stream s)
		{
			List<byte> bytes = new List<byte>();
			int b;
			while ((b = s.ReadByte()) >= 0 && b != '\n')
			{
				if (b != '\r')
				{
					bytes.Add((byte)b);
				}
			}
			return b < 0 && bytes.Count == 0 ? null : Encoding.UTF8.GetString(bytes.ToArray());
		}

		private static byte[] ReadBody(Stream s, Dictionary<string, string> headers)
		{
			string v;
			MemoryStream ms = new MemoryStream();
			// Only a Content-Length body is read here, so a request sent with Transfer-Encoding:
			// chunked gets an empty body and its chunk bytes are then read as the next request
			// line, whereas HTTP/1.1 requires a server to accept chunked request bodies.
			if (headers.TryGetValue("Content-Length", out v))
			{
				Copy(s, ms, int.Parse(v, CultureInfo.InvariantCulture));
			}
			return ms.ToArray();
		}

		private static void Copy(Stream s, Stream to, int count)
		{
			byte[] buf = new byte[8192];
			while (0 < count)
			{
				int n = s.Read(buf, 0, Math.Min(buf.Length, count));
				if (n <= 0)
				{
					throw new IOException("short body");
				}
				to.Write(buf, 0, n);
				count -= n;
			}
		}

		public class Reply
		{
			public int Status;
			public string ContentType;
			public byte[] Body;
			public List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();

			public Reply(int status, string contentType, byte[] body)
			{
				Status = status;
				ContentType = contentType;
				Body = body;
			}
		}

		private Reply Dispatch(string method, string target, Dictionary<string, string> headers, byte[] body)
		{
			int q = target.IndexOf('?');
			string query = q < 0 ? string.Empty : target.Substring(q + 1);
			string path = Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q));
			path = path.TrimStart('/');
			if (path.StartsWith("index.php/", StringComparison.Ordinal))
			{
				path = path.Substring("index.php/".Length);
			}

			if (path.EndsWith("maintenance.txt", StringComparison.Ordinal))
			{
				// The splash polls this until it holds "メンテナンス"; the text itself shows only in maintenance.
				return new Reply(200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(MaintenanceMessage ?? "メンテナンスの予定はありません。"));
			}
			if (path.StartsWith("assetbundles/", StringComparison.Ordinal) && path.EndsWith(".unity3d", StringComparison.Ordinal))
			{
				return new Reply(200, "application/octet-stream", Bundle(Path.GetFileNameWithoutExtension(path)));
			}
			if (path == MasterData.FilePath)
			{
				// The client asks for data_dl_url + "?d=" + md5 hex of the key.
				return query == "d=" + Data.KeyHash ? new Reply(200, "application/zip", Data.Zip) : new Reply(404, "text/plain", new byte[0]);
			}
			Route route;
			if (!Routes.TryGetValue(path, out route))
			{
				return new Reply(404, "text/plain", Encoding.UTF8.GetBytes("no such call: " + path));
			}
			return Api(path, route, headers, Form(body, "p"));
		}

		// The engine stand-in's bundle format: the asset list is an AssetBundleVersion of data/bundles.json's names;
		// a bundle's main asset is its description there (none for a scene bundle).
		private byte[] Bundle(string name)
		{
			Dictionary<string, object> bundles = (Dictionary<string, object>)Data.File("bundles");
			object asset;
			if (name != "versions")
			{
				return ToJson(bundles.TryGetValue(name, out asset) && asset != null ? Row("mainAsset", asset) : Row());
			}
			List<string> paths = new List<string>(bundles.Keys);
			paths.Sort(StringComparer.Ordinal);
			List<object> versions = new List<object>();
			foreach (string p in paths)
			{
				// A CRC stand-in: non-zero, fixed per name.
				versions.Add((long)(BitConverter.ToInt32(MD5.HashData(Encoding.UTF8.GetBytes(p)), 0) & 0x7fffffff | 1));
			}
			Dictionary<string, object> fields = Row("paths", paths.ConvertAll(it => (object)it), "versions", versions);
			return ToJson(Row("mainAsset", Row("type", "AssetBundleVersion", "fields", fields)));
		}

		// The POST form's field (url-encoded).
		private static string Form(byte[] body, string name)
		{
			string text = Encoding.UTF8.GetString(body);
			foreach (string pair in text.Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (0 < eq && WebUtility.UrlDecode(pair.Substring(0, eq)) == name)
				{
					return WebUtility.UrlDecode(pair.Substring(eq + 1));
				}
			}
			return null;
		}

		private Reply Api(string path, Route route, Dictionary<string, string> headers, string p)
		{
			Call call = new Call { Path = path };
			try
			{
				if (MaintenanceMessage != null && path != "boot/check")
				{
					throw new ProtocolException(7);
				}
				string json = p;
				string iv;
				if (headers.TryGetValue("session_id", out iv))
				{
					json = Open(headers, iv, p, out call.Player);
				}
				else if (route.Session)
				{
					throw new ProtocolException(6);
				}
				try
				{
					using (JsonDocument doc = JsonDocument.Parse(json ?? "{}"))
					{
						call.Args = doc.RootElement.Clone();
					}
				}
				catch (JsonException)
				{
					throw new ProtocolException(1);
				}
				if (call.Player != null && call.Long("last_activity") != call.Player.LastActivity)
				{
					throw new ProtocolException(5);
				}
				Dictionary<string, object> reply = route.Handler(call);
				if (!reply.ContainsKey("res"))
				{
					reply["res"] = 0L;
				}
				if (!reply.ContainsKey("errmsg"))
				{
					reply["errmsg"] = string.Empty;
				}
				if (call.Player != null)
				{
					reply["last_activity"] = (long)++call.Player.LastActivity;
				}
				Reply r = Encode(reply, call.Player);
				if (call.Cookie != null)
				{
					r.Headers.Add(new KeyValuePair<string, string>("Set-Cookie", "sid=" + call.Cookie + "; path=/"));
				}
				Console.WriteLine(path + " " + (call.Player == null ? 0 : call.Player.Id) + " res=" + reply["res"]);
				return r;
			}
			catch (ProtocolException e)
			{
				Console.WriteLine(path + " " + (call.Player == null ? 0 : call.Player.Id) + " res=" + e.Code);
				return Encode(Row("res", (long)e.Code, "errmsg", e.Message, "last_activity", 0L), null);
			}
		}

		// An auth packet: base64 of AES-128-CBC with the player's key, IV in the session_id header.
		// The player is the one named by the session cookie, else the one whose key opens it.
		private string Open(Dictionary<string, string> headers, string iv, string p, out Player player)
		{
			byte[] data;
			try
			{
				data = Convert.FromBase64String((p ?? string.Empty).Replace(' ', '+'));
			}
			catch (FormatException)
			{
				throw new ProtocolException(4);
			}
			string cookie;
			Player named = null;
			if (headers.TryGetValue("Cookie", out cookie))
			{
				foreach (string kv in cookie.Split(';'))
				{
					string[] pair = kv.Trim().Split('=', 2);
					if (pair.Length == 2 && pair[0] == "sid")
					{
						named = Players.ByAid(pair[1]);
					}
				}
			}
			List<Player> candidates = new List<Player>();
			if (named != null)
			{
				candidates.Add(named);
			}
			candidates.AddRange(Players.All.FindAll(it => it != named && it.LoggedInAt != null));
			foreach (Player it in candidates)
			{
				try
				{
					string json = Encoding.UTF8.GetString(Aes(it.Key, Encoding.UTF8.GetBytes(iv), data, false));
					using (JsonDocument.Parse(json))
					{
					}
					player = it;
					return json;
				}
				catch (CryptographicException)
				{
				}
				catch (JsonException)
				{
				}
			}
			throw new ProtocolException(candidates.Count == 0 ? 6 : 4);
		}

		// A reply: MessagePack or JSON; for a session packet deflated when large (NP-COMPRESSION) and
		// encrypted with the player's key under a fresh IV sent base64 in SESSION_ID.
		private Reply Encode(Dictionary<string, object> reply, Player player)
		{
			byte[] body = MessagePack ? Pack(reply) : ToJson(reply);
			Reply r = new Reply(200, MessagePack ? "application/x-msgpack" : "application/json; charset=utf-8", body);
			if (player != null)
			{
				if (256 <= body.Length)
				{
					body = Deflate(body);
					r.Headers.Add(new KeyValuePair<string, string>("NP-COMPRESSION", "applied"));
				}
				byte[] iv = RandomNumberGenerator.GetBytes(16);
				r.Body = Seal(player.Key, iv, body);
				r.Headers.Add(new KeyValuePair<string, string>("SESSION_ID", Convert.ToBase64String(iv)));
			}
			return r;
		}

		// ---- helpers shared by the handlers ----

		// Server time as the client reads it: JST, "yyyy-MM-dd HH:mm:ss".
		public static string Now()
		{
			return DateTime.UtcNow.AddHours(9).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		public static Dictionary<string, object> Row(params object[] kv)
		{
			Dictionary<string, object> row = new Dictionary<string, object>();
			for (int i = 0; i + 1 < kv.Length; i += 2)
			{
				row[(string)kv[i]] = kv[i + 1];
			}
			return row;
		}

		public static Dictionary<string, object> Fail(long res, string errmsg)
		{
			return Row("res", res, "errmsg", errmsg);
		}

		public static long L(object v)
		{
			return v == null ? 0 : v is string ? long.Parse((string)v, CultureInfo.InvariantCulture) : Convert.ToInt64(v, CultureInfo.InvariantCulture);
		}

		public static string Hex(byte[] bytes)
		{
			return Convert.ToHexString(bytes).ToLowerInvariant();
		}

		public static byte[] Aes(byte[] key, byte[] iv, byte[] data, bool encrypt)
		{
			using (Aes aes = System.Security.Cryptography.Aes.Create())
			{
				aes.Key = key;
				return encrypt ? aes.EncryptCbc(data, iv, PaddingMode.PKCS7) : aes.DecryptCbc(data, iv, PaddingMode.PKCS7);
			}
		}

		// AES-128-CBC with PKCS7, as the client decrypts replies and master tables.
		public static byte[] Seal(byte[] key, byte[] iv, byte[] data)
		{
			return Aes(key, iv, data, true);
		}

		// Raw deflate (no zlib header), as the client's Ionic.Zlib DeflateStream reads it.
		public static byte[] Deflate(byte[] data)
		{
			MemoryStream ms = new MemoryStream();
			using (DeflateStream ds = new DeflateStream(ms, CompressionLevel.Optimal, true))
			{
				ds.Write(data, 0, data.Length);
			}
			return ms.ToArray();
		}

		// MessagePack of plain values: maps, arrays, strings, integers (long), floats (double), bools, nil.
		public static byte[] Pack(object value)
		{
			ArrayBufferWriter<byte> buf = new ArrayBufferWriter<byte>();
			MessagePackWriter w = new MessagePackWriter(buf);
			Pack(ref w, value);
			w.Flush();
			return buf.WrittenSpan.ToArray();
		}

		private static void Pack(ref MessagePackWriter w, object v)
		{
			switch (v)
			{
				case null: w.WriteNil(); break;
				case bool b: w.Write(b); break;
				case string s: w.Write(s); break;
				case double d: w.Write(d); break;
				case float f: w.Write(f); break;
				case IDictionary<string, object> map:
					w.WriteMapHeader(map.Count);
					foreach (KeyValuePair<string, object> kv in map)
					{
						w.Write(kv.Key);
						Pack(ref w, kv.Value);
					}
					break;
				case IList list:
					w.WriteArrayHeader(list.Count);
					foreach (object it in list)
					{
						Pack(ref w, it);
					}
					break;
				default: w.Write(Convert.ToInt64(v, CultureInfo.InvariantCulture)); break;
			}
		}

		// JSON of the same values; floats always carry a decimal point (LitJson reads them as double).
		public static byte[] ToJson(object value)
		{
			MemoryStream ms = new MemoryStream();
			using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			{
				WriteJson(w, value);
			}
			return ms.ToArray();
		}

		private static void WriteJson(Utf8JsonWriter w, object v)
		{
			switch (v)
			{
				case null: w.WriteNullValue(); break;
				case bool b: w.WriteBooleanValue(b); break;
				case string s: w.WriteStringValue(s); break;
				case double or float:
					string r = Convert.ToDouble(v, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
					w.WriteRawValue(r.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0 ? r + ".0" : r);
					break;
				case IDictionary<string, object> map:
					w.WriteStartObject();
					foreach (KeyValuePair<string, object> kv in map)
					{
						w.WritePropertyName(kv.Key);
						WriteJson(w, kv.Value);
					}
					w.WriteEndObject();
					break;
				case IList list:
					w.WriteStartArray();
					foreach (object it in list)
					{
						WriteJson(w, it);
					}
					w.WriteEndArray();
					break;
				default: w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture)); break;
			}
		}
	}
}
