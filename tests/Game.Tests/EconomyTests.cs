using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Shop, gatcha and lottery, missions, quests and energy, driven through the game's own managers,
// actions and popups against the server stand-in. Popups and screens have no prefab: where the code
// waits for a button of one, the test builds the object with the children the code looks up.
public class EconomyTests
{
	static ManagerGameFlow Flow { get { return ManagerGameFlow.getThis(); } }
	static PlayerProfile Profile { get { return PlayerProfile.Instance; } }

	// Settles, then runs a moment more for what the replies start.
	static void Settle()
	{
		GameBoot.Settle();
		GameBoot.RunFor(0.1);
	}

	static void StoreEvent(string name, string paramsJson)
	{
		StoreManager.SharedInstance.onNativeEventStore("{\"EVENT_TYPE\":\"EventTypeStore\",\"EVENT_NAME\":\"" + name + "\"" + (paramsJson == null ? "" : ",\"EVENT_PARAMS\":" + paramsJson) + "}");
	}

	// An item priced in hard currency: E_SPEND, the player confirms, shop/purchase, rewards granted; a new
	// login restores them.
	[Fact]
	public void InGamePurchaseSpendsThePriceAndGrantsTheItem()
	{
		GameBoot.LogIn();
		float hc = Profile.getCurrency(Currency.eType.E_HARD), sc = Profile.getCurrency(Currency.eType.E_SOFT);
		int start = GameBoot.Log.Length;
		ShopManager.Instance.buy(ShopManager.Instance.get("shop_sc_1"));
		Assert.True(GameBoot.RunUntil(() => GameBoot.LogSince(start).Contains("Popup <color=#ffffff>DialogConfirmSpendCurrency</color> has no prefab"), 5));
		Assert.Equal(hc, Profile.getCurrency(Currency.eType.E_HARD));
		GameBoot.AnswerSpend(true);
		Settle();
		Assert.Contains("\"action\":\"shop/purchase\",\"args\":{\"itemSku\":\"shop_sc_1\"}", GameBoot.LogSince(start));
		Assert.Equal(hc - 10, Profile.getCurrency(Currency.eType.E_HARD));
		Assert.Equal(sc + 1000, Profile.getCurrency(Currency.eType.E_SOFT));
		GameBoot.Resync();
		Assert.Equal((hc - 10, sc + 1000), (Profile.getCurrency(Currency.eType.E_HARD), Profile.getCurrency(Currency.eType.E_SOFT)));
	}

	// A price the player cannot pay asks to go to the shop, spends nothing and buys nothing.
	[Fact]
	public void InGamePurchaseWithoutEnoughCurrencyOffersTheShopInstead()
	{
		GameBoot.LogIn();
		float hc = Profile.getCurrency(Currency.eType.E_HARD), tickets = Profile.getCurrency(Currency.eType.E_TICKETS);
		Profile.setCurrency(Currency.eType.E_HARD, 3);
		int start = GameBoot.Log.Length;
		try
		{
			ShopManager.Instance.buy(ShopManager.Instance.get("shop_tickets_1"));
			Assert.True(GameBoot.RunUntil(() => GameBoot.LogSince(start).Contains("Popup <color=#ffffff>DialogConfirmGoToShop</color> has no prefab"), 5));
			Settle();
			Assert.DoesNotContain("shop/purchase", GameBoot.LogSince(start));
			Assert.Equal(3, Profile.getCurrency(Currency.eType.E_HARD));
			Assert.Equal(tickets, Profile.getCurrency(Currency.eType.E_TICKETS));
		}
		finally { Profile.setCurrency(Currency.eType.E_HARD, hc); }
	}

