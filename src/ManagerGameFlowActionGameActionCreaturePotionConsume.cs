/*
 * Sends the potion consume game action and mirrors it locally. The constructor strips quotes from
 * the skus and fires the action. __applyAction removes the potions when enough are owned, then
 * snapshots the total potion count and soft currency, and __check compares that snapshot with the
 * server reply. The callback runs with no arguments when the reply is handled.
 */
using System;
using System.Collections;
using SimpleJSON;

public class ManagerGameFlowActionGameActionCreaturePotionConsume : ManagerGameFlowActionGameAction
{
	string mCreatureSku = string.Empty;
	string mPotionSku = string.Empty;
	int mPotions = 0;
	Action mCallbackWhenDone = null;
	
	// Data for out of sync purposes
	int mSoft = 0;
	/// <summary>
	/// Total of all obtained potions across every sku, not just this potion's count.
	/// </summary>
	int mNumPotions = 0;
	
	//constructor
	private ManagerGameFlowActionGameActionCreaturePotionConsume() {}
	
	public ManagerGameFlowActionGameActionCreaturePotionConsume(string _creatureSku, string _potionSku, int _potions, System.Action _callbackWhenDone)
	{
		// create object(s)
		mCreatureSku = _creatureSku.Replace("\"", string.Empty);
		mPotionSku = _potionSku.Replace("\"", string.Empty);
		// Number of potions to consume; it is also sent as "quantity".
		mPotions = _potions;
		mCallbackWhenDone = _callbackWhenDone;
		
		// directly trigger action
		__sendAction();
	}

	//------------------------------------------------------------------//
	// PROPERTIES														//
	//------------------------------------------------------------------//
	/// <summary>
	/// Status of the action
	/// </summary>
	public override string Status
	{
		get { return "Getting action (potion consume)";}
	}

	/// <summary>
	/// Progress of the current status
	/// </summary>
	public override string Progress
	{
		get { return string.Empty;}
	}

	/// <summary>
	/// GameActionss
	/// </summary>
	public override IManagerGameFlowAction.eActionType Type
	{
		get { return IManagerGameFlowAction.eActionType.E_CREATURE_POTION_CONSUME; }
	}

	public override string ActionName
	{
		get { return "creature/potion/consume"; }
	}

	public override bool SendNow
	{
		get { return true; }
	}

	//------------------------------------------------------------------//
	// METHODS															//
	//------------------------------------------------------------------//	
	protected override void __replyToGameAction()
	{
		if(mCallbackWhenDone != null)
		{
			mCallbackWhenDone();
		}
	}
	
	protected override void __applyAction()
	{		
		// Track 'Rune Economy - Spend'
		if(mPotionSku != string.Empty && PotionsManager.Instance.countObtained(mPotionSku) >= mPotions)
		{
			// Reached only with a non-empty sku and at least mPotions owned; otherwise nothing is
			// removed, but the snapshot below is still taken.
			PotionsManager.TPotionUsage potionData = PotionsManager.Instance.get(mPotionSku);
			if(potionData != null)
			{
				// Reported before removal so both quantities come from the current count, e.g. 4
				// owned and 3 used reports 4 then 1.
				TrackingStatesManager.TrackRuneEcoSpent(
					TrackingStatesManager.getPotionCurrencyType(potionData.Size), 		// _currency
					TrackingStatesManager.eWhere.Level_Up, 			// _where
					mPotionSku, 									// _creature
					PotionsManager.Instance.countObtained(mPotionSku), 				// _initialQuantity
					PotionsManager.Instance.countObtained(mPotionSku)-mPotions	// _finalQuantity
				);
			}

			// remove potion
			PotionsManager.Instance.removeObtainedItem(mPotionSku, mPotions);
		}
		
		// conversion
		mNumPotions = PotionsManager.Instance.CountObtained;
		mSoft = (int)(PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT));
	}
	
	protected override bool __check(string _response)
	{
		bool returnValue = true;
		
		JSONNode jsonSver = JSON.Parse(_response);
		
		// assign soft
		// assign num potions
		if(jsonSver["sc"] != null && jsonSver["potions"] != null)
		{
			if(mSoft != jsonSver["sc"].AsInt)
			{
				LogManager.Instance.logOoS(ActionName, "sc", mSoft, jsonSver["sc"].AsInt);
				returnValue = false;
			}

			// Adds up the counts under every key of the reply's "potions" object, e.g.
			// {"a":2,"b":3} gives 5, to match the local total.
			int numPotions = 0;
			JSONNode potions = jsonSver["potions"];
			ArrayList keys = potions.AsObject.GetKeys();
			for(int i = 0; i < keys.Count; i++)
			{
				string key = keys[i].ToString().Replace("\"",string.Empty);
				numPotions += potions[key].AsInt;
			}
			// Unlike the evolve check, this comparison still runs after an "sc" mismatch, so both
			// differences can be logged.
			if(numPotions != mNumPotions)
			{
				LogManager.Instance.logOoS(ActionName, "# potions", mNumPotions, numPotions);
				returnValue = false;
			}
		}
		else
		{
			// A reply missing "sc" or "potions" counts as out of sync.
			returnValue = false;
		}
		
		return(returnValue);
	}
	
	protected override void __process(string _response)
	{
	}
	
	/// <summary>
	/// Action is finished (either successful or not)
	/// </summary>
	public override void onFinish()
	{
	}
	
	/// <summary>
	/// Returns the json object with the data of the action
	/// </summary>
	/// <returns>The data.</returns>
	public override JSONClass getData()
	{
		// creatureId is sent as the quote-stripped string, alongside the potion sku and requested
		// quantity.
		return new JSONClass(){
			{"sku", new JSONData(mPotionSku)},
			{"quantity", new JSONData(mPotions)},
			{"creatureId", new JSONData(mCreatureSku)}
		};
	}
}
