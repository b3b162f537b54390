// Stand-in for the Unity engine: WWW and WWWForm, real HTTP through HttpClient (hosts mapped by EngineHost.MapHost).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseCookies = false });
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		readonly Task m_Task;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		AssetBundle m_Bundle;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			m_Task = Fetch(EngineHost.MapUrl(url), postData, headers ?? new Dictionary<string, string>());
		}

		/// <summary>
		/// The version and crc are ignored, so nothing is cached and no checksum is checked: every
		/// call downloads again, unlike Unity, which reuses a cached bundle of the same version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }

		async Task Fetch(string target, byte[] postData, Dictionary<string, string> headers)
		{
			await Task.Yield();
			try
			{
				if (target.StartsWith("file://"))
				{
					m_Bytes = await File.ReadAllBytesAsync(new Uri(target).LocalPath, m_Cancel.Token);
					return;
				}
				using var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
				if (postData != null)
				{
					req.Content = new ByteArrayContent(postData);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				foreach (var h in headers)
				{
					if (req.Content != null && h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
					{
						req.Content.Headers.Remove("Content-Type");
						req.Content.Headers.TryAddWithoutValidation("Content-Type", h.Value);
					}
					else
						req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				using var res = await s_Client.SendAsync(req, m_Cancel.Token);
				var bytes = await res.Content.ReadAsByteArrayAsync(m_Cancel.Token);
				var hs = new Dictionary<string, string>();
				foreach (var h in res.Headers.Concat(res.Content.Headers))
					hs[h.Key.ToUpperInvariant()] = h.Value.Last();
				int code = (int)res.StatusCode;
				hs["STATUS"] = "HTTP/1.1 " + code + " " + res.ReasonPhrase;
				m_Headers = hs;
				m_Bytes = bytes;
				if (code < 200 || code > 299)
					m_Error = code + " " + res.ReasonPhrase;
			}
			catch (Exception ex)
			{
				m_Error = ex.Message;
			}
		}

		public string url { get; private set; }
		public bool isDone { get { return m_Task.IsCompleted; } }
		/// <summary>
		/// Progress jumps from 0 to 1 when the task completes, unlike Unity, which reports the
		/// share downloaded so far.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? m_Error : null; } }
		public byte[] bytes { get { return isDone ? m_Bytes : new byte[0]; } }
		public int size { get { return bytes.Length; } }
		public string text
		{
			get
			{
				var b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		public Dictionary<string, string> responseHeaders { get { return isDone ? m_Headers : new Dictionary<string, string>(); } }
		/// <summary>
		/// The fetched bytes are never decoded here: each read gives a new blank 2x2 texture,
		/// unlike Unity, which gives the downloaded image.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(2, 2); } }
		public AssetBundle assetBundle { get { return m_Bundle ??= isDone ? AssetBundle.FromBytes(m_Bytes) : null; } }

		public void Dispose() { m_Cancel.Cancel(); }
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); } }
	}

	public static class Caching
	{
		public static bool ready { get { return true; } }
		public static bool enabled { get; set; } = true;
		/// <summary>
		/// Nothing is cleared in this stub, unlike Unity, which removes the cached asset bundles.
		/// </summary>
		public static bool CleanCache() { return true; }
	}
}