	// Real money. The store lists its products, but the billing stand-in cannot take payments, so
	// nothing is requested and the shop stays blocked; a purchase the store reports is refused by the
	// server's check (/api/googlePayment/apply answers 402), discarded, and never granted.
	[Fact]
	public void RealMoneyPurchaseIsNeverGranted()
	{
		GameBoot.LogIn();
		float hc = Profile.getCurrency(Currency.eType.E_HARD);
		try
		{
			StoreEvent("StoreInitialisationFinished", null);
			StoreEvent("StoreGetProducts", "{\"products\":[{\"sku\":\"shop_hc_1\",\"localisedPriceStr\":\"0.99 EUR\",\"currencySymbol\":\"EUR\",\"currencyCode\":\"EUR\",\"price\":0.99,\"localisedPrice\":0.99}]}");
			Assert.Equal("0.99 EUR", ShopManager.Instance.get("shop_hc_1").LocalizedPrice);
			Assert.False(ShopManager.Instance.Blocked);

			int start = GameBoot.Log.Length;
			ShopManager.Instance.buy(ShopManager.Instance.get("shop_hc_1"));
			Assert.True(ShopManager.Instance.Blocked);
			// While blocked every other purchase is ignored.
			ShopManager.Instance.buy(ShopManager.Instance.get("shop_sc_1"));
			GameBoot.RunFor(0.2);
			Assert.DoesNotContain("E_SPEND", GameBoot.LogSince(start));

			StoreEvent("StoreVerifyPurchase", "{\"purchaseData\":\"{\\\"productId\\\":\\\"shop_hc_1\\\",\\\"orderId\\\":\\\"order-1\\\"}\",\"signature\":\"unsigned\"}");
			Assert.True(GameBoot.RunUntil(() => GameBoot.LogSince(start).Contains("Purchase with productId: shop_hc_1 verified with code 402"), 10), GameBoot.LogSince(start));
			Settle();
			Assert.False(ShopManager.Instance.Blocked);
			Assert.DoesNotContain("\"action\":\"transaction\"", GameBoot.LogSince(start));
			Assert.Equal(hc, Profile.getCurrency(Currency.eType.E_HARD));
		}
		finally { ShopManager.Instance.Blocked = false; }
	}

	// The free small chest rolls five rows, adds the rolled runes (the server records the same
	// ones) and starts the 8 hour timer; a new login restores what it gave and the timer.
	[Fact]
	public void FreeChestGrantsItsRollsAndStartsTheTimer()
	{
		GameBoot.LogIn();
		FreebiesManager.Instance.setRemainingTime(FreebiesManager.eType.E_GATCHA_CHEST, 0);
		int runes = RuneManager.Instance.CountObtained, start = GameBoot.Log.Length;
		SimpleJSON.JSONArray rolled = null;
		Flow.addActionGatchaChest("chest_small", true, r => rolled = r);
		Settle();
		Assert.NotNull(rolled);
		Assert.Equal(5, rolled.Count);
		int rolledRunes = 0;
		for (int i = 0; i < rolled.Count; i++) if ((string)rolled[i]["type"] == "rune") rolledRunes++;
		Assert.Equal(runes + rolledRunes, RuneManager.Instance.CountObtained);
		Assert.Contains("\"action\":\"gatcha/chest\"", GameBoot.LogSince(start));
		Assert.False(FreebiesManager.Instance.isFree(FreebiesManager.eType.E_GATCHA_CHEST));
		Assert.InRange(FreebiesManager.Instance.getRemainingTime(FreebiesManager.eType.E_GATCHA_CHEST), 8 * 3600 - 60, 8 * 3600);
		(float energy, int potions) = (Profile.getCurrency(Currency.eType.E_ENERGY), PotionsManager.Instance.CountObtained);
		// The new login's device keeps no timer.
		FreebiesManager.Instance.setRemainingTime(FreebiesManager.eType.E_GATCHA_CHEST, 0);
		GameBoot.Resync();
		Assert.Equal((energy, potions, runes + rolledRunes), (Profile.getCurrency(Currency.eType.E_ENERGY), PotionsManager.Instance.CountObtained, RuneManager.Instance.CountObtained));
		Assert.InRange(FreebiesManager.Instance.getRemainingTime(FreebiesManager.eType.E_GATCHA_CHEST), 8 * 3600 - 60, 8 * 3600);
	}

