using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Battles as the team-selection screen starts them. The models, screens and the scenario scene are not
// written: each test puts built objects, with the children the code finds by name, where the code loads them.
public class BattleTests : IDisposable
{
	static readonly FieldInfo sSceneState = typeof(Scene).GetField("_mCurrentState", BindingFlags.NonPublic | BindingFlags.Instance);
	object mFlowState;

	static object FlowState { get { return GameBoot.Field(ManagerGameFlow.getThis(), "mState"); } }

	// The player on the team-selection screen of a level presses play (the screen's fields as its configure sets them).
	Scene Play(string level, string difficulty, bool enemyAvatar, bool arena)
	{
		ManagerGameFlow flow = GameBoot.LogIn();
		Dispose();
		GameBoot.StartBattleWorld(arena);
		Assert.True(GameBoot.RunUntil(() => flow.hasPendingActions() && GameBoot.Field(flow, "mInternalState").ToString() == "E_READY_TO_CHANGE", 5), "the game flow is busy");
		// The team holds at most the level's number of allies, as the selection screen's holders do.
		List<string> team = TeamsManager.Instance.getValidIDs();
		if (team.Count == 0) team = CreatureManager.Instance.ObtainedSkus;
		TeamsManager.Instance.setIDsOfTeam(team.GetRange(0, Math.Min(team.Count, LevelManager.Instance.getDifficultyLevel(difficulty).Allies)));
		mFlowState = FlowState;
		GameBoot.SetField(flow, "mState", ManagerGameFlow.eGameState.E_TEAM_SELECTION);
		ScreenCharacterSelection screen = new GameObject("CharacterSelection").AddComponent<ScreenCharacterSelection>();
		foreach (var field in new Dictionary<string, string> { { "mLevelSku", level }, { "mDifficultyLevelSku", difficulty }, { "mAllyAvatar", "true" }, { "mEnemyAvatar", enemyAvatar.ToString() }, { "mEnergy", "3" } })
			GameBoot.SetField(screen, field.Key, field.Value);
		GameBoot.Call(screen, "__playDone");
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
		GameBoot.EndBattleWorld();
		if (mFlowState != null) GameBoot.SetField(ManagerGameFlow.getThis(), "mState", mFlowState);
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

	// Play sends dungeon/start, the loader hands the enemy avatar on, the wave's
	// enemies and the team are built, and the auto battle (AI on both sides) is fought to its end: the losers all dead.
	[Fact]
	public void PlayStartsTheDungeonAndTheAutoBattleIsFoughtToAnEnd()
	{
		int log = GameBoot.Log.Length;
		Scene scene = Play("level_1_2", "dl_1_2", true, true);
		Assert.Contains("\"action\":\"dungeon/start\",\"args\":{\"dungeonDifficultyLevel\":\"dl_1_2\"", GameBoot.LogSince(log));
		Assert.NotNull(scene.EnemyAvatar);
		Assert.NotNull(scene.AllyAvatar);
		Assert.Equal(TeamsManager.Instance.getValidIDs().Count, scene.Allies.Count);
		LevelManager.TWave wave = LevelManager.Instance.getWave(LevelManager.Instance.getDifficultyLevel("dl_1_2").getWaveSkuAt(0));
		Assert.Equal(wave.NumEnemies, scene.Enemies.Count);
		Assert.Contains(C(scene.Enemies, 0).CreatureSku, wave.Enemies);
		// At the first turn that waits for them, the player taps Auto.
		Assert.True(GameBoot.RunUntil(() => State(scene) == "E_WAIT_FOR_SELECTION", 20), State(scene));
		// The fire ally's blaze (cast until its poison gets past the boss's resistance): one tick of the poison takes
		// its amount times the boss's total life.
		Creature fire = scene.Allies.Find(go => go.GetComponent<Creature>().Element == "fire").GetComponent<Creature>(), boss = C(scene.Enemies, 0);
		UnityEngine.Random.InitState(7);
		for (int i = 0; i < 10 && !boss.hasPoison(); i++) Cast(fire, 1, null, boss);
		float life = boss.Life, poison = boss.getPoisonDamage();
		Assert.Equal(fire.getSpellAt(1).SpellIngredients[1].Amount, poison);
		boss.updateSpells();
		Assert.Equal(life + poison * boss.TotalLife, boss.Life, 1);
		UI.transform.Find("Auto").GetComponent<Button>().onClick.Invoke();
		Assert.True(UI.AutoMode);
		ManagerGameFlow flow = ManagerGameFlow.getThis();
		Assert.True(GameBoot.RunUntil(() => { object s = FlowState; return s.Equals(ManagerGameFlow.eGameState.E_VICTORY) || s.Equals(ManagerGameFlow.eGameState.E_FAILURE); }, 60), GameBoot.LogSince(log));
		List<GameObject> losers = FlowState.Equals(ManagerGameFlow.eGameState.E_VICTORY) ? scene.Enemies : scene.Allies;
		Assert.All(losers, go => Assert.True(go.GetComponent<Creature>().IsDead));
	}

	// Each cleared wave brings the next with survivors healed by its incLifeAfterFinish %, and clearing the last
	// one is a victory whose loot is rolled and sent with dungeon/end; a new login restores the team's XP won.
	[Fact]
	public void ClearedWavesAdvanceHealSurvivorsAndVictorySendsDungeonEnd()
	{
		GameBoot.LogIn();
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
			return FlowState.Equals(ManagerGameFlow.eGameState.E_VICTORY) && GameBoot.Log.IndexOf("\"action\":\"dungeon/end\",\"ares\"", log) >= 0;
		}, 60), State(scene) + " wave " + scene.CurrentSceneConfig.Wave + " " + string.Join(",", waves));
		Assert.Equal(new[] { "creature_3water0", "creature_5air0", "creature_4earth1", "creature_1fire1" }, waves);
		Assert.Equal(1, scene.CurrentSceneConfig.Wave);
		Assert.Contains("Percentage: 10</color>", GameBoot.LogSince(log));
		Assert.Contains("\"action\":\"dungeon/end\",\"args\":{\"dungeonDifficultyLevel\":\"dl_1_1\"", GameBoot.LogSince(log));
		// The loot popup's XP bars (PopupVictoryDefeatLootCreaureXP, whose prefab is not built) give each of the team
		// its share of the XP won.
		long share = 0, avatarXP = 0;
		UIRewardsHelper.getXPReward((List<IProcessedReward>)GameBoot.Field(UnityEngine.Object.FindObjectOfType<PopupVictoryLoot>(), "mRewards"), ref share, ref avatarXP, scene.SelectedAllies.Count + 1);
		Dictionary<string, CreatureData> shown = new Dictionary<string, CreatureData>();
		foreach (string id in scene.SelectedAllies)
		{
			shown[id] = CreatureManager.Instance.get(id).clone();
			shown[id].incXP(share);
		}
		GameBoot.Resync();
		foreach (var c in shown)
			Assert.Equal((c.Value.Level, c.Value.XP), (CreatureManager.Instance.get(c.Key).Level, CreatureManager.Instance.get(c.Key).XP));
	}

	// Element counters of the content (elementsDefinitions): attacker element -> defender element.
	static float Counter(string attacker, string defender)
	{
		string pair = attacker + ">" + defender;
		return pair == "fire>earth" || pair == "water>fire" || pair == "earth>air" || pair == "air>water" ? 1.3f
			: pair == "fire>water" || pair == "water>air" || pair == "earth>fire" || pair == "air>earth" ? 0.7f : 1f;
	}

	// An ally's attack on an enemy is attack x element counter x amount, reduced by 1000/(1000+3 defence),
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

	// Spell data is written with '.' decimals; a device whose locale writes a decimal comma reads the same strength.
	[Fact]
	public void SpellAmountsReadTheSameUnderACommaLocale()
	{
		GameBoot.Ensure();
		CultureInfo saved = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			ISpellIngredient attack = SpellIngredientBuffPositiveIncreaseAttack.getValidIngredient(false, new ISpellIngredient.TIngredient("increaseAttack", "all"));
			attack.configure("turns:2,amount:1.5,percentage:0.3", new List<ISpellIngredientSkillUp>());
			Assert.Equal(1.5f, (float)GameBoot.Field(attack, "mAmount"));
			Assert.Equal(0.3f, (float)GameBoot.Field(attack, "mPercentage"));
		}
		finally { CultureInfo.CurrentCulture = saved; }
	}

	// Heal gives amount + percentage of the caster's max life to each living creature of its side; a buff
	// raises its side's attack by its percentage; a creature brought to 0 dies and leaves the alive count; a passive
	// acts and a debuff lands.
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

		// The second wave's creature_4earth answers an attack with its counter-attack passive, and its crush's defence
		// debuff gets past the ally's resistance roll.
		scene.restart(1);
		Creature earth = C(scene.Enemies, 0), ally = C(scene.Allies, 0);
		float allyLife = ally.Life;
		Cast(ally, 0, null, earth);
		Assert.True(ally.Life < allyLife, ally.Life + " " + allyLife);
		UnityEngine.Random.InitState(7);
		for (int i = 0; i < 10 && !ally.hasDebuffs("decreaseDefense"); i++) Cast(earth, 1, null, ally);
		Assert.True(ally.hasDebuffs("decreaseDefense"));
	}

	// A buff steal is worth casting while a rival carries a buff: once the enemies are buffed an ally may steal,
	// a buffed enemy (whose rivals carry none) may not.
	[Fact]
	public void StealBuffIsUsableOnlyAgainstBuffedRivals()
	{
		Scene scene = Play("level_1_1", "dl_1_1", false, false);
		Creature water = C(scene.Enemies, 0), air = C(scene.Enemies, 1), ally = C(scene.Allies, 0);
		ISpellIngredient steal = SpellIngredientCastNegativeStealBuff.getValidIngredient(false, new ISpellIngredient.TIngredient("stealBuff", "all"));
		Assert.False(steal.canUse(ally));
		Cast(air, 1, air, null);
		Assert.True(water.hasBuffs() && !ally.hasBuffs());
		Assert.True(steal.canUse(ally));
		Assert.False(steal.canUse(water));
	}

	// The turn order gives the first turns to the fastest fighters.
	[Fact]
	public void TurnOrderFollowsSpeed()
	{
		Scene scene = Play("level_1_1", "dl_1_1", false, false);
		CreatureSort sort = (CreatureSort)GameBoot.Field(scene, "mCreatureSort");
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

	// The AI picks a spell and a living opponent for a creature; a heal is a choice only while a friend is
	// below the heal threshold (50% life).
	[Fact]
	public void AIChoosesHealOnlyWhenAFriendIsLow()
	{
		Scene scene = Play("level_1_1", "dl_1_1", false, false);
		Creature water = C(scene.Enemies, 0);
		UnityEngine.Random.InitState(7);
		HashSet<int> healthy = new HashSet<int>(), low = new HashSet<int>();
		for (int i = 0; i < 30; i++)
		{
			Assert.True(AI.getBestMovement(water, scene.Enemies, scene.Allies, scene));
			healthy.Add((int)GameBoot.Field(scene, "mNextSpellIdx"));
			Creature t = (Creature)GameBoot.Field(scene, "mNextTarget");
			Assert.True(!t.IsEnemy && !t.IsDead);
		}
		C(scene.Enemies, 1).changeLife(-0.6f * C(scene.Enemies, 1).TotalLife, Creature.eLifeAddType.E_BY_POISON);
		for (int i = 0; i < 30; i++)
		{
			Assert.True(AI.getBestMovement(water, scene.Enemies, scene.Allies, scene));
			low.Add((int)GameBoot.Field(scene, "mNextSpellIdx"));
		}
		Assert.Equal(new[] { 0 }, healthy);
		Assert.Contains(1, low);
	}

	// In E_LAUNCH_AVATAR_SPELL the ally avatar casts the chosen spell on the chosen enemy and its gauge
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

	// The avatar skills screen's house change (ScreenAvatarSkillEdit.__changeHouse): the first house is
	// free, a later one spends hard currency first; avatar/sethouse makes it the avatar's house. (The screen's own
	// refresh needs its prefab's children, so the test makes the call the screen makes.)
	[Fact]
	public void AvatarHouseChangeSetsTheHouse()
	{
		ManagerGameFlow flow = GameBoot.LogIn();
		// A new player's first pick is free, so the house is changed twice: the second change is paid, with hard
		// currency won at a dungeon's end.
		GameBoot.Run(() => flow.addActionDungeonEnd(string.Empty, 1, false, UIRewardsHelper.getRewardsDict("hc:" + AvatarManager.Instance.HCPerHouseChange, IUIReward.eVictoryType.E_WIN, 1, 1), new string[0], null));
		GameBoot.LogIn();
		for (int i = 0; i < 2; i++)
		{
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
				GameBoot.RunFor(0.2);
				GameBoot.AnswerSpend(true);
			}
			Assert.True(GameBoot.RunUntil(() => done && GameBoot.Log.IndexOf("\"action\":\"avatar/sethouse\",\"ares\"", log) >= 0, 20), GameBoot.LogSince(log));
			Assert.Equal(house, AvatarManager.Instance.HouseSku);
			Assert.Equal(free ? hc : hc - AvatarManager.Instance.HCPerHouseChange, PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD));
		}
		// A new login restores the house and the hard currency the game showed.
		string kept = AvatarManager.Instance.HouseSku + ":" + PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD);
		GameBoot.LogIn();
		Assert.Equal(kept, AvatarManager.Instance.HouseSku + ":" + PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD));
	}
}
