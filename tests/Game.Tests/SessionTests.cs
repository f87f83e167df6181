using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SessionTests
{
	// The system message popup (PopupDialogSystemMessage.OpenDialogSystemMessage) built as its prefab would
	// be, its four layouts hidden, and registered under its key as PopupManager.enqueue does.
	static GameObject BuildSystemMessagePopup()
	{
		GameObject go = new GameObject("DialogSystemMessage");
		foreach (string tab in new[] { "TabConfirmation1Button:ButtonOk", "TabConfirmation2Button:ButtonOk,ButtonCancel", "TabCustomizer:ButtonOk", "TabReminder:ButtonOk,ButtonNo,ButtonLater" })
		{
			GameObject t = GameBoot.Child(go, tab.Split(':')[0], typeof(CanvasGroup));
			t.GetComponent<CanvasGroup>().alpha = 0f;
			foreach (string child in (tab.Split(':')[1] + ",Title,Body").Split(','))
			{
				GameObject c = GameBoot.Child(t, child, child.StartsWith("Button") ? typeof(Button) : typeof(Text));
				if (child.StartsWith("Button")) GameBoot.Child(c, "Text", typeof(Text));
			}
		}
		go.AddComponent<PopupDialogSystemMessage>().configure();
		((List<string>)GameBoot.Field(PopupManager.Instance, "mKeys")).Add(go.name);
		((Dictionary<string, GameObject>)GameBoot.Field(PopupManager.Instance, "mPopups"))[go.name] = go;
		return go;
	}

	// The reply ("ares") the client logged for the action of that type.
	static JSONNode Reply(string log, string type)
	{
		int at = log.IndexOf("Removing action " + type + "...");
		Assert.True(at >= 0, log);
		int from = log.IndexOf("[Gameplay] Response: ", at) + "[Gameplay] Response: ".Length;
		return JSON.Parse(log.Substring(from, log.IndexOf('\n', from) - from));
	}

	// Login (auth, session, asset list and content deltas, customizer) ends logged in, and the
	// universe the server stand-in sends is applied to the profile and the creatures.
	[Fact]
	public void LoginEndsLoggedInAndTheUniverseRestoresTheProfile()
	{
		ManagerGameFlow flow = GameBoot.LogIn();
		Assert.True(GameSessionManager.SharedInstance.IsLogged());
		Assert.Contains("UPLOAD PACKET [200] Response: {\"urlBase\"", GameBoot.Log);
		Assert.Contains("{step: 04_customizer", GameBoot.Log);

		JSONNode universe = Reply(GameBoot.Resync(), "E_UNIVERSE");
		JSONNode currencies = universe["profile"]["currencies"];
		Assert.True(currencies.Count > 0);
		foreach (string key in currencies.AsObject.GetKeys())
			Assert.Equal(currencies[key].AsFloat, PlayerProfile.Instance.getCurrency(Currency.nameStrToEnum(key)));
		JSONArray creatures = universe["creatures"].AsArray;
		Assert.True(creatures.Count > 0);
		foreach (JSONNode c in creatures.Childs)
			Assert.Equal((string)c["sku"], CreatureManager.Instance.get(c["id"]).Sku);
	}

	// Dungeon/start then dungeon/end (rolled rewards of the level, one captured creature) go to
	// the server and back with the client's reply checks passing; the server keeps the new creatures.
	[Fact]
	public void DungeonStartAndEndRoundTripPassTheReplyChecks()
	{
		ManagerGameFlow flow = GameBoot.LogIn();
		GameObject popup = BuildSystemMessagePopup();
		PersistenceManager.Instance.ShowOOS = true;
		GameBoot.Resync();
		int owned = CreatureManager.Instance.CountObtained, done = 0;
		LevelManager.TDifficultyLevel dl = LevelManager.Instance.getDifficultyLevel("dl_1_1");
		List<IProcessedReward> rewards = UIRewardsHelper.getRewardsDict(dl.Rewards, IUIReward.eVictoryType.E_WIN, 1, 3);
		rewards.Add(new TProcessedRewardCreature(CreatureManager.Instance.getBaseCreatureAt(0).Sku, true));
		string log = GameBoot.Run(() => flow.addActionDungeonStart(dl.Sku, false, false, () => done++));
		Assert.Contains("\"action\":\"dungeon/start\",\"args\":{\"dungeonDifficultyLevel\":\"dl_1_1\"", log);
		log = GameBoot.Run(() => flow.addActionDungeonEnd(dl.Sku, 1, true, rewards, new[] { CreatureManager.Instance.getBaseCreatureAt(1).Sku, "" }, () => done++));
		int gained = Reply(log, "E_DUNGEON_END")["creatures"].AsArray.Count;

		Assert.Equal(2, done);
		Assert.Equal(0f, popup.transform.Find("TabConfirmation1Button").GetComponent<CanvasGroup>().alpha);
		Assert.True(gained >= 2);
		GameBoot.Resync();
		Assert.Equal(owned + gained, CreatureManager.Instance.CountObtained);
		PopupManager.Instance.close(popup);
	}

	// A reply whose hc or energy differs from the client's goes to the out-of-sync path (openOOS:
	// the out-of-sync message is shown); a matching one does not.
	[Theory]
	[InlineData("hc", 1, true)]
	[InlineData("energy", 2, true)]
	[InlineData("energy", 0, false)]
	public void MismatchingReplyShowsTheOutOfSyncMessage(string field, int difference, bool outOfSync)
	{
		ManagerGameFlow flow = GameBoot.LogIn();
		GameObject popup = BuildSystemMessagePopup();
		PersistenceManager.Instance.ShowOOS = true;
		int value = (int)PlayerProfile.Instance.getCurrency(field == "hc" ? Currency.eType.E_HARD : Currency.eType.E_ENERGY) + difference;
		int start = GameBoot.Log.Length;
		flow.addActionDungeonStart("dl_1_1", false, false, null);
		// The server's reply as GameSessionManager hands it over (GameSessionDelegate.onGamePlayActionProcessed).
		flow.onGameActionSuccess("dungeon/start", "{\"" + field + "\":" + value + "}");

		Transform tab = popup.transform.Find("TabConfirmation1Button");
		Assert.Equal(outOfSync ? 1f : 0f, tab.GetComponent<CanvasGroup>().alpha);
		Assert.Equal(outOfSync ? TranslationsManager.Instance.get("TID_OOS_BODY") : "", tab.Find("Body").GetComponent<Text>().text);
		Assert.True(flow.hasPendingActions());
		// The stand-in's own reply still comes; nothing waits for it any more.
		Assert.True(GameBoot.RunUntil(() => GameBoot.Log.IndexOf("\"action\":\"dungeon/start\",\"ares\"", start) >= 0, 20), GameBoot.Log);
		PopupManager.Instance.close(popup);
	}

	// Settings, the id counters and the login key written through PersistenceManager, IDManager
	// and GameSessionManager are read back after the engine's prefs cache is dropped (an app restart).
	[Fact]
	public void SettingsAndProgressKeysSurviveARestart()
	{
		GameBoot.LogIn();
		PersistenceManager p = PersistenceManager.Instance;
		int speed = p.SpeedSelected, team = p.LastTeamUsed;
		bool notifications = p.Notifications;
		p.SpeedSelected = speed % 3 + 1;
		p.LastTeamUsed = team % 3 + 1;
		p.Notifications = !notifications;
		int id = IDManager.Instance.generateNewID(IDManager.eKeyType.E_RUNES);

		GameBoot.Call(typeof(PlayerPrefs), "ResetCache");
		PersistenceManager restarted = (PersistenceManager)Activator.CreateInstance(typeof(PersistenceManager), true);
		Assert.Equal(speed % 3 + 1, restarted.SpeedSelected);
		Assert.Equal(team % 3 + 1, restarted.LastTeamUsed);
		Assert.Equal(!notifications, restarted.Notifications);
		Assert.Equal(id, restarted.loadID(IDManager.eKeyType.E_RUNES));
		string anonymous = PlayerPrefs.GetString("Login.AnonymousPlatformUserID");
		Assert.Contains("\"platformUserId\":\"" + anonymous + "\"", GameBoot.Log);
		p.SpeedSelected = speed;
		p.LastTeamUsed = team;
		p.Notifications = notifications;
	}

	// At login the loading funnel steps reach the server, the SDKs start, tracking starts its
	// session with 01_START_SESSION; a persisted tracking counter is stored by the server and read back,
	// and the counters come back without the events.
	[Fact]
	public void TrackingStartsAtLoginAndCountersComeBackFromTheServer()
	{
		ManagerGameFlow flow = GameBoot.LogIn();
		foreach (string step in new[] { "01_start", "02_loged_in", "03_deltas", "04_customizer" })
			Assert.Contains("/api/loading/step - body: {step: " + step + ",", GameBoot.Log);
		Assert.True(FlurryManager.SharedInstance.CheckIfInitialised());
		Assert.NotNull(TrackingManager.SharedInstance.GetNewTrackingEvent("01_START_SESSION", true));

		string key = TrackingStatesManager.ePersistedValue.PStore_Visits.ToString();
		int visits = int.Parse(TrackingStatesManager.Instance.getTrackingValues()[key]);
		GameBoot.Run(() => TrackingStatesManager.Instance.incPersistedValue(TrackingStatesManager.ePersistedValue.PStore_Visits));
		TrackingStatesManager.Instance.getTrackingValues()[key] = "0";
		JSONNode values = Reply(GameBoot.Run(flow.addActionValuesTrackingGet), "E_VALUES_GET_TRACKING");
		Assert.Equal(visits + 1, values[key].AsInt);
		Assert.False(values.AsObject.ContainsKey("01_START_SESSION"));
		Assert.Equal(visits + 1, int.Parse(TrackingStatesManager.Instance.getTrackingValues()[key]));
	}

	// Energy won at the lottery comes as an inbox gift (not credited at once); the inbox call
	// fetches it and lights the inbox badge; collecting it from its row credits the energy (a new login
	// restores it), removes the letter on both sides and the badge goes off.
	[Fact]
	public void LotteryEnergyGiftIsFetchedIntoTheInboxAndCollected()
	{
		ManagerGameFlow flow = GameBoot.LogIn();
		GameObject badge = new GameObject("InboxButton");
		GameObject mark = GameBoot.Child(badge, "Notification", typeof(CanvasGroup));
		mark.GetComponent<CanvasGroup>().alpha = 0f;
		float energy = PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY);
		GameBoot.Run(() => flow.addActionLotteryEnd(IUIReward.eRewardType.E_ENERGY, 5, null));
		Assert.Equal(energy, PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY));

		// The inbox is fetched at most once a minute of game time.
		InboxManager.Instance.Timer.needCallInbox();
		Player.RunFrame(61f);
		GameBoot.Run(InboxManager.Instance.Timer.callInbox);
		InboxTray gifts = InboxManager.Instance.getTray(InboxManager.eInboxCategory.E_GIFT);
		InboxTray.Letter letter = gifts.getAt(gifts.Count - 1);
		Assert.Equal("energy:5", letter.RewardStr);
		Assert.Equal(InboxTray.Letter.eSource.dlo, letter.Source);
		GameNotificationsManager.Instance.addNotification(GameNotificationsManager.eNotificationType.E_HAVE_NEW_INBOX_ITEM, badge);
		Assert.Equal(1f, mark.GetComponent<CanvasGroup>().alpha);

		// Every gift is collected from its row of the inbox popup (gifts other tests left included).
		for (int i = gifts.Count - 1; i >= 0; i--)
		{
			InboxTray.Letter gift = gifts.getAt(i);
			float expected = PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY) + (gift.RewardType == IUIReward.eRewardType.E_ENERGY ? gift.Amount : 0);
			GameObject row = new GameObject("Row");
			GameObject button = GameBoot.Child(row, "ButtonCollect", typeof(Button));
			row.AddComponent<PopupInboxGiftsItemCollect>().configure(gift);
			GameBoot.Run(button.GetComponent<Button>().onClick.Invoke);
			Assert.Null(InboxManager.Instance.getLetter(gift.ID));
			Assert.Equal(expected, PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY));
			UnityEngine.Object.Destroy(row);
		}
		float collected = PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY);
		GameBoot.Resync();
		Assert.Equal(collected, PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY));

		InboxManager.Instance.Timer.needCallInbox();
		Player.RunFrame(61f);
		GameBoot.Run(InboxManager.Instance.Timer.callInbox);
		Assert.Null(InboxManager.Instance.getTray(InboxManager.eInboxCategory.E_GIFT));
		GameNotificationsManager.Instance.addNotification(GameNotificationsManager.eNotificationType.E_HAVE_NEW_INBOX_ITEM, badge);
		Assert.Equal(0f, mark.GetComponent<CanvasGroup>().alpha);
		UnityEngine.Object.Destroy(badge);
	}

	// The line patches of a content delta file: "U|n|text" changes line n, "I|n|text" inserts
	// before it, both on one line insert then change it; lines are counted in the original file.
	[Theory]
	[InlineData("U|1|B", "a,B,c")]
	[InlineData("I|1|x", "a,x,b,c")]
	[InlineData("I|0|x;U|0|A", "x,A,b,c")]
	public void ContentDeltaLinePatches(string patches, string expected)
	{
		ContentDeltaManager.DeltaFilesInfo delta = new ContentDeltaManager.DeltaFilesInfo();
		foreach (string patch in patches.Split(';'))
			delta.AddLineModifier(patch);
		string result;
		delta.ProcessDeltaModifiers("a\nb\nc", out result);
		Assert.Equal(expected.Replace(",", Environment.NewLine), result);
	}

	// A network manager of its own (error-code callback only for the codes given) sends one request to the
	// address until done: the code its callbacks are called with (401 once the retries are used up), 0 if none.
	static int CodeOfOneRequest(string url, Func<int, bool> done, params int[] errorCodes)
	{
		GameBoot.Ensure();
		NetworkManager net = new GameObject("NetworkManagerAlone").AddComponent<NetworkManager>();
		int code = 0;
		NetworkManager.OnResponse callback = (body, action, c) => { code = c; return false; };
		net.RegistryEndPoint("/alone", NetworkManager.EPacketEncryption.E_ENCRYPTION_NONE, new[] { 200 }, callback);
		if (errorCodes.Length > 0)
			net.RegistryErrorCodeCallBack(errorCodes, callback);
		Dictionary<string, string> headers = new Dictionary<string, string>();
		net.UploadPacket("/alone", url, "{}", ref headers);
		GameBoot.RunUntil(() => done(code), 10);
		UnityEngine.Object.Destroy(net.gameObject);
		return code;
	}

	// An error status no callback takes goes the failed-request way (retries, then the endpoint's callback).
	[Fact]
	public void ErrorStatusWithoutErrorCallbackFailsTheRequest()
	{
		GameBoot.Ensure();
		Assert.Equal(401, CodeOfOneRequest("http://127.0.0.1:" + GameBoot.Server.Port + "/nowhere", code => code != 0));
	}

	// A connection closed before the whole reply (a 200, or an error with its callback) is read fails
	// the request, which is sent again; it is not taken as that status.
	[Theory]
	[InlineData("200 OK")]
	[InlineData("503 Service Unavailable")]
	public void ReplyCutShortFailsTheRequest(string status)
	{
		int requests = 0;
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		ThreadPool.QueueUserWorkItem(_ =>
		{
			try
			{
				while (true)
					using (TcpClient client = listener.AcceptTcpClient())
					{
						NetworkStream stream = client.GetStream();
						string request = "";
						byte[] buffer = new byte[4096];
						for (int read = 1; read > 0 && !request.EndsWith("\r\n\r\n{}"); request += Encoding.ASCII.GetString(buffer, 0, read))
							read = stream.Read(buffer, 0, buffer.Length);
						Interlocked.Increment(ref requests);
						byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: 100\r\n\r\n{}");
						stream.Write(reply, 0, reply.Length);
					}
			}
			catch (Exception) { }
		});
		try
		{
			int code = CodeOfOneRequest("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/cut", c => c != 0 || requests >= 2, 503);
			Assert.True(requests >= 2);
			Assert.NotEqual(int.Parse(status.Substring(0, 3)), code);
		}
		finally { listener.Stop(); }
	}

	// With HTTPS on, an address is moved to https once: one already on https stays, and only its scheme changes.
	[Fact]
	public void HttpsAddressIsNotRewrittenTwice()
	{
		GameBoot.Ensure();
		ServerManager.ServerConfig config = ServerManager.SharedInstance.GetServerConfig();
		bool https = config.m_bIsUsingHTTPS;
		config.m_bIsUsingHTTPS = true;
		try
		{
			Assert.Equal("https://cdn.example/a", ServerManager.SharedInstance.ProcessURLWithHTTPS("https://cdn.example/a"));
			Assert.Equal("https://cdn.example/http/a", ServerManager.SharedInstance.ProcessURLWithHTTPS("http://cdn.example/http/a"));
		}
		finally { config.m_bIsUsingHTTPS = https; }
	}
}