	// The small chest's list item is free when its timer ends; once the timer runs again, the
	// recreated item is no longer free and shows the countdown.
	[Fact]
	public void ChestItemIsFreeOnlyWhileItsTimerIsOver()
	{
		GameBoot.LogIn();
		GameObject row = new GameObject("Item");
		try
		{
			foreach (string name in new[] { "ObjectPrice", "ObjectAmount" }) GameBoot.Child(row, name, typeof(CanvasGroup));
			Text time = GameBoot.Child(GameBoot.Child(row, "Timer", typeof(CanvasGroup)), "Price", typeof(Text)).GetComponent<Text>();
			ScreenGatchaListItem item = row.AddComponent<ScreenGatchaListItem>();
			FreebiesManager.Instance.setRemainingTime(FreebiesManager.eType.E_GATCHA_CHEST, 0);
			item.configure(ScreenGatchaListItem.eType.E_CHEST, GatchaManager.eRewardSize.E_SMALL);
			Assert.True(item.IsTimed);
			Assert.True(item.IsFree);
			Assert.Equal(TranslationsManager.Instance.get("TID_FREE"), time.text);
			FreebiesManager.Instance.setRemainingTime(FreebiesManager.eType.E_GATCHA_CHEST, 8 * 3600);
			item.recreate();
			Assert.False(item.IsFree);
			Assert.NotEqual(TranslationsManager.Instance.get("TID_FREE"), time.text);
		}
		finally
		{
			UnityEngine.Object.Destroy(row);
			FreebiesManager.Instance.setRemainingTime(FreebiesManager.eType.E_GATCHA_CHEST, 0);
		}
	}

	// The free stone gives a creature of the stone's ranks under the id the screen took, and is
	// free again only the next day, after a new login too.
	[Fact]
	public void FreeStoneGivesACreature()
	{
		GameBoot.LogIn();
		FreebiesManager.Instance.setRemainingTime(FreebiesManager.eType.E_GATCHA_STONE, 0);
		int creatures = CreatureManager.Instance.CountObtained;
		string id = IDManager.Instance.generateNewID(IDManager.eKeyType.E_CREATURES).ToString(), sku = null;
		// What ScreenGatchaCreatureHolder.__openStoneDone does with the reply.
		Flow.addActionGatchaStone(id, "stone_small", true, false, (i, s) => { sku = s; CreatureManager.Instance.addCreature(i, s); });
		Settle();
		Assert.NotNull(sku);
		Assert.Equal(creatures + 1, CreatureManager.Instance.CountObtained);
		Assert.Contains("{\"id\":\"" + id + "\",\"sku\":\"" + sku + "\"}", GameBoot.Log);
		Assert.False(FreebiesManager.Instance.isFree(FreebiesManager.eType.E_GATCHA_STONE));
		long left = FreebiesManager.Instance.getRemainingTime(FreebiesManager.eType.E_GATCHA_STONE);
		// The new login's device keeps no timer.
		FreebiesManager.Instance.setRemainingTime(FreebiesManager.eType.E_GATCHA_STONE, 0);
		GameBoot.Resync();
		Assert.InRange(FreebiesManager.Instance.getRemainingTime(FreebiesManager.eType.E_GATCHA_STONE), left - 60, left + 60);
	}

	// The lottery's free play starts a round; the prize sent with lottery/end is granted and the
	// next play costs hard currency, asked for before anything is sent; a new login restores the prize and timer.
	[Fact]
	public void LotteryFreePlayThenPrizeThenPaidPlay()
	{
		GameBoot.LogIn();
		FreebiesManager.Instance.setRemainingTime(FreebiesManager.eType.E_LOTTERY, 0);
		GameObject popup = new GameObject("Lottery");
		GameObject play = GameBoot.Child(GameBoot.Child(popup, "StartView", typeof(CanvasGroup)), "ButtonPlayFree", typeof(CanvasGroup), typeof(Button));
		popup.AddComponent<PopupLottery>().configure();
		int start = GameBoot.Log.Length;
		play.GetComponent<Button>().onClick.Invoke();
		Settle();
		Assert.Contains("\"action\":\"lottery/start\",\"args\":{\"lotterySku\":\"lottery_1\",\"isFree\":true}", GameBoot.LogSince(start));

		// Three matching scratched cards send their prize (PopupLottery.update); the cards need their prefab.
		float sc = Profile.getCurrency(Currency.eType.E_SOFT);
		Flow.addActionLotteryEnd(IUIReward.eRewardType.E_SC, 500, null);
		Settle();
		Assert.Equal(sc + 500, Profile.getCurrency(Currency.eType.E_SOFT));
		Assert.False(FreebiesManager.Instance.isFree(FreebiesManager.eType.E_LOTTERY));

		start = GameBoot.Log.Length;
		play.GetComponent<Button>().onClick.Invoke();
		Assert.True(GameBoot.RunUntil(() => GameBoot.LogSince(start).Contains("DialogConfirmSpendCurrency</color> has no prefab"), 5));
		GameBoot.AnswerSpend(false);
		Settle();
		Assert.DoesNotContain("lottery/start", GameBoot.LogSince(start));
		UnityEngine.Object.Destroy(popup);
		long left = FreebiesManager.Instance.getRemainingTime(FreebiesManager.eType.E_LOTTERY);
		// The new login's device keeps no timer.
		FreebiesManager.Instance.setRemainingTime(FreebiesManager.eType.E_LOTTERY, 0);
		GameBoot.Resync();
		Assert.Equal(sc + 500, Profile.getCurrency(Currency.eType.E_SOFT));
		Assert.InRange(FreebiesManager.Instance.getRemainingTime(FreebiesManager.eType.E_LOTTERY), left - 60, left + 60);
	}

