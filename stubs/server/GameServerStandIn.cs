// Stand-in for the game's server (the real one is not rebuilt): plain HTTP on 127.0.0.1 that answers
// what the client sends (ServerManager, NetworkManager, GameSessionManager, CustomizerManager,
// ContentDeltaManager, QualitySettingsManager, StoreManager and the ManagerGameFlowActionGameAction*
// classes), each reply computed from the request, with each player's state kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;
using System.Xml;

namespace GameServer
{
	public class GameServerStandIn
	{
		// The game's own server secret (GameLoop.cs, m_strServerApplicationSecretKey): AES key and IV
		// (MD5 of it, AESEncryptionVault) and the "sig" of /game requests (ServerManager.CreateSignature).
		public const string DEFAULT_SECRET = "YOUR_SERVER_SECRET_KEY";

		public int Port { get; private set; }
		// Sent to the client as config.chat (ManagerChat.login).
		public string ChatHost = "127.0.0.1";
		public int ChatPort = 5222;
		public string ChatDomain = "localhost";
		public Action<string> Log = Console.WriteLine;

		private class Account
		{
			public string Uid, PlatformId, AuthToken, Token = string.Empty, Language = string.Empty, Country = string.Empty;
			public int Sid, NextId = 1;
			public long Since, Last, Played;
			public bool New = true;
			public JsonObject Universe, Tracking = new JsonObject();
		}

		private class BadRequest : Exception { public BadRequest(string m) : base(m) { } }

		private readonly string mSecret, mContentDir;
		private readonly byte[] mAesKey;
		private readonly object mLock = new object();
		private readonly Dictionary<string, Account> mByPlatformId = new Dictionary<string, Account>();
		private readonly Dictionary<string, Account> mByUid = new Dictionary<string, Account>();
		private readonly Dictionary<string, string> mMergePasses = new Dictionary<string, string>();
		private readonly Dictionary<string, JsonObject> mQualityByModel = new Dictionary<string, JsonObject>();
		private int mNextUid = 1000, mNextSid;
		private HttpListener mListener;
		private Thread mThread;

		/// <summary>
		/// contentDir is the game's Resources/Content folder, read for a new player's start (first
		/// creatures, first difficulty level); null looks for it beside the program,
		/// then upwards from the working folder.
		/// </summary>
		public GameServerStandIn(string contentDir = null, string secret = DEFAULT_SECRET)
		{
			mSecret = secret;
			mAesKey = MD5.HashData(Encoding.UTF8.GetBytes(secret));
			mContentDir = contentDir ?? FindContentDir();
		}

		#region Listener
		/// <summary>Port 0 picks a free port; Port tells which.</summary>
		public void Start(int port)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			mListener = new HttpListener();
			mListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			mListener.Start();
			mThread = new Thread(Loop) { IsBackground = true, Name = "GameServerStandIn" };
			mThread.Start();
			Log("Game server stand-in listening on http://127.0.0.1:" + port + "/ (content: " + (mContentDir ?? "none") + ")");
		}

		public void Stop()
		{
			if (mListener == null) return;
			mListener.Close();
			mThread.Join(2000);
			mListener = null;
		}

		private void Loop()
		{
			while (true)
			{
				HttpListenerContext ctx;
				try { ctx = mListener.GetContext(); }
				catch (Exception) { return; }
				try { Handle(ctx); }
				catch (Exception e) { Log("stand-in: reply failed: " + e.Message); }
			}
		}

