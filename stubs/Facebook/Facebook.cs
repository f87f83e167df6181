// Stand-in for the Facebook SDK for Unity (Facebook.Unity, Facebook.MiniJSON). Facebook sign-in
// cannot be had here: nobody is logged in, a log-in attempt answers cancelled, Graph API and share
// calls answer an error result, events are dropped. Callbacks are made at once.
// Json.Deserialize really parses, by way of System.Text.Json.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IShareResult : IResult { }

	/// <summary>
	/// Unlike the SDK's result objects, which also expose Cancelled and a parsed ResultDictionary,
	/// this holds only Error and RawResult, so a cancelled log-in shows only in the raw JSON that
	/// Cancel writes.
	/// </summary>
	internal class Result : ILoginResult, IGraphResult, IShareResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get { return null; } }
		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
	}

	public class FacebookSettings
	{
		// No Facebook app is configured for this build: empty means Facebook is off.
		public static string AppId { get; set; } = string.Empty;
	}

	public static class FB
	{
		const string NotLoggedIn = "Not logged in to Facebook";

		public static bool IsLoggedIn { get { return false; } }
		public static string AppId { get { return FacebookSettings.AppId; } }

		public static void Init(InitDelegate onInitComplete) { if (onInitComplete != null) onInitComplete(); }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) { Cancel(callback); }
		public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback) { Cancel(callback); }
		public static void LogOut() { }

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData = null) { Fail(callback); }

		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "",
			Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null) { Fail(callback); }
		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null,
			FacebookDelegate<IShareResult> callback = null) { Fail(callback); }

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) { }
		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null) { }

		static void Cancel(FacebookDelegate<ILoginResult> callback)
		{
			if (callback != null) callback(new Result { RawResult = "{\"cancelled\":true}" });
		}
		static void Fail<T>(FacebookDelegate<T> callback) where T : IResult
		{
			if (callback != null) callback((T)(IResult)new Result { Error = NotLoggedIn, RawResult = string.Empty });
		}

		public static class Android
		{
			/// <summary>
			/// Always empty in this stub; the SDK's FB.Android.KeyHash gives the app's signing key
			/// hash.
			/// </summary>
			public static string KeyHash { get { return string.Empty; } }
		}
	}
}

namespace Facebook.MiniJSON
{
	public static class Json
	{
		// Objects become Dictionary<string, object>, arrays List<object>, whole numbers long,
		// other numbers double; null or unreadable text gives null.
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
					return Convert(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var d = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
					return d;
				case JsonValueKind.Array:
					var l = new List<object>();
					foreach (JsonElement i in e.EnumerateArray()) l.Add(Convert(i));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: long n; return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