	// Winning three dungeons completes "daily_win_3"; collecting it sends daily/grant and grants its sc, which
	// a new login restores.
	[Fact]
	public void DailyMissionProgressesAndIsCollected()
	{
		GameBoot.LogIn();
		IMission mission = MissionsManager.Instance.get("daily_win_3")[0];
		MissionsManager.Instance.resetMissions();
		for (int i = 0; i < 2; i++) MissionsManager.Instance.winPVE(IMission.eDungeonType.E_NORMAL, "region_1");
		Assert.Equal(IMission.eStatus.E_IN_PROGRESS, mission.Completed);
		MissionsManager.Instance.winPVE(IMission.eDungeonType.E_NORMAL, "region_1");
		Assert.Equal(IMission.eStatus.E_CAN_BE_GRANTED, mission.Completed);

		GameObject row = new GameObject("Row");
		GameObject collect = GameBoot.Child(row, "ButtonCollect", typeof(Button));
		row.AddComponent<ScreenMissionsItemCompleted>().configure(mission);
		// The row's Missions screen, which grants the rewards once the grant is answered (its tabs are not built).
		GameObject screen = new GameObject("Missions");
		GameBoot.SetField(screen.AddComponent<ScreenMissions>(), "mButtonGroup", new ButtonGroup(null, null));
		GameBoot.Screens["Missions"] = screen;
		float sc = Profile.getCurrency(Currency.eType.E_SOFT);
		int start = GameBoot.Log.Length;
		collect.GetComponent<Button>().onClick.Invoke();
		Settle();
		Assert.Contains("\"action\":\"daily/grant\",\"args\":{\"sku\":\"daily_win_3\"}", GameBoot.LogSince(start));
		Assert.Contains("Removing action E_DAILY_GRANT", GameBoot.LogSince(start));
		Assert.Equal(sc + 300, Profile.getCurrency(Currency.eType.E_SOFT));
		GameBoot.Resync();
		Assert.Equal(sc + 300, Profile.getCurrency(Currency.eType.E_SOFT));
		ScreenManager.Instance.close(screen);
		UnityEngine.Object.Destroy(row);
	}

	// Starting a special dungeon run counts as a fight for "daily_fight_5" (any dungeon, any region).
	[Fact]
	public void SpecialDungeonStartCountsAsAFight()
	{
		GameBoot.LogIn();
		IMission mission = MissionsManager.Instance.get("daily_fight_5")[0];
		MissionsManager.Instance.resetMissions();
		GameBoot.Run(() => Flow.addActionDungeonSpecialStart("sd_dl_1", false, null));
		Assert.Equal("1", mission.Current);
	}

