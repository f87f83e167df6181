/*
 * Shared base for dungeon actions that grant rewards: it applies the rewards locally, snapshots
 * the player's counters and later checks them against the server reply. A subclass fills mRewards,
 * calls __calculateCurrentStats from __applyAction, may add to mNumCreatures afterwards and
 * returns __checkRewards from __check. When mRewards is null, only currencies and books are
 * snapshotted and the evolve-item and potion dictionaries stay null. Every counter the reply names
 * is compared and each mismatch is logged; the check fails if any counter differs.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;

public abstract class ManagerGameFlowActionGameActionPlayableRegionHelper : ManagerGameFlowActionGameAction
{
	/// <summary>
	/// These snapshots of the player's counters are set by __calculateCurrentStats and compared in
	/// __checkRewards; they stay 0 if it never runs.
	/// </summary>
	private int mSoft;

	private int mBooks;

	private int mEnergy;

	private int mHC;

	private int mInstantTicket;

	/// <summary>
	/// Protected so a subclass can add creatures it knows about after __calculateCurrentStats has
	/// reset and set this count.
	/// </summary>
	protected int mNumCreatures;

	private int mNumRunes;

	private int mReputationPoints;

	private int mRankingPoints;

	/// <summary>
	/// Per-sku counts taken after getRewards; null until rewards have been processed.
	/// </summary>
	private Dictionary<string, int> mEvolveItems;

	private Dictionary<string, int> mPotions;

	/// <summary>
	/// Set by subclasses; null means the action has no rewards to apply or count.
	/// </summary>
	protected List<IProcessedReward> mRewards;

	public abstract override string Status
	{
		get;
	}

	public abstract override string Progress
	{
		get;
	}

	public abstract override IManagerGameFlowAction.eActionType Type
	{
		get;
	}

	public abstract override string ActionName
	{
		get;
	}

	public abstract override bool SendNow
	{
		get;
	}

	protected abstract override void __applyAction();

	protected abstract override bool __check(string _response);

	protected abstract override void __process(string _response);

	public abstract override void onFinish();

	public abstract override SimpleJSON.JSONClass getData();

	protected ManagerGameFlowActionGameActionPlayableRegionHelper()
	{
	}

	protected void __calculateCurrentStats()
	{
		// Counts restart at 0 on each call, so calling this twice does not double them.
		this.mNumCreatures = 0;
		this.mNumRunes = 0;
		if (this.mRewards != null)
		{
			UIRewardsHelper.getXPAvatarRewards(this.mRewards, InboxTray.Letter.eSource.btl);
		}
		// This first snapshot is final only when there are no rewards; otherwise every value is
		// read again after getRewards below.
		this.mSoft = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT);
		this.mReputationPoints = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_REPUTATION_POINT);
		this.mRankingPoints = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_RANKING_POINT);
		this.mEnergy = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY);
		this.mHC = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD);
		this.mInstantTicket = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_TICKETS);
		this.mBooks = EvolveItemsManager.Instance.ObtainedBook;
		if (this.mRewards != null)
		{
			UIRewardsHelper.trackRewards(this.mRewards, TrackingStatesManager.eWhere.Dungeon);
			// getRewards runs before the second snapshot and before the item counts, so every
			// compared value is read after this call.
			UIRewardsHelper.getRewards(this.mRewards, InboxTray.Letter.eSource.btl, true);
			Dictionary<int, string> newCreatures = new Dictionary<int, string>();
			// Every entry the helper puts in newCreatures adds one to mNumCreatures; runes are
			// counted the same way just below.
			UIRewardsHelper.getNumCreaturesReward(this.mRewards, ref newCreatures);
			this.mNumCreatures += newCreatures.Count;
			Dictionary<int, string> newRunes = new Dictionary<int, string>();
			UIRewardsHelper.getNumRunesReward(this.mRewards, ref newRunes);
			this.mNumRunes += newRunes.Count;
			List<string> skus = EvolveItemsManager.Instance.Skus;
			this.mEvolveItems = new Dictionary<string, int>();
			// Dictionary.Add throws on a repeated key, so Skus must hold each sku once; the same
			// holds for the potion skus.
			foreach (string evolveItemSku in skus)
			{
				this.mEvolveItems.Add(evolveItemSku, EvolveItemsManager.Instance.countObtainedItem(evolveItemSku));
			}
			Dictionary<string, int> rewardEvolveItems = new Dictionary<string, int>();
			UIRewardsHelper.getEvolveItemsReward(this.mRewards, ref rewardEvolveItems);
			skus = PotionsManager.Instance.Skus;
			this.mPotions = new Dictionary<string, int>();
			foreach (string potionSku in skus)
			{
				this.mPotions.Add(potionSku, PotionsManager.Instance.countObtained(potionSku));
			}
			Dictionary<string, int> rewardPotions = new Dictionary<string, int>();
			UIRewardsHelper.getPotionsReward(this.mRewards, ref rewardPotions);
			this.mSoft = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT);
			this.mEnergy = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY);
			this.mHC = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD);
			this.mInstantTicket = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_TICKETS);
			this.mReputationPoints = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_REPUTATION_POINT);
			this.mRankingPoints = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_RANKING_POINT);
			this.mBooks = EvolveItemsManager.Instance.ObtainedBook;
		}
	}

	protected bool __checkRewards(string _response)
	{
		// Checks continue after a mismatch so that every differing counter is logged, not just the
		// first.
		bool result = true;
		JSONNode jsonServer = JSON.Parse(_response);
		// Each counter is compared only when the reply contains its key, e.g. a reply with only sc
		// and hc checks just those two.
		if (jsonServer["sc"] != null && this.mSoft != jsonServer["sc"].AsInt)
		{
			LogManager.Instance.logOoS<int, int>(this.ActionName, "sc", this.mSoft, jsonServer["sc"].AsInt);
			result = false;
		}
		if (jsonServer["books"] != null && this.mBooks != jsonServer["books"].AsInt)
		{
			LogManager.Instance.logOoS<int, int>(this.ActionName, "books", this.mBooks, jsonServer["books"].AsInt);
			result = false;
		}
		if (jsonServer["energy"] != null && this.mEnergy != jsonServer["energy"].AsInt)
		{
			LogManager.Instance.logOoS<int, int>(this.ActionName, "energy", this.mEnergy, jsonServer["energy"].AsInt);
			result = false;
		}
		if (jsonServer["hc"] != null && this.mHC != jsonServer["hc"].AsInt)
		{
			LogManager.Instance.logOoS<int, int>(this.ActionName, "hc", this.mHC, jsonServer["hc"].AsInt);
			result = false;
		}
		if (jsonServer["instantTicket"] != null && this.mInstantTicket != jsonServer["instantTicket"].AsInt)
		{
			LogManager.Instance.logOoS<int, int>(this.ActionName, "instantTicket", this.mInstantTicket, jsonServer["instantTicket"].AsInt);
			result = false;
		}
		// Creatures and runes are compared by count only, the length of the reply's array against
		// the local tally. For example, 5 entries against a local 5 passes whatever the ids.
		if (jsonServer["creatures"] != null)
		{
			JSONArray serverCreatures = jsonServer["creatures"].AsArray;
			if (serverCreatures.Count != this.mNumCreatures)
			{
				LogManager.Instance.logOoS<int, int>(this.ActionName, "# creatures", serverCreatures.Count, this.mNumCreatures);
				result = false;
			}
		}
		if (jsonServer["runes"] != null)
		{
			JSONArray serverRunes = jsonServer["runes"].AsArray;
			if (serverRunes.Count != this.mNumRunes)
			{
				LogManager.Instance.logOoS<int, int>(this.ActionName, "# runes", serverRunes.Count, this.mNumRunes);
				result = false;
			}
		}
		if (jsonServer["reputationPoint"] != null && this.mReputationPoints != jsonServer["reputationPoint"].AsInt)
		{
			LogManager.Instance.logOoS<int, int>(this.ActionName, "reputationPoint", this.mReputationPoints, jsonServer["reputationPoint"].AsInt);
			result = false;
		}
		if (jsonServer["rankingPoint"] != null && this.mRankingPoints != jsonServer["rankingPoint"].AsInt)
		{
			LogManager.Instance.logOoS<int, int>(this.ActionName, "rankingPoint", this.mRankingPoints, jsonServer["rankingPoint"].AsInt);
			result = false;
		}
		if (jsonServer["evolveItems"] != null)
		{
			// Each key is turned into a string and stripped of double quotes before it is used as
			// a sku and to index the reply.
			ArrayList evolveItemKeys = jsonServer["evolveItems"].AsObject.GetKeys();
			for (int i = 0; i < evolveItemKeys.Count; i++)
			{
				string evolveItemSku = evolveItemKeys[i].ToString().Replace("\"", string.Empty);
				// A sku missing from the local dictionary, or a null dictionary because there
				// were no rewards, falls back to the current local count.
				int localCount;
				if (this.mEvolveItems == null || !this.mEvolveItems.TryGetValue(evolveItemSku, out localCount))
				{
					localCount = EvolveItemsManager.Instance.countObtainedItem(evolveItemSku);
				}
				if (localCount != jsonServer["evolveItems"][evolveItemSku].AsInt)
				{
					LogManager.Instance.logOoS<int, int>(this.ActionName, "evolution item " + evolveItemSku, localCount, jsonServer["evolveItems"][evolveItemSku].AsInt);
					result = false;
				}
			}
		}
		if (jsonServer["potions"] != null)
		{
			// Potions follow the same per-sku rule as evolve items, including the fallback to the
			// current local count.
			ArrayList potionKeys = jsonServer["potions"].AsObject.GetKeys();
			for (int j = 0; j < potionKeys.Count; j++)
			{
				string potionSku = potionKeys[j].ToString().Replace("\"", string.Empty);
				int localPotionCount;
				if (this.mPotions == null || !this.mPotions.TryGetValue(potionSku, out localPotionCount))
				{
					localPotionCount = PotionsManager.Instance.countObtained(potionSku);
				}
				if (localPotionCount != jsonServer["potions"][potionSku].AsInt)
				{
					LogManager.Instance.logOoS<int, int>(this.ActionName, "potion " + potionSku, localPotionCount, jsonServer["potions"][potionSku].AsInt);
					result = false;
				}
			}
		}
		return result;
	}
}
