/*
 * Takes a snapshot of the player's holdings when it is constructed, then checks a JSON response
 * against that snapshot. The constructor reads currencies, energy, potions, books, evolution
 * items, rune and creature skus, and per-sku gatcha counts from the managers. check parses the
 * response and, for each known field present, compares it with the snapshot. For creatures and
 * runes, it adds the response's list length to the snapshot count and compares the total with the
 * live count. It returns false if any comparison fails and true otherwise.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class UIRewardChecker
{
	private int mSC;
	private int mHC;
	private int mTickets;
	private int mBigPotions;
	private int mMediumPotions;
	private int mSmallPotions;
	private int mBooks;
	private int mBigEvoItem;
	private int mSmallEvoItem;
	private int mEnergy;
	private List<string> mRuneIDs;
	private List<string> mCreatureIDs;
	private Dictionary<string,int> mGatchaChests;
	private Dictionary<string,int> mGatchaStones;
	private Dictionary<string,int> mGatchaFragments;
	
	/// <summary>
	/// Walks every enum value, but only ten cases read anything, and E_XP reads nothing. Each value
	/// appears once in the enum, so each snapshot field is filled exactly once, and mRuneIDs and
	/// mCreatureIDs are never left null.
	/// </summary>
	public UIRewardChecker()
	{
		IUIReward.eRewardType[] valueArray;
		valueArray = (IUIReward.eRewardType[])Enum.GetValues( typeof(IUIReward.eRewardType));
		for ( int i =0; i<valueArray.Length; ++i)
		{
			switch(valueArray[i])
			{
				case IUIReward.eRewardType.E_SC:
					mSC = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT);
					break;
				case IUIReward.eRewardType.E_HC:
					mHC = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD);
					break;
				case IUIReward.eRewardType.E_INSTANT_TICKET:
					mTickets = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_TICKETS);
					break;

				case IUIReward.eRewardType.E_XP:
					break;

				case IUIReward.eRewardType.E_POTION:
					// Counts one sku per size; check later compares only the sum of the three
					// sizes.
					mBigPotions = PotionsManager.Instance.countObtained( PotionsManager.Instance.getSkuForSize( PotionsManager.eSize.E_BIG));
					mMediumPotions = PotionsManager.Instance.countObtained( PotionsManager.Instance.getSkuForSize( PotionsManager.eSize.E_MEDIUM));
					mSmallPotions = PotionsManager.Instance.countObtained( PotionsManager.Instance.getSkuForSize( PotionsManager.eSize.E_SMALL));
					break;
				case IUIReward.eRewardType.E_RUNE:
					// Builds a separate list so the snapshot keeps the skus held at this moment,
					// even if RuneManager's collection changes afterwards.
					mRuneIDs = new List<string>();
					foreach( string ID in RuneManager.Instance.ObtainedRunesSkus )
					{
						mRuneIDs.Add(ID);
					}
					break;
				case IUIReward.eRewardType.E_CREATURE:
					mCreatureIDs = new List<string>();
					foreach( string ID in CreatureManager.Instance.ObtainedSkus)
					{
						mCreatureIDs.Add(ID);
					}
					break;
				case IUIReward.eRewardType.E_BOOK:
					mBooks = EvolveItemsManager.Instance.ObtainedBook;
					break;
				case IUIReward.eRewardType.E_EVOLUTION_ITEM:
					// Only big and small evolution items are counted, so check compares against
					// their sum alone.
					mBigEvoItem = EvolveItemsManager.Instance.countObtainedItem( EvolveItemsManager.Instance.getSkuBySize( EvolveItemsManager.TEvolveItem.eSize.E_BIG));
					mSmallEvoItem = EvolveItemsManager.Instance.countObtainedItem( EvolveItemsManager.Instance.getSkuBySize( EvolveItemsManager.TEvolveItem.eSize.E_SMALL));
					break;
				case IUIReward.eRewardType.E_GATCHA_CHEST:
					// This single case fills chests, stones and parts. Dictionary.Add throws if a
					// sku list repeats an entry.
					mGatchaChests = new Dictionary<string, int>();
					List<string> skus = GatchaManager.Instance.ChestsSkus;
					foreach(string sku in skus)
					{
						mGatchaChests.Add(sku, GatchaManager.Instance.countObtainedChest(sku));
					}
					mGatchaStones = new Dictionary<string, int>();
					skus = GatchaManager.Instance.StonesSkus;
					foreach(string sku in skus)
					{
						mGatchaStones.Add(sku, GatchaManager.Instance.countObtainedStone(sku));
					}

					mGatchaFragments = new Dictionary<string, int>();
					skus = GatchaManager.Instance.StonePartsSkus;
					foreach(string sku in skus)
					{
						mGatchaFragments.Add(sku, GatchaManager.Instance.countObtainedStonePart(sku));
					}
					break;

				case IUIReward.eRewardType.E_ENERGY:
					mEnergy = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY);
					break;
			}
		}
	}

	/// <summary>
	/// Every comparison runs even after one fails, except in the evolve-item loop. A field absent
	/// from the response is skipped and counts as a match.
	/// </summary>
	public bool check(string _response)
	{
		bool result = true;
		JSONNode root = JSON.Parse(_response);
		if( root["sc"] != null && mSC != root["sc"].AsInt)
			result = false;
		if( root["hc"] != null && mHC != root["hc"].AsInt)
			result = false;
		if( root["energy"] != null && mEnergy != root["energy"].AsInt)
			result = false;
		if( root["instantTicket"] != null && mTickets != root["instantTicket"].AsInt)
			result = false;
		if( root["book"] != null && mBooks != root["book"].AsInt)
			result = false;
		int count = 0;
		JSONNode potions = root["potions"];
		if( potions != null )
		{
			var keys = potions.AsObject.GetKeys();
			for (int i = 0; i < keys.Count; i++) {
				// Strips quote characters from the key's string form so it can be used to index
				// the node again. For example, a key printing as "\"big\"" becomes big.
				var tempKey = keys[i].ToString().Replace("\"", string.Empty);
				count += potions[tempKey].AsInt;
			}
			// Only the total is compared. For example, {"potions":{"a":2,"b":3}} passes when big,
			// medium and small potions held add up to 5, however they are split.
			if(count != (mBigPotions + mMediumPotions + mSmallPotions))
				result = false;
		}

		count = 0;
		if( root["evolveItems"] != null )
		{
			var keys = root["evolveItems"].AsObject.GetKeys();
			// Stops summing once result is already false; the partial count cannot change the
			// outcome, because result stays false.
			for (int i = 0; i < keys.Count && result; i++) 
			{
				var tempKey = keys[i].ToString().Replace("\"", string.Empty);
				count += root["evolveItems"][tempKey].AsInt;
			}
			if(count != (mBigEvoItem + mSmallEvoItem))
				result = false;
		}
		
		if( root["creatures"] != null )
		{
			JSONArray array = root["creatures"].AsArray;
			// For example, 3 creatures listed in the response plus 10 held at construction must
			// equal a live CountObtained of 13.
			if(array.Count + mCreatureIDs.Count != CreatureManager.Instance.CountObtained)
				result = false;
		}
		if( root["runes"] != null )
		{
			JSONArray array = root["runes"].AsArray;
			// Same rule as creatures: response list length plus runes held at construction must
			// equal RuneManager's live count.
			if(array.Count +mRuneIDs.Count != RuneManager.Instance.CountObtained)
				result = false;
		}

		return result;
	}

}
