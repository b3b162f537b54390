/*
 * Drives JsonRpc against a local HttpListener to check retries, error callbacks, protocol codes
 * and the encrypted logged-in exchange. Responder serves canned replies in order and records the
 * hit count, the last request body and its session_id header. Connect builds the JsonRpc object
 * with a ForceDisconnection policy aimed at that server, and LogIn adds the session values. Sealed
 * and Key rebuild the server's reply format, which also lets a test decrypt what the client sent.
 * Each test pumps the engine until the returned packet is done, then asserts on hits, callbacks
 * and Player state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class JsonRpcTests : IDisposable
{
	readonly IDisposable m_Player = RuleHarness.KeepPlayer();
	public void Dispose() { m_Player.Dispose(); }

	// A tiny server: answers the n-th request with the n-th reply (the last one repeats).
	sealed class Responder : IDisposable
	{
		readonly HttpListener m_Listener = new HttpListener();
		public int hits;
		public string body, session;
		public readonly string url;

		public Responder(params Action<HttpListenerResponse>[] replies)
		{
			// Binding to port 0 lets the system choose a free port, which is read and released so
			// that HttpListener can claim the same port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			m_Listener.Prefixes.Add(url);
			m_Listener.Start();
			Task.Run(async () =>
			{
				while (m_Listener.IsListening)
				{
					HttpListenerContext c = await m_Listener.GetContextAsync();
					// body and session are overwritten on every request, so after several hits
					// they hold the values of the last request.
					body = new StreamReader(c.Request.InputStream).ReadToEnd();
					session = c.Request.Headers["session_id"];
					int n = Interlocked.Increment(ref hits);
					// With two replies, hit 1 uses replies[0] and hit 2 and every later hit use
					// replies[1]; with a single reply, every request gets that reply.
					replies[Math.Min(n, replies.Length) - 1](c.Response);
					c.Response.Close();
				}
			});
		}

		public void Dispose() { m_Listener.Close(); }
	}

	static Action<HttpListenerResponse> Reply(int status, string json)
	{
		// An empty json string writes a zero-length body with the given status.
		return r => { r.StatusCode = status; byte[] b = Encoding.UTF8.GetBytes(json); r.OutputStream.Write(b, 0, b.Length); };
	}

	// The game's JsonRpc object as Splash makes it (kept across loads), with ForceDisconnection as its maintenance policy.
	static JsonRpc Connect(string url)
	{
		RuleHarness.Fresh();
		EngineHost.RegisterScene("Splash", () => { });
		GameObject go = new GameObject("JsonRpc");
		JsonRpc rpc = go.AddComponent<JsonRpc>();
		GameObject policy = new GameObject("Maintenance");
		policy.transform.parent = go.transform;
		rpc.DefMaintenance = policy.AddComponent<ForceDisconnection>();
		rpc.DomainName = url;
		rpc.ForceHTTP = true;
		// It starts at 0 so that the protocol test can see it become 7.
		rpc.CriticalErrorCode = 0;
		EngineHost.Step(0.1f);
		return rpc;
	}

	[Fact]
	public void ServiceUnavailableIsRetriedThenSucceeds()
	{
		using Responder server = new Responder(Reply(503, ""), Reply(200, "{\"res\":0,\"maintenance\":0,\"continue_id\":41}"));
		JsonRpc rpc = Connect(server.url);
		List<string> errors = new List<string>();
		JsonRpc.BootCheckRes got = null;
		// The first 503 must be retried: two hits, no error callback, and continue_id 41 from the
		// second reply are all expected.
		JsonRpcPacket packet = rpc.BootCheck("aid", "uid", res => got = res, errors.Add);
		Assert.True(RuleHarness.Pump(() => packet.isDone));
		Assert.Equal(2, server.hits);
		Assert.Empty(errors);
		Assert.Equal(41, got.continue_id);
	}

	[Fact]
	public void NotFoundReachesTheCallbackOnce()
	{
		using Responder server = new Responder(Reply(404, "no"));
		JsonRpc rpc = Connect(server.url);
		List<string> errors = new List<string>();
		JsonRpcPacket packet = rpc.BootCheck("aid", "uid", res => Assert.Fail("success"), errors.Add);
		Assert.True(RuleHarness.Pump(() => packet.isDone));
		// The extra pump runs with a condition that never holds, so it keeps the engine going long
		// enough for a late retry or a second callback to show up.
		RuleHarness.Pump(() => false, 1f, 300);
		Assert.Equal(1, server.hits);
		Assert.Single(errors);
	}

	// CODE:7 (maintenance) goes to the Def handler: back to the first scene with the code kept, and not to the caller.
	[Fact]
	public void ProtocolCodeReachesItsPolicyHandler()
	{
		using Responder server = new Responder(Reply(200, "{\"res\":7,\"errmsg\":\"CODE:7\"}"));
		JsonRpc rpc = Connect(server.url);
		List<string> errors = new List<string>();
		JsonRpcPacket packet = rpc.BootCheck("aid", "uid", res => Assert.Fail("success"), errors.Add);
		Assert.True(RuleHarness.Pump(() => packet.isDone));
		RuleHarness.Pump(() => false, 1f, 300);
		// Reply res 7 is expected to replace the 0 that Connect set.
		Assert.Equal(7, JsonRpc.instance.CriticalErrorCode);
		Assert.Equal(1, server.hits);
		Assert.Empty(errors);
	}

	static byte[] Deflate(string s)
	{
		MemoryStream ms = new MemoryStream();
		// leaveOpen true keeps ms usable after the using block disposes the DeflateStream, and
		// that disposal writes the final compressed block.
		using (DeflateStream d = new DeflateStream(ms, CompressionLevel.Optimal, true))
		{
			byte[] b = Encoding.UTF8.GetBytes(s);
			d.Write(b, 0, b.Length);
		}
		return ms.ToArray();
	}

	static byte[] Key(string aid, string salt, string at)
	{
		// The key is the first 16 characters of the lowercase hex MD5 of aid+salt+at, taken as
		// UTF-8, so it is 16 bytes, an AES-128 key; LogIn sets the same three values.
		string hex = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(aid + salt + at))).ToLowerInvariant();
		return Encoding.UTF8.GetBytes(hex.Substring(0, 16));
	}

	// A reply as the server seals a logged-in call's: deflated, AES with the session key, IV in SESSION_ID.
	static Action<HttpListenerResponse> Sealed(string json)
	{
		// A fixed 16-byte IV, the AES block size; it reaches the client as base64 in SESSION_ID.
		byte[] iv = Encoding.UTF8.GetBytes("0123456789abcdef");
		byte[] body = JsonRpc.EncryptBytes(Key("aid", "salt", "2020"), iv, Deflate(json));
		return r =>
		{
			r.Headers["SESSION_ID"] = Convert.ToBase64String(iv);
			r.Headers["NP-COMPRESSION"] = "applied";
			r.OutputStream.Write(body, 0, body.Length);
		};
	}

	static JsonRpc LogIn(Responder server)
	{
		JsonRpc rpc = Connect(server.url);
		rpc.AuthID = "aid";
		rpc.SaltKey = "salt";
		rpc.LoggedInAt = "2020";
		// 5 should show up as last_activity in the request plaintext, and the reply's 12 should
		// then replace it.
		rpc.LastActivity = 5;
		RuleHarness.Set(typeof(Player), "m_offline", false);
		return rpc;
	}

	// The user call: its request is sealed for the server; the reply replaces Player's units, sorted for the binary searches, missing cloths made empty.
	[Fact]
	public void UserReplyReplacesThePlayersUnits()
	{
		using Responder server = new Responder(Sealed("{\"res\":0,\"last_activity\":12,\"user\":{\"id\":1,\"level\":3},\"equipments\":{\"weapons\":[],\"cloths\":[]},\"items\":[],"
			+ "\"active_levels\":{},\"units\":[{\"id\":9,\"mst_id\":101,\"level\":2},{\"id\":4,\"mst_id\":102,\"cloths\":[7]}]}"));
		JsonRpc rpc = LogIn(server);
		JsonRpc.UserRes got = null;
		JsonRpcPacket packet = Player.GetUserInfo(res => got = res, e => Assert.Fail(e));
		Assert.True(RuleHarness.Pump(() => packet.isDone));
		using (Aes aes = Aes.Create())
		{
			// The body has a two-character prefix before the URL-encoded base64 ciphertext;
			// Substring(2) removes that prefix.
			byte[] p = Convert.FromBase64String(WebUtility.UrlDecode(server.body.Substring(2)));
			aes.Key = Key("aid", "salt", "2020");
			// The client sends its IV in the session_id header, so the request decrypts with the
			// same key as the reply and CBC's default PKCS7 padding.
			byte[] plain = aes.DecryptCbc(p, Encoding.UTF8.GetBytes(server.session));
			Assert.Equal("{\"_\":0,\"last_activity\":5}", Encoding.UTF8.GetString(plain));
		}
		Assert.NotNull(got);
		// The reply lists unit 9 before unit 4, so the expected 4, 9 shows the stored array is
		// re-sorted by id.
		Assert.Equal(new long[] { 4, 9 }, Array.ConvertAll(Player.units, u => u.id));
		// Unit 9's reply has no cloths field, so an empty array is expected rather than null.
		Assert.Empty(Player.SearchUnit(9).cloths);
		Assert.Equal(3, Player.user.level);
		Assert.Equal(12, rpc.LastActivity);
	}
}
