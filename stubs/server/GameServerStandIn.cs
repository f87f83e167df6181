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
		private const string SECRET = "YOUR_SERVER_SECRET_KEY";
		private static readonly byte[] mAesKey = MD5.HashData(Encoding.UTF8.GetBytes(SECRET));

		public int Port { get; private set; }
		public Action<string> Log = Console.WriteLine;

		private class Account
		{
			public string Uid, PlatformId, AuthToken, Token = string.Empty;
			public int Sid, NextId = 1;
			public long Since, Last, Played;
			public bool New = true;
			public JsonObject Universe, Tracking = new JsonObject();
			public JsonArray Inbox = new JsonArray();
			public int NextLetter = 1;
			// When each free offer (FreebiesManager: "gatchaItem", "gatchaCreature", "lottery") is free again, in ms.
			public Dictionary<string, long> FreeAt = new Dictionary<string, long>();
		}

		private class BadRequest : Exception { public BadRequest(string m) : base(m) { } }

		// The game's Resources/Content folder, read for a new player's start (first creatures, first difficulty
		// level) and the prices of the actions; looked for beside the program, then upwards from the working folder.
		private readonly string mContentDir = FindContentDir();
		private readonly Dictionary<string, Account> mByPlatformId = new Dictionary<string, Account>();
		private readonly Dictionary<string, Account> mByUid = new Dictionary<string, Account>();
		private readonly Dictionary<string, string> mMergePasses = new Dictionary<string, string>();
		private readonly Dictionary<string, JsonObject> mQualityByModel = new Dictionary<string, JsonObject>();
		private int mNextUid = 1000, mNextSid;
		private HttpListener mListener;
		private Thread mThread;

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
					MemoryStream unzipped = new MemoryStream();
					try { new GZipStream(new MemoryStream(raw), CompressionMode.Decompress).CopyTo(unzipped); }
					catch (InvalidDataException) { throw new BadRequest("body is not gzip"); }
					raw = unzipped.ToArray();
				}
				// Requests are answered one at a time, on the listener's thread.
				status = Route(NormalisePath(req.Url.AbsolutePath), HttpUtility.ParseQueryString(req.Url.Query), Encoding.UTF8.GetString(raw), req.Headers, out body, out aes);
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
		private static string NormalisePath(string path)
		{
			return "/" + string.Join("/", path.Split('/', StringSplitOptions.RemoveEmptyEntries));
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
					// No device named, no settings for it: 204 (QualitySettingsManager then runs the performance test).
					if (string.IsNullOrEmpty(headers["X-Model"])) { reply = string.Empty; return 204; }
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
					// The LUT of the content this server holds (Resources/AssetsLUT, beside Content).
					reply = File.ReadAllText(Path.Combine(mContentDir, "..", "AssetsLUT", "assetsLUT.json"));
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
			if (mQualityByModel.TryGetValue(model, out stored)) return (JsonObject)stored.DeepClone();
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
					// Sent to ManagerChat.login; the chat plugin stand-in never connects.
					["chat"] = new JsonObject { ["url"] = "127.0.0.1", ["port"] = 5222, ["domain"] = "localhost" }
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
		/// follow from the request or from this player's recorded state. Currencies are sent only by the
		/// actions whose check reads them, from the prices and rewards this server follows (the content's
		/// and those the client reports); gains the client never reports (city buildings, quests) it cannot know.
		/// </summary>
		private JsonObject Action(Account a, string name, JsonObject args)
		{
			JsonObject u = a.Universe, profile = (JsonObject)u["profile"], pve = (JsonObject)u["pve"], avatar = (JsonObject)u["avatar"];
			JsonArray creatures = (JsonArray)u["creatures"], runes = (JsonArray)u["runes"];
			switch (name)
			{
				case "universe":
				{
					// Daily missions reset at the next local midnight, as the client counts it (TimeUtils).
					((JsonObject)u["dailyMissions"])["timeLeft"] = (long)(DateTime.Today.AddDays(1) - DateTime.Now).TotalMilliseconds;
					// The free offers' timers: milliseconds until each is free again (FreebiesManager.loadPersistence).
					JsonObject freebies = new JsonObject();
					foreach (KeyValuePair<string, long> f in a.FreeAt) freebies[f.Key] = Math.Max(0, f.Value - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
					profile["freebies"] = freebies;
					return (JsonObject)u.DeepClone();
				}
				case "daily/grant":
				case "achievement/grant":
					AddOnce((JsonArray)u[name == "daily/grant" ? "dailyMissions" : "achievements"]["completed"], Str(args["sku"]));
					// The collected mission's rewards are granted (ScreenMissionsItemCompleted.__reload, source dmi).
					Rewards(profile, Definition(name == "daily/grant" ? "dailyMissionsDefinitions" : "achievementsGameDefinitions", Str(args["sku"])).GetValueOrDefault("rewards", string.Empty), 1, t => true);
					break;
				case "daily/reload":
					u["dailyMissions"] = new JsonObject { ["progress"] = new JsonObject(), ["completed"] = new JsonArray() };
					break;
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
				case "profile/avatar":
					foreach (KeyValuePair<string, JsonNode> kv in args["avatar"] as JsonObject ?? new JsonObject()) avatar[kv.Key] = kv.Value?.DeepClone();
					break;
				case "avatar/sethouse":
					// A house that is not the free first pick was paid with the prices' hcChangeHouse (ScreenAvatarSkillEdit.__changeHouse).
					if (!Bool(args["initHouse"])) Credit(profile, "hc", null, -Num(Definition("avatarProgressionPricesDefinitions", null), "hcChangeHouse"));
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
					// The client checks the number of creatures (distinct creature rewards, plus the battle's
					// creatures except for an instant win) and of new runes.
					bool special = name == "dungeon/special/end";
					if (Bool(args["success"]))
						AddOnce((JsonArray)pve[special ? "specialDungeonsLevels" : "dungeonsDifficultyLevels"], Str(args[special ? "dungeonLevel" : "dungeonDifficultyLevel"]));
					JsonArray newCreatures = new JsonArray(), newRunes = new JsonArray(), team = args["creatures"] as JsonArray ?? new JsonArray();
					HashSet<string> seenCreatures = new HashSet<string>(), seenRunes = new HashSet<string>();
					int xp = 0;
					foreach (JsonNode r in args["rewards"] as JsonArray ?? new JsonArray())
					{
						string type = Str(r?["type"]), id = Str(r?["id"]);
						if (type == "creature" && seenCreatures.Add(id)) newCreatures.Add(NewEntity(a, creatures, Str(r["sku"]), id));
						else if (type == "rune" && seenRunes.Add(id)) newRunes.Add(NewEntity(a, runes, Str(r["sku"]), id));
						else if (type == "xpVictory" || type == "xpWave") xp += Int(r["quantity"]);
						else if (r != null) Credit(profile, type, Str(r["sku"] ?? r["size"]), Int(r["quantity"]));
					}
					if (name == "dungeon/instant")
					{
						// The tickets were spent (PopupTickets); a plain sc reward sends no record (TProcessedRewardSC),
						// so its part is the level's rewardsInstant sc times the tickets.
						Credit(profile, "instantTicket", null, -Int(args["tickets"]));
						Rewards(profile, Definition("difficultyLevelsDefinitions", Str(args["dungeonDifficultyLevel"])).GetValueOrDefault("rewardsInstant", string.Empty), Int(args["tickets"]), t => t == "sc");
						JsonObject instant = Currencies(profile, "sc", "instantTicket");
						instant["creatures"] = newCreatures;
						instant["runes"] = newRunes;
						return instant;
					}
					// The battle's creatures (the team's ids) come back as they are, each with its equal share of the
					// victory and wave XP the loot popup's bars give it (UIRewardsHelper.getXPReward); a sku not owned is captured.
					foreach (JsonNode c in team)
					{
						JsonObject mine = Find(creatures, Str(c));
						if (mine != null) AddXp(mine, xp / team.Count);
						newCreatures.Add(mine?.DeepClone() ?? NewEntity(a, creatures, Str(c), null));
					}
					return new JsonObject { ["creatures"] = newCreatures, ["runes"] = newRunes };
				}
				case "gatcha/chest":
				{
					JsonArray newRunes = new JsonArray();
					foreach (JsonNode r in args["rewards"] as JsonArray ?? new JsonArray())
						if (Str(r?["type"]) == "rune") newRunes.Add(NewEntity(a, runes, Str(r["sku"]), Str(r["id"])));
						else if (r != null) Credit(profile, Str(r["type"]), Str(r["sku"]), Int(r["quantity"]));
					// A chest that is not free was bought at its size's scPrice (ScreenGatchaCreatureHolder.__buy); a free
					// one is free again in 8 hours.
					string size = Definition("gatchaItemDefinitions", Str(args["gatchaSKU"])).GetValueOrDefault("chestType", string.Empty);
					JsonObject reply = Sc(profile, Bool(args["isFree"]) ? 0 : -Num(Definitions("gatchaChestPricesDefinitions").FirstOrDefault(d => d.GetValueOrDefault("size") == size) ?? new Dictionary<string, string>(), "scPrice"));
					reply["runes"] = newRunes;
					if (Bool(args["isFree"])) reply["freebies"] = Freebie(a, "gatchaItem", 8 * 3600000L);
					return reply;
				}
				case "gatcha/stone":
				{
					JsonObject reply = new JsonObject { ["creatures"] = new JsonArray(NewEntity(a, creatures, Str(args["creatureSKU"]), Str(args["creatureId"]))) };
					// A free stone is free again the next day.
					if (Bool(args["isFree"])) reply["freebies"] = Freebie(a, "gatchaCreature", (long)(DateTime.Today.AddDays(1) - DateTime.Now).TotalMilliseconds);
					return reply;
				}
				case "creature/favourite":
				{
					JsonObject c = Find(creatures, Str(args["id"]));
					bool favourite = !(c != null && Bool(c["favourite"]));
					if (c != null) c["favourite"] = favourite;
					return new JsonObject { ["favourite"] = favourite };
				}
				case "creature/evolve":
				{
					// The evolution pattern's sc was spent (ScreenGodAltar) and its items are consumed when there is a target.
					JsonObject c = Find(creatures, Str(args["oldCreature"]));
					Dictionary<string, string> pattern = Definition("evolveItemsPatternsDefinitions", c == null ? string.Empty : Definition("creaturesDefinitions", Str(c["sku"])).GetValueOrDefault("evolutionPattern", string.Empty));
					for (int i = 0; Str(args["newCreature"]) != string.Empty && pattern.ContainsKey("item" + i + "Sku"); i++) Count(profile, "evolveItems", pattern["item" + i + "Sku"], -Num(pattern, "item" + i + "Amount"));
					// The evolved creature keeps its rank (CreatureManager.swapCreature).
					if (c != null && c["rank"] == null) c["rank"] = Num(Definition("creaturesDefinitions", Str(c["sku"])), "rank");
					if (c != null) c["sku"] = Str(args["newCreature"]);
					JsonObject reply = Sc(profile, -Num(pattern, "sc"));
					reply["evolveItems"] = profile["evolveItems"].DeepClone();
					return reply;
				}
				case "creature/rankup":
				case "creature/skillup":
				{
					foreach (JsonNode id in args["otherCreatures"] as JsonArray ?? new JsonArray()) Remove(creatures, Str(id));
					JsonObject c = Find(creatures, Str(args[name == "creature/rankup" ? "rankedCreature" : "skilledUpCreature"]));
					// Rank up costs its rank's rankUpSC, skill up skillUpRankUpPrices' sc and books (PopupGodAltarUpgrade,
					// PlayerProfile); an unranked creature has its definition's rank.
					Dictionary<string, string> def = Definition("creaturesDefinitions", c == null ? string.Empty : Str(c["sku"]));
					int rank = c == null ? 0 : c["rank"] == null ? Math.Max(1, Num(def, "rank")) : Int(c["rank"]);
					Dictionary<string, string> price = name == "creature/rankup" ? Definition("rankUpConstantsDefinitions", "rank_" + rank) : Definition("skillUpRankUpPricesDefinitions", null);
					if (name == "creature/skillup") profile["books"] = Int(profile["books"]) - Num(price, "books");
					if (c != null && name == "creature/rankup")
					{
						// A new rank starts again at level 1 with no XP (CreatureData.rankUp).
						c["rank"] = rank + 1;
						c["level"] = 1;
						c["xp"] = 0;
					}
					else if (c != null)
					{
						// Spell levels by index: spellN then passiveSpellN of the definition (CreatureManager reads them so).
						List<string> spells = new List<string>();
						foreach (string prefix in new[] { "spell", "passiveSpell" })
							for (int i = 1; def.ContainsKey(prefix + i); i++) spells.Add(def[prefix + i]);
						int index = spells.IndexOf(Str(args["spell"]));
						if (c["spells"] == null) c["spells"] = new JsonArray();
						JsonArray levels = (JsonArray)c["spells"];
						while (levels.Count < spells.Count) levels.Add(0);
						if (index >= 0) levels[index] = Int(levels[index]) + 1;
					}
					return Sc(profile, -Num(price, name == "creature/rankup" ? "rankUpSC" : "sc"));
				}
				case "creature/rune/couple":
				{
					JsonObject r = Find(runes, Str(args["runeId"]));
					if (r != null) r["creature"] = Str(args["creatureId"]);
					break;
				}
				case "creature/rune/decouple":
				{
					// Ungraving costs the rune rarity's ungraveSC (PopupDialogConfirmRuneUngrave).
					JsonObject r = Find(runes, Str(args["runeId"]));
					r?.Remove("creature");
					return Sc(profile, -Num(Definition("runeRaritiesDefinitions", RuneRarity(r)), "ungraveSC"));
				}
				case "creature/potion/consume":
				{
					// The potions' sc was spent (PopupGodAltarLevelUp); they are removed when owned.
					string sku = Str(args["sku"]);
					int quantity = Int(args["quantity"]);
					if (Int(profile["potions"]?[sku]) >= quantity) Count(profile, "potions", sku, -quantity);
					// Their XP levels the creature up (PopupGodAltarLevelUp.__levelUpDone).
					JsonObject c = Find(creatures, Str(args["creatureId"]));
					if (c != null) AddXp(c, Num(Definition("xpPotionsDefinitions", sku), "xp") * quantity);
					JsonObject reply = Sc(profile, -Num(Definition("xpPotionsDefinitions", sku), "sc") * quantity);
					reply["potions"] = profile["potions"]?.DeepClone() ?? new JsonObject();
					return reply;
				}
				case "rune/upgrade":
				{
					// The client rolls the upgrade and sends its outcome; a rune starts at level 1 (RuneManager.TRune).
					JsonObject r = Find(runes, Str(args["id"]));
					// The upgrade's softCurrency for the rune's level and rarity is spent before the roll.
					Dictionary<string, string> upgrade = Definitions("runeUpgradeDefinitions").FirstOrDefault(d => d.GetValueOrDefault("rarity") == RuneRarity(r) && Num(d, "level") == (r?["level"] == null ? 1 : Int(r["level"]))) ?? new Dictionary<string, string>();
					if (r != null && Bool(args["success"])) r["level"] = (r["level"] == null ? 1 : Int(r["level"])) + 1;
					// The secondary stat a success rolled (at levels 3, 6 ...) is kept with the rune's stats.
					if (r != null && Bool(args["success"]) && args["statName"] != null) AddRuneStat(r, Str(args["statName"]), (float)Dbl(args["statValue"]));
					return Sc(profile, -Num(upgrade, "softCurrency"));
				}
				case "creature/rune/destroy":
					Remove(runes, Str(args["runeId"]));
					break;
				case "rune/sell":
				{
					// A rune sells for the price of its rarity and count of initial secondary stats (RuneManager).
					JsonObject r = Find(runes, Str(args["id"]));
					Dictionary<string, string> def = Definition("runeDefinitions", r == null ? string.Empty : Str(r["sku"]));
					int stats = def.GetValueOrDefault("secondaryStats", string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries).Length;
					Dictionary<string, string> sell = Definitions("sellRunesDefinitions").FirstOrDefault(d => d.GetValueOrDefault("raritySku") == RuneRarity(r) && Num(d, "numInitialStats") == stats) ?? new Dictionary<string, string>();
					Remove(runes, Str(args["id"]));
					return Sc(profile, Num(sell, "sc"));
				}
				case "lottery/start":
					// A play that is not free was paid with the lottery's hcToRetry (PopupLottery.__play).
					if (!Bool(args["isFree"])) Credit(profile, "hc", null, -Num(Definition("dailyLotteryDefinitions", Str(args["lotterySku"])), "hcToRetry"));
					break;
				case "lottery/end":
				{
					// Energy won at the lottery is not credited by the client (UIRewardsHelper.getRewards,
					// source dlo): it is sent as a gift letter of the inbox, credited when collected.
					if (Str(args["reward"]) != "energy") Credit(profile, Str(args["reward"]), null, Int(args["amount"]));
					else if (Int(args["amount"]) > 0)
					{
						long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
						a.Inbox.Add(new JsonObject { ["id"] = "gift#" + a.NextLetter++, ["src"] = "dlo", ["type"] = "energy", ["qty"] = Int(args["amount"]), ["creation"] = now, ["validUntil"] = now + 7L * 86400000 });
					}
					// The lottery is free again the next day.
					JsonObject reply = Currencies(profile, "sc", "hc");
					reply["freebies"] = Freebie(a, "lottery", (long)(DateTime.Today.AddDays(1) - DateTime.Now).TotalMilliseconds);
					return reply;
				}
				case "inbox/getall":
					return new JsonObject { ["inbox"] = a.Inbox.DeepClone() };
				case "inbox/collect":
				{
					// The letter's quantity of its type is credited (InboxTray.Letter.collect, source inb).
					JsonObject letter = Find(a.Inbox, Str(args["id"]));
					if (letter != null) Credit(profile, Str(letter["type"]), null, Int(letter["qty"]));
					Remove(a.Inbox, Str(args["id"]));
					break;
				}
				case "shop/purchase":
				{
					// The item's price was spent (ShopManager.inGameBuy) and its rewards are granted from the shop
					// (ShopManager.applyRewards, source shp: no energy).
					Dictionary<string, string> item = Definition("shopItemsDefinitions", Str(args["itemSku"]));
					Credit(profile, item.GetValueOrDefault("priceType", string.Empty), null, -Num(item, "price"));
					Rewards(profile, item.GetValueOrDefault("rewards", string.Empty), 1, t => t != "energy");
					return Currencies(profile, "sc", "instantTicket");
				}
				case "pvp/defenders":
					((JsonObject)u["pvpData"])["defenders"] = args["defenders"]?.DeepClone() ?? new JsonArray();
					break;
				case "pvp/battle/end":
					// Against the player's own defence nothing is won (ManagerGameFlowActionGameActionPVPBattleEnd); else the
					// sku's victory or defeat rewards are granted as the loot popups grant them (PopupVictoryLootPVP,
					// PopupDefeatLootPVP: E_BOTH).
					if (Bool(args["versusMe"])) break;
					Rewards(profile, Definition("pvpBattleRewardDefinitions", Str(args["sku"])).GetValueOrDefault(Bool(args["success"]) ? "rewardVictory" : "rewardDefeat", string.Empty), 1, t => true);
					return Currencies(profile, "sc", "rankingPoint", "reputationPoint");
				case "pvp/info":
				{
					Account other;
					if (!mByUid.TryGetValue(Str(args["userId"]), out other)) break;
					JsonObject o = (JsonObject)other.Universe.DeepClone(), enemy = new JsonObject { ["userId"] = other.Uid };
					foreach (string key in new[] { "name", "avatar", "profile", "pvpData" }) enemy[key] = o[key]?.DeepClone();
					// The client fights every creature sent (TPVPEnemyInfo, SceneConfig.setUp), and the arena places 1 to 5
					// (SceneManager.__setEnemiesAnchors): the defence team with its runes, or without one the first five.
					List<string> team = (o["pvpData"]?["defenders"] as JsonArray ?? new JsonArray()).Select(Str).ToList();
					List<JsonNode> fighters = ((JsonArray)o["creatures"]).Where(c => team.Count == 0 || team.Contains(Str(c["id"]))).Take(5).ToList();
					enemy["creatures"] = new JsonArray(fighters.Select(c => c.DeepClone()).ToArray());
					enemy["runes"] = new JsonArray(((JsonArray)o["runes"]).Where(r => fighters.Any(c => Str(c["id"]) == Str(r["creature"]))).Select(r => r.DeepClone()).ToArray());
					return enemy;
				}
			}
			return new JsonObject();
		}

		// The player's soft currency, evolve items and potions as this server follows them: the prices the
		// client spends before an action and the rewards it reports, all from the content.
		private static JsonObject Sc(JsonObject profile, int change)
		{
			JsonObject currencies = (JsonObject)profile["currencies"];
			currencies["sc"] = Int(currencies["sc"]) + change;
			return new JsonObject { ["sc"] = Int(currencies["sc"]) };
		}

		private static void Count(JsonObject profile, string key, string sku, int change)
		{
			if (profile[key] == null) profile[key] = new JsonObject();
			profile[key][sku] = Int(profile[key][sku]) + change;
		}

		// Credits a reward of one of the client's types (IUIReward) as UIRewardsHelper.getRewards and the gatcha
		// chest's rolls grant it: currencies, books, evolution items of the sku, potions of the size (the sku of
		// "potion", else the type's: "smallPotion" ...).
		private void Credit(JsonObject profile, string type, string sku, int quantity)
		{
			JsonObject currencies = (JsonObject)profile["currencies"];
			if (type == "sc" || type == "scVictory" || type == "scWave") Sc(profile, quantity);
			else if (type == "hc" || type == "energy" || type == "instantTicket" || type == "rankingPoint" || type == "reputationPoint") currencies[type] = Int(currencies[type]) + quantity;
			else if (type == "book") profile["books"] = Int(profile["books"]) + quantity;
			else if (type.EndsWith("volutionItem")) Count(profile, "evolveItems", sku, quantity);
			else if (type.EndsWith("otion"))
			{
				string size = type == "potion" ? sku : type.Replace("Potion", string.Empty);
				Count(profile, "potions", Definitions("xpPotionsDefinitions").FirstOrDefault(d => d.GetValueOrDefault("type") == size)?["sku"] ?? size, quantity);
			}
		}

		// Credits, times times, the plain amounts of a reward string of the content ("type:amount[,probability]"
		// between ';') whose type is taken, as UIRewardsHelper.getRewardsDict (E_BOTH) and getRewards grant them.
		private void Rewards(JsonObject profile, string rewards, int times, Func<string, bool> taken)
		{
			foreach (string[] entry in rewards.Split(';').Select(e => e.Split(':')))
			{
				int amount;
				if (entry.Length == 2 && taken(entry[0]) && int.TryParse(entry[1].Split(',')[0], out amount)) Credit(profile, entry[0], null, amount * times);
			}
		}

		// The profile's currencies of these names, as the replies' checks read them.
		private static JsonObject Currencies(JsonObject profile, params string[] names)
		{
			JsonObject reply = new JsonObject();
			foreach (string n in names) reply[n] = Int(profile["currencies"][n]);
			return reply;
		}

		// Starts a free offer's timer; gives {key: ms left} for the reply's "freebies".
		private static JsonObject Freebie(Account a, string key, long ms)
		{
			a.FreeAt[key] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + ms;
			return new JsonObject { [key] = ms };
		}

		// Adds XP as CreatureData.incXP does: the creature levels up while its XP reaches its level's end in its
		// rank's column of xpNeededDefinitions (one definition a level), and stops at the rank's maxLevelByRank.
		private void AddXp(JsonObject c, double xp)
		{
			int rank = c["rank"] == null ? Math.Max(1, Num(Definition("creaturesDefinitions", Str(c["sku"])), "rank")) : Int(c["rank"]);
			int last = Num(Definition("rankUpConstantsDefinitions", "rank_" + rank), "maxLevelByRank"), level = Math.Max(1, Int(c["level"]));
			List<int> ends = Definitions("xpNeededDefinitions").Take(last).Select(d => Num(d, "rank" + rank)).ToList();
			if (level >= last) return;
			xp += Dbl(c["xp"]);
			while (level < last && xp >= ends.ElementAtOrDefault(level - 1)) level++;
			c["level"] = level;
			c["xp"] = level >= last ? Math.Min(xp, ends.ElementAtOrDefault(last - 2)) : xp;
		}

		// The definition with this sku of Resources/Content/<file>.xml (the first one for a null sku); empty when none.
		private Dictionary<string, string> Definition(string file, string sku)
		{
			return Definitions(file).FirstOrDefault(d => sku == null || d.GetValueOrDefault("sku") == sku) ?? new Dictionary<string, string>();
		}

		private static int Num(Dictionary<string, string> definition, string key)
		{
			double d;
			return double.TryParse(definition.GetValueOrDefault(key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? (int)d : 0;
		}

		private string RuneRarity(JsonObject rune)
		{
			return rune == null ? string.Empty : Definition("runeDefinitions", Str(rune["sku"])).GetValueOrDefault("rarity", string.Empty);
		}

		// Adds a value to the rune's "stats" ({name: [values]}, as RuneManager.__addRune reads them). That loading
		// replaces all of the rune's secondary stats, so the first value added comes after its definition's
		// secondaryStats, each at its rank 1 value for the rarity (TRune).
		private void AddRuneStat(JsonObject rune, string name, float value)
		{
			if (rune["stats"] == null)
			{
				rune["stats"] = new JsonObject();
				foreach (string s in Definition("runeDefinitions", Str(rune["sku"])).GetValueOrDefault("secondaryStats", string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
					AddRuneStat(rune, s, RuneStatAtRank1(s, RuneRarity(rune)));
			}
			if (rune["stats"][name] == null) rune["stats"][name] = new JsonArray();
			((JsonArray)rune["stats"][name]).Add(value);
		}

		// The middle of a secondary stat's rank 1 range ("rarity:min,max;...") as TRuneSecondaryStat.getValueAtRankAndRarity
		// (fast) takes it: the bounds are scaled by ten until both reach 1, and the middle is taken in whole numbers.
		private float RuneStatAtRank1(string stat, string rarity)
		{
			string range = Definitions("runeSecondaryStatDefinitions").FirstOrDefault(d => d.GetValueOrDefault("statName") == stat)?.GetValueOrDefault("statValueRank1") ?? string.Empty;
			string[] bounds = range.Split(';').Select(p => p.Split(':')).FirstOrDefault(p => p.Length == 2 && p[0] == rarity)?[1].Split(',') ?? new string[0];
			if (bounds.Length != 2) return 0;
			double min = Dbl(bounds[0]), max = Dbl(bounds[1]), m = min, M = max, mult = 1.0;
			while ((m < 1.0 || M < 1.0) && m > 0 && M > 0) { mult *= 10.0; m *= 10.0; M *= 10.0; }
			int low = (int)(min * mult);
			return (float)((low + ((int)(max * mult) - low) / 2) / mult);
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
			// The client's starting evolve items (EvolveItemsManager, one per default definition).
			JsonObject evolveItems = new JsonObject();
			foreach (Dictionary<string, string> d in Definitions("defaultObtainedEvolveItemsDefinitions").Where(d => d.ContainsKey("referenceSku")))
				evolveItems[d["referenceSku"]] = Int(evolveItems[d["referenceSku"]]) + 1;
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
				["profile"] = new JsonObject { ["currencies"] = currencies, ["xp"] = 0, ["level"] = 1, ["evolveItems"] = evolveItems, ["books"] = 0, ["potions"] = new JsonObject() },
				["avatar"] = new JsonObject(),
				["name"] = "Player" + a.Uid,
				["pvpData"] = new JsonObject { ["defenders"] = new JsonArray() },
				// Mission progress is counted by the client; the server keeps which ones were collected.
				["dailyMissions"] = new JsonObject { ["progress"] = new JsonObject(), ["completed"] = new JsonArray() },
				["achievements"] = new JsonObject { ["progress"] = new JsonObject(), ["completed"] = new JsonArray() }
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
		private static string Encrypt(string text)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = mAesKey;
				byte[] data = Encoding.UTF8.GetBytes(text);
				return Convert.ToBase64String(aes.EncryptCbc(data, mAesKey, PaddingMode.PKCS7));
			}
		}

		private static string Decrypt(string base64)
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
		private static string Signature(string uid, string cmd, string token)
		{
			List<string> pairs = new List<string> { "uid=" + uid, "cmd=" + cmd };
			pairs.Sort(StringComparer.Ordinal);
			return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(string.Join("&", pairs) + token + SECRET)));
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
