/*
 * Sends the creature evolve game action and mirrors it locally. The constructor resolves the
 * target sku and fires the action at once. __applyAction spends the evolve items named by the
 * creature's evolution pattern, then snapshots the remaining item counts and soft currency, and
 * __check compares that snapshot with the server reply. The snapshot fields are filled only in
 * __applyAction, so __check depends on it having run first. The callback receives the resulting
 * creature sku once the reply is handled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class ManagerGameFlowActionGameActionCreatureEvolve : ManagerGameFlowActionGameAction
{
	string mEvolvedCreatureSku = string.Empty;
	/// <summary>
	/// Target sku, read from the creature's DiceForEvolutionSku. It stays empty when the creature
	/// is not found, and an empty value skips item consumption in __applyAction.
	/// </summary>
	string mEvolveCreatureToSku = string.Empty;
	Action<string> mCallbackWhenDone = null;
	
	// Data for out of sync purposes
	Dictionary<string, int> mEvolveItems; 
	/// <summary>
	/// Soft currency captured after the action is applied, compared with the reply's "sc" value.
	/// </summary>
	int mSoft = 0;
	
	//constructor
	private ManagerGameFlowActionGameActionCreatureEvolve() {}
	
	public ManagerGameFlowActionGameActionCreatureEvolve(string _evolvedCreatureSku, System.Action<string> _callbackWhenDone)
	{
		// create object(s)
		mEvolvedCreatureSku = _evolvedCreatureSku.Replace("\"", string.Empty);
		mCallbackWhenDone = _callbackWhenDone;

		if(mEvolvedCreatureSku != null)
		{
			CreatureData creatureData = CreatureManager.Instance.get(mEvolvedCreatureSku);
	
			if(creatureData != null)
			{
				mEvolveCreatureToSku = creatureData.DiceForEvolutionSku;
			}
		}
		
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
		get { return "Getting action (evolve)";}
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
		get { return IManagerGameFlowAction.eActionType.E_CREATURE_EVOLVE; }
	}

	public override string ActionName
	{
		get { return "creature/evolve"; }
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
			// Receives an empty string when no target sku was resolved in the constructor.
			mCallbackWhenDone(mEvolveCreatureToSku);
		}
	}
	
	protected override void __applyAction()
	{
		// remove evolve items
		if(mEvolvedCreatureSku != null)
		{
			CreatureData creatureData = CreatureManager.Instance.get(mEvolvedCreatureSku);
			// All four conditions must hold for items to be removed; when any fails, the snapshot,
			// mission and tracking below still run.
			if(creatureData != null && mEvolveCreatureToSku != string.Empty && creatureData.EvolutionPattern != string.Empty && EvolveItemsManager.Instance.existsPattern(creatureData.EvolutionPattern))
			{
				EvolveItemsManager.TEvolveItemPattern pattern = EvolveItemsManager.Instance.getPattern(creatureData.EvolutionPattern);
				if(pattern != null)
				{
					int itemsCount = pattern.Count;
					for (int i = 0; i < itemsCount; ++i)
					{
						// Tracking is sent before removal, so both quantities come from the
						// pre-evolve count: with 5 owned and Amount 3 it reports 5 then 2, and
						// then removes 3.
						EvolveItemsManager.TEvolveItemPattern.TEvolveItemPatternItem item = pattern.getItemAt(i);
						if(item != null)
						{
							// Track 'Rune Economy - Spend' event
							TrackingStatesManager.TrackRuneEcoSpent(
								TrackingStatesManager.getEvolutionItemCurrencyType(item.Sku), 	// _currency
								TrackingStatesManager.eWhere.Evolve, 	// _where
								creatureData.Sku, 						// _creature
								EvolveItemsManager.Instance.countObtainedItem(item.Sku), 	// _initialQuantity
								EvolveItemsManager.Instance.countObtainedItem(item.Sku)-item.Amount	// _finalQuantity
							);

							// Consume monster
							EvolveItemsManager.Instance.removeObtainedItem(item.Sku, item.Amount);
						}
					}
				}
			}
		}

		// conversion
		mEvolveItems = new Dictionary<string, int>();
		// Records the count of every known evolve item sku after consumption, so the comparison
		// also covers items this action did not touch.
		List<string> skus = EvolveItemsManager.Instance.Skus;
		foreach(string sku in skus)
		{
			mEvolveItems.Add(sku, EvolveItemsManager.Instance.countObtainedItem(sku));
		}
		mSoft = (int)(PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT));

		// missions
		MissionsManager.Instance.evolveCreature(mEvolvedCreatureSku);
		 
		// track rune creation
		TrackingStatesManager.TrackRuneMonster(mEvolvedCreatureSku, TrackingStatesManager.eNewCreature.Evolve);
	}
	
	protected override bool __check(string _response)
	{
		bool returnValue = true;

		JSONNode jsonSver = JSON.Parse(_response);
	
		// assign soft
		// assign evolve items
		if((jsonSver["sc"] != null) && (jsonSver["evolveItems"] != null))
		{
			if(mSoft != jsonSver["sc"].AsInt)
			{			
				LogManager.Instance.logOoS(ActionName, "sc", mSoft, jsonSver["sc"].AsInt);
				returnValue = false;
			}
			
			ArrayList keys = jsonSver["evolveItems"].AsObject.GetKeys();
			// The returnValue term stops the loop at the first mismatch and skips it entirely if
			// the soft currency already differed, so at most one item difference is logged.
			for(int i = 0; i < keys.Count && returnValue; ++i)
			{
				string key = keys[i].ToString().Replace("\"",string.Empty);
				int count = jsonSver["evolveItems"][key].AsInt;
				if(mEvolveItems[key] != count)
				{			
					LogManager.Instance.logOoS(ActionName, "evolution item " + key, mEvolveItems[key], count);
					returnValue = false;
				}
			}
		}
		else
		{
			// A reply missing either "sc" or "evolveItems" counts as out of sync.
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
		// Sends the quote-stripped source sku and the resolved target sku, which may be empty.
		return new JSONClass(){
			{"oldCreature", new JSONData(mEvolvedCreatureSku)},
			{"newCreature", new JSONData(mEvolveCreatureToSku)}
		};
	}
}
