using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shared base for dungeon actions. It grants the rewards locally and snapshots the resulting
/// totals so __checkRewards can compare them with the server reply.
/// </summary>
public abstract class ManagerGameFlowActionGameActionPlayableRegionHelper : ManagerGameFlowActionGameAction
{
	private int mSoft;

	private int mBooks;

	private int mEnergy;

	private int mHC;

	private int mInstantTicket;

	protected int mNumCreatures;

	private int mNumRunes;

	private int mReputationPoints;

	private int mRankingPoints;

	private Dictionary<string, int> mEvolveItems;

	private Dictionary<string, int> mPotions;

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
		// The counters are reset here so that subclasses can add to mNumCreatures only after this
		// call.
		this.mNumCreatures = 0;
		this.mNumRunes = 0;
		if (this.mRewards != null)
		{
			// Avatar XP rewards are applied before the first currency snapshot.
			UIRewardsHelper.getXPAvatarRewards(this.mRewards, InboxTray.Letter.eSource.btl);
		}
		// These values are used when mRewards is null. When rewards exist, they are re-read below
		// after the rewards have been granted.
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
			// The rewards are granted here, so every total read after this line includes them.
			UIRewardsHelper.getRewards(this.mRewards, InboxTray.Letter.eSource.btl, true);
			Dictionary<int, string> dictionary = new Dictionary<int, string>();
			UIRewardsHelper.getNumCreaturesReward(this.mRewards, ref dictionary);
			// Only distinct creature entries count, taken from the dictionary size, not from the
			// quantity in each reward.
			this.mNumCreatures += dictionary.Count;
			Dictionary<int, string> dictionary2 = new Dictionary<int, string>();
			UIRewardsHelper.getNumRunesReward(this.mRewards, ref dictionary2);
			this.mNumRunes += dictionary2.Count;
			List<string> skus = EvolveItemsManager.Instance.Skus;
			// The full per-sku counts are captured so that any key the server reports can be
			// looked up. When mRewards is null, these dictionaries stay null.
			this.mEvolveItems = new Dictionary<string, int>();
			foreach (string current in skus)
			{
				this.mEvolveItems.Add(current, EvolveItemsManager.Instance.countObtainedItem(current));
			}
			Dictionary<string, int> dictionary3 = new Dictionary<string, int>();
			UIRewardsHelper.getEvolveItemsReward(this.mRewards, ref dictionary3);
			skus = PotionsManager.Instance.Skus;
			this.mPotions = new Dictionary<string, int>();
			foreach (string current3 in skus)
			{
				this.mPotions.Add(current3, PotionsManager.Instance.countObtained(current3));
			}
			Dictionary<string, int> dictionary4 = new Dictionary<string, int>();
			UIRewardsHelper.getPotionsReward(this.mRewards, ref dictionary4);
			// Totals are re-read after granting. For example, 100 soft plus a 50 reward gives 150,
			// which is the value the server must report.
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
		bool result = true;
		JSONNode jSONNode = JSON.Parse(_response);
		// Every field is optional in the reply. All mismatches are logged before returning,
		// instead of stopping at the first one.
		if (jSONNode["sc"] != null && this.mSoft != jSONNode["sc"].AsInt)
		{
			LogManager.Instance.logOoS<int, int>(this.ActionName, "sc", this.mSoft, jSONNode["sc"].AsInt);
			result = false;
		}
		if (jSONNode["books"] != null && this.mBooks != jSONNode["books"].AsInt)
		{
			LogManager.Instance.logOoS<int, int>(this.ActionName, "books", this.mBooks, jSONNode["books"].AsInt);
			result = false;
		}
		if (jSONNode["energy"] != null && this.mEnergy != jSONNode["energy"].AsInt)
		{
			LogManager.Instance.logOoS<int, int>(this.ActionName, "energy", this.mEnergy, jSONNode["energy"].AsInt);
			result = false;
		}
		if (jSONNode["hc"] != null && this.mHC != jSONNode["hc"].AsInt)
		{
			LogManager.Instance.logOoS<int, int>(this.ActionName, "hc", this.mHC, jSONNode["hc"].AsInt);
			result = false;
		}
		if (jSONNode["instantTicket"] != null && this.mInstantTicket != jSONNode["instantTicket"].AsInt)
		{
			LogManager.Instance.logOoS<int, int>(this.ActionName, "instantTicket", this.mInstantTicket, jSONNode["instantTicket"].AsInt);
			result = false;
		}
		if (jSONNode["creatures"] != null)
		{
			JSONArray asArray = jSONNode["creatures"].AsArray;
			if (asArray.Count != this.mNumCreatures)
			{
				// The log arguments here are server count then local count, the reverse of the
				// other fields.
				LogManager.Instance.logOoS<int, int>(this.ActionName, "# creatures", asArray.Count, this.mNumCreatures);
				result = false;
			}
		}
		if (jSONNode["runes"] != null)
		{
			JSONArray asArray2 = jSONNode["runes"].AsArray;
			if (asArray2.Count != this.mNumRunes)
			{
				LogManager.Instance.logOoS<int, int>(this.ActionName, "# runes", asArray2.Count, this.mNumRunes);
				result = false;
			}
		}
		if (jSONNode["reputationPoint"] != null && this.mReputationPoints != jSONNode["reputationPoint"].AsInt)
		{
			LogManager.Instance.logOoS<int, int>(this.ActionName, "reputationPoint", this.mReputationPoints, jSONNode["reputationPoint"].AsInt);
			result = false;
		}
		if (jSONNode["rankingPoint"] != null && this.mRankingPoints != jSONNode["rankingPoint"].AsInt)
		{
			LogManager.Instance.logOoS<int, int>(this.ActionName, "rankingPoint", this.mRankingPoints, jSONNode["rankingPoint"].AsInt);
			result = false;
		}
		if (jSONNode["evolveItems"] != null)
		{
			ArrayList keys = jSONNode["evolveItems"].AsObject.GetKeys();
			for (int i = 0; i < keys.Count; i++)
			{
				string text = keys[i].ToString().Replace("\"", string.Empty);
				// A sku missing from the local dictionary, or a null dictionary because there
				// were no rewards, falls back to the current local count.
				int num;
				if (this.mEvolveItems == null || !this.mEvolveItems.TryGetValue(text, out num))
				{
					num = EvolveItemsManager.Instance.countObtainedItem(text);
				}
				if (num != jSONNode["evolveItems"][text].AsInt)
				{
					LogManager.Instance.logOoS<int, int>(this.ActionName, "evolution item " + text, num, jSONNode["evolveItems"][text].AsInt);
					result = false;
				}
			}
		}
		if (jSONNode["potions"] != null)
		{
			ArrayList keys2 = jSONNode["potions"].AsObject.GetKeys();
			for (int j = 0; j < keys2.Count; j++)
			{
				string text2 = keys2[j].ToString().Replace("\"", string.Empty);
				int num2;
				if (this.mPotions == null || !this.mPotions.TryGetValue(text2, out num2))
				{
					num2 = PotionsManager.Instance.countObtained(text2);
				}
				if (num2 != jSONNode["potions"][text2].AsInt)
				{
					LogManager.Instance.logOoS<int, int>(this.ActionName, "potion " + text2, num2, jSONNode["potions"][text2].AsInt);
					result = false;
				}
			}
		}
		return result;
	}
}
