using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// IUIRewardter requires from the engine an item Sku. Server must remove item and return a new object
/// compatible with OwnedItem converter (JObject containing a "type" and the actual object).
/// </summary>
public class ManagerGameFlowActionGameActionGatchaChest : ManagerGameFlowActionGameAction
{
	private System.Action<SimpleJSON.JSONArray> mCallbackWhenDone;
	private string mGatchaSku;
	private bool mIsFree;
	private SimpleJSON.JSONArray mRewards;
	private Dictionary<string, int> mGatchas;
	private int mTotalSeconds;
	private int mSoft;
	private int mHard;
	private int mEnergy;
	private int mNumEvolutionItems;
	private int mNumBooks;
	private int mNumRunes;
	private int mNumPotions;
	private int mNumInstantTickets;
	//------------------------------------------------------------------------//
	// CONSTRUCTORS															  //
	//------------------------------------------------------------------------//
	/// <summary>
	/// Dummy constructor to make sure that arguments are always given.
	/// </summary>
	private ManagerGameFlowActionGameActionGatchaChest() : base() {}
	
	/// <summary>
	/// Complete constructor.
	/// </summary>
	public ManagerGameFlowActionGameActionGatchaChest(
			string _gatchaSku,
			bool _isFree,
			System.Action<SimpleJSON.JSONArray> _callbackWhenDone) : base()
	{
		// Set vars
		mCallbackWhenDone = _callbackWhenDone;
		mGatchaSku = _gatchaSku;
		mIsFree = _isFree;
	   
		// Reseteamos los sorteos
		RandomMD5.Instance.cleanDebugRolls();
		
		// Apply Sku probabilities to rewards
		GatchaManager.TItem gatcha = GatchaManager.Instance.getChest(_gatchaSku);
		// If the chest or its reward table is unknown, nothing is rolled and the action is never
		// sent, so mRewards stays null.
		if (gatcha != null)
		{
            // get probabilities
			var itemRewards = GatchaManager.Instance.getItemRewardBySize(gatcha.ChestType);

			if (itemRewards != null)
			{
				// determine rewards
				List<GatchaManager.TItemReward> newRewards = new List<GatchaManager.TItemReward>();

				mRewards = new SimpleJSON.JSONArray();
				// A chest always has five reward rows. Each row draws one number from 0 to 99 and
				// walks the table, adding up that row's probabilities until the draw falls below
				// the running total. Example: if the first two rewards have probabilities 30 and
				// 50, a draw of 45 picks the second one. A draw of 85 picks nothing and leaves an
				// empty slot.
				for (int row = 0; row < 5; row++)
				{
					int percent = 0;
					int rand = RandomMD5.Instance.nextInt(100);
					bool addNull = true;
					// Which reward wins depends on the order the dictionary gives. The server's
					// copy of the rolls must resolve them in the same order.
					foreach (KeyValuePair<string, GatchaManager.TItemReward> item in itemRewards)
					{
						if (row == 0) percent += item.Value.Reward1Prob;
						else if (row == 1) percent += item.Value.Reward2Prob;
						else if(row == 2) percent += item.Value.Reward3Prob;
						else if(row == 3) percent += item.Value.Reward4Prob;
						else if(row == 4) percent += item.Value.Reward5Prob;

						if (rand < percent)
						{
							newRewards.Add(item.Value);
							addNull = false;
							break;
						}
					}
					if (addNull)
					{
						// A null entry keeps the slot, so the result always has five elements in
						// row order.
						newRewards.Add(null);
					}
				}

				// process rewards
				foreach (GatchaManager.TItemReward itemReward in newRewards)
				{
					bool add = false;
					if (itemReward != null)
					{
						switch (itemReward.RewardType)
						{
							case IUIReward.eRewardType.E_BIG_EVOLUTION_ITEM:
							{
								var item = GatchaManager.Instance.getBigEvolutionItem(itemReward.GatchaSku);
								if (item != null)
								{
									int quantity = item.getQuantity();
									
									// get all the evolution items of a given size
									var evos = EvolveItemsManager.Instance.getBySize(EvolveItemsManager.TEvolveItem.eSize.E_BIG);
									if (evos != null && evos.Count > 0)
									{
										// This extra draw goes through the same recorded random
										// source, so the order of the draws matters when the
										// server replays them.
										int rand = RandomMD5.Instance.nextInt(evos.Count);
										if (rand >= 0 && rand < evos.Count && evos[rand] != null)
										{
											string sku = evos[rand].Sku;
											JSONClass reward = new JSONClass 
											{
												{ "type", itemReward.RewardTypeStr },
												{ "sku", sku },
												{ "quantity", new JSONData(quantity) }
											};
											mRewards.Add(reward);

											// add to owned
											EvolveItemsManager.Instance.addObtainedItem(sku, quantity);

											add = true;
										}
									}
								}
								break;
							}
							case IUIReward.eRewardType.E_BOOK:
							{
								var item = GatchaManager.Instance.getBookEvolutionItem(itemReward.GatchaSku);
								if (item != null)
								{
									int quantity = item.getQuantity();
									
									JSONClass reward = new JSONClass 
									{
										{ "type", itemReward.RewardTypeStr },
										{ "quantity", new JSONData(quantity) }
									};
									mRewards.Add(reward);

									// add to owned
									EvolveItemsManager.Instance.addBook(quantity);

									add = true;
								}
								break;
							}
							case IUIReward.eRewardType.E_ENERGY:
							{
								var item = GatchaManager.Instance.getEnergyItem(itemReward.GatchaSku);
								if (item != null)
								{
									int amount = item.getAmount();
									
									JSONClass reward = new JSONClass 
									{
										{ "type", itemReward.RewardTypeStr },
										{ "quantity", new JSONData(amount) }
									};
									mRewards.Add(reward);

									PlayerProfile.Instance.incCurrency(Currency.eType.E_ENERGY, amount, true);

									add = true;
								}
								break;
							}
							case IUIReward.eRewardType.E_RUNE:
							{
								var item = GatchaManager.Instance.getRuneItem(itemReward.GatchaSku);
								if (item != null)
								{
									// create the new rune
									string sku = item.getRuneSku();
									// The rune id is generated on the client and sent as an
									// integer, so it has to parse as an int.
									string id = IDManager.Instance.generateNewID(IDManager.eKeyType.E_RUNES).ToString();
									JSONClass rewardItem = new JSONClass 
									{
										{ "type", itemReward.RewardTypeStr },
										{ "sku", sku },
										{ "id", new JSONData(int.Parse(id)) }
									};
									mRewards.Add(rewardItem);

									// add rune
									RuneManager.Instance.addRune(id, sku);

									// mission
									MissionsManager.Instance.obtainRune(id);

									// Only runes are counted. __check compares this count with the
									// length of the server's runes array.
									mNumRunes++;

									add = true;
								}
								break;
							}
							case IUIReward.eRewardType.E_SMALL_EVOLUTION_ITEM:
							{
								var item = GatchaManager.Instance.getSmallEvolutionItem(itemReward.GatchaSku);
								if (item != null)
								{
									int quantity = item.getQuantity();

									// get all the evolution items of a given size
									var evos = EvolveItemsManager.Instance.getBySize(EvolveItemsManager.TEvolveItem.eSize.E_SMALL);
									if (evos != null && evos.Count > 0)
									{
										int rand = RandomMD5.Instance.nextInt(evos.Count);
										if (rand >= 0 && rand < evos.Count && evos[rand] != null)
										{
											string sku = evos[rand].Sku;
											JSONClass reward = new JSONClass
											{
												{ "type", itemReward.RewardTypeStr },
												{ "sku", sku },
												{ "quantity", new JSONData(quantity) }
											};
											mRewards.Add(reward);

											// add to owned
											EvolveItemsManager.Instance.addObtainedItem(sku, quantity);

											add = true;
										}
									}
								}
								break;
							}
							case IUIReward.eRewardType.E_SMALL_POTION:
							{
								var item = GatchaManager.Instance.getSmallPotionItem(itemReward.GatchaSku);
								if (item != null)
								{
									int quantity = item.getQuantity();
									
									JSONClass reward = new JSONClass 
									{
										{ "type", itemReward.RewardTypeStr },
										{ "quantity", new JSONData(quantity) }
									};
									mRewards.Add(reward);

									// Add potions to owned
									PotionsManager.Instance.addObtainedItem(PotionsManager.Instance.getSkuForSize(PotionsManager.eSize.E_SMALL), quantity);

									add = true;
								}
								break;
							}
							case IUIReward.eRewardType.E_MEDIUM_POTION:
							{
								var item = GatchaManager.Instance.getMediumPotionItem(itemReward.GatchaSku);
								if (item != null)
								{
									int quantity = item.getQuantity();
									
									JSONClass reward = new JSONClass 
									{
										{ "type", itemReward.RewardTypeStr },
										{ "quantity", new JSONData(quantity) }
									};
									mRewards.Add(reward);

									// Add potions to owned
									PotionsManager.Instance.addObtainedItem(PotionsManager.Instance.getSkuForSize(PotionsManager.eSize.E_MEDIUM), quantity);

									add = true;
								}
								break;
							}
							case IUIReward.eRewardType.E_BIG_POTION:
							{
								var item = GatchaManager.Instance.getBigPotionItem(itemReward.GatchaSku);
								if (item != null)
								{
									int quantity = item.getQuantity();

									JSONClass reward = new JSONClass 
									{
										{ "type", itemReward.RewardTypeStr },
										{ "quantity", new JSONData(quantity) }
									};
									mRewards.Add(reward);

									// Add potions to owned
									PotionsManager.Instance.addObtainedItem(PotionsManager.Instance.getSkuForSize(PotionsManager.eSize.E_BIG), quantity);

									add = true;
								}
								break;
							}
							case IUIReward.eRewardType.E_INSTANT_TICKET:
							{
								var item = GatchaManager.Instance.getInstantTicketItem(itemReward.GatchaSku);
								if (item != null)
								{
									int quantity = item.getQuantity();

									JSONClass reward = new JSONClass 
									{
										{ "type", itemReward.RewardTypeStr },
										{ "quantity", new JSONData(quantity) }
									};
									mRewards.Add(reward);

									PlayerProfile.Instance.incCurrency(Currency.eType.E_TICKETS, quantity, true);

									add = true;
								}
								break;
							}
						}
					}
					// A failed or empty roll still adds an empty object, so the reward array keeps
					// one entry per row.
					if (!add)
					{
						// error processing, set an empty reward
						JSONClass rewardItem = new JSONClass();
						mRewards.Add(rewardItem);
					}
				}
				
				// Send the action to the server.
				__sendAction();
			}
		}
	}

