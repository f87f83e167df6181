// Stand-in for the Unity engine: WWW (a real HTTP GET through System.Net.Http on a worker thread; file:// read
// from disk; asset bundles are not read), WWWForm (plain), Ping (plain: completes at once without a time).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient sClient = new HttpClient();
		volatile bool mDone;
		byte[] mBytes = new byte[0];

		public WWW(string url)
		{
			this.url = url;
			Task.Run(() => Fetch(url));
		}

		void Fetch(string u)
		{
			try
			{
				if (u.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) mBytes = File.ReadAllBytes(new Uri(u).LocalPath);
				else mBytes = sClient.GetByteArrayAsync(u).GetAwaiter().GetResult();
			}
			catch (Exception e) { Debug.LogWarning("WWW " + u + ": " + (e.InnerException ?? e).Message); }
			finally { mDone = true; }
		}

		public string url { get; private set; }
		public bool isDone { get { return mDone; } }
		public float progress { get { return mDone ? 1f : 0f; } }
		public int bytesDownloaded { get { return mDone ? mBytes.Length : 0; } }
		public AssetBundle assetBundle { get { return null; } }
		public void Dispose() { }

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public static string EscapeURL(string s)
		{
			if (s == null) return null;
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}

	/// <summary>Plain: a form is only handed to the Facebook stand-in, which sends nothing, so the fields are not kept.</summary>
	public class WWWForm
	{
		public void AddField(string fieldName, string value) { }
		public void AddBinaryData(string fieldName, byte[] contents) { }
	}

	/// <summary>Plain: no network probe is sent; the ping is done at once and reports no time (-1), like an unanswered one.</summary>
	public sealed class Ping
	{
		public Ping(string address) { }
		public bool isDone { get { return true; } }
		public int time { get { return -1; } }
	}
}
