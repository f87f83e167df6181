using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Ranks up one creature by sacrificing others, then checks the resulting soft currency against the
/// server.
/// </summary>
public class ManagerGameFlowActionGameActionCreatureRankup : ManagerGameFlowActionGameAction
{
	string mRankedCreatureSku = string.Empty;
	List<string> mSacrificedCreatureSku;
	Action mCallbackWhenDone = null;
	
	// Data for out of sync purposes
	int mSoft = 0;
	
	//constructor
	private ManagerGameFlowActionGameActionCreatureRankup() {}
	
	/// <summary>
	/// Every sacrificed sku has its quotes removed, and the list is copied so later changes to the
	/// caller's list do not affect the request.
	/// </summary>
	public ManagerGameFlowActionGameActionCreatureRankup(List<string> _sacrificedCreaturesSku, string _rankedCreatureSku, System.Action _callbackWhenDone)
	{
		// create object(s)
		mRankedCreatureSku = _rankedCreatureSku.Replace("\"", string.Empty);
		mSacrificedCreatureSku = new List<string>();
		foreach(string id in _sacrificedCreaturesSku)
		{
			mSacrificedCreatureSku.Add(id.Replace("\"", string.Empty));
		}	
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
		get { return "Getting action (rank up)";}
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
		get { return IManagerGameFlowAction.eActionType.E_CREATURE_RANK_UP; }
	}

	public override string ActionName
	{
		get { return "creature/rankup"; }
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
		// missions (before removing sacrificed creatures because the order matter)
		MissionsManager.Instance.rankUpCreature(mRankedCreatureSku);	
		
		// Track 
		TrackingStatesManager.TrackRuneMonster(mRankedCreatureSku, TrackingStatesManager.eNewCreature.Rank_Up);
		
		// remove sacrificed creature 
		foreach(string sku in mSacrificedCreatureSku)
		{
			// The discard is tracked before removal so that the creature is still present when it
			// is reported.
			TrackingStatesManager.TrackRuneMonster(sku, TrackingStatesManager.eNewCreature.Discard);

			CreatureManager.Instance.removeCreature(sku);
		}

		// conversion
		mSoft = (int)(PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT));
	}
	
	protected override bool __check(string _response)
	{
		JSONNode jsonSver = JSON.Parse(_response);
		
		// assign soft
		if((jsonSver["sc"] != null) && (mSoft == jsonSver["sc"].AsInt))
		{			
			LogManager.Instance.logOoS(ActionName, "sc", mSoft, jsonSver["sc"].AsInt);
			return(true);
		}
		
		return(false);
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
		JSONClass ret = new JSONClass();
		ret["rankedCreature"] = new JSONData(mRankedCreatureSku);
		JSONArray array = new JSONArray();
		foreach(string id in mSacrificedCreatureSku)
		{
			// Empty ids are left out of the request. A list made only of empty skus sends an empty
			// array.
			if(id != string.Empty)
			{
				array.Add(new JSONData(id));
			}
		}
		ret["otherCreatures"] = array;
		return(ret);
	}
}