	//------------------------------------------------------------------------//
	// OVERRIDDEN METHODS													  //
	//------------------------------------------------------------------------//
	/// <summary>
	/// Get the description of the current state of the action for UI purposes 
	/// (use lower case).
	/// </summary>
	/// <value>The status.</value>
	public override string Status
	{
		get { return "Getting action (gatcha chest)"; }
	}
	
	/// <summary>
	/// Get the description of the current progress in the action (percentage 
	/// or whatever).
	/// </summary>
	/// <value>The progress.</value>
	public override string Progress
	{
		get { return string.Empty; }
	}
	
	/// <summary>
	/// Gets the type of the action.
	/// </summary>
	/// <value>The type.</value>
	public override IManagerGameFlowAction.eActionType Type
	{
		get { return IManagerGameFlowAction.eActionType.E_GATCHA_CHEST; }
	}
	
	/// <summary>
	/// Gets the action name for the replay engine.
	/// </summary>
	/// <value>The name of the action.</value>
	public override string ActionName
	{
		get { return "gatcha/chest"; }
	}
	
	/// <summary>
	/// Gets whether the action can be sent now or delayed.
	/// </summary>
	/// <value><c>true</c> if SendNow; otherwise, <c>false</c>.</value>
	public override bool SendNow
	{
		get { return true; }
	}
	