	// When the day ends the timer sends daily/reload and the daily missions start again.
	[Fact]
	public void DailyResetReloadsMissions()
	{
		GameBoot.LogIn();
		IMission mission = MissionsManager.Instance.get("daily_win_3")[0];
		for (int i = 0; i < 3; i++) MissionsManager.Instance.winPVE(IMission.eDungeonType.E_NORMAL, "region_1");
		Assert.Equal(IMission.eStatus.E_CAN_BE_GRANTED, mission.Completed);
		MissionsTimer timer = GameObject.Find("MissionsTimer").GetComponent<MissionsTimer>();
		int start = GameBoot.Log.Length;
		timer.setUp(-1);
		Assert.True(GameBoot.RunUntil(() => GameBoot.LogSince(start).Contains("\"action\":\"daily/reload\""), 5));
		Settle();
		Assert.Equal(IMission.eStatus.E_IN_PROGRESS, mission.Completed);
		Assert.Equal("0", mission.Current);
		Assert.InRange(TimeSpan.Parse(MissionsManager.Instance.getReloadTime()).TotalSeconds, TimeUtils.getRemainingTimeForNextNaturalDay() - 5, TimeUtils.getRemainingTimeForNextNaturalDay() + 1);
	}

	// A quest keeps its team busy for its time; the team-back popup then pays its currencies.
	[Fact]
	public void QuestRunsItsTimeThenPaysOut()
	{
		GameBoot.LogIn();
		ManagerQuests quests = ManagerQuests.getThis();
		quests.startMission("quest_1", "c1", "c2", "c3");
		Assert.True(quests.isOnMission("c2"));
		Assert.False(quests.AssignedMissionEnded);
		Player.RunFrame(301f);
		Assert.True(quests.AssignedMissionEnded);
		Assert.False(quests.isOnMission("c2"));
		Assert.True(quests.wasOnMission("c2"));
		float sc = Profile.getCurrency(Currency.eType.E_SOFT), energy = Profile.getCurrency(Currency.eType.E_ENERGY);
		new GameObject("TeamBack").AddComponent<PopupTeamBack>().configure();
		Assert.Equal(sc + 200, Profile.getCurrency(Currency.eType.E_SOFT));
		Assert.Equal(energy + 5, Profile.getCurrency(Currency.eType.E_ENERGY));
	}

