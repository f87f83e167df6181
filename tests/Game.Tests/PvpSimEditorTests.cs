using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PvpSimEditorTests
{
	// The Tickets popup as its prefab holds it: amounts, slider and OK button found by name.
	static PopupTickets TicketsPopup(string difficultySku)
	{
		GameObject root = new GameObject("Tickets");
		GameBoot.Child(GameBoot.Child(root, "PotionsAmount"), "Label", typeof(Text));
		foreach (string name in new[] { "AmountInstantTickets", "AmountEnergy", "Data1", "Data2" })
			GameBoot.Child(root, name, typeof(Text));
		GameBoot.Child(root, "Slider", typeof(Slider));
		GameBoot.Child(root, "ButtonOk", typeof(Button));
		PopupTickets popup = root.AddComponent<PopupTickets>();
		popup.configure(difficultySku);
		return popup;
	}

	static Transform Find(Component c, string name)
	{
		foreach (Transform t in c.GetComponentsInChildren<Transform>(true))
			if (t.name == name) return t;
		return null;
	}

	// Two instant runs of a level spend 2 tickets and twice its energy, and dungeon/instant
	// brings the rolled rewards (sc) to the reward popup; a new login restores the tickets and sc.
	[Fact]
	public void TicketsSkipSpendsTicketsAndEnergyAndGrantsRewards()
	{
		ManagerGameFlow flow = GameBoot.LogIn();
		PlayerProfile profile = PlayerProfile.Instance;
		profile.setCurrency(Currency.eType.E_TICKETS, 3);
		profile.setCurrency(Currency.eType.E_ENERGY, 30);
		PopupTickets popup = TicketsPopup("dl_1_2");
		Assert.Equal(3f, Find(popup, "Slider").GetComponent<Slider>().maxValue);
		Find(popup, "Slider").GetComponent<Slider>().value = 2;
		Assert.Equal("8", Find(popup, "AmountEnergy").GetComponent<Text>().text);
		UIRewardsHelper.sTempRewards = null;
		float sc = profile.getCurrency(Currency.eType.E_SOFT);
		Find(popup, "ButtonOk").GetComponent<Button>().onClick.Invoke();
		Assert.True(GameBoot.RunUntil(() => UIRewardsHelper.sTempRewards != null && flow.hasPendingActions(), 20), GameBoot.Log);
		Assert.Equal(1f, profile.getCurrency(Currency.eType.E_TICKETS));
		Assert.Equal(22f, profile.getCurrency(Currency.eType.E_ENERGY));
		// rewardsInstant "sc:150", rolled for both runs and granted when the action applies.
		Assert.Equal(sc + 300, profile.getCurrency(Currency.eType.E_SOFT));
		Assert.Contains(UIRewardsHelper.sTempRewards, r => r is TProcessedRewardSC);
		GameBoot.Resync();
		Assert.Equal((1f, sc + 300), (profile.getCurrency(Currency.eType.E_TICKETS), profile.getCurrency(Currency.eType.E_SOFT)));
		UnityEngine.Object.Destroy(popup.gameObject);
	}

	// The runs offered are bounded by both tickets and energy (dl_1_2 costs 4 energy a run).
	[Theory]
	[InlineData(5, 13, 3)]
	[InlineData(2, 40, 2)]
	public void TicketsRunsOfferedAreBoundedByTicketsAndEnergy(int tickets, int energy, int runs)
	{
		GameBoot.LogIn();
		PlayerProfile.Instance.setCurrency(Currency.eType.E_TICKETS, tickets);
		PlayerProfile.Instance.setCurrency(Currency.eType.E_ENERGY, energy);
		PopupTickets popup = TicketsPopup("dl_1_2");
		Assert.Equal(runs, Find(popup, "Slider").GetComponent<Slider>().maxValue);
		Assert.Equal(runs.ToString(), Find(popup, "Data2").GetComponent<Text>().text);
		UnityEngine.Object.Destroy(popup.gameObject);
	}

	// Without a ticket nothing is spent and no instant run is sent (the shop is offered).
	[Fact]
	public void TicketsWithoutTicketsSpendNothing()
	{
		GameBoot.LogIn();
		PlayerProfile.Instance.setCurrency(Currency.eType.E_TICKETS, 0);
		PlayerProfile.Instance.setCurrency(Currency.eType.E_ENERGY, 30);
		PopupTickets popup = TicketsPopup("dl_1_1");
		UIRewardsHelper.sTempRewards = null;
		int log = GameBoot.Log.Length;
		Find(popup, "ButtonOk").GetComponent<Button>().onClick.Invoke();
		Assert.True(GameBoot.RunUntil(() => GameBoot.LogSince(log).Contains("DialogConfirmGoToShop"), 5), GameBoot.Log);
		Assert.Equal(30f, PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY));
		Assert.Equal(0f, PlayerProfile.Instance.getCurrency(Currency.eType.E_TICKETS));
		Assert.Null(UIRewardsHelper.sTempRewards);
		UnityEngine.Object.Destroy(popup.gameObject);
	}

	class RecordingReceiver : IReceiver
	{
		public int Executed;
		public override eFamily Family { get { return eFamily.E_INSTANT; } }
		public override void execute() { Executed++; }
	}

	// A hit group of CharacterHitManager delivered by _owner's animation, as end() leaves it.
	static RecordingReceiver AwaitHitOf(GameObject owner)
	{
		Type groupType = typeof(CharacterHitManager).GetNestedType("THitGroup", BindingFlags.NonPublic);
		object group = Activator.CreateInstance(groupType);
		RecordingReceiver receiver = new RecordingReceiver();
		groupType.GetField("mOwner").SetValue(group, owner);
		((List<CharacterHitManager.THitInfo>)groupType.GetField("mHits").GetValue(group)).Add(new CharacterHitManager.THitInfo(false, null));
		((List<IReceiver>)groupType.GetField("mReceivers").GetValue(group)).Add(receiver);
		((List<List<int>>)groupType.GetField("mReceiverHits").GetValue(group)).Add(new List<int> { 0 });
		((System.Collections.IList)GameBoot.Field(CharacterHitManager.Instance, "mGroups")).Add(group);
		return receiver;
	}

	// The editor picks a model, an action with a particle and a hit event is added and saved;
	// the game's own loader reads the saved ActionsData back, and the action, played by its game action
	// name through ActionsManager.PlayAction, shows the particle and lands its hit through
	// CharacterHitManager.consume.
	[Fact]
	public void ActionsEditorSavesActionsThatTheBattlePlays()
	{
		GameBoot.Ensure();
		const string folder = "Scene/Creatures/AETestModel";
		string model = folder + "/AETestModel", data = folder + "/ActionsData/" + AEEditorManager.c_strActionsDataDataFile;
		GameObject prefab = new GameObject("AETestModel");
		GameBoot.Child(prefab, "Model");
		GameBoot.Prime(model, prefab);
		GameBoot.Prime(folder + "/AETestSpark", new GameObject("AETestSpark"));
		AEEditorManager editor = new GameObject("AEEditorManager").AddComponent<AEEditorManager>();
		GameObject ui = new GameObject("UI");
		GameBoot.Child(GameBoot.Child(ui, "AEMainModelSelectionMenu"), "Canvas", typeof(Canvas));
		Canvas listCanvas = GameBoot.Child(GameBoot.Child(ui, "AEActionsListMenu"), "Canvas", typeof(Canvas)).GetComponent<Canvas>();
		listCanvas.enabled = false;
		AnimatorManager played = null;
		try
		{
			Assert.True(AEEditorManager.IsInActionsEditor());
			// The main menu's actions list button is refused before a model is picked.
			editor.onPressedMenuButton(0);
			Assert.Equal(AEEditorManager.EEditorState.E_EDITOR_STATE_SELECT_MODEL, AEEditorManager.s_eEditorState);
			Assert.False(listCanvas.enabled);
			editor.SelectModel(model, data);
			Assert.True(editor.m_kCurrentlyEventsControllerOverlay.m_bIsAEGameEventsController);
			CharacterAction action = editor.m_kCurrentlyEditingActions.AddAction("Punch");
			action.m_strAssignedGameAction = "ACTION_ATTACK";
			action.m_iNeutralActionTimeMS = 300;
			action.AddTimeLineEvent(new ActionEvent { m_strAEEffectName = "AEEffectParticle", m_fStartingTime = 0f, m_fDurationTime = 0.4f, m_strAEEffectJSONData = "{\"ParticleSelected\":\"AETestSpark\",\"ParticlePath\":\"" + folder + "/\",\"ParticleScale\":1,\"ParticleOffset\":\"0,0,0\"}" });
			action.AddTimeLineEvent(new ActionEvent { m_strAEEffectName = "AEEffectHit", m_fStartingTime = 0.5f, m_fDurationTime = 0.1f, m_strAEEffectJSONData = "{}" });
			editor.m_kCurrentlyEditingAction = action;
			editor.SaveActionsData();
			UnityEngine.Object.DestroyImmediate(editor.gameObject);
			Assert.False(AEEditorManager.IsInActionsEditor());

			played = CharacterHelper.CreateAnimatorManager(model, false, false, "");
			ActionsData loaded = played.Prefab.GetComponent<AEEventsController>().m_kActionsData;
			Assert.NotSame(editor.m_kCurrentlyEditingActions, loaded);
			CharacterAction back = Assert.Single(loaded.m_kCharacterActions);
			Assert.Equal("Punch", back.m_strActionName);
			Assert.Equal(new[] { "AEEffectParticle", "AEEffectHit" }, back.m_kActionEvents.ConvertAll(e => e.m_strAEEffectName));
			Assert.Equal(0.5f, back.m_kActionEvents[1].m_fStartingTime);

			RecordingReceiver receiver = AwaitHitOf(played.Prefab);
			Assert.NotNull(ActionsManager.SharedInstance.PlayAction(played.Prefab, new GameObject("Rival"), "ACTION_ATTACK", false));
			// The 3D particle event shows its particle, the hit event lands the hit.
			Assert.True(GameBoot.RunUntil(() => GameObject.Find("AETestSpark(Clone)") != null, 5), GameBoot.Log);
			Assert.True(GameBoot.RunUntil(() => receiver.Executed > 0, 5), GameBoot.Log);
			Assert.Equal(1, receiver.Executed);
			Assert.False(CharacterHitManager.Instance.hasPending());
		}
		finally
		{
			if (editor) UnityEngine.Object.DestroyImmediate(editor.gameObject);
			UnityEngine.Object.DestroyImmediate(ui);
			UnityEngine.Object.DestroyImmediate(editor.m_kPlayerAnchor);
			editor.m_pRivals.ForEach(UnityEngine.Object.DestroyImmediate);
			if (played != null) played.destroy();
			CharacterHitManager.Instance.reset();
			GameBoot.Unprime();
			Directory.Delete(Path.Combine(Resources.Root, folder), true);
		}
	}

	// The PVPMain screen as its prefab holds it: tab buttons and the four tabs, SetDefense with its
	// defender holders and buttons.
	static ScreenPVPMain PvpMainScreen()
	{
		GameObject root = new GameObject("PVPMain");
		GameObject buttons = GameBoot.Child(root, "ButtonGroup");
		for (int i = 0; i < 4; i++) GameBoot.Child(buttons, "Button" + i, typeof(Image), typeof(Button));
		foreach (string tab in new[] { "Main", "Leagues", "Historic" }) GameBoot.Child(root, tab, typeof(CanvasGroup));
		GameObject defense = GameBoot.Child(root, "SetDefense", typeof(CanvasGroup));
		for (int i = 0; i < 4; i++)
		{
			GameObject holder = GameBoot.Child(defense, "Creature" + i);
			GameBoot.Child(holder, "Anchor", typeof(RawImage), typeof(CanvasGroup));
			GameBoot.Child(holder, "CreatureBasicInfo", typeof(CanvasGroup), typeof(ScreenPVPMainCreatureBasicInfo));
		}
		GameBoot.Child(defense, "ButtonTestDefense", typeof(Button));
		GameBoot.Child(defense, "ButtonSetDefense", typeof(Button));
		GameBoot.Child(defense, "GlowHighlightedHolder", typeof(CanvasGroup));
		defense.AddComponent<ScreenPVPMainSetDefense>();
		ScreenPVPMain screen = root.AddComponent<ScreenPVPMain>();
		screen.configure();
		return screen;
	}

	// The PVP main screen starts matchmaking and shows the defense tab; a creature tapped into
	// a holder is saved as defender on the server, and the selection of a battle against another player
	// gets that defence as the enemy; its battle runs from pvp/battle/start to pvp/battle/end, whose win
	// (pvp_rewards' sc:200) the server keeps.
	[Fact]
	public void PvpDefenseIsSavedAndVersusMeGetsOwnTeamAsEnemy()
	{
		ManagerGameFlow flow = GameBoot.LogIn();
		// A player of six creatures or more, more than the arena places (the stones give them).
		while (CreatureManager.Instance.CountObtained < 6)
		{
			flow.addActionGatchaStone(IDManager.Instance.generateNewID(IDManager.eKeyType.E_CREATURES).ToString(), "stone_small", false, false, (i, s) => CreatureManager.Instance.addCreature(i, s));
			GameBoot.Settle();
		}
		ScreenPVPMain screen = PvpMainScreen();
		Assert.True(GameBoot.RunUntil(() => (ManagerConfigurePVPBattle.eStatus)GameBoot.Field(ManagerConfigurePVPBattle.getThis(), "mStatus") == ManagerConfigurePVPBattle.eStatus.E_FINISHED, 20), GameBoot.Log);
		Assert.Equal(1f, Find(screen, "SetDefense").GetComponent<CanvasGroup>().alpha);
		Assert.Equal(0f, Find(screen, "Main").GetComponent<CanvasGroup>().alpha);

		// The player taps a creature card of the list: it fills the first free holder, then the
		// defense is set.
		string id = CreatureManager.Instance.ObtainedSkus[0];
		ListCreatureCircularCard card = new GameObject("Card").AddComponent<ListCreatureCircularCard>();
		card.setUp(id, CreatureStats.eMode.E_NONE);
		ScreenPVPMainSetDefense defense = Find(screen, "SetDefense").GetComponent<ScreenPVPMainSetDefense>();
		GameBoot.Call(defense, "__tap", card.gameObject);
		Assert.Equal(id, defense.IDs);
		Assert.Equal(1f, Find(screen, "Creature0").transform.Find("Anchor").GetComponent<CanvasGroup>().alpha);
		Find(screen, "ButtonSetDefense").GetComponent<Button>().onClick.Invoke();
		Assert.True(GameBoot.RunUntil(() => flow.hasPendingActions(), 20), GameBoot.Log);

		// The defenders come back from the server with the universe; the versus-me battle (auto) takes
		// them as its enemies.
		PVPManager.Instance.setDefenseData(SimpleJSON.JSON.Parse("[]"));
		flow.addActionUniverse();
		Assert.True(GameBoot.RunUntil(() => flow.hasPendingActions() && PVPManager.Instance.DefenseCreatures.Count > 0, 20), GameBoot.Log);
		Assert.Equal(new[] { id }, PVPManager.Instance.DefenseCreatures);

		// The selection of a battle against another player asks the server for the PVP data the enemy
		// is made of (the player's own, as the screen asks it): the defence team, not all creatures.
		GameObject selection = new GameObject("CharacterSelectionPVP");
		GameBoot.Child(selection, "Start", typeof(Button));
		GameBoot.Child(selection, "Auto", typeof(Button));
		selection.AddComponent<ScreenCharacterSelectionPVP>().configure(false.ToString());
		Assert.True(GameBoot.RunUntil(() => flow.hasPendingActions() && PVPManager.Instance.EnemyInfo != null, 20), GameBoot.Log);
		Assert.Equal(new[] { id }, PVPManager.Instance.EnemyInfo.Enemies.Keys);

		// With the creature in a holder (as its setUp leaves it), Start sends pvp/battle/start and its reply starts the
		// battle on the PVP level against the defenders; fought (the enemies kept at 1 life) to the victory, whose loot
		// popup sends pvp/battle/end.
		GameObject holder = new GameObject("CreatureHolder", typeof(CreatureHolder));
		GameBoot.SetField(holder.GetComponent<CreatureHolder>(), "mWithStats", true);
		GameBoot.SetField(holder.GetComponent<CreatureHolder>(), "mSku", id);
		GameBoot.SetField(selection.GetComponent<ScreenCharacterSelectionPVP>(), "mGOHolders", new List<GameObject> { holder });
		float sc = PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT);
		GameBoot.StartBattleWorld(true);
		GameBoot.Prime("UI/Popups/PopupVictoryLootPVP", new GameObject("PopupVictoryLootPVP", typeof(PopupVictoryLootPVP)));
		object state = GameBoot.Field(flow, "mState");
		GameBoot.SetField(flow, "mState", ManagerGameFlow.eGameState.E_ARENA_SELECT);
		int log = GameBoot.Log.Length;
		try
		{
			Find(selection.GetComponent<ScreenCharacterSelectionPVP>(), "Start").GetComponent<Button>().onClick.Invoke();
			Scene scene = null;
			Assert.True(GameBoot.RunUntil(() => ScreenManager.Instance.exists("UI") && (scene = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>().GameScene) != null && scene.Allies.Count > 0, 20), GameBoot.LogSince(log));
			Assert.Contains("\"action\":\"pvp/battle/start\",\"args\":{\"versusMe\":false", GameBoot.LogSince(log));
			Assert.Equal(PVPManager.LEVEL_SKU, scene.CurrentSceneConfig.LevelSku);
			// At the first turn that waits for them, the player taps Auto.
			Assert.True(GameBoot.RunUntil(() => GameBoot.Field(scene, "_mCurrentState").ToString() == "E_WAIT_FOR_SELECTION", 20), GameBoot.LogSince(log));
			ScreenManager.Instance.enqueue("UI").transform.Find("Auto").GetComponent<Button>().onClick.Invoke();
			Assert.True(GameBoot.RunUntil(() =>
			{
				foreach (GameObject e in scene.Enemies)
				{
					Creature c = e.GetComponent<Creature>();
					if (!c.IsDead && c.Life > 1f) c.changeLife(1f - c.Life, Creature.eLifeAddType.E_BY_POISON);
				}
				return GameBoot.Log.IndexOf("\"action\":\"pvp/battle/end\",\"ares\"", log) >= 0 && flow.hasPendingActions();
			}, 60), GameBoot.LogSince(log));
			Assert.Equal(ManagerGameFlow.eGameState.E_VICTORY, GameBoot.Field(flow, "mState"));
			Assert.Equal(sc + 200, PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT));
		}
		finally
		{
			GameBoot.EndBattleWorld();
			GameBoot.SetField(flow, "mState", state);
			UnityEngine.Object.Destroy(holder);
			UnityEngine.Object.Destroy(selection);
			UnityEngine.Object.Destroy(screen.gameObject);
			UnityEngine.Object.Destroy(card.gameObject);
		}
		// The server kept it: a new login shows the sc the game showed.
		GameBoot.LogIn();
		Assert.Equal(sc + 200, PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT));
	}

	// The balancing popup as its prefab holds it.
	static PopupGamePlaySimBalancing BalancingPopup()
	{
		GameObject root = new GameObject("GameplaySimBalancing");
		GameBoot.Child(GameBoot.Child(root, "Title"), "Text", typeof(Text));
		GameBoot.Child(root, "TestResultsText", typeof(Text));
		GameBoot.Child(root, "SpellsToggle", typeof(Toggle));
		GameBoot.Child(root, "RunesToggle", typeof(Toggle));
		GameBoot.Child(root, "StartButton", typeof(Button));
		PopupGamePlaySimBalancing popup = root.AddComponent<PopupGamePlaySimBalancing>();
		popup.configure();
		return popup;
	}

	// Start of the balancing tool reads its battle definitions and creates the allies entry's
	// creatures; each battle is fought three times as a simulated auto battle (100x speed) on the
	// level_0001 arena against a fake level of one wave holding the battle's creatures, and its victory
	// rate is written as "battle:rate" before all tests are done.
	[Fact]
	public void BalancingToolSimulatesEveryBattleAndReportsVictoryRates()
	{
		GameBoot.LogIn();
		GameBoot.StartBattleWorld(true);
		GameBoot.Prime("UI/Popups/PopupGameplaySimBalancing", BalancingPopup().gameObject);
		List<string> before = CreatureManager.Instance.ObtainedSkus;
		float speed = GlobalConfiguration.SPEED_MULTIPLIER;
		GameObject go = PopupManager.Instance.enqueue("GameplaySimBalancing", "GameplaySimBalancing", string.Empty, UIManager.eUILayer.E_DEBUG_UI);
		PopupGamePlaySimBalancing popup = go.GetComponent<PopupGamePlaySimBalancing>();
		try
		{
			popup.StartSimulation();
			Assert.Equal(new[] { "creature_1fire", "creature_3water", "creature_4earth" }, CreatureManager.Instance.ObtainedSkus.FindAll(id => !before.Contains(id)).ConvertAll(id => CreatureManager.Instance.get(id).Sku));
			Text results = Find(popup, "TestResultsText").GetComponent<Text>();
			// Every enemy is kept at 1 life (as by a poison tick), so each battle ends at the allies' first hit.
			Assert.True(GameBoot.RunUntil(() =>
			{
				if (ScreenManager.Instance.exists("UI"))
				{
					Scene scene = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>().GameScene;
					foreach (GameObject enemy in scene.Enemies)
					{
						Creature c = enemy.GetComponent<Creature>();
						if (!c.IsDead && c.Life > 1f) c.changeLife(1f - c.Life, Creature.eLifeAddType.E_BY_POISON);
					}
					// A restarted wave replays no intro: the scene's camera rig (not built) ends its next
					// cinematic, which sets the camera.
					if (scene.CurrentSceneConfig.CurrentScenario != null && !scene.CurrentSceneConfig.CurrentScenario.FinishedIntro)
						CameraManager.SharedInstance.onCameraCinematicFinished(Vector3.zero, Quaternion.identity, 25f);
				}
				return results.text.EndsWith("All tests performed");
			}, 60), results.text);
			Assert.Equal("battle_air:1\rbattle_fire_pair:1\rAll tests performed", results.text);
			LevelManager.TDifficultyLevel level = LevelManager.Instance.getDifficultyLevel(ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>().GameScene.CurrentSceneConfig.DifficultyLevelSku);
			Assert.Equal(1, level.CountWaves);
			Assert.Equal(new[] { "creature_2fire", "creature_1fire" }, Array.ConvertAll(LevelManager.Instance.getWave(level.getWaveSkuAt(0)).Enemies.Split(';'), e => CreatureManager.Instance.get(e.Substring("sku:".Length)).Sku));
			Assert.True(Find(popup, "StartButton").GetComponent<Button>().interactable);
		}
		finally
		{
			GlobalConfiguration.SPEED_MULTIPLIER = speed;
			GameBoot.EndBattleWorld();
			foreach (string id in CreatureManager.Instance.ObtainedSkus.FindAll(id => !before.Contains(id))) CreatureManager.Instance.removeCreature(id);
		}
	}
	// The simulator popup, its tabs and its result popup as their prefabs hold them (tabs placed between
	// Tab1TopLeft/BottomRight).
	static void PrimeSimulator()
	{
		GameObject root = new GameObject("GameplaySim");
		GameBoot.Child(GameBoot.Child(root, "Title"), "Text", typeof(Text));
		foreach (string name in new[] { "Play", "Common", "Enemies", "Allies" }) GameBoot.Child(root, name, typeof(Button));
		GameObject area = GameBoot.Child(root, "Area");
		GameBoot.Child(area, "Tab1TopLeft").transform.localPosition = new Vector3(0, 100, 0);
		GameBoot.Child(area, "Tab1BottomRight").transform.localPosition = new Vector3(100, 0, 0);
		root.AddComponent<PopupGameplaySim>();
		GameBoot.Prime("UI/Popups/PopupGameplaySim", root);
		GameObject level = new GameObject("TabLevelConfiguration", typeof(RectTransform));
		foreach (string name in new[] { "RegionDropdown", "LevelDropdown", "DifficultyDropdown" }) GameBoot.Child(level, name, typeof(Dropdown));
		GameBoot.Child(level, "Iterations", typeof(CanvasGroup));
		level.AddComponent<TabLevelConfiguration>();
		GameBoot.Prime("UI/Tabs/TabLevelConfiguration", level);
		GameObject selection = new GameObject("TabCreatureSelection", typeof(RectTransform));
		GameBoot.Child(selection, "Allies", typeof(Text));
		foreach (string name in new[] { "ScrollStart", "ScrollEnd", "SelectedStart", "SelectedEnd" }) GameBoot.Child(selection, name);
		GameBoot.Child(selection, "ScrollEnd").transform.localPosition = GameBoot.Child(selection, "SelectedEnd").transform.localPosition = new Vector3(100, -100, 0);
		selection.AddComponent<TabCreatureSelection>();
		GameBoot.Prime("UI/Tabs/TabCreatureSelection", selection);
		GameObject card = new GameObject("TabCreatureSelectionCard", typeof(RectTransform));
		GameBoot.Child(GameBoot.Child(card, "Add", typeof(Button)), "Text", typeof(Text));
		GameBoot.Child(card, "Level", typeof(InputField));
		card.AddComponent<TabCreatureSelectionCard>();
		GameBoot.Prime("UI/DebugTabs/TabCreatureSelection Items/TabCreatureSelectionCard", card);
		GameObject result = new GameObject("GameplaySimResult");
		GameObject resultArea = GameBoot.Child(result, "Area");
		GameBoot.Child(resultArea, "Tab1TopLeft").transform.localPosition = new Vector3(0, 100, 0);
		GameBoot.Child(resultArea, "Tab1BottomRight").transform.localPosition = new Vector3(100, 0, 0);
		result.AddComponent<PopupGameplaySimResult>();
		GameBoot.Prime("UI/Popups/PopupGameplaySimResult", result);
		GameObject results = new GameObject("TabResults", typeof(RectTransform));
		GameBoot.Child(results, "Text", typeof(Text));
		results.AddComponent<TabResults>();
		GameBoot.Prime("UI/Tabs/TabResults", results);
	}

	// An ally and an enemy added from the simulator's tabs, Play starts the chosen level's battle with them;
	// in the several-battles mode Play fights the ally against the simulator's creature and counts the outcome.
	[Fact]
	public void SimulatorPlayStartsTheBattleWithTheChosenCreatures()
	{
		GameBoot.LogIn();
		GameBoot.StartBattleWorld(true);
		PrimeSimulator();
		float speed = GlobalConfiguration.SPEED_MULTIPLIER;
		try
		{
			GameObject go = PopupManager.Instance.enqueue("GameplaySim", "GameplaySim", string.Empty, UIManager.eUILayer.E_DEBUG_UI);
			TabCreatureSelection[] tabs = go.GetComponentsInChildren<TabCreatureSelection>();
			TabLevelConfiguration level = go.GetComponentInChildren<TabLevelConfiguration>();
			Assert.Equal(2, tabs.Length);
			Assert.True(level.Done);
			// The first card of each list: its Add button selects the creature.
			foreach (TabCreatureSelection tab in tabs)
				Find(tab, "Add").GetComponent<Button>().onClick.Invoke();
			TabCreatureSelection allies = Array.Find(tabs, t => Find(t, "Allies").GetComponent<Text>().text == "Allies");
			TabCreatureSelection enemies = Array.Find(tabs, t => t != allies);
			string ally = Assert.Single(allies.Avatars), enemy = Assert.Single(enemies.Avatars);
			go.GetComponent<PopupGameplaySim>().update();
			Button play = Find(go.GetComponent<PopupGameplaySim>(), "Play").GetComponent<Button>();
			Assert.True(play.interactable);
			play.onClick.Invoke();
			Scene scene = null;
			Assert.True(GameBoot.RunUntil(() => ScreenManager.Instance.exists("UI") && (scene = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>().GameScene) != null && scene.Allies.Count > 0 && scene.CurrentSceneConfig.CurrentScenario.levelLoaded(), 10), GameBoot.Log);
			Assert.Equal(level.LevelSku, scene.CurrentSceneConfig.LevelSku);
			Assert.Equal(new[] { ally }, scene.Allies.ConvertAll(a => a.GetComponent<Creature>().CreatureSku));
			Assert.Equal(new[] { enemy }, scene.Enemies.ConvertAll(e => e.GetComponent<Creature>().CreatureSku));

			// The several-battles mode fights the chosen ally against the simulator's creature_0024 in a simulated
			// battle and counts its outcome in the result popup (its enemy kept at 1 life: the ally wins).
			PopupManager.Instance.close(go);
			go = PopupManager.Instance.enqueue("GameplaySim", "GameplaySim", PopupGameplaySim.eMode.E_MULTIPLE_BATTLES.ToString(), UIManager.eUILayer.E_DEBUG_UI);
			Find(go.GetComponentInChildren<TabCreatureSelection>(), "Add").GetComponent<Button>().onClick.Invoke();
			Find(go.GetComponent<PopupGameplaySim>(), "Play").GetComponent<Button>().onClick.Invoke();
			Text results = Find(PopupManager.Instance.get("GameplaySimResult").GetComponent<PopupGameplaySimResult>(), "Text").GetComponent<Text>();
			HashSet<string> fought = new HashSet<string>();
			Assert.True(GameBoot.RunUntil(() =>
			{
				foreach (GameObject e in ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>().GameScene.Enemies)
				{
					Creature c = e.GetComponent<Creature>();
					fought.Add(c.CreatureSku);
					if (!c.IsDead && c.Life > 1f) c.changeLife(1f - c.Life, Creature.eLifeAddType.E_BY_POISON);
				}
				return results.text != string.Empty;
			}, 30), GameBoot.Log);
			Assert.Equal(new[] { "creature_0024" }, fought);
			Assert.Equal("Wins: 1 | Loses: 0", results.text);
		}
		finally
		{
			GlobalConfiguration.SPEED_MULTIPLIER = speed;
			GameBoot.EndBattleWorld();
		}
	}
}