		private void Handle(HttpListenerContext ctx)
		{
			HttpListenerRequest req = ctx.Request;
			MemoryStream ms = new MemoryStream();
			req.InputStream.CopyTo(ms);
			byte[] raw = ms.ToArray();
			int status;
			string body;
			bool aes = false;
			try
			{
				if (req.Headers["Content-Encoding"] == "gzip" && raw.Length > 0)
				{
					// Only the reports are sent zipped, and their content is only logged: a body that
					// does not unzip is kept as it came.
					try
					{
						MemoryStream unzipped = new MemoryStream();
						new GZipStream(new MemoryStream(raw), CompressionMode.Decompress).CopyTo(unzipped);
						raw = unzipped.ToArray();
					}
					catch (InvalidDataException) { }
				}
				lock (mLock)
				{
					status = Route(NormalisePath(req.Url.AbsolutePath), HttpUtility.ParseQueryString(req.Url.Query), Encoding.UTF8.GetString(raw), req.Headers, out body, out aes);
				}
			}
			catch (BadRequest e) { status = 400; body = Error(400, e.Message); }
			catch (Exception e) { status = 500; body = Error(500, e.Message); }
			Log(req.HttpMethod + " " + req.RawUrl + " -> " + status);
			// The client reads error replies unencrypted (NetworkManager, NETWORK_ERROR_RESPONSE entry point).
			aes = aes && status < 400;
			byte[] bytes = Encoding.UTF8.GetBytes(aes && body.Length > 0 ? Encrypt(body) : body);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = aes ? "text/plain" : "application/json";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		// An empty domain makes the client ask for "//game"; repeated and trailing slashes are dropped.
		public static string NormalisePath(string path)
		{
			string p = "/" + string.Join("/", path.Split('/', StringSplitOptions.RemoveEmptyEntries));
			return p;
		}
		#endregion

		#region Routes
		private int Route(string path, NameValueCollection q, string body, NameValueCollection headers, out string reply, out bool aes)
		{
			aes = false;
			reply = "{}";
			switch (path)
			{
				case "/api/aquality/settings":
					reply = QualityFor(headers["X-Model"]).ToJsonString();
					return 200;
				case "/api/quality/upload":
				{
					// The client writes these pairs as "key" = "value" (QualitySettingsManager.GetCurrentQualitySettingsAsJSON).
					JsonObject quality = new JsonObject();
					foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(body, "\"(\\w+)\"\\s*[:=]\\s*\"([^\"]*)\""))
						quality[m.Groups[1].Value] = m.Groups[2].Value;
					if (quality.Count == 0) throw new BadRequest("no quality settings in the body");
					mQualityByModel[headers["X-Model"] ?? string.Empty] = quality;
					return 200;
				}
				case "/api/auth/a":
					aes = true;
					reply = Guid.NewGuid().ToString("N");
					return 200;
				case "/api/auth/b":
				{
					aes = true;
					JsonObject o = ParseObject(Decrypt(body));
					string platformUserId = Str(o["platformUserId"]);
					if (string.IsNullOrEmpty(platformUserId)) throw new BadRequest("platformUserId missing");
					reply = AuthReply(platformUserId);
					return 200;
				}
				case "/fakeAuth":
					if (string.IsNullOrEmpty(q["platformUserId"])) throw new BadRequest("platformUserId missing");
					reply = AuthReply(q["platformUserId"]);
					return 200;
				case "/game":
					reply = Game(q, body);
					return 200;
				case "/assetsLUT":
					// Same release and deltas as the LUT shipped in Resources/AssetsLUT: no content to download.
					reply = "{\"urlBase\":\"\",\"deltas\":\"0\",\"revision\":\"0\",\"release\":\"1\",\"assets\":{}}";
					return 200;
				case "/api/loading/step":
					aes = true;
					Log("  loading step: " + Decrypt(body));
					reply = string.Empty;
					return 200;
				case "/api/googlePayment/apply":
					// No purchase is ever verified: 402 makes the client discard it (StoreManager).
					reply = Error(402, "purchase not verified");
					return 402;
				case "/api/report/send":
				case "/api/memprint/send":
					Log("  report: " + body.Length + " characters");
					return 200;
				case "/api/device/register":
					return 200;
				case "/api/merge/c":
				{
					// Links the target platform identity to this account; 409 when another account has it.
					aes = true;
					Account a = Session(q["uid"], q["token"]), other;
					JsonObject o = ParseObject(Decrypt(body));
					string key = Str(o["targetPlatform"]) + ":" + Str(o["targetPlatformId"]);
					if (mByPlatformId.TryGetValue(key, out other) && other != a)
					{
						reply = Error(409, "identity linked to another account");
						return 409;
					}
					mByPlatformId[key] = a;
					return 200;
				}
				case "/api/merge/d":
				{
					aes = true;
					Account a = Session(q["uid"], q["token"]);
					string pass = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
					mMergePasses[pass] = a.Uid;
					reply = new JsonObject { ["pass"] = pass }.ToJsonString();
					return 201;
				}
				case "/api/merge/e":
				{
					string owner;
					if (q["migrationPass"] == null || !mMergePasses.TryGetValue(q["migrationPass"], out owner))
					{
						reply = Error(401, "unknown pass");
						return 401;
					}
					aes = true;
					mMergePasses.Remove(q["migrationPass"]);
					reply = new JsonObject { ["loginWith"] = new JsonObject { ["game"] = mByUid[owner].PlatformId } }.ToJsonString();
					return 205;
				}
			}
			reply = Error(404, "unknown endpoint " + path);
			return 404;
		}