	// When the energy building fills it pays its 30 energy up to the avatar's refill cap (32);
	// below the cap it starts filling again, at the cap it stops.
	[Theory]
	[InlineData(1, 31, true)]
	[InlineData(5, 32, false)]
	public void EnergyRefillsUpToTheCap(int before, int after, bool keepsFilling)
	{
		GameBoot.LogIn();
		Assert.Equal(32, AvatarManager.Instance.MaxRefillEnergy);
		RateCurrency rate = Profile.EnergyBuilding.GetComponent<RateCurrency>();
		Profile.setCurrency(Currency.eType.E_ENERGY, before);
		Player.RunFrame(1f / 30f);
		rate.SecondsLeft = 0;
		Player.RunFrame(1f / 30f);
		Assert.Equal(after, Profile.getCurrency(Currency.eType.E_ENERGY));
		Assert.Equal(keepsFilling, rate.SecondsLeft > rate.MaxSeconds - 60);
	}
	// The trade screen (opened as E_TRADE_SYSTEM does) lists the trade manager's offers and its filter tabs.
	[Fact]
	public void TradeScreenListsTheOffersOfTheTradeManager()
	{
		GameBoot.LogIn();
		const string items = "UI/Screens/ScreenTradeSystem Items/";
		GameObject screen = new GameObject("TradeSystem");
		foreach (string name in new[] { "Scroll", "FilterScroll" })
		{
			GameBoot.Child(screen, name + "Start");
			GameBoot.Child(screen, name + "End").transform.localPosition = new Vector3(1000, -100, 0);
		}
		screen.AddComponent<ScreenTradeSystem>();
		GameBoot.Prime("UI/Screens/ScreenTradeSystem", screen);
		GameObject bar = new GameObject("ScreenNavigationBar");
		GameBoot.Child(bar, "Title", typeof(Text));
		bar.AddComponent<ScreenNavigationBar>();
		GameBoot.Prime("UI/Prefabs/Navigation/NavigationBars/ScreenNavigationBar", bar);
		GameObject item = new GameObject("TradeItem", typeof(RectTransform));
		foreach (string name in new[] { "PlayerName", "TimeRemaining" }) GameBoot.Child(item, name, typeof(Text));
		item.AddComponent<ScreenTradeSystemTradeItem>();
		GameBoot.Prime(items + "ScreenTradeSystemTradeItem", item);
		GameObject filter = new GameObject("Filter", typeof(RectTransform));
		GameBoot.Child(filter, "Button", typeof(Image), typeof(Button));
		GameBoot.Child(filter, "Text", typeof(Text));
		filter.AddComponent<ScreenTradeSystemOffersFilter>();
		GameBoot.Prime(items + "ScreenTradeSystemOffersFilter", filter);
		try
		{
			GameObject go = ScreenManager.Instance.enqueue("TradeSystem");
			GameBoot.RunFor(0.1);
			Assert.Equal("Trade", go.transform.Find("ScreenNavigationBar(Clone)/Title").GetComponent<Text>().text);
			ScreenTradeSystemTradeItem[] offers = go.GetComponentsInChildren<ScreenTradeSystemTradeItem>();
			Assert.Equal(ManagerTrades.getThis().CountOffersToReceive, offers.Length);
			Assert.Equal(new[] { "Mirela", "Osko" }, Array.ConvertAll(offers, o => o.transform.Find("PlayerName").GetComponent<Text>().text));
			Assert.Equal(TimeUtils.GetHMS((long)ManagerTrades.getThis().getOfferToReceiveAt(0).LeftTime), offers[0].transform.Find("TimeRemaining").GetComponent<Text>().text);
			ScreenTradeSystemOffersFilter[] filters = go.GetComponentsInChildren<ScreenTradeSystemOffersFilter>();
			Assert.Equal(new[] { ScreenTradeSystemOffersFilter.eType.E_RECOMENDED, ScreenTradeSystemOffersFilter.eType.E_RANK, ScreenTradeSystemOffersFilter.eType.E_TIME_REMAINING }, Array.ConvertAll(filters, f => f.Type));
			filters[1].transform.Find("Button").GetComponent<Button>().onClick.Invoke();
			Assert.Equal(new[] { "tab-inactive-up", "tab-active-up", "tab-inactive-up" }, Array.ConvertAll(filters, f => f.transform.Find("Button").GetComponent<Image>().sprite.name));
		}
		finally
		{
			ScreenManager.Instance.close("TradeSystem");
			GameBoot.Unprime();
		}
	}

	// A done trade's creature is shown under the screen's creature anchor, whatever the number of
	// offers to receive.
	[Fact]
	public void TradeScreenShowsTheDoneOfferWithNoOfferToReceive()
	{
		GameBoot.LogIn();
		ManagerTrades trades = ManagerTrades.getThis();
		object toReceive = GameBoot.Field(trades, "mOffersToReceive"), done = GameBoot.Field(trades, "mOffersDone");
		GameObject screen = new GameObject("TradeSystem");
		GameObject holder = new GameObject("Holder");
		GameBoot.Child(holder, "Name", typeof(Text));
		holder.AddComponent<ScreenTradeSystemCreatureHolder>();
		GameBoot.Prime("UI/Screens/ScreenTradeSystem Items/ScreenTradeSystemCreatureHolder", holder);
		try
		{
			GameBoot.SetField(trades, "mOffersToReceive", new System.Collections.Generic.List<ManagerTrades.TTradeOffer>());
			GameBoot.SetField(trades, "mOffersDone", new System.Collections.Generic.List<ManagerTrades.TTradeOffer> { new ManagerTrades.TTradeOffer(200f, "Teodor", "creature_1fire", "creature_2fire", "creature_3water", "creature_4earth") });
			GameObject anchor = GameBoot.Child(screen, "AnchorCreature");
			screen.AddComponent<ScreenTradeSystem>().configure();
			ScreenTradeSystemCreatureHolder shown = anchor.GetComponentInChildren<ScreenTradeSystemCreatureHolder>();
			Assert.True(shown.HasCreature);
			Assert.Equal("creature_1fire", shown.Sku);
		}
		finally
		{
			GameBoot.SetField(trades, "mOffersToReceive", toReceive);
			GameBoot.SetField(trades, "mOffersDone", done);
			UnityEngine.Object.Destroy(screen);
			GameBoot.Unprime();
		}
	}
}
