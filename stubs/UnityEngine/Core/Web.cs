// Stand-in for the Unity engine: WWW (a real HTTP GET/POST through System.Net.Http on a worker thread; file:// read
// from disk; asset bundles are not read), WWWForm, Ping (plain: completes at once without a time).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient sClient = new HttpClient();
		readonly object mLock = new object();
		volatile bool mDone;
		byte[] mBytes = new byte[0];
		string mError;
		Dictionary<string, string> mResponseHeaders = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Fetch(url, postData, headers));
		}

		void Fetch(string u, byte[] post, Dictionary<string, string> headers)
		{
			try
			{
				if (u.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					mBytes = File.ReadAllBytes(new Uri(u).LocalPath);
					return;
				}
				using (HttpRequestMessage req = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, u))
				{
					string contentType = null;
					if (post != null) req.Content = new ByteArrayContent(post);
					if (headers != null)
						foreach (KeyValuePair<string, string> h in headers)
						{
							if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
							else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					if (req.Content != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
					using (HttpResponseMessage resp = sClient.SendAsync(req).GetAwaiter().GetResult())
					{
						mBytes = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
						lock (mLock)
						{
							foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers) mResponseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
							mResponseHeaders["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
						}
						if (!resp.IsSuccessStatusCode) mError = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
			}
			catch (Exception e) { mError = e.InnerException != null ? e.InnerException.Message : e.Message; }
			finally { mDone = true; }
		}

		public string url { get; private set; }
		public bool isDone { get { return mDone; } }
		public float progress { get { return mDone ? 1f : 0f; } }
		public float uploadProgress { get { return mDone ? 1f : 0f; } }
		public int bytesDownloaded { get { return mDone ? mBytes.Length : 0; } }
		public string error { get { return mDone ? mError : null; } }
		public byte[] bytes { get { return mDone ? mBytes : new byte[0]; } }
		public string text { get { return mDone ? Encoding.UTF8.GetString(mBytes) : ""; } }
		public Dictionary<string, string> responseHeaders { get { lock (mLock) return new Dictionary<string, string>(mResponseHeaders); } }
		public AssetBundle assetBundle { get { return null; } }
		public void Dispose() { }

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }
		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			StringBuilder sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
		public static string UnEscapeURL(string s) { return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' ')); }
	}

	public class WWWForm
	{
		readonly List<string> mNames = new List<string>(), mFiles = new List<string>(), mTypes = new List<string>();
		readonly List<byte[]> mData = new List<byte[]>();
		bool mMultipart;
		readonly string mBoundary = "----WWWForm" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
		public void AddField(string fieldName, string value, Encoding e) { Add(fieldName, e.GetBytes(value ?? ""), null, null); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			mMultipart = true;
			Add(fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream");
		}
		void Add(string n, byte[] d, string f, string t) { mNames.Add(n); mData.Add(d); mFiles.Add(f); mTypes.Add(t); }

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string> { { "Content-Type", mMultipart ? "multipart/form-data; boundary=\"" + mBoundary + "\"" : "application/x-www-form-urlencoded" } };
			}
		}
		public byte[] data
		{
			get
			{
				MemoryStream ms = new MemoryStream();
				Action<string> w = s => { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
				for (int i = 0; i < mNames.Count; i++)
				{
					if (mMultipart)
					{
						w("--" + mBoundary + "\r\nContent-Disposition: form-data; name=\"" + mNames[i] + "\"" + (mFiles[i] != null ? "; filename=\"" + mFiles[i] + "\"" : "") + "\r\n");
						w("Content-Type: " + (mTypes[i] ?? "text/plain; charset=utf-8") + "\r\n\r\n");
						ms.Write(mData[i], 0, mData[i].Length);
						w("\r\n");
					}
					else
					{
						if (i > 0) w("&");
						w(WWW.EscapeURL(mNames[i]) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(mData[i])));
					}
				}
				if (mMultipart) w("--" + mBoundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}

	/// <summary>Plain: no network probe is sent; the ping is done at once and reports no time (-1), like an unanswered one.</summary>
	public sealed class Ping
	{
		public Ping(string address) { ip = address; }
		public bool isDone { get { return true; } }
		public int time { get { return -1; } }
		public string ip { get; private set; }
		public void DestroyPing() { }
	}
}