		private JsonObject QualityFor(string model)
		{
			JsonObject stored;
			if (model != null && mQualityByModel.TryGetValue(model, out stored)) return (JsonObject)stored.DeepClone();
			return new JsonObject { ["qualitySettings"] = "low", ["antiAliasing"] = "false", ["screenFX"] = "false", ["powerSaving"] = "false" };
		}

		private string AuthReply(string platformUserId)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			Account a;
			if (mByPlatformId.TryGetValue(platformUserId, out a))
			{
				a.New = false;
			}
			else
			{
				a = new Account { Uid = (++mNextUid).ToString(), PlatformId = platformUserId, Since = now, Last = now };
				a.Universe = NewPlayer(a);
				mByPlatformId[platformUserId] = a;
				mByUid[a.Uid] = a;
			}
			a.AuthToken = NewToken();
			JsonObject r = new JsonObject
			{
				["uid"] = a.Uid, ["token"] = a.AuthToken, ["serverTime"] = now / 1000.0, ["new"] = a.New,
				["timePlayed"] = a.Played, ["lastPlayed"] = a.Last, ["playerSince"] = a.Since,
				["config"] = new JsonObject
				{
					["gameplayActionsEncrypted"] = false,
					["chat"] = new JsonObject { ["url"] = ChatHost, ["port"] = ChatPort, ["domain"] = ChatDomain }
				}
			};
			a.Last = now;
			return r.ToJsonString();
		}

		private Account Session(string uid, string token)
		{
			Account a;
			if (uid == null || !mByUid.TryGetValue(uid, out a)) throw new BadRequest("unknown uid");
			if (token != a.Token) throw new BadRequest("wrong token");
			return a;
		}

		private string Game(NameValueCollection q, string body)
		{
			string cmd = q["cmd"], uid = q["uid"];
			Account a;
			if (uid == null || !mByUid.TryGetValue(uid, out a)) throw new BadRequest("unknown uid");
			// Login is signed with the auth token, later commands with the session token.
			if (q["sig"] != Signature(uid, cmd, cmd == "login" ? a.AuthToken : a.Token)) throw new BadRequest("wrong signature");
			// Play time: the gaps between a player's requests, when under a minute.
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			if (now - a.Last < 60000) a.Played += now - a.Last;
			a.Last = now;
			if (cmd == "login")
			{
				a.Sid = ++mNextSid;
				a.Token = NewToken();
				return new JsonObject { ["data"] = new JsonObject { ["sid"] = a.Sid, ["res"] = new JsonObject { ["token"] = a.Token } } }.ToJsonString();
			}
			JsonObject req = ParseObject(body);
			JsonNode res;
			switch (cmd)
			{
				case "customizer":
					res = new JsonObject { ["experiments"] = new JsonArray(), ["customizations"] = new JsonArray() };
					break;
				case "actionList":
				case "chat":
				case "sync":
				{
					JsonArray list = new JsonArray();
					foreach (JsonNode action in req["args"] as JsonArray ?? new JsonArray())
					{
						string name = Str(action?["action"]);
						JsonObject one = new JsonObject();
						if (action?["aid"] != null) one["aid"] = action["aid"].DeepClone();
						one["action"] = name;
						one["ares"] = cmd == "chat" ? new JsonObject { ["room"] = "main_" + Str(action["args"]?["language"]) } : Action(a, name, action?["args"] as JsonObject ?? new JsonObject());
						list.Add(one);
					}
					res = list;
					break;
				}
				default:
					throw new BadRequest("unknown cmd " + cmd);
			}
			return new JsonObject { ["data"] = new JsonObject { ["sid"] = a.Sid, ["res"] = res } }.ToJsonString();
		}
		#endregion

		#region Game actions
		/// <summary>
		/// The reply ("ares") to one game action. Fields the client checks are only sent where they
		/// follow from the request or from this player's recorded state; currencies are never sent,
		/// because the client changes them without telling the server (city buildings, quests).
		/// </summary>
		private JsonObject Action(Account a, string name, JsonObject args)
		{
			JsonObject u = a.Universe, profile = (JsonObject)u["profile"], pve = (JsonObject)u["pve"], avatar = (JsonObject)u["avatar"];
			JsonArray creatures = (JsonArray)u["creatures"], runes = (JsonArray)u["runes"];
			switch (name)
			{
				case "universe":
					return (JsonObject)u.DeepClone();
				case "transaction":
					return new JsonObject { ["txs"] = new JsonArray() };
				case "values/get/tracking":
					return (JsonObject)a.Tracking.DeepClone();
				case "values/set/tracking":
					a.Tracking[Str(args["key"])] = args["value"]?.DeepClone();
					break;
				case "profile/name":
					u["name"] = Str(args["name"]);
					break;
				case "profile/language":
					a.Language = Str(args["language"]);
					break;
				case "profile/location":
					a.Country = Str(args["country"]);
					break;
				case "profile/avatar":
					foreach (KeyValuePair<string, JsonNode> kv in args["avatar"] as JsonObject ?? new JsonObject()) avatar[kv.Key] = kv.Value?.DeepClone();
					break;
				case "avatar/sethouse":
					avatar["magicHouse"] = Str(args["magicHouse"]);
					break;
				case "avatar/levelup":
					profile["level"] = Int(args["level"]);
					profile["xp"] = Dbl(args["xp"]);
					break;
				case "tutorial/module/completed":
					AddOnce((JsonArray)u["tutorial"], Str(args["module"]));
					break;
				case "dungeon/start":
					pve["lastDungeonDifficultyLevel"] = Str(args["dungeonDifficultyLevel"]);
					break;
				case "dungeon/end":
				case "dungeon/instant":
				case "dungeon/special/end":
				{
					// The client checks the number of new creatures (distinct creature rewards, plus the
					// captured ones except for an instant win) and of new runes.
					bool special = name == "dungeon/special/end";
					if (Bool(args["success"]))
						AddOnce((JsonArray)pve[special ? "specialDungeonsLevels" : "dungeonsDifficultyLevels"], Str(args[special ? "dungeonLevel" : "dungeonDifficultyLevel"]));
					JsonArray newCreatures = new JsonArray(), newRunes = new JsonArray();
					HashSet<string> seenCreatures = new HashSet<string>(), seenRunes = new HashSet<string>();
					foreach (JsonNode r in args["rewards"] as JsonArray ?? new JsonArray())
					{
						string type = Str(r?["type"]), id = Str(r?["id"]);
						if (type == "creature" && seenCreatures.Add(id)) newCreatures.Add(NewEntity(a, creatures, Str(r["sku"]), id));
						else if (type == "rune" && seenRunes.Add(id)) newRunes.Add(NewEntity(a, runes, Str(r["sku"]), id));
					}
					if (name != "dungeon/instant")
						foreach (JsonNode sku in args["creatures"] as JsonArray ?? new JsonArray()) newCreatures.Add(NewEntity(a, creatures, Str(sku), null));
					return new JsonObject { ["creatures"] = newCreatures, ["runes"] = newRunes };
				}
				case "gatcha/chest":
				{
					JsonArray newRunes = new JsonArray();
					foreach (JsonNode r in args["rewards"] as JsonArray ?? new JsonArray())
						if (Str(r?["type"]) == "rune") newRunes.Add(NewEntity(a, runes, Str(r["sku"]), Str(r["id"])));
					return new JsonObject { ["runes"] = newRunes };
				}
				case "gatcha/stone":
					return new JsonObject { ["creatures"] = new JsonArray(NewEntity(a, creatures, Str(args["creatureSKU"]), Str(args["creatureId"]))) };
				case "creature/favourite":
				{
					JsonObject c = Find(creatures, Str(args["id"]));
					bool favourite = !(c != null && Bool(c["favourite"]));
					if (c != null) c["favourite"] = favourite;
					return new JsonObject { ["favourite"] = favourite };
				}
				case "creature/evolve":
				{
					JsonObject c = Find(creatures, Str(args["oldCreature"]));
					if (c != null) c["sku"] = Str(args["newCreature"]);
					break;
				}
				case "creature/rankup":
				case "creature/skillup":
				{
					foreach (JsonNode id in args["otherCreatures"] as JsonArray ?? new JsonArray()) Remove(creatures, Str(id));
					JsonObject c = Find(creatures, Str(args[name == "creature/rankup" ? "rankedCreature" : "skilledUpCreature"]));
					if (c != null && name == "creature/rankup") c["rank"] = (c["rank"] == null ? 1 : Int(c["rank"])) + 1;
					break;
				}
				case "creature/rune/couple":
				{
					JsonObject r = Find(runes, Str(args["runeId"]));
					if (r != null) r["creature"] = Str(args["creatureId"]);
					break;
				}
				case "creature/rune/decouple":
					Find(runes, Str(args["runeId"]))?.Remove("creature");
					break;
				case "creature/rune/destroy":
				case "rune/sell":
					Remove(runes, Str(args[name == "rune/sell" ? "id" : "runeId"]));
					break;
				case "inbox/getall":
					return new JsonObject { ["inbox"] = new JsonArray() };
				case "pvp/defenders":
					((JsonObject)u["pvpData"])["defenders"] = args["defenders"]?.DeepClone() ?? new JsonArray();
					break;
				case "pvp/info":
				{
					Account other;
					if (!mByUid.TryGetValue(Str(args["userId"]), out other)) break;
					JsonObject o = (JsonObject)other.Universe.DeepClone(), enemy = new JsonObject { ["userId"] = other.Uid };
					foreach (string key in new[] { "name", "creatures", "runes", "avatar", "profile", "pvpData" }) enemy[key] = o[key]?.DeepClone();
					return enemy;
				}
			}
			return new JsonObject();
		}

		// Records a creature or rune under the client's id (or a new one) and returns {id, sku}.
		private JsonObject NewEntity(Account a, JsonArray into, string sku, string id)
		{
			int n;
			if (string.IsNullOrEmpty(id) || !int.TryParse(id, out n) || n < 0) n = a.NextId;
			a.NextId = Math.Max(a.NextId, n + 1);
			JsonObject e = new JsonObject { ["id"] = n.ToString(), ["sku"] = sku };
			if (into == a.Universe["creatures"]) { e["level"] = 1; e["xp"] = 0; }
			Remove(into, n.ToString());
			into.Add(e);
			return new JsonObject { ["id"] = n.ToString(), ["sku"] = sku };
		}

		private static JsonObject Find(JsonArray list, string id)
		{
			return list.OfType<JsonObject>().FirstOrDefault(e => Str(e["id"]) == id);
		}

		private static void Remove(JsonArray list, string id)
		{
			JsonObject e = Find(list, id);
			if (e != null) list.Remove(e);
		}

		private static void AddOnce(JsonArray list, string value)
		{
			if (!string.IsNullOrEmpty(value) && !list.Any(v => Str(v) == value)) list.Add(value);
		}
		#endregion

		#region New player
		/// <summary>
		/// A new player's universe: the stand-in's starting currencies, the first two rank-1 creatures of
		/// the creature definitions, the first difficulty level unlocked.
		/// </summary>
		private JsonObject NewPlayer(Account a)
		{
			JsonObject currencies = new JsonObject { ["sc"] = 1000, ["hc"] = 50, ["energy"] = 30, ["pvpEnergy"] = 5, ["instantTicket"] = 3 };
			JsonArray creatures = new JsonArray();
			foreach (Dictionary<string, string> c in Definitions("creaturesDefinitions").Where(c => !c.ContainsKey("rank") || c["rank"] == "1").Take(2))
				creatures.Add(new JsonObject { ["id"] = (a.NextId++).ToString(), ["sku"] = c["sku"], ["level"] = 1, ["xp"] = 0 });
			JsonArray unlocked = new JsonArray();
			Dictionary<string, string> first = Definitions("difficultyLevelsDefinitions").FirstOrDefault();
			if (first != null) unlocked.Add(first["sku"]);
			return new JsonObject
			{
				["creatures"] = creatures,
				["runes"] = new JsonArray(),
				["seed"] = RandomNumberGenerator.GetInt32(1, int.MaxValue).ToString(),
				["tutorial"] = new JsonArray(),
				["pve"] = new JsonObject { ["dungeonsDifficultyLevels"] = unlocked, ["specialDungeonsLevels"] = new JsonArray() },
				["profile"] = new JsonObject { ["currencies"] = currencies, ["xp"] = 0, ["level"] = 1 },
				["avatar"] = new JsonObject(),
				["name"] = "Player" + a.Uid,
				["pvpData"] = new JsonObject { ["defenders"] = new JsonArray() }
			};
		}

		// The attributes of each <Definition> of Resources/Content/<file>.xml, in file order.
		private List<Dictionary<string, string>> Definitions(string file)
		{
			List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
			string path = mContentDir == null ? null : Path.Combine(mContentDir, file + ".xml");
			if (path == null || !File.Exists(path)) return list;
			XmlDocument doc = new XmlDocument { XmlResolver = null };
			doc.Load(path);
			foreach (XmlNode n in doc.SelectNodes("//Definitions/Definition"))
				list.Add(n.Attributes.Cast<XmlAttribute>().ToDictionary(x => x.Name, x => x.Value));
			return list;
		}

		private static string FindContentDir()
		{
			string here = Path.Combine(AppContext.BaseDirectory, "Resources", "Content");
			if (Directory.Exists(here)) return here;
			for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "Resources", "Content"))) return Path.Combine(d.FullName, "Resources", "Content");
			return null;
		}
		#endregion

		#region Encoding
		// AES-128-CBC with key = IV = MD5(secret), PKCS7, Base64, as AESEncryptionVault does.
		public string Encrypt(string text)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = mAesKey;
				byte[] data = Encoding.UTF8.GetBytes(text);
				return Convert.ToBase64String(aes.EncryptCbc(data, mAesKey, PaddingMode.PKCS7));
			}
		}

		public string Decrypt(string base64)
		{
			if (string.IsNullOrEmpty(base64)) return string.Empty;
			try
			{
				using (Aes aes = Aes.Create())
				{
					aes.Key = mAesKey;
					return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(base64), mAesKey, PaddingMode.PKCS7));
				}
			}
			catch (Exception e) when (e is FormatException || e is CryptographicException) { throw new BadRequest("body is not AES encoded"); }
		}

		// md5hex of the sorted "uid=..&cmd=.." pairs, then the token, then the secret (ServerManager.CreateSignature).
		public string Signature(string uid, string cmd, string token)
		{
			List<string> pairs = new List<string> { "uid=" + uid, "cmd=" + cmd };
			pairs.Sort(StringComparer.Ordinal);
			return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(string.Join("&", pairs) + token + mSecret)));
		}

		private static string NewToken()
		{
			return Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));
		}

		private static string Error(int code, string message)
		{
			return new JsonObject { ["error"] = new JsonObject { ["response_code"] = code, ["message"] = message } }.ToJsonString();
		}

		private static JsonObject ParseObject(string body)
		{
			try
			{
				return JsonNode.Parse(body) as JsonObject ?? throw new BadRequest("body is not a JSON object");
			}
			catch (System.Text.Json.JsonException) { throw new BadRequest("body is not JSON"); }
		}

		// The client's JSON may carry numbers and booleans as strings, so values are read either way.
		private static string Str(JsonNode n)
		{
			if (n == null) return string.Empty;
			JsonValue v = n as JsonValue;
			if (v != null && v.TryGetValue(out string s)) return s;
			return n.ToJsonString();
		}

		private static bool Bool(JsonNode n)
		{
			string s = Str(n);
			return s.Equals("true", StringComparison.OrdinalIgnoreCase) || s == "1";
		}

		private static int Int(JsonNode n)
		{
			double d;
			return double.TryParse(Str(n), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? (int)d : 0;
		}

		private static double Dbl(JsonNode n)
		{
			double d;
			return double.TryParse(Str(n), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : 0;
		}
		#endregion
	}
}
