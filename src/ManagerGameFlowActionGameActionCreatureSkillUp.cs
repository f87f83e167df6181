using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Raises a creature's skill by sacrificing others and checks the resulting soft currency against
/// the server.
/// </summary>
public class ManagerGameFlowActionGameActionCreatureSkillUp : ManagerGameFlowActionGameAction
{
	string mCreatureSku = string.Empty;
	List<string> mSacrificedCreatureSku;
	string mSpellSku = string.Empty;
	Action mCallbackWhenDone = null;
	
	// Data for out of sync purposes
	int mSoft = 0;
	
	//constructor
	private ManagerGameFlowActionGameActionCreatureSkillUp() {}
	
	/// <summary>
	/// Quotes are stripped from the creature and sacrificed skus but not from the spell sku, which
	/// is stored exactly as given.
	/// </summary>
	public ManagerGameFlowActionGameActionCreatureSkillUp(List<string> _sacrificedCreaturesSku, string _creatureSku, string _spellSku, System.Action _callbackWhenDone)
	{
		// create object(s)
		mCreatureSku = _creatureSku.Replace("\"", string.Empty);
		mSpellSku = _spellSku;
		mCallbackWhenDone = _callbackWhenDone;
		mSacrificedCreatureSku = new List<string>();
		foreach(string id in _sacrificedCreaturesSku)
		{
			mSacrificedCreatureSku.Add(id.Replace("\"", string.Empty));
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
		get { return "Getting action (skill up)";}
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
		get { return IManagerGameFlowAction.eActionType.E_CREATURE_SKILL_UP; }
	}

	public override string ActionName
	{
		get { return "creature/skillup"; }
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
		// missions
		MissionsManager.Instance.upgradeSpell();
		// The lookup uses the creature sku. If it finds no creature, only the single spell upgrade
		// mission is counted.
		CreatureData creature = CreatureManager.Instance.get(mCreatureSku);
		if(creature != null && ! creature.CanSkillUp)
		{
			// When the creature can no longer skill up, the all-spells mission also counts the
			// upgrade.
			MissionsManager.Instance.upgradeAllSpells();
		}

		// Track creature upgraded (becomes Rune or max skill Level)
		TrackingStatesManager.TrackRuneMonster(mCreatureSku, TrackingStatesManager.eNewCreature.Skill_Up);
	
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
		ret["skilledUpCreature"] = new JSONData(mCreatureSku);
		ret["spell"] = new JSONData(mSpellSku);
		JSONArray array = new JSONArray();
		foreach(string id in mSacrificedCreatureSku)
		{
			// Empty sacrificed ids are skipped and not sent.
			if(id != string.Empty)
			{
				array.Add(new JSONData(id));
			}
		}
		ret["otherCreatures"] = array;
		return(ret);
	}
}