	/// <summary>
	/// Callback with the reply to send to the manager.
	/// </summary>
	protected override void __replyToGameAction()
	{
		if(mCallbackWhenDone != null)  mCallbackWhenDone(mRewards);
	}
	
	/// <summary>
	/// Applica la acción el juego supuestamente realizada con éxito en el servidor.
	/// </summary>
	protected override void __applyAction()
	{
		// The totals are snapshotted after the constructor has already added the rewards locally,
		// so they are the post-reward values the server must match.
		mSoft = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT);
		mHard = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD);
		mEnergy = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY);
		mNumInstantTickets = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_TICKETS);
		mNumEvolutionItems = EvolveItemsManager.Instance.CountObtained;
		mNumBooks = EvolveItemsManager.Instance.ObtainedBook;
		mNumPotions = PotionsManager.Instance.CountObtained;

		// The chest is removed before the counts are taken, so the snapshot reflects the consumed
		// chest.
		GatchaManager.Instance.removeGatcha(mGatchaSku);
		
		// Get timer info
		mGatchas = new Dictionary<string, int>();
		List<string> skus = GatchaManager.Instance.ChestsSkus;
		foreach (string sku in skus)
		{
			// Dictionary.Add throws if a sku shows up in more than one of these lists, or twice in
			// one list.
			mGatchas.Add(sku, GatchaManager.Instance.countObtainedChest(sku));
		}
		skus = GatchaManager.Instance.StonesSkus;
		foreach (string sku in skus)
		{
			mGatchas.Add(sku, GatchaManager.Instance.countObtainedStone(sku));
		}
		skus = GatchaManager.Instance.StonePartsSkus;
		foreach (string sku in skus)
		{
			mGatchas.Add(sku, GatchaManager.Instance.countObtainedStonePart(sku));
		}

		// 8 hours
		mTotalSeconds = 3600 * 8;

		if (mIsFree)
		{
			// set next available
			FreebiesManager.Instance.setRemainingTime(FreebiesManager.eType.E_GATCHA_CHEST, mTotalSeconds);
		}

		// mission
		MissionsManager.Instance.useGatcha(IMission.eGatchaType.E_CHEST);

		GatchaManager.TItem c = GatchaManager.Instance.getChest(mGatchaSku);
		if (c != null)
		{
			TrackingStatesManager.eCurrency currency = TrackingStatesManager.getGatchaChestType(mGatchaSku);
			string typeSku = GatchaManager.Instance.getChestSku(c.ChestType);
			// The two counts are passed as the current count and the current count minus one, both
			// read after the chest has been removed.
			TrackingStatesManager.TrackRuneEcoSpent(currency, TrackingStatesManager.eWhere.Chests, typeSku,
				GatchaManager.Instance.countObtainedChest(typeSku), GatchaManager.Instance.countObtainedChest(typeSku)-1);
		}
	}
	
	/// <summary>
	/// Check if the current progress in the server matches the current progress in the client.
	/// </summary>
	/// <returns>
	/// <c>true</c>, if local progress match the server, <c>false</c> otherwise.
	/// </returns>
	/// <param name="_response">The response from the server.</param>
	protected override bool __check(string _response)
	{
		// Check everything goes ok
		bool success = true;
		
		// Get the response
		JSONNode res = JSON.Parse(_response);

		// Check currencies, evolution items, books, potions, runes and chests
		if (res["hc"] != null
		    && mHard != res["hc"].AsInt)
		{
			LogManager.Instance.logOoS(this.ActionName, "hc", mHard, res["hc"].AsInt);
			success = false;
		}
		if (res["sc"] != null
		    && mSoft != res["sc"].AsInt)
		{
			LogManager.Instance.logOoS(this.ActionName, "sc", mSoft, res["sc"].AsInt);
			success = false;
		}
		if (res["energy"] != null
		    && mEnergy != res["energy"].AsInt)
		{
			LogManager.Instance.logOoS(this.ActionName, "energy", mEnergy, res["energy"].AsInt);
			success = false;
		}
		if (res["instantTicket"] != null
		    && mNumInstantTickets != res["instantTicket"].AsInt)
		{
			LogManager.Instance.logOoS(this.ActionName, "instantTicket", mNumInstantTickets, res["instantTicket"].AsInt);
			success = false;
		}
		// Only the skus the server returns are compared, against live counts rather than the
		// snapshot. Skus the server leaves out are not checked.
		if (res["evolutionItems"] != null)
		{
			ArrayList keys = res["evolutionItems"].AsObject.GetKeys();
			for (int i=0; i<keys.Count; i++)
			{
				string sku = keys[i].ToString();
				if(EvolveItemsManager.Instance.countObtainedItem(sku) != res["evolutionItems"][sku].AsInt)
				{
					LogManager.Instance.logOoS(this.ActionName, "evolution item " + sku, EvolveItemsManager.Instance.countObtainedItem(sku), res["evolutionItems"][sku].AsInt);
					success = false;
				}
			}
		}
		if (res["book"] != null
		    && mNumBooks != res["book"].AsInt)
		{
			LogManager.Instance.logOoS(this.ActionName, "book", mNumBooks, res["book"].AsInt);
			success = false;
		}
		if (res["potions"] != null)
		{
			ArrayList keys = res["potions"].AsObject.GetKeys();
			for (int i=0; i<keys.Count; i++)
			{
				string sku = keys[i].ToString();
				if(PotionsManager.Instance.countObtained(sku) != res["potions"][sku].AsInt)
				{
					LogManager.Instance.logOoS(this.ActionName, "potion item " + sku, PotionsManager.Instance.countObtained(sku), res["potions"][sku].AsInt);
					success = false;
				}
			}
		}
		if (res["runes"] != null
		    && mNumRunes != res["runes"].AsArray.Count)
		{
			LogManager.Instance.logOoS(this.ActionName, "# runes", mNumRunes, res["runes"].AsArray.Count);
			success = false;
		}
		if (res["freebies"] != null
			&& res["freebies"]["gatchaItem"] != null
			&& mIsFree)
		{
			// The server timer is in milliseconds and is cast down to whole seconds. A 60-second
			// tolerance absorbs the delay of the round trip. Example: 28,830,000 ms becomes 28,830
			// s, which is 30 s off and still accepted.
			int time = (int)(res["freebies"]["gatchaItem"].AsDouble * 0.001);
			if(Mathf.Abs(time - mTotalSeconds) > 60)
			{
				LogManager.Instance.logOoS(this.ActionName, "freebies gatcha", Mathf.Abs(time - mTotalSeconds), "<60");
				success = false;
			}
		}
		// Gatchas
		if (res["gatchas"] != null)
		{
			ArrayList keys = res["gatchas"].AsObject.GetKeys();
			for (int i=0; i<keys.Count; i++)
			{
				// Keys may come with quotes, which are removed before the lookup. A sku that is
				// missing from mGatchas throws KeyNotFoundException. The loop stops at the first
				// mismatch, so only that one is logged.
				string sku = keys[i].ToString().Replace("\"", string.Empty);
				int rewardAmo = res["gatchas"][sku].AsInt;
				if (rewardAmo != mGatchas[sku])
				{
					LogManager.Instance.logOoS(this.ActionName, "gatchas", mGatchas[sku], rewardAmo);
					success = false;
					break;
				}
			}
		}

		// All done
		return success;
	}
	
	/// <summary>
	/// Process the action result.
	/// </summary>
	/// <param name="_response">The response from the server.</param>
	protected override void __process(string _response)
	{
		// The action is completed, free the pending action and continue!!!
	}
	
	/// <summary>
	/// Callback of the game action when successful.
	/// </summary>
	public override void onFinish()
	{
	}
	
	/// <summary>
	/// Gets the data to save depending on the action.
	/// </summary>
	/// <returns>A <c>JSONClass</c> object representing the data relevant for the action.</returns>
	public override JSONClass getData()
	{
		JSONClass data = new JSONClass();
		data["isFree"] = new JSONData(mIsFree);
		// This can be null if the constructor did not roll anything.
		data["rewards"] = mRewards;
		data["gatchaSKU"] = mGatchaSku;

		// Dev: report used seed
		JSONArray debugJsonArray = new JSONArray();
		foreach( int seed in RandomMD5.Instance.DebugRolls )
		{
			debugJsonArray.Add(new JSONData(seed));
		}
		data["debug"] = debugJsonArray;
		return data;
	}
}
