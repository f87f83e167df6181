using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// God altar (evolve, rank up, skill up, level up), runes, teams and avatar, rewards.
public class CreatureMetaTests
{
	// Wins rewards the way a finished dungeon hands them out (rolled, granted, reported with dungeon/end),
	// so the server records what was won; sent as a lost run of no level, so no level is unlocked.
	static List<IProcessedReward> Win(string _rewards, int _times)
	{
		List<IProcessedReward> won = UIRewardsHelper.getRewardsDict(_rewards, IUIReward.eVictoryType.E_WIN, 1, _times);
		GameBoot.Run(() => ManagerGameFlow.getThis().addActionDungeonEnd(string.Empty, 1, false, won, new string[0], null));
		return won;
	}

	// Starts from the server's state (the universe loaded again) with the rewards won; gives where the log stood.
	static int Start(string _rewards)
	{
		GameBoot.LogIn();
		int log = GameBoot.Log.Length;
		Win(_rewards, 1);
		return log;
	}

	static string Describe(List<IProcessedReward> _rewards)
	{
		return string.Join(";", _rewards.Select(r => r.Type + ":" + r.Amount));
	}

	// A reward string is parsed (E_BOTH: nothing rolled) and granted to the player.
	[Fact]
	public void RewardStringIsGrantedToThePlayer()
	{
		GameBoot.LogIn();
		float sc = PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT), hc = PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD);
		string small = PotionsManager.Instance.getSkuForSize(PotionsManager.eSize.E_SMALL), medium = PotionsManager.Instance.getSkuForSize(PotionsManager.eSize.E_MEDIUM);
		int smalls = PotionsManager.Instance.countObtained(small), mediums = PotionsManager.Instance.countObtained(medium);
		UIRewardsHelper.getRewards("sc:100;hc:5;potion:pattern_potions_1", InboxTray.Letter.eSource.dmi);
		Assert.Equal(sc + 100, PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT));
		Assert.Equal(hc + 5, PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD));
		Assert.Equal(smalls + 2, PotionsManager.Instance.countObtained(small));
		Assert.Equal(mediums + 1, PotionsManager.Instance.countObtained(medium));
		// Granted here without an action: the server's state is taken back.
		GameBoot.Resync();
	}

	// Victory entries count on a win, wave entries only on a loss at their own wave.
	[Theory]
	[InlineData(IUIReward.eVictoryType.E_WIN, 2, "E_SC_VICTORY:100")]
	[InlineData(IUIReward.eVictoryType.E_LOOSE, 2, "E_SC_WAVE:30;E_XP_WAVE:5")]
	[InlineData(IUIReward.eVictoryType.E_LOOSE, 1, "")]
	public void VictoryAndWaveRewardsFollowTheOutcome(IUIReward.eVictoryType _outcome, int _wave, string _expected)
	{
		GameBoot.Ensure();
		Assert.Equal(_expected, Describe(UIRewardsHelper.getRewardsDict("scVictory:100;scWave:2,30;xpWave:2,5", _outcome, _wave)));
	}

	// A creature pattern rolls one of its creatures on a win and lists them all with E_BOTH.
	[Fact]
	public void CreaturePatternRollsOneCandidate()
	{
		GameBoot.Ensure();
		string[] candidates = { "creature_1fire", "creature_3water", "creature_4earth", "creature_5air" };
		List<IProcessedReward> won = UIRewardsHelper.getRewardsDict("creature:pattern_creatures_1,1000", IUIReward.eVictoryType.E_WIN, 1);
		Assert.Contains(((TProcessedRewardCreature)Assert.Single(won)).Sku, candidates);
		List<IProcessedReward> all = UIRewardsHelper.getRewardsDict("creature:pattern_creatures_1", IUIReward.eVictoryType.E_BOTH, 1);
		Assert.Equal(candidates, all.Select(r => ((TProcessedRewardCreature)r).Sku));
	}

	// Rewards sent by the server come back as processed rewards; empty and unknown entries are dropped.
	[Fact]
	public void ServerRewardsAreRebuiltFromJson()
	{
		GameBoot.Ensure();
		JSONArray json = JSON.Parse("[{\"type\":\"smallPotion\",\"quantity\":3},{\"type\":\"rune\",\"sku\":\"rune_power_square_1\",\"id\":\"7\"},{},{\"type\":\"nothing\",\"quantity\":1},{\"type\":\"instantTicket\",\"quantity\":2}]").AsArray;
		List<IProcessedReward> rewards = UIRewardsHelper.jsonToList(json);
		Assert.Equal("E_POTION:3;E_RUNE:1;E_INSTANT_TICKET:2", Describe(rewards));
		Assert.Equal("rune_power_square_1", ((TProcessedRewardRune)rewards[1]).Sku);
	}
	// Pays soft currency as the altar and rune screens do (E_SPEND), then runs what they run once paid.
	static void Pay(int _sc, Action _then)
	{
		bool paid = false;
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, () => { paid = true; _then(); }, Currency.nameEnumToStr(Currency.eType.E_SOFT) + ":" + _sc);
		Assert.True(GameBoot.RunUntil(() => paid, 10), "paid");
	}

	// Runs frames until _done, and fails when the reply's check opened the out-of-sync dialog.
	static void Replied(Func<bool> _done, int _logFrom)
	{
		Assert.True(GameBoot.RunUntil(_done, 20), "reply");
		Assert.DoesNotContain("DialogSystemMessage", GameBoot.LogSince(_logFrom));
	}

	// Rank up a creature by sacrificing another, paid in soft currency; the result panel raises
	// the rank, the server's reply agrees on the currency and keeps the new rank.
	[Fact]
	public void RankUpSacrificesAndRaisesTheRank()
	{
		int log = Start("scVictory:5000");
		List<string> ids = Win("creature:pattern_creatures_1,1000", 2).Select(r => ((TProcessedRewardCreature)r).ID.ToString()).ToList();
		string ranked = ids[0], sacrificed = ids[1];
		float sc = PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT);
		bool done = false;
		Pay(RankManager.Instance.getRank(1).RankUpPrice, () => ManagerGameFlow.getThis().addActionRankup(new List<string> { sacrificed }, ranked, () => done = true));
		Assert.False(CreatureManager.Instance.isObtained(sacrificed));
		Assert.Equal(sc - 1000, PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT));
		Replied(() => done, log);
		new GameObject("RankUpPanel").AddComponent<ScreenGodAltarResultRankUpPanel>().config(ranked, string.Empty);
		Assert.Equal((2, 1f), (CreatureManager.Instance.get(ranked).Rank, CreatureManager.Instance.get(ranked).Level));
		GameBoot.Resync();
		Assert.Equal((2, 1f), (CreatureManager.Instance.get(ranked).Rank, CreatureManager.Instance.get(ranked).Level));
		Assert.False(CreatureManager.Instance.isObtained(sacrificed));
		Assert.Equal(sc - 1000, PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT));
	}

	// Evolving pays the pattern's price, spends its items and swaps the creature keeping its progress.
	[Fact]
	public void EvolveSpendsThePatternAndKeepsProgress()
	{
		int log = Start("scVictory:5000");
		Win("evolutionItem:pattern_evo_1", 3);
		string id = CreatureManager.Instance.ObtainedSkus.First(i => CreatureManager.Instance.get(i).Sku == "creature_1fire");
		int small = EvolveItemsManager.Instance.countObtainedItem("evo_fire_small");
		Assert.False(CreatureManager.Instance.get(id).CanEvolve);
		Win("evolutionItem:pattern_evo_2", 1);
		Assert.True(CreatureManager.Instance.get(id).CanEvolve);
		string evolved = null;
		Pay(EvolveItemsManager.Instance.getPattern("pattern_fire").SC, () => ManagerGameFlow.getThis().addActionCreatureEvolve(id, s => evolved = s));
		Assert.Equal(small - 5, EvolveItemsManager.Instance.countObtainedItem("evo_fire_small"));
		Replied(() => evolved != null, log);
		Assert.Equal("creature_2fire", evolved);
		CreatureManager.Instance.swapCreature(evolved, id);
		GameBoot.Resync();
		Assert.Equal(("creature_2fire", 1), (CreatureManager.Instance.get(id).Sku, CreatureManager.Instance.get(id).Rank));
		Assert.Equal(small - 5, EvolveItemsManager.Instance.countObtainedItem("evo_fire_small"));
	}

	// Skill up sacrifices a creature and a book; the spell's level is kept by the server.
	[Fact]
	public void SkillUpRaisesTheSpellAndSpendsTheSacrifice()
	{
		int log = Start("scVictory:5000;book:1");
		List<string> ids = Win("creature:pattern_creatures_1,1000", 2).Select(r => ((TProcessedRewardCreature)r).ID.ToString()).ToList();
		string skilled = ids[0], sacrificed = ids[1];
		int books = EvolveItemsManager.Instance.ObtainedBook;
		CreatureData.TCreatureSpell spell = CreatureManager.Instance.get(skilled).getSpellAt(0);
		// The result panel, as the god altar opens it after payment: the jackpot picks the spell.
		ScreenGodAltarResultSkillUpPanel panel = new GameObject("SkillUpPanel").AddComponent<ScreenGodAltarResultSkillUpPanel>();
		panel.setSacrifiedCreaturesSku(new List<string> { sacrificed });
		panel.config(skilled, string.Empty);
		Pay(PlayerProfile.Instance.PriceForSkillUp, () => GameBoot.Call(panel, "__skillUp", spell));
		spell.skillUp();
		Replied(() => !CreatureManager.Instance.isObtained(sacrificed), log);
		Assert.Equal(books - 1, EvolveItemsManager.Instance.ObtainedBook);
		int level = spell.Level;
		GameBoot.Resync();
		Assert.Equal(level, CreatureManager.Instance.get(skilled).getSpellAt(0).Level);
		Assert.False(CreatureManager.Instance.isObtained(sacrificed));
	}

	// Potions given to a creature for experience are paid and consumed.
	[Fact]
	public void PotionsArePaidAndConsumedForExperience()
	{
		int log = Start("scVictory:5000;potion:pattern_potions_1");
		string id = CreatureManager.Instance.ObtainedSkus[0];
		string potion = PotionsManager.Instance.getSkuForSize(PotionsManager.eSize.E_SMALL);
		int owned = PotionsManager.Instance.countObtained(potion);
		PotionsManager.TPotionUsage usage = PotionsManager.Instance.get(potion);
		bool done = false;
		Pay(usage.SC * 2, () => ManagerGameFlow.getThis().addActionCreaturePotionConsume(id, potion, 2, () => done = true));
		Assert.Equal(owned - 2, PotionsManager.Instance.countObtained(potion));
		Replied(() => done, log);
		// The popup's XP animation (PopupGodAltarLevelUp.__levelUpDone) gives the creature the potions' XP; a new
		// login restores the level and XP it shows.
		CreatureData shown = CreatureManager.Instance.get(id);
		shown.incXP(usage.XP * 2);
		GameBoot.Resync();
		Assert.Equal((shown.Level, shown.XP), (CreatureManager.Instance.get(id).Level, CreatureManager.Instance.get(id).XP));
	}

	// XP levels a creature up level by level and stops at its rank's last level.
	[Fact]
	public void ExperienceStopsAtTheRanksLastLevel()
	{
		GameBoot.Ensure();
		CreatureData data = CreatureManager.Instance.getCloned("creature_3water");
		int levelUps = 0;
		data.incXP(data.MaxXP, () => levelUps++);
		Assert.Equal((2f, 1), (data.Level, levelUps));
		data.incXP(1e9f, () => levelUps++);
		Assert.True(data.IsMaxLevel);
		Assert.Equal((float)RankManager.Instance.getRank(1).MaxLevelByRank, data.Level);
		Assert.Equal(data.MaxXPForRank, data.XP);
		data.incXP(1000);
		Assert.Equal(data.MaxXPForRank, data.XP);
	}

	// Engrave a rune, ungrave it (paid), then sell it; the server follows each step.
	[Fact]
	public void RuneIsEngravedUngravedAndSold()
	{
		int log = Start("scVictory:1000");
		string creature = ((TProcessedRewardCreature)Win("creature:pattern_creatures_1,1000", 1)[0]).ID.ToString();
		string rune = ((TProcessedRewardRune)Win("rune:pattern_runes_1", 1)[0]).ID.ToString();
		CreatureData data = CreatureManager.Instance.get(creature);
		float attack = data.getStatIncrement("attack") + data.getStatIncrement("attack%");
		// As ScreenCharacterRunes engraves: the couple action, then the creature's slot.
		ManagerGameFlow.getThis().addActionCreatureRuneCouple(rune, creature);
		data.addRuneSku(rune);
		Assert.Equal(creature, CreatureManager.Instance.getCreatureSkuWithRune(rune));
		Assert.True(data.getStatIncrement("attack") + data.getStatIncrement("attack%") > attack);
		GameBoot.Settle();
		GameBoot.Resync();
		Assert.Equal(creature, CreatureManager.Instance.getCreatureSkuWithRune(rune));
		data = CreatureManager.Instance.get(creature);
		// As PopupDialogConfirmRuneUngrave and ScreenCharacterRunes.ungraveDone: paid, decoupled, slot freed.
		Pay(RuneManager.Instance.getSCPriceForUngravingRune(rune), () => ManagerGameFlow.getThis().addActionCreatureRuneDecouple(rune, creature));
		data.removeRuneSku(rune);
		Assert.False(CreatureManager.Instance.isRuneEngraved(rune));
		GameBoot.Settle();
		float sc = PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT), price = RuneManager.Instance.getSCPriceForSellingRune(rune);
		Assert.True(price > 0);
		bool sold = false;
		ManagerGameFlow.getThis().addActionRuneSell(rune, () => sold = true);
		Assert.Equal(sc + price, PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT));
		Assert.Null(RuneManager.Instance.getRune(rune));
		Replied(() => sold, log);
		GameBoot.Resync();
		Assert.Null(RuneManager.Instance.getRune(rune));
		Assert.Equal(sc + price, PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT));
	}

	// Engraving over two runes of the same shape destroys the chosen one (PopupRuneEngrave).
	[Fact]
	public void DestroyingAnEngravedRuneFreesItsSlot()
	{
		GameBoot.LogIn();
		string creature = CreatureManager.Instance.ObtainedSkus[0];
		string rune = ((TProcessedRewardRune)Win("rune:pattern_runes_1", 1)[0]).ID.ToString();
		ManagerGameFlow.getThis().addActionCreatureRuneCouple(rune, creature);
		CreatureManager.Instance.get(creature).addRuneSku(rune);
		ManagerGameFlow.getThis().addActionCreatureRuneDestroy(rune);
		Assert.Null(RuneManager.Instance.getRune(rune));
		Assert.False(CreatureManager.Instance.get(creature).hasRune(rune));
		GameBoot.Settle();
		GameBoot.Resync();
		Assert.Null(RuneManager.Instance.getRune(rune));
	}

	// A power up succeeds on a roll (0 to 99) below its success percent: with the same first roll of 80, level 1
	// (100 %) levels up and level 2 (80 %) fails; the server keeps level 2.
	[Fact]
	public void RuneUpgradeFailsOnARollAtItsPercent()
	{
		int log = Start("scVictory:1000");
		string rune = ((TProcessedRewardRune)Win("rune:pattern_runes_1", 1)[0]).ID.ToString();
		long seed = 0;
		while (RandomMD5.getInstanceWithSeed(seed).nextInt(100) != 80) seed++;
		List<bool> outcomes = new List<bool>();
		for (int i = 0; i < 2; i++)
		{
			// As PopupRunePowerup: paid, rolled, and the level raised on success.
			Pay(RuneManager.Instance.getRuneUpgradeAtLevelAndRarity(RuneManager.Instance.getRune(rune).Level, "rarity_1").SC, () =>
			{
				RandomMD5.getInstanceWithSeed(seed);
				ManagerGameFlow.getThis().addActionRuneUpgrade(rune, (ok, value, stat) => { outcomes.Add(ok); if (ok) RuneManager.Instance.getRune(rune).incLevel(); });
			});
			Replied(() => outcomes.Count > i && ManagerGameFlow.getThis().hasPendingActions(), log);
		}
		Assert.Equal(new[] { true, false }, outcomes);
		GameBoot.Resync();
		Assert.Equal(2, RuneManager.Instance.getRune(rune).Level);
	}

	// The runes screen's power-up button opens the RunePowerup popup (built as its prefab would be);
	// each power up pays the upgrade's price, rolls on the client and raises the level on success (from level 3 with
	// a secondary stat), and the server agrees; short of soft currency it offers the shop and sends nothing. Close
	// goes back to the runes, and a new login restores the rune and the soft currency.
	[Fact]
	public void RuneUpgradeOutcomeIsKept()
	{
		Start("scVictory:5000");
		string rune = ((TProcessedRewardRune)Win("rune:pattern_runes_1", 1)[0]).ID.ToString();
		ManagerGameFlow flow = ManagerGameFlow.getThis();
		object state = GameBoot.Field(flow, "mState");
		GameObject screen = new GameObject(ScreenCharacterRunes.SCREEN_NAME, typeof(ScreenCharacterRunes));
		GameBoot.Screens[ScreenCharacterRunes.SCREEN_NAME] = screen;
		GameObject prefab = new GameObject("PopupRunePowerup", typeof(PopupRunePowerup));
		GameBoot.Child(prefab, "RuneAnchor", typeof(RawImage));
		foreach (string name in new[] { "ButtonPowerup", "ButtonClose" })
			GameBoot.Child(prefab, name, typeof(Button));
		GameBoot.Child(prefab, "Amount", typeof(Text));
		UIFXAlpha fx = GameBoot.Child(GameBoot.Child(prefab, "Powerup", typeof(PopupRunePowerupPowerupComponent)), "Glow", typeof(CanvasGroup), typeof(UIFXAlpha)).GetComponent<UIFXAlpha>();
		fx.TriggerName = "LevelUp";
		fx.FXTime = 60f;
		GameBoot.Prime("UI/Popups/PopupRunePowerup", prefab);
		GameBoot.SetField(flow, "mState", ManagerGameFlow.eGameState.E_CHARACTER_MANAGEMENT_RUNES);
		try
		{
			GameBoot.Call(screen.GetComponent<ScreenCharacterRunes>(), "__callbackWhenPowerup", rune);
			GameObject popup = PopupManager.Instance.get("RunePowerup");
			while (RuneManager.Instance.getRune(rune).Level < 4)
			{
				RuneManager.TRune data = RuneManager.Instance.getRune(rune);
				int level = data.Level, price = RuneManager.Instance.getRuneUpgradeAtLevelAndRarity(level, data.RaritySku).SC;
				float sc = PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT);
				Assert.Equal(price.ToString(), popup.transform.Find("Amount").GetComponent<Text>().text);
				int log = GameBoot.Log.Length;
				popup.transform.Find("ButtonPowerup").GetComponent<Button>().onClick.Invoke();
				Replied(() => GameBoot.LogSince(log).Contains("rune/upgrade") && flow.hasPendingActions(), log);
				bool success = GameBoot.LogSince(log).Contains("\"success\":true");
				Assert.True(success || level > 1, "level 1 always levels up");
				Assert.Equal(level + (success ? 1 : 0), RuneManager.Instance.getRune(rune).Level);
				Assert.Equal(success, TutorialFactory.GetCondition("isRuneLevelUpAnimationPlaying", "true").IsMet());
				popup.GetComponent<PopupRunePowerup>().stopTrigger("LevelUp");
				Assert.Equal(sc - price, PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT));
			}
			int levelBefore = RuneManager.Instance.getRune(rune).Level;
			Func<string> stats = () => { RuneManager.TRune r = RuneManager.Instance.getRune(rune); return r.CountSecondaryStats + ":" + string.Join(";", r.getSecondaryStats().Select(s => s.Key + "=" + r.getSecStatValue(s.Key))); };
			string statsBefore = stats();
			Assert.Equal(RuneManager.Instance.getRune(rune).CountInitialSecondaryStats + 1, RuneManager.Instance.getRune(rune).CountSecondaryStats);
			float scBefore = PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT);
			PlayerProfile.Instance.setCurrency(Currency.eType.E_SOFT, 0);
			int from = GameBoot.Log.Length;
			popup.transform.Find("ButtonPowerup").GetComponent<Button>().onClick.Invoke();
			Assert.True(GameBoot.RunUntil(() => GameBoot.LogSince(from).Contains("Popup <color=#ffffff>DialogConfirmGoToShop</color> has no prefab"), 5));
			GameBoot.Settle();
			Assert.DoesNotContain("rune/upgrade", GameBoot.LogSince(from));
			Assert.Equal(levelBefore, RuneManager.Instance.getRune(rune).Level);
			PlayerProfile.Instance.setCurrency(Currency.eType.E_SOFT, scBefore);
			popup.transform.Find("ButtonClose").GetComponent<Button>().onClick.Invoke();
			Assert.Equal(ManagerGameFlow.eGameState.E_CHARACTER_MANAGEMENT_RUNES, GameBoot.Field(flow, "mState"));
			GameBoot.LogIn();
			Assert.Equal(levelBefore, RuneManager.Instance.getRune(rune).Level);
			Assert.Equal(scBefore, PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT));
			Assert.Equal(statsBefore, stats());
		}
		finally
		{
			GameBoot.SetField(flow, "mState", state);
			PopupManager.Instance.closeAll();
			GameBoot.Screens.Remove(ScreenCharacterRunes.SCREEN_NAME);
			UnityEngine.Object.Destroy(screen);
			GameBoot.Unprime();
			UnityEngine.Object.Destroy(prefab);
			GameBoot.Resync();
		}
	}

	// A secondary stat whose range starts at zero is rolled inside its bounds (the roll used to never end).
	[Fact]
	public void SecondaryStatRangeFromZeroIsRolled()
	{
		RuneManager.TRuneSecondaryStat stat = new RuneManager.TRuneSecondaryStat("speed", new List<string> { "rarity_1:0,0.03" });
		System.Threading.Tasks.Task<float> roll = System.Threading.Tasks.Task.Run(() => stat.getValueAtRankAndRarity(1, "rarity_1", true));
		Assert.True(roll.Wait(5000), "the roll never ends");
		Assert.InRange(roll.Result, 0f, 0.03f);
	}

	// The picked team is saved per team slot and only creatures still owned come back, in order.
	[Fact]
	public void TeamKeepsOwnedCreaturesInOrder()
	{
		GameBoot.LogIn();
		TeamsManager teams = TeamsManager.Instance;
		TeamsManager.eTeam last = teams.LastUsedTeam;
		List<string> owned = CreatureManager.Instance.ObtainedSkus;
		string a = owned[owned.Count - 1], b = owned[0];
		try
		{
			teams.LastUsedTeam = TeamsManager.eTeam.E_TEAM_3;
			teams.setIDsOfTeam(new List<string> { a, "999999", b });
			Assert.Equal(new[] { a, b }, teams.getValidIDs());
			Assert.Equal(new[] { a }, teams.getValidIDs(1));
			teams.setIDsOfTeam(new List<string>());
			Assert.Equal(new[] { a, b }, teams.getValidIDs());
			teams.LastUsedTeam = TeamsManager.eTeam.E_TEAM_2;
			Assert.DoesNotContain("999999", teams.getValidIDs());
		}
		finally { teams.LastUsedTeam = last; }
	}

	// A rune type's filter tab loads that type's icon.
	[Fact]
	public void RuneFilterTabShowsTheRuneTypeIcon()
	{
		GameBoot.Ensure();
		GameObject tab = new GameObject("Tab");
		try
		{
			RawImage icon = GameBoot.Child(tab, "Icon", typeof(RawImage), typeof(CanvasGroup)).GetComponent<RawImage>();
			GameBoot.Child(tab, "Text", typeof(Text), typeof(CanvasGroup));
			ScrollBox box = GameBoot.Child(tab, "Box", typeof(ScrollBox)).GetComponent<ScrollBox>();
			tab.AddComponent<UIScrollListFilter>().configure(UIScrollListFilterClass.idRuneType(0), false, true, box, null, UIScrollListFilter.eSide.E_BOTTOM);
			Assert.Equal(RuneManager.Instance.getTypeAt(0).IconName, icon.texture.name);
		}
		finally { UnityEngine.Object.Destroy(tab); }
	}

	// A class filter asked for obtained creatures lists the player's creatures of that class.
	[Fact]
	public void ClassFilterOfObtainedCreaturesListsOwnedOnes()
	{
		GameBoot.LogIn();
		List<string> owned = CreatureManager.Instance.ObtainedSkus;
		string cls = CreatureManager.Instance.get(owned[0]).Class;
		UIScrollListFilterTypeCreatureClass filter = new UIScrollListFilterTypeCreatureClass(cls, true, false, true, CreatureStats.eMode.E_NONE);
		List<string> shown = filter.getSKUs.FindAll(filter.showSKU);
		Assert.Contains(owned[0], shown);
		Assert.All(shown, id => Assert.Contains(id, owned));
	}

	// Filters that block favourites hide a sku the creature manager does not know, with or without
	// an exclusion list.
	[Fact]
	public void FavouriteBlockingFiltersHideAnUnknownSku()
	{
		GameBoot.LogIn();
		foreach (List<string> excluded in new[] { null, new List<string>() })
		{
			Assert.False(new UIScrollListFilterTypeCreatureRank(1, false, false, true, CreatureStats.eMode.E_NONE, false, true, false, false, excluded).showSKU("unknown"));
			Assert.False(new UIScrollListFilterTypeCreatureElement("fire", false, false, true, CreatureStats.eMode.E_NONE, false, true, false, false, excluded, false).showSKU("unknown"));
		}
	}

	// The customised avatar (what ScreenAvatarCustomizer.__save sets, from the presets) is sent
	// with profile/avatar and comes back at the next universe load.
	[Fact]
	public void CustomisedAvatarIsSavedAndRestored()
	{
		GameBoot.LogIn();
		AvatarManager avatar = AvatarManager.Instance;
		AvatarConfigurations presets = AvatarConfigurations.Instance;
		AvatarManager.eGenre genre = avatar.Genre == AvatarManager.eGenre.E_MALE ? AvatarManager.eGenre.E_FEMALE : AvatarManager.eGenre.E_MALE;
		avatar.Genre = genre;
		avatar.Head = presets.getHeadAt(genre, presets.countHeadsForGenre(genre) - 1).Model;
		avatar.Overhead = presets.getHairAt(genre, presets.countHairsForGenre(genre) - 1).Model;
		avatar.SkinColor = presets.getSkinColorAt(presets.CountSkinColors - 1);
		avatar.HairColor = presets.getHairColorAt(presets.CountHairColors - 1);
		string saved = avatar.GenreStr + avatar.Head + avatar.Overhead + UIUtils.colortoHexStr(avatar.SkinColor) + UIUtils.colortoHexStr(avatar.HairColor);
		ManagerGameFlow.getThis().addActionProfileAvatar();
		GameBoot.Settle();
		avatar.Genre = genre == AvatarManager.eGenre.E_MALE ? AvatarManager.eGenre.E_FEMALE : AvatarManager.eGenre.E_MALE;
		avatar.Head = string.Empty;
		GameBoot.Resync();
		Assert.Equal(saved, avatar.GenreStr + avatar.Head + avatar.Overhead + UIUtils.colortoHexStr(avatar.SkinColor) + UIUtils.colortoHexStr(avatar.HairColor));
	}

	// The avatar at its top level hands out that level's rewards (the last progression entry).
	[Fact]
	public void TopLevelAvatarHasItsLevelsRewards()
	{
		GameBoot.LogIn();
		AvatarManager avatar = AvatarManager.Instance;
		int level = avatar.Level;
		try
		{
			avatar.Level = avatar.MaxLevel;
			Assert.NotEqual(string.Empty, avatar.Rewards);
			Assert.Equal(avatar.getLevel(avatar.MaxLevel).Rewards, avatar.Rewards);
		}
		finally { avatar.Level = level; }
	}
}
