using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Battles as the team-selection screen starts them. The models, screens and the scenario scene are not
// written: each test puts built objects, with the children the code finds by name, where the code loads them.
public class BattleTests : IDisposable
{
	const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
	static readonly FieldInfo sFlowState = typeof(ManagerGameFlow).GetField("mState", Private);
	static readonly FieldInfo sSceneState = typeof(Scene).GetField("_mCurrentState", Private);
	static bool sPrefabs;
	static readonly List<GameObject> sArenas = new List<GameObject>();
	object mFlowState;
	GameAudioComposer mMusic;

	static ManagerGameFlow LoggedIn()
	{
		GameBoot.Ensure();
		ManagerGameFlow flow = ManagerGameFlow.getThis();
		if (!flow.IsLogged)
		{
			FieldInfo screen = typeof(ManagerGameFlow).GetField("mScreenLogin", Private);
			if (screen.GetValue(flow) == null) screen.SetValue(flow, new GameObject("Login").AddComponent<ScreenLogin>());
			flow.addActionLogin();
			Assert.True(GameBoot.RunUntil(() => flow.IsLogged && flow.hasPendingActions(), 20), GameBoot.Log);
			flow.addActionUniverse();
			Assert.True(GameBoot.RunUntil(() => flow.hasPendingActions(), 20), GameBoot.Log);
		}
		return flow;
	}

