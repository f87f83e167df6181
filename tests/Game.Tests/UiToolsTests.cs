using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiToolsTests
{
	static ManagerGameFlow.eGameState State { get { return (ManagerGameFlow.eGameState)GameBoot.Field(ManagerGameFlow.getThis(), "mState"); } }

	// A 204 quality settings reply (the server has none for a device that names no model) runs the
	// performance test to a saved configuration (a 200 reply leads to the splash: StartTests).
	[Fact]
	public void QualitySettingsNoContentReplyAsksForThePerformanceTest()
	{
		GameBoot.Ensure();
		int saved = QualitySettingsManager.SharedInstance.GetSavedPerformanceConfiguration();
		int start = GameBoot.Log.Length;
		PlayerPrefs.DeleteKey("QUALITY_PERFORMANCE_TEST");
		Dictionary<string, string> headers = (Dictionary<string, string>)GameBoot.Field(ServerManager.SharedInstance, "m_kDefaultHeaders");
		string model = headers["X-Model"];
		headers["X-Model"] = string.Empty;
		try
		{
			QualitySettingsManager.SharedInstance.RetrieveQualitySettingsFromServer();
			// From the init state the test runs on its level, with the allies its wave names, to a saved configuration.
			object state = GameBoot.Field(ManagerGameFlow.getThis(), "mState");
			bool powerSaving = GlobalConfiguration.POWER_SAVING_MODE;
			GameBoot.SetField(ManagerGameFlow.getThis(), "mState", ManagerGameFlow.eGameState.E_INIT);
			GameBoot.StartBattleWorld(true);
			try
			{
				Assert.True(GameBoot.RunUntil(() => GameBoot.Log.IndexOf("Changing to state <color=#ffffff>E_PERFORMANCE_TEST</color>", start) >= 0, 10), GameBoot.LogSince(start));
				Assert.Equal(-1, QualitySettingsManager.SharedInstance.GetSavedPerformanceConfiguration());
				// The scenario's arena holds the model the test waits for.
				Assert.True(GameBoot.RunUntil(() => GameObject.Find("Arena") != null, 10), GameBoot.LogSince(start));
				GameBoot.Child(GameObject.Find("Arena"), "Model");
				Scene scene = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>().GameScene;
				Assert.Equal(new[] { "creature_1fire", "creature_4earth" }, scene.Allies.ConvertAll(a => a.GetComponent<Creature>().CreatureSku));
				Assert.True(GameBoot.RunUntil(() => QualitySettingsManager.SharedInstance.GetSavedPerformanceConfiguration() >= 0, 40), GameBoot.LogSince(start));
			}
			finally
			{
				GameBoot.EndBattleWorld();
				GameBoot.SetField(ManagerGameFlow.getThis(), "mState", state);
				PerformanceTestManager.mInstance = null;
				QualitySettingsManager.SharedInstance.SetPerformanceConfiguration(saved, true, powerSaving);
			}
		}
		finally
		{
			headers["X-Model"] = model;
			if (saved >= 0) PlayerPrefs.SetInt("QUALITY_PERFORMANCE_TEST", saved);
		}
	}

	// The performance test measures each quality configuration (frames over 4 s at double game speed),
	// stops below a threshold, keeps the best passed configuration and moves on to the splash.
	[Fact]
	public void PerformanceTestMeasuresAndSelectsAConfiguration()
	{
		GameBoot.Ensure();
		int saved = QualitySettingsManager.SharedInstance.GetSavedPerformanceConfiguration();
		bool powerSaving = GlobalConfiguration.POWER_SAVING_MODE;
		GameObject arena = GameBoot.Root("Arena");
		GameBoot.Child(arena, "Model");
		int start = GameBoot.Log.Length;
		try
		{
			// The performance-test level's arena (with its "Model") stands here; ScreenUI prepares the results.
			PerformanceTestManager test = PerformanceTestManager.Instance;
			test.PrepareNewTestResults();
			Assert.True(GameBoot.RunUntil(() => test.IsPeformanceTestBeingExecuted(), 10));
			Assert.True(GameBoot.RunUntil(() => GameBoot.Log.IndexOf("Performance Tests Finished", start) >= 0, 30), GameBoot.LogSince(start));
			// Frames come at 1/30 s, so every configuration measures about 30 FPS: it passes 0 and 25, fails 35,
			// and the last two are not measured.
			Assert.Contains("Result 3: 0FPS\nResult 4: 0FPS", GameBoot.LogSince(start));
			Assert.Equal(1, QualitySettingsManager.SharedInstance.GetSavedPerformanceConfiguration());
			Assert.Equal(1f, Time.timeScale);
			Assert.True(PerformanceTestManager.mInstance == null);
		}
		finally
		{
			UnityEngine.Object.Destroy(arena);
			PerformanceTestManager.mInstance = null;
			GlobalConfiguration.POWER_SAVING_MODE = powerSaving;
			QualitySettingsManager.SharedInstance.SetPerformanceConfiguration(saved, true, powerSaving);
			PlayerPrefs.SetInt("QUALITY_PERFORMANCE_TEST", saved);
		}
	}

	// The last threshold passed wins, and a worst device (below 15 FPS at level 0) turns power saving on.
	[Theory]
	[InlineData(new float[] { 40, 30, 20, 50, 10 }, 3, false)]
	[InlineData(new float[] { 12, 20, 0, 0, 0 }, 0, true)]
	public void PerformanceResultsPickTheLastPassedConfiguration(float[] fps, int expected, bool powerSaving)
	{
		GameBoot.Ensure();
		int saved = QualitySettingsManager.SharedInstance.GetSavedPerformanceConfiguration();
		bool wasPowerSaving = GlobalConfiguration.POWER_SAVING_MODE;
		GlobalConfiguration.POWER_SAVING_MODE = false;
		try
		{
			QualitySettingsManager.SharedInstance.SelectPerformanceFromData(fps);
			Assert.Equal(expected, QualitySettingsManager.SharedInstance.GetSavedPerformanceConfiguration());
			Assert.Equal(powerSaving, GlobalConfiguration.POWER_SAVING_MODE);
		}
		finally
		{
			GlobalConfiguration.POWER_SAVING_MODE = wasPowerSaving;
			QualitySettingsManager.SharedInstance.SetPerformanceConfiguration(saved, true, wasPowerSaving);
			PlayerPrefs.SetInt("QUALITY_PERFORMANCE_TEST", saved);
		}
	}

	// From the splash the legal terms are asked for; OK stores the acceptance and returns to the splash.
	[Fact]
	public void LegalTermsAcceptedReturnToTheSplash()
	{
		GameBoot.Ensure();
		bool accepted = PersistenceManager.Instance.AcceptedLegal;
		GameObject popup = new GameObject("DialogConfirmLegal");
		ManagerGameFlow.eGameState state = State;
		try
		{
			// The legal terms are asked for from the splash (ScreenSplash, once loading is done); other tests
			// may have moved the flow on.
			GameBoot.SetField(ManagerGameFlow.getThis(), "mState", ManagerGameFlow.eGameState.E_SPLASH);
			PersistenceManager.Instance.AcceptedLegal = false;
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_LEGAL_TERMS);
			Assert.Equal(ManagerGameFlow.eGameState.E_LEGAL_TERMS, State);
			// The DialogConfirmLegal prefab is not written: the popup is built with its OK button.
			Button ok = GameBoot.Child(popup, "ButtonOk", typeof(Button)).GetComponent<Button>();
			popup.AddComponent<PopupDialogConfirmLegal>().configure();
			ok.onClick.Invoke();
			Assert.Equal(ManagerGameFlow.eGameState.E_SPLASH, State);
			Assert.True(PersistenceManager.Instance.AcceptedLegal);
		}
		finally
		{
			UnityEngine.Object.Destroy(popup);
			PersistenceManager.Instance.AcceptedLegal = accepted;
			GameBoot.SetField(ManagerGameFlow.getThis(), "mState", state);
		}
	}

	// The settings popup shows one tab at a time.
	[Fact]
	public void SettingsPopupShowsOneTabAtATime()
	{
		GameBoot.Ensure();
		GameObject popup = new GameObject("SettingsCityBuilding");
		try
		{
			GameObject options = GameBoot.Child(popup, "TabOptions", typeof(CanvasGroup), typeof(PopupSettingsTabOptions));
			GameObject connect = GameBoot.Child(popup, "TabConnect", typeof(CanvasGroup), typeof(PopupSettingsTabConnect));
			GameObject about = GameBoot.Child(popup, "TabAbout", typeof(CanvasGroup), typeof(PopupSettingsTabAbout));
			GameBoot.Child(popup, "ButtonTabOptions", typeof(Button));
			GameBoot.Child(popup, "ButtonTabConnect", typeof(Button));
			Button aboutButton = GameBoot.Child(popup, "ButtonTabAbout", typeof(Button)).GetComponent<Button>();
			popup.AddComponent<PopupCityBuildingSettings>().configure();
			aboutButton.onClick.Invoke();
			Assert.Equal(new[] { 0f, 0f, 1f }, new[] { options.GetComponent<CanvasGroup>().alpha, connect.GetComponent<CanvasGroup>().alpha, about.GetComponent<CanvasGroup>().alpha });
			Assert.False(options.GetComponent<CanvasGroup>().blocksRaycasts);
		}
		finally
		{
			UnityEngine.Object.Destroy(popup);
		}
	}

	// The power row's slider shows the mode in use: uncapped frame rate is its third step.
	[Fact]
	public void PowerSliderShowsTheUncappedMode()
	{
		GameBoot.Ensure();
		bool powerSaving = GlobalConfiguration.POWER_SAVING_MODE, fixed30 = GlobalConfiguration.FIXED_TO_30_FPS;
		GameObject row = new GameObject("Power");
		try
		{
			Slider slider = GameBoot.Child(row, "Slider", typeof(Slider)).GetComponent<Slider>();
			GlobalConfiguration.POWER_SAVING_MODE = false;
			GlobalConfiguration.FIXED_TO_30_FPS = false;
			row.AddComponent<PopupSettingsItemPower>().configure();
			Assert.Equal(2f, slider.value);
		}
		finally
		{
			UnityEngine.Object.Destroy(row);
			GlobalConfiguration.POWER_SAVING_MODE = powerSaving;
			GlobalConfiguration.FIXED_TO_30_FPS = fixed30;
		}
	}

	// The region map screens can be configured again on the same screen: their own map anchor is set up
	// for the region given.
	[Fact]
	public void MapDetailScreensConfigureAgain()
	{
		GameBoot.Ensure();
		GameObject screen = new GameObject("MapDetail");
		GameObject sdScreen = new GameObject("MapSDDetail");
		try
		{
			GameObject anchor = GameBoot.Child(screen, "MapAnchor", typeof(IScreenMapDetailMap));
			ScreenMapDetail detail = screen.AddComponent<ScreenMapDetail>();
			detail.configure("region_1");
			detail.configure("region_1");
			Assert.True(anchor != null);
			Assert.Equal("region_1", anchor.GetComponent<IScreenMapDetailMap>().RegionSku);
			GameObject sdAnchor = GameBoot.Child(sdScreen, "MapAnchor", typeof(IScreenMapSDDetailMap));
			ScreenMapSDDetail sdDetail = sdScreen.AddComponent<ScreenMapSDDetail>();
			sdDetail.configure("sd_region_1");
			sdDetail.configure("sd_region_1");
			Assert.True(sdAnchor != null);
			Assert.Equal("sd_region_1", sdAnchor.GetComponent<IScreenMapSDDetailMap>().RegionSku);
		}
		finally
		{
			UnityEngine.Object.Destroy(screen);
			UnityEngine.Object.Destroy(sdScreen);
		}
	}

	// Picking another language in the popup stores its code, and the game's texts come in it once the
	// game starts again (ManagerQualitySettings.startGame); the language in use, or the list terminator, stores nothing.
	[Theory]
	[InlineData(TranslationsManager.eLanguage.E_SPANISH, "es", "Sí")]
	[InlineData(TranslationsManager.eLanguage.E_ENGLISH, "xx", "Yes")]
	[InlineData(TranslationsManager.eLanguage.E_COUNT, "xx", "Yes")]
	public void LanguageRowStoresTheChosenLanguage(TranslationsManager.eLanguage language, string stored, string yes)
	{
		GameBoot.Ensure();
		string iso = PersistenceManager.Instance.ISOLanguage;
		GameObject popup = new GameObject("LanguageSelection");
		ManagerQualitySettings quality = ManagerQualitySettings.getThis();
		object qualityState = GameBoot.Field(quality, "mState");
		ManagerGameFlow.eGameState state = State;
		try
		{
			PopupLanguageSelection selection = popup.AddComponent<PopupLanguageSelection>();
			GameObject row = GameBoot.Child(popup, "Row");
			Button check = GameBoot.Child(row, "CheckBox", typeof(Button)).GetComponent<Button>();
			PopupLanguageSelectionItem item = row.AddComponent<PopupLanguageSelectionItem>();
			item.configure(language);
			item.setLanguageChangeCallback((Action<TranslationsManager.eLanguage>)Delegate.CreateDelegate(typeof(Action<TranslationsManager.eLanguage>), selection, "__languageChangedCallback"));
			PersistenceManager.Instance.ISOLanguage = "xx";
			check.onClick.Invoke();
			Assert.Equal(stored, PersistenceManager.Instance.ISOLanguage);
			// The game starts again (from the splash, so the flow stays): the stored language is set then.
			GameBoot.SetField(ManagerGameFlow.getThis(), "mState", ManagerGameFlow.eGameState.E_SPLASH);
			GameBoot.SetField(quality, "mState", Enum.ToObject(qualityState.GetType(), 0)); // E_INIT
			quality.startGame();
			Assert.Equal(yes, TranslationsManager.Instance.get("TID_YES"));
		}
		finally
		{
			UnityEngine.Object.Destroy(popup);
			PersistenceManager.Instance.ISOLanguage = iso;
			TranslationsManager.Instance.setLanguageFromISOString(iso);
			GameBoot.SetField(quality, "mState", qualityState);
			GameBoot.SetField(ManagerGameFlow.getThis(), "mState", state);
		}
	}

	// Friend requests become friends (local data).
	[Fact]
	public void FriendRequestBecomesAFriend()
	{
		GameBoot.Ensure();
		ManagerFriends friends = ManagerFriends.getThis();
		string id = friends.FriendRequestsIDs[0];
		string name = friends.getFriendRequest(id).Name;
		int count = friends.CountFriends;
		friends.makeFriendRequestAFriend(id);
		Assert.DoesNotContain(id, friends.FriendRequestsIDs);
		Assert.Equal(count + 1, friends.CountFriends);
		Assert.Contains(friends.FriendsIDs, k => friends.getFriend(k).Name == name);
	}

	// Chat login takes the chat server from the auth config; the plugin stand-in never connects, so
	// nothing is joined; once the plugin reports a connection the best room comes from the game server's
	// "chat" command, and a message said there comes back into the chat list.
	[Fact]
	public void ChatLogsInJoinsTheBestRoomAndSaysAMessage()
	{
		GameBoot.LogIn();
		ManagerChat chat = ManagerChat.getThis();
		// The chat's XMPP delegate is private to ManagerChat; its Update calls login five seconds after the
		// game session logs in, and joinBestRoom five seconds after the room is known: the test calls both.
		object chatDelegate = GameBoot.Field(chat, "m_kChatDelegate");
		Func<string> status = () => chatDelegate.GetType().GetProperty("Status").GetValue(chatDelegate).ToString();
		if (status() == "E_NOT_LOGGED") chatDelegate.GetType().GetMethod("login").Invoke(chatDelegate, null);
		Assert.Equal("E_LOGGING", status());
		Assert.False(XMPPManager.SharedInstance.IsConnected());
		NativeEventsManager.SharedInstance.onNativeEvent("{\"EVENT_TYPE\":\"EventTypeXMPP\",\"EVENT_NAME\":\"XMPPConnected\"}");
		Assert.True(GameBoot.RunUntil(() => status() == "E_PREPARING_ROOM", 10), GameBoot.Log);
		string room = (string)chatDelegate.GetType().GetProperty("RoomName").GetValue(chatDelegate);
		Assert.Equal("main_" + TranslationsManager.Instance.ISO, room);
		chatDelegate.GetType().GetMethod("joinBestRoom").Invoke(chatDelegate, null);
		NativeEventsManager.SharedInstance.onNativeEvent("{\"EVENT_TYPE\":\"EventTypeXMPP\",\"EVENT_NAME\":\"XMPPJoinRoom\",\"EVENT_PARAMS\":{\"roomName\":\"" + room + "\"}}");
		Assert.True(chat.IsLogged);
		chat.sendMessage("hello");
		NativeEventsManager.SharedInstance.onNativeEvent("{\"EVENT_TYPE\":\"EventTypeXMPP\",\"EVENT_NAME\":\"XMPPNewMessage\",\"EVENT_PARAMS\":{\"roomName\":\"" + room + "\",\"userID\":\"" + GameSessionManager.SharedInstance.GetUID() + "\",\"message\":\"hello\",\"timestamp\":\"1000\"}}");
		Assert.Equal("hello", chat.LastMessage.mText);
		NativeEventsManager.SharedInstance.onNativeEvent("{\"EVENT_TYPE\":\"EventTypeXMPP\",\"EVENT_NAME\":\"XMPPDisconnected\"}");
		Assert.Equal("E_NOT_LOGGED", status());
	}

	// The cheats tab's quality slider names the level, stores it and applies it.
	[Fact]
	public void CheatsQualitySliderSetsTheLevel()
	{
		GameBoot.Ensure();
		int level = GlobalConfiguration.QUALITY_SETTINGS_LEVEL;
		GameObject tab = new GameObject("TabCheats");
		try
		{
			GameObject quality = GameBoot.Child(tab, "QualitySettingsLevel");
			Slider slider = GameBoot.Child(quality, "Slider", typeof(Slider)).GetComponent<Slider>();
			slider.maxValue = 3;
			Text label = GameBoot.Child(quality, "Label", typeof(Text)).GetComponent<Text>();
			tab.AddComponent<TabCheats>().configure();
			slider.value = 2;
			Assert.Equal("High", label.text);
			Assert.Equal(2, GlobalConfiguration.QUALITY_SETTINGS_LEVEL);
		}
		finally
		{
			UnityEngine.Object.Destroy(tab);
			GlobalConfiguration.QUALITY_SETTINGS_LEVEL = level;
			QualitySettingsManager.SharedInstance.ConfigureQualitySettingsLevel();
		}
	}

	// The five curves with overshoot or a break, got by type as a move gets them, give 0 at the
	// start, a number at the middle and 1 at the end; AccelBreak rises through the middle, BackOut is past 1 there.
	[Fact]
	public void EaseCurvesByTypeRunFromZeroToOne()
	{
		foreach (IEaseFunction.eType type in new[] { IEaseFunction.eType.E_ACCEL_BREAK, IEaseFunction.eType.E_BACK_IN, IEaseFunction.eType.E_BACK_IN_OUT, IEaseFunction.eType.E_BACK_OUT, IEaseFunction.eType.E_CIRC_IN })
		{
			IEaseFunction ease = IEaseFunction.create(type);
			Assert.Equal(0f, ease.getValue(0f, 2f), 4);
			Assert.False(float.IsNaN(ease.getValue(1f, 2f)), type.ToString());
			Assert.Equal(1f, ease.getValue(2f, 2f), 4);
		}
		float middle = IEaseFunction.create(IEaseFunction.eType.E_ACCEL_BREAK).getValue(1f, 2f);
		Assert.True(middle > 0f && middle < 1f, middle.ToString());
		Assert.True(IEaseFunction.create(IEaseFunction.eType.E_BACK_OUT).getValue(1f, 2f) > 1f);
	}

	// A model turned to the front while it auto-rotates stops there, then auto-rotation resumes.
	[Fact]
	public void TactileFrontStopsThenAutoRotationResumes()
	{
		GameBoot.Ensure();
		GameObject model = new GameObject("TactileModel");
		TactileController tactile = new GameObject("TactileArea").AddComponent<TactileController>();
		tactile.configure(model, true, false, 30f, 0f);
		for (int i = 0; i < 6; i++) Player.RunFrame(1f / 30f);
		tactile.front();
		// The 0.1 s turn to the front ends within 6 frames of 1/30 s.
		for (int i = 0; i < 6; i++) Player.RunFrame(1f / 30f);
		float frontY = model.transform.eulerAngles.y;
		Assert.InRange(frontY, 180f, 181f);
		for (int i = 0; i < 30; i++) Player.RunFrame(1f / 30f);
		Assert.True(model.transform.eulerAngles.y > frontY + 1f, frontY + " " + model.transform.eulerAngles.y);
		UnityEngine.Object.Destroy(tactile.gameObject);
		UnityEngine.Object.Destroy(model);
	}

	// Two Canvas3D on their own layers share one light, which lights both layers.
	[Fact]
	public void Canvas3DSharedLightLightsEveryLayer()
	{
		GameBoot.Ensure();
		Canvas3D first = new GameObject("Canvas3DFirst").AddComponent<Canvas3D>();
		Canvas3D second = new GameObject("Canvas3DSecond").AddComponent<Canvas3D>();
		first.configure();
		second.configure();
		Assert.NotEqual(first.Layer, second.Layer);
		int mask = GameObject.Find("PopupLightCanvas").GetComponent<Light>().cullingMask;
		Assert.NotEqual(0, mask & (1 << LayerMask.NameToLayer(first.Layer)));
		Assert.NotEqual(0, mask & (1 << LayerMask.NameToLayer(second.Layer)));
		UnityEngine.Object.DestroyImmediate(second.gameObject);
		UnityEngine.Object.DestroyImmediate(first.gameObject);
	}

	// The game loop hands the asset bundle manager over at start; a bundle that is not downloaded
	// is reported, and an asset load from it ends with nothing.
	[Fact]
	public void AssetBundleManagerIsSetAndReportsMissingBundles()
	{
		GameBoot.Ensure();
		Assert.True(ResourcesManager.SharedInstance.m_bIsAssetBundleManagerInitialised);
		int start = GameBoot.Log.Length;
		ResourcesManager.SharedInstance.LoadDLC("creatures/dlc.prefab");
		Assert.Contains("ASSET_TYPE_PREFAB", GameBoot.LogSince(start));
		Assert.Contains("is not", GameBoot.LogSince(start));
		AssetBundles.AssetBundleLoadAssetOperation op = AssetBundles.AssetBundleManagerImpl.Instance.LoadAssetAsync("creatures", "dlc", typeof(GameObject));
		Assert.True(GameBoot.RunUntil(() => op.IsDone(), 5));
		Assert.Null(op.GetAsset<GameObject>());
	}

	// Export with inputs missing lists every missing one; with all set it reads both XML files and
	// hands the server address to the exporter.
	[Fact]
	public void ExporterSettingsExportChecksItsInputs()
	{
		ExporterSettings settings = ScriptableObject.CreateInstance<ExporterSettings>();
		ExporterSettingsEditor editor = ScriptableObject.CreateInstance<ExporterSettingsEditor>();
		editor.target = settings;
		GameObject converter = new GameObject("XmlConverter", typeof(XmlConverter));
		GUILayout.PressedButton = "Export";
		try
		{
			settings.m_strOASISUrl = "OASIS URL";
			editor.OnInspectorGUI();
			Assert.Equal("OasisUrl not completed;ContentXML not set;TrackingEventsXML not set;", GameBoot.Field(editor, "m_strError"));
			settings.m_strOASISUrl = "http://127.0.0.1:1/oasis";
			settings.m_ContentXMLFile = Resources.Load<TextAsset>("Content/tutorialDefinitions");
			settings.m_TrackingEventsXMLFile = Resources.Load<TextAsset>("Content/tutorialDefinitions");
			editor.OnInspectorGUI();
			Assert.Equal("", GameBoot.Field(editor, "m_strError"));
			Assert.Equal("http://127.0.0.1:1/oasis", SmartFoxManager.SharedInstance.m_strOasisURL);
		}
		finally
		{
			GUILayout.PressedButton = null;
			UnityEngine.Object.Destroy(converter);
		}
	}

	// An empty URL field is as unfilled as the placeholder: Export lists it and exports nothing.
	[Theory]
	[InlineData("")]
	[InlineData(null)]
	public void ExporterSettingsExportRefusesAnEmptyUrl(string url)
	{
		ExporterSettings settings = ScriptableObject.CreateInstance<ExporterSettings>();
		ExporterSettingsEditor editor = ScriptableObject.CreateInstance<ExporterSettingsEditor>();
		editor.target = settings;
		settings.m_strOASISUrl = url;
		settings.m_ContentXMLFile = Resources.Load<TextAsset>("Content/tutorialDefinitions");
		settings.m_TrackingEventsXMLFile = Resources.Load<TextAsset>("Content/tutorialDefinitions");
		string exported = SmartFoxManager.SharedInstance.m_strOasisURL;
		GameObject converter = new GameObject("XmlConverter", typeof(XmlConverter));
		GUILayout.PressedButton = "Export";
		try
		{
			editor.OnInspectorGUI();
			Assert.Equal("OasisUrl not completed;", GameBoot.Field(editor, "m_strError"));
			Assert.Equal(exported, SmartFoxManager.SharedInstance.m_strOasisURL);
		}
		finally
		{
			GUILayout.PressedButton = null;
			UnityEngine.Object.Destroy(converter);
		}
	}

	// The "triggered_missions" steps of tutorialDefinitions run through TutorialManager: on the
	// Missions screen out of battle the guide's dialog shows its message, two seconds later it is hidden
	// and the group is saved on the server (tutorial/module/completed), and the group counts as complete.
	[Fact]
	public void MissionsTutorialShowsItsMessageAndSavesTheGroup()
	{
		GameBoot.LogIn();
		TutorialManager tutorial = TutorialManager.Instance;
		tutorial.DeleteTutorialComplete("triggered_missions");
		Assert.False(tutorial.IsGroupComplete("triggered_missions"));
		// The Missions screen, TutorialDialog and TutorialVeil prefabs are not written: both are built with the children
		// the code looks up by name, and the screen is opened on the normal layer under its name.
		GameObject missions = GameBoot.Root("Missions", typeof(ScreenMissions));
		GameBoot.Screens["Missions"] = missions;
		UIManager.Instance.addElementToLayer(missions, UIManager.eUILayer.E_NORMAL_UI);
		GameObject dialog = GameBoot.Root("TutorialDialog");
		GameBoot.Child(dialog, "MessageBody", typeof(Text));
		GameBoot.Child(dialog, "Name", typeof(Text));
		GameBoot.Child(dialog, "InputBlocker", typeof(Image), typeof(CanvasGroup));
		GameBoot.Child(dialog, "CharacterArtL", typeof(Image));
		GameBoot.Child(dialog, "CharacterArtR", typeof(Image));
		GameBoot.Child(dialog, "ButtonSkip");
		GameBoot.Child(dialog, "TapToContinueLabel");
		dialog.AddComponent<TutorialDialog>().reset(null);
		GameBoot.SetField(typeof(TutorialFactory), "_messageObject", dialog);
		if (GameBoot.Field(tutorial, "_goVeil") == null) GameBoot.SetField(tutorial, "_goVeil", GameBoot.Root("TutorialVeil"));
		int start = GameBoot.Log.Length;
		try
		{
			Assert.True(GameBoot.RunUntil(() => GameBoot.Log.IndexOf("Step = triggered_missions_1", start) >= 0, 10), GameBoot.LogSince(start));
			Assert.Equal("TID_TUTORIAL_MISSIONS", dialog.GetComponent<TutorialDialog>().getConversation().GetSentence()._text);
			Assert.True(GameBoot.RunUntil(() => tutorial.IsGroupComplete("triggered_missions"), 10), GameBoot.LogSince(start));
			Assert.True(GameBoot.RunUntil(() => GameBoot.Log.IndexOf("tutorial/module/completed", start) >= 0, 10), GameBoot.LogSince(start));
		}
		finally
		{
			ScreenManager.Instance.close(missions);
			if (dialog != null) UnityEngine.Object.Destroy(dialog);
			GameBoot.SetField(typeof(TutorialFactory), "_messageObject", null);
		}
	}

	// A popup's UIFX fade runs on appear (alpha 0 to 1, then idle) and on close (1 to 0), after which
	// the popup is removed.
	[Fact]
	public void PopupFadesInAndOutThroughItsUIFX()
	{
		GameBoot.Ensure();
		GameObject popup = GameBoot.Root("FXPopup");
		PopupDebug debug = popup.AddComponent<PopupDebug>();
		GameBoot.SetField(popup.AddComponent<UIFXAppearFade>(), "Time", 0.5f);
		GameBoot.SetField(popup.AddComponent<UIFXDisappearFade>(), "Time", 0.5f);
		Assert.True(GameBoot.RunUntil(() => popup.GetComponent<CanvasGroup>() != null && popup.GetComponent<CanvasGroup>().alpha > 0f, 5));
		Assert.True(popup.GetComponent<CanvasGroup>().alpha < 1f);
		Assert.True(GameBoot.RunUntil(() => !debug.HasAppearingFXs && popup.GetComponent<CanvasGroup>().alpha == 1f, 5));
		debug.close();
		Assert.True(GameBoot.RunUntil(() => popup == null || popup.GetComponent<CanvasGroup>().alpha < 1f, 5));
		Assert.True(GameBoot.RunUntil(() => popup == null, 5));
	}

	// Messages logged from another thread (as the network thread logs) while the console reads them
	// keep the console's list whole: reads never fail, and the last 100 are kept.
	[Fact]
	public void ConsoleMessagesLoggedFromAnotherThreadWhileRead()
	{
		GameBoot.Ensure();
		System.Threading.Thread worker = new System.Threading.Thread(() => { for (int i = 0; i < 20000; i++) Debug.TaggedLog("UiToolsThread", i); });
		Assert.DoesNotContain(null, Debug.getAllMessages());
		worker.Start();
		while (worker.IsAlive)
			Assert.DoesNotContain(null, Debug.getAllMessages());
		List<Debug.TMessage> all = Debug.getAllMessages();
		Assert.Equal(100, all.Count);
		Assert.Equal(19999, all.FindLast(m => m.Tag == "UiToolsThread").Object);
	}

	// The cheats tab's console toggle turns the debug console on, asks for the Debug screen (whose
	// prefab is not written) and tells the cheats popup, whose message fades out through VisualFXManager's alpha
	// effect; the console lists the last 100 messages by tag.
	[Fact]
	public void CheatsConsoleToggleAndLogConsoleMessages()
	{
		GameBoot.Ensure();
		bool enabled = GlobalConfiguration.DEBUG_ENABLED;
		GameObject popup = GameBoot.Root("Cheats");
		try
		{
			Text text = GameBoot.Child(GameBoot.Child(popup, "Actions"), "Text", typeof(CanvasGroup), typeof(Text)).GetComponent<Text>();
			PopupDebug debug = popup.AddComponent<PopupDebug>();
			debug.configure();
			Assert.Equal(0f, text.GetComponent<CanvasGroup>().alpha);
			GameObject tabGO = GameBoot.Child(popup, "TabCheats");
			Toggle console = GameBoot.Child(tabGO, "DebugConsole", typeof(Toggle)).GetComponent<Toggle>();
			TabCheats tab = tabGO.AddComponent<TabCheats>();
			tab.Parent = debug;
			GlobalConfiguration.DEBUG_ENABLED = false;
			tab.configure();
			// The network thread logs each request it sends: the ones still queued go first.
			Assert.True(GameBoot.RunUntil(() => ((System.Collections.IList)GameBoot.Field(NetworkManager.SharedInstance, "m_kPendingNetworkRequests")).Count == 0, 10));
			int start = GameBoot.Log.Length;
			console.isOn = true;
			Assert.True(GlobalConfiguration.DEBUG_ENABLED);
			Assert.Equal("Debug console enabled", text.text);
			Assert.Contains("Screen <color=#ffffff>Debug</color> has no prefab", GameBoot.LogSince(start));
			CanvasGroup fade = text.GetComponent<CanvasGroup>();
			debug.update();
			Assert.True(fade.alpha > 0.9f);
			Assert.True(GameBoot.RunUntil(() => { debug.update(); return fade.alpha == 0f; }, 5));
			for (int i = 0; i <= 100; i++)
				Debug.TaggedLog("UiToolsTests", i);
			List<Debug.TMessage> mine = Debug.getMessagesByTag("UiToolsTests");
			Assert.Contains("UiToolsTests", Debug.getAllTags());
			Assert.Equal(100, Debug.getAllMessages().Count);
			Assert.Equal(100, mine[mine.Count - 1].Object);
			Assert.DoesNotContain(mine, m => (int)m.Object == 0);
		}
		finally
		{
			UnityEngine.Object.Destroy(popup);
			GlobalConfiguration.DEBUG_ENABLED = enabled;
		}
	}
}