	static readonly Dictionary<string, UnityEngine.Object> sAssets = new Dictionary<string, UnityEngine.Object>();
	static Dictionary<string, UnityEngine.Object> Cache { get { return (Dictionary<string, UnityEngine.Object>)typeof(Resources).GetField("sCache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); } }

	static GameObject sAssetRoot;

	// Assets are kept under an inactive root, out of the running world, as prefabs are.
	static void Prefab(string path, UnityEngine.Object asset)
	{
		if (sAssetRoot == null)
		{
			sAssetRoot = new GameObject("BattleTestAssets");
			sAssetRoot.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(sAssetRoot);
		}
		if (asset is GameObject) ((GameObject)asset).transform.SetParent(sAssetRoot.transform, false);
		else UnityEngine.Object.DontDestroyOnLoad(asset);
		sAssets[path + "|" + typeof(UnityEngine.Object).FullName] = asset;
	}

	// The built assets are where Resources.Load finds them only during a battle test.
	static void Assets(bool on)
	{
		lock (Cache)
			foreach (var asset in sAssets)
				if (on) Cache[asset.Key] = asset.Value;
				else if (Cache.ContainsKey(asset.Key) && Cache[asset.Key] == asset.Value) Cache.Remove(asset.Key);
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static void Prefabs()
	{
		if (sPrefabs) return;
		sPrefabs = true;
		List<string> models = new List<string> { "Scene/Avatar/Avatar", "Scene/Avatar/Complements/Head/head_boy_01", "Scene/Avatar/Complements/Head/head_girl_01" };
		foreach (string category in new[] { ContentManager.CATEGORY_CREATURES, ContentManager.CATEGORY_BOSS_CREATURES })
			foreach (DefinitionNode def in DefinitionsManager.SharedInstance.GetDefinitions(category).Values)
				models.Add("Scene/Creatures/" + def.GetAsString("animationPath", ""));
		foreach (string path in models)
		{
			GameObject model = new GameObject(path);
			Child(model, "Model", typeof(BoxCollider));
			Prefab(path, model);
			Prefab(path.Substring(0, path.LastIndexOf('/')) + "/ActionsData/CharacterActionsData", ScriptableObject.CreateInstance<ActionsData>());
		}
		Prefab("Scene/Avatar", new GameObject("Avatar", typeof(Avatar)));
		Prefab("Scene/CameraShake", new GameObject("CameraShake", typeof(CameraShake)));
		for (int n = 1; n <= 5; n++)
			foreach (string kind in new[] { "Ally", "Enemy", "Boss", "Miniboss" })
			{
				GameObject anchor = new GameObject(n + "Anchor" + kind, typeof(SceneAnchors));
				foreach (string name in new[] { "anchor1", "anchor2", "anchor3", "anchor4", "anchor5", "anchorBoss", "avatar", "object" })
					Child(anchor, name);
				Prefab("Scene/Anchors/" + n + "Anchor" + kind, anchor);
			}
		GameObject canvas = new GameObject("CreatureCanvas", typeof(CreatureCanvas));
		Child(canvas, "Life bar");
		Prefab("UI/Prefabs/InGame/CreatureCanvas", canvas);
		foreach (string bar in new[] { "CreatureLifeBar", "BossLifeBar" })
		{
			GameObject lifeBar = new GameObject(bar, typeof(RectTransform), typeof(CanvasGroup), typeof(CreatureLifeBar));
			foreach (string name in new[] { "LifeGreen", "LifeRed" })
				Child(lifeBar, name, typeof(CanvasGroup), typeof(Image));
			Prefab("UI/Prefabs/InGame/" + bar, lifeBar);
		}
		GameObject selection = new GameObject("CreatureSelection", typeof(CreatureSelection));
		foreach (string name in new[] { "Inner", "Outer" })
			Child(selection, name, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
		Prefab("UI/Prefabs/InGame/CreatureSelection", selection);
		GameObject ui = new GameObject("ScreenUI", typeof(ScreenUI));
		Child(ui, "Auto", typeof(CanvasGroup), typeof(Image), typeof(Button), typeof(ScreenUIAuto));
		Prefab("UI/Screens/ScreenUI", ui);
		Prefab("UI/Screens/ScreenScenarioLoader", new GameObject("ScreenScenarioLoader", typeof(ScreenScenarioLoader)));
		Prefab("UI/Screens/ScreenWaveIntro", new GameObject("ScreenWaveIntro", typeof(ScreenWaveIntro)));
		Prefab("UI/Popups/PopupVictoryLoot", new GameObject("PopupVictoryLoot", typeof(PopupVictoryLoot)));
	}

	// The scenario scene's content the battle finds by name: the arena and each wave's camera and team anchors.
	static void Arena(string scene)
	{
		if (!scene.StartsWith("scenario")) return;
		sArenas.Add(new GameObject("Arena"));
		GameObject configuration = Child(sArenas[sArenas.Count - 1], "Configuration");
		for (int i = 1; i <= 3; i++)
		{
			GameObject wave = Child(configuration, "Wave" + i);
			foreach (string name in new[] { "Camera", "Enemies", "Allies" })
				Child(wave, name);
		}
	}

	// The player on the team-selection screen of a level presses play (the screen's fields as its configure sets them).
	Scene Play(string level, string difficulty, bool enemyAvatar, bool arena)
	{
		ManagerGameFlow flow = LoggedIn();
		Prefabs();
		Dispose();
		Assets(true);
		// The music composer the map screens leave playing, which the battle screen adopts.
		mMusic = new GameObject("Music").AddComponent<GameAudioComposer>();
		mMusic.mMusicParts = mMusic.mAudioDrones = new GameAudioComposer.MusicPart[0];
		UnityEngine.Object.DontDestroyOnLoad(mMusic.gameObject);
		object idle = Enum.Parse(typeof(ManagerGameFlow).GetField("mInternalState", Private).FieldType, "E_READY_TO_CHANGE");
		Assert.True(GameBoot.RunUntil(() => flow.hasPendingActions() && typeof(ManagerGameFlow).GetField("mInternalState", Private).GetValue(flow).Equals(idle), 5), "the game flow is busy");
		// The team holds at most the level's number of allies, as the selection screen's holders do.
		List<string> team = TeamsManager.Instance.getValidIDs();
		if (team.Count == 0) team = CreatureManager.Instance.ObtainedSkus;
		TeamsManager.Instance.setIDsOfTeam(team.GetRange(0, Math.Min(team.Count, LevelManager.Instance.getDifficultyLevel(difficulty).Allies)));
		if (arena) Player.SceneLoading += Arena;
		mFlowState = sFlowState.GetValue(flow);
		sFlowState.SetValue(flow, ManagerGameFlow.eGameState.E_TEAM_SELECTION);
		ScreenCharacterSelection screen = new GameObject("CharacterSelection").AddComponent<ScreenCharacterSelection>();
		foreach (var field in new Dictionary<string, string> { { "mLevelSku", level }, { "mDifficultyLevelSku", difficulty }, { "mAllyAvatar", "true" }, { "mEnemyAvatar", enemyAvatar.ToString() }, { "mEnergy", "3" } })
			typeof(ScreenCharacterSelection).GetField(field.Key, Private).SetValue(screen, field.Value);
		typeof(ScreenCharacterSelection).GetMethod("__playDone", Private).Invoke(screen, null);
		Scene scene = null;
		Assert.True(GameBoot.RunUntil(() => UI != null && (scene = UI.GameScene) != null && scene.Allies.Count > 0, 10), GameBoot.Log);
		Player.RunFrame(1f / 30f);
		return scene;
	}

	static ScreenUI UI { get { return ScreenManager.Instance.exists("UI") ? ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>() : null; } }

	static string State(Scene scene) { return sSceneState.GetValue(scene).ToString(); }

	public void Dispose()
	{
		// Replies still on their way are handled while the battle screen they call back into exists.
		GameBoot.RunUntil(() => ManagerGameFlow.getThis().hasPendingActions(), 10);
		Player.SceneLoading -= Arena;
		if (UI != null && UI.GameScene != null) UI.GameScene.destroy();
		if (UI != null) ScreenManager.Instance.close(UI.gameObject);
		ScreenManager.Instance.close("ScenarioLoader");
		PopupManager.Instance.closeAll();
		CharacterHitManager.Instance.reset();
		if (mFlowState != null) sFlowState.SetValue(ManagerGameFlow.getThis(), mFlowState);
		Assets(false);
		foreach (GameObject arena in sArenas) UnityEngine.Object.Destroy(arena);
		sArenas.Clear();
		if (mMusic != null) UnityEngine.Object.Destroy(mMusic.gameObject);
	}

	// Casts spell idx of the launcher and lands its hits (the models have no hit events, so all land at once).
	static void Cast(CharacterActions launcher, int idx, Creature mine, Creature opponent)
	{
		Spell spell = launcher is Avatar ? (Spell)((Avatar)launcher).getSpellAt(idx) : ((Creature)launcher).getSpellAt(idx);
		spell.execute(launcher, mine != null ? mine.gameObject : null, opponent != null ? opponent.gameObject : null);
		for (int i = 0; i < 100 && (CharacterHitManager.Instance.isUpdating() || CharacterHitManager.Instance.hasPending()); i++)
			CharacterHitManager.Instance.update();
	}

	static Creature C(List<GameObject> side, int i) { return side[i].GetComponent<Creature>(); }

	// Job 9, 10 (and the loader mend): play sends dungeon/start, the loader hands the enemy avatar on, the wave's
	// enemies and the team are built, and the auto battle (AI on both sides) is fought to its end: the losers all dead.
	[Fact]
	public void PlayStartsTheDungeonAndTheAutoBattleIsFoughtToAnEnd()
	{
		int log = GameBoot.Log.Length;
		Scene scene = Play("level_1_2", "dl_1_2", true, true);
		Assert.Contains("\"action\":\"dungeon/start\",\"args\":{\"dungeonDifficultyLevel\":\"dl_1_2\"", GameBoot.Log.Substring(log));
		Assert.NotNull(scene.EnemyAvatar);
		Assert.NotNull(scene.AllyAvatar);
		Assert.Equal(TeamsManager.Instance.getValidIDs().Count, scene.Allies.Count);
		LevelManager.TWave wave = LevelManager.Instance.getWave(LevelManager.Instance.getDifficultyLevel("dl_1_2").getWaveSkuAt(0));
		Assert.Equal(wave.NumEnemies, scene.Enemies.Count);
		Assert.Contains(C(scene.Enemies, 0).CreatureSku, wave.Enemies);
		// At the first turn that waits for them, the player taps Auto.
		Assert.True(GameBoot.RunUntil(() => State(scene) == "E_WAIT_FOR_SELECTION", 20), State(scene));
		UI.transform.Find("Auto").GetComponent<Button>().onClick.Invoke();
		Assert.True(UI.AutoMode);
		ManagerGameFlow flow = ManagerGameFlow.getThis();
		Assert.True(GameBoot.RunUntil(() => { object s = sFlowState.GetValue(flow); return s.Equals(ManagerGameFlow.eGameState.E_VICTORY) || s.Equals(ManagerGameFlow.eGameState.E_FAILURE); }, 60), GameBoot.Log.Substring(log));
		List<GameObject> losers = sFlowState.GetValue(flow).Equals(ManagerGameFlow.eGameState.E_VICTORY) ? scene.Enemies : scene.Allies;
		Assert.All(losers, go => Assert.True(go.GetComponent<Creature>().IsDead));
	}

	// Job 9: each cleared wave brings the next with survivors healed by its incLifeAfterFinish %, and clearing the last
	// one is a victory whose loot is rolled and sent with dungeon/end.
	[Fact]
	public void ClearedWavesAdvanceHealSurvivorsAndVictorySendsDungeonEnd()
	{
		int log = GameBoot.Log.Length;
		Scene scene = Play("level_1_1", "dl_1_1", false, true);
		Assert.True(GameBoot.RunUntil(() => State(scene) == "E_WAIT_FOR_SELECTION", 20), State(scene));
		UI.transform.Find("Auto").GetComponent<Button>().onClick.Invoke();
		ManagerGameFlow flow = ManagerGameFlow.getThis();
		List<string> waves = new List<string>();
		// Every enemy is kept at 1 life (as by a poison tick), so the auto battle's first hit on it kills it.
		Assert.True(GameBoot.RunUntil(() =>
		{
			foreach (GameObject go in scene.Enemies)
			{
				Creature enemy = go.GetComponent<Creature>();
				if (!enemy.IsDead && enemy.Life > 1f) enemy.changeLife(1f - enemy.Life, Creature.eLifeAddType.E_BY_POISON);
				if (!waves.Contains(enemy.CreatureSku + scene.CurrentSceneConfig.Wave)) waves.Add(enemy.CreatureSku + scene.CurrentSceneConfig.Wave);
			}
			return sFlowState.GetValue(flow).Equals(ManagerGameFlow.eGameState.E_VICTORY) && GameBoot.Log.IndexOf("\"action\":\"dungeon/end\",\"ares\"", log) >= 0;
		}, 60), State(scene) + " wave " + scene.CurrentSceneConfig.Wave + " " + string.Join(",", waves));
		Assert.Equal(new[] { "creature_3water0", "creature_5air0", "creature_4earth1", "creature_1fire1" }, waves);
		Assert.Equal(1, scene.CurrentSceneConfig.Wave);
		Assert.Contains("Percentage: 10</color>", GameBoot.Log.Substring(log));
		Assert.Contains("\"action\":\"dungeon/end\",\"args\":{\"dungeonDifficultyLevel\":\"dl_1_1\"", GameBoot.Log.Substring(log));
	}

	// Element counters of the content (elementsDefinitions): attacker element -> defender element.
	static float Counter(string attacker, string defender)
	{
		string pair = attacker + ">" + defender;
		return pair == "fire>earth" || pair == "water>fire" || pair == "earth>air" || pair == "air>water" ? 1.3f
			: pair == "fire>water" || pair == "water>air" || pair == "earth>fire" || pair == "air>earth" ? 0.7f : 1f;
	}

	// Job 9: an ally's attack on an enemy is attack x element counter x amount, reduced by 1000/(1000+3 defence),
	// and a critical multiplies it by the critical damage %.
	[Fact]
	public void AttackDamageFollowsCounterDefenceAndCritical()
	{
		Scene scene = Play("level_1_1", "dl_1_1", false, false);
		foreach (GameObject a in scene.Allies)
			foreach (GameObject e in scene.Enemies)
			{
				Creature ally = a.GetComponent<Creature>(), enemy = e.GetComponent<Creature>();
				float amount = ally.getSpellAt(0).SpellIngredients[0].Amount;
				float expected = ally.getTotalAttack() * Counter(ally.Element, enemy.Element) * amount * 1000f / (1000f + 3f * enemy.getTotalDefense());
				float life = enemy.Life;
				Cast(ally, 0, null, enemy);
				float damage = life - enemy.Life;
				bool plain = Math.Abs(damage - expected) < 0.05f * expected;
				bool critical = Math.Abs(damage - expected * ally.getTotalCriticalDamage() / 100f) < 0.05f * expected;
				Assert.True(plain || critical, ally.Element + ">" + enemy.Element + " damage " + damage + " expected " + expected);
			}
	}

	// Job 9: heal gives amount + percentage of the caster's max life to each living creature of its side; a buff
	// raises its side's attack by its percentage; a creature brought to 0 dies and leaves the alive count.
	[Fact]
	public void HealBuffAndDeathApplyToTheTeams()
	{
		Scene scene = Play("level_1_1", "dl_1_1", false, false);
		Creature water = C(scene.Enemies, 0), air = C(scene.Enemies, 1);
		foreach (Creature c in new[] { water, air }) c.changeLife(-600f, Creature.eLifeAddType.E_BY_POISON);
		float waterLife = water.Life, airLife = air.Life;
		Cast(water, 1, water, null);
		Assert.Equal(waterLife + 150f + 0.1f * water.TotalLife, water.Life, 1);
		Assert.Equal(airLife + 150f + 0.1f * water.TotalLife, air.Life, 1);

		float attack = water.MinAttack * water.getSpellAbilityMultiplierAttack();
		Cast(air, 1, air, null);
		Assert.Equal(attack * 1.2f, water.MinAttack * water.getSpellAbilityMultiplierAttack(), 2);

		water.changeLife(1f - water.Life, Creature.eLifeAddType.E_BY_POISON);
		Cast(C(scene.Allies, 0), 0, null, water);
		Assert.True(water.IsDead);
		Assert.Equal(1, scene.Enemies.FindAll(go => !go.GetComponent<Creature>().IsDead).Count);
	}

	// Job 9: the turn order gives the first turns to the fastest fighters.
	[Fact]
	public void TurnOrderFollowsSpeed()
	{
		Scene scene = Play("level_1_1", "dl_1_1", false, false);
		CreatureSort sort = (CreatureSort)typeof(Scene).GetField("mCreatureSort", Private).GetValue(scene);
		List<float> speeds = new List<float>();
		foreach (GameObject go in scene.Allies) speeds.Add(go.GetComponent<Creature>().getSpeedStatWithIncrement());
		foreach (GameObject go in scene.Enemies) speeds.Add(go.GetComponent<Creature>().getSpeedStatWithIncrement());
		speeds.Sort((x, y) => y.CompareTo(x));
		sort.CanUpdateTurnTime = true;
		for (int i = 0; i < 3; i++)
		{
			sort.update();
			Creature next = sort.NextCreature;
			Assert.Equal(speeds[i], next.getSpeedStatWithIncrement());
			sort.resetTurnTime(next);
		}
	}

	// Job 10: the AI picks a spell and a living opponent for a creature; a heal is a choice only while a friend is
	// below the heal threshold (50% life).
	[Fact]
	public void AIChoosesHealOnlyWhenAFriendIsLow()
	{
		Scene scene = Play("level_1_1", "dl_1_1", false, false);
		Creature water = C(scene.Enemies, 0);
		FieldInfo idx = typeof(Scene).GetField("mNextSpellIdx", Private), target = typeof(Scene).GetField("mNextTarget", Private);
		UnityEngine.Random.InitState(7);
		HashSet<int> healthy = new HashSet<int>(), low = new HashSet<int>();
		for (int i = 0; i < 30; i++)
		{
			Assert.True(AI.getBestMovement(water, scene.Enemies, scene.Allies, scene));
			healthy.Add((int)idx.GetValue(scene));
			Creature t = (Creature)target.GetValue(scene);
			Assert.True(!t.IsEnemy && !t.IsDead);
		}
		C(scene.Enemies, 1).changeLife(-0.6f * C(scene.Enemies, 1).TotalLife, Creature.eLifeAddType.E_BY_POISON);
		for (int i = 0; i < 30; i++)
		{
			Assert.True(AI.getBestMovement(water, scene.Enemies, scene.Allies, scene));
			low.Add((int)idx.GetValue(scene));
		}
		Assert.Equal(new[] { 0 }, healthy);
		Assert.Contains(1, low);
	}

	// Job 11: in E_LAUNCH_AVATAR_SPELL the ally avatar casts the chosen spell on the chosen enemy and its gauge
	// restarts.
	[Fact]
	public void AvatarSpellLaunchedByTheBattleHitsTheChosenEnemy()
	{
		Scene scene = Play("level_1_1", "dl_1_1", false, false);
		Avatar avatar = scene.AllyAvatar.GetComponent<Avatar>();
		Creature enemy = C(scene.Enemies, 1);
		float life = enemy.Life;
		scene.setSpellIdxSelected(0);
		scene.setCombatTarget(enemy);
		sSceneState.SetValue(scene, Enum.Parse(sSceneState.FieldType, "E_LAUNCH_AVATAR_SPELL"));
		scene.update();
		for (int i = 0; i < 100 && CharacterHitManager.Instance.hasPending(); i++) CharacterHitManager.Instance.update();
		Assert.Equal("E_WAIT_AVATAR_ALLY_SPELLS_END", State(scene));
		Assert.True(enemy.Life < life, enemy.Life + " " + life);
		Assert.Equal(0f, scene.getAvatarProgress(), 2);
	}

	// Job 11: the avatar skills screen's house change (ScreenAvatarSkillEdit.__changeHouse): the first house is
	// free, a later one spends hard currency first; avatar/sethouse makes it the avatar's house. (The screen's own
	// refresh needs its prefab's children, so the test makes the call the screen makes.)
	[Fact]
	public void AvatarHouseChangeSetsTheHouse()
	{
		ManagerGameFlow flow = LoggedIn();
		int log = GameBoot.Log.Length;
		int tab = MagicHouseManager.Instance.getMagicHouseAt(0).Sku == AvatarManager.Instance.HouseSku ? 1 : 0;
		string house = MagicHouseManager.Instance.getMagicHouseAt(tab).Sku;
		bool free = AvatarManager.Instance.HouseSku == string.Empty;
		float hc = PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD);
		bool done = false;
		if (free)
			flow.addActionAvatarSetHouse(house, () => done = true);
		else
		{
			flow.changeState(ManagerGameFlow.eGameState.E_SPEND, () => flow.addActionAvatarSetHouse(house, () => done = true), Currency.nameEnumToStr(Currency.eType.E_HARD) + ":" + AvatarManager.Instance.HCPerHouseChange, "", "", "", "", "");
			GameBoot.RunUntil(() => false, 0.2);
			typeof(ManagerGameFlow).GetMethod("__popupSpendCurrencyConfirmationYes", Private).Invoke(flow, null);
		}
		Assert.True(GameBoot.RunUntil(() => done && GameBoot.Log.IndexOf("\"action\":\"avatar/sethouse\",\"ares\"", log) >= 0, 20), GameBoot.Log.Substring(log));
		Assert.Equal(house, AvatarManager.Instance.HouseSku);
		Assert.Equal(free ? hc : hc - AvatarManager.Instance.HCPerHouseChange, PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD));
	}
}
