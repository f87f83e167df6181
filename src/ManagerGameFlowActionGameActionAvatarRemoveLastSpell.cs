using System;
using SimpleJSON;

/// <summary>
/// Removes the avatar's last spell node, refunds its spell points, and checks both spell points and
/// soft currency against the server.
/// </summary>
public class ManagerGameFlowActionGameActionAvatarRemoveLastSpell : ManagerGameFlowActionGameAction
{
	Action mCallbackWhenDone = null;

	// Data for out of sync purposes
	int mSpellPoints = 0;
	int mSC = 0;
	
	private ManagerGameFlowActionGameActionAvatarRemoveLastSpell() {}

	/// <summary>
	/// The callback may be null. The action is sent as soon as the object exists.
	/// </summary>
	public ManagerGameFlowActionGameActionAvatarRemoveLastSpell(System.Action _callbackWhenDone)
	{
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
		get { return "Getting action (avatar/remove last spell)";}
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
		get { return IManagerGameFlowAction.eActionType.E_AVATAR_REMOVE_LAST_SPELL; }
	}

	public override string ActionName
	{
		get { return "avatar/removelastspell"; }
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
		// set currencies
		PlayerProfile.Instance.incCurrency(Currency.eType.E_SPELL_POINTS, (float)(AvatarManager.Instance.SpellPointPerNode * AvatarManager.Instance.countLastNode()), true);

		// conversion
		mSpellPoints = (int)(PlayerProfile.Instance.getCurrency(Currency.eType.E_SPELL_POINTS));
		mSC = (int)(PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT));
		
		// remove spell node
		int amount = AvatarManager.Instance.removeLastNode();
		
		// track event
		TrackingStatesManager.TrackAvatarSkill(TrackingStatesManager.eSkillAction.remove);
	}
	
	/// <summary>
	/// Each field is checked only if the reply contains it. Both mismatches are logged before false
	/// is returned.
	/// </summary>
	protected override bool __check(string _response)
	{
		bool returnValue = true;
		
		JSONNode jsonSver = JSON.Parse(_response);
		
		// assign spell points
		if((jsonSver["spellPoint"] != null) && (mSpellPoints != jsonSver["spellPoint"].AsInt))
		{			
			LogManager.Instance.logOoS(ActionName, "spellPoint", mSpellPoints, jsonSver["spellPoint"].AsInt);
			returnValue = false;
		}

		// assign sc
		if((jsonSver["sc"] != null) && (mSC != jsonSver["sc"].AsInt))
		{
			LogManager.Instance.logOoS(ActionName, "sc", mSC, jsonSver["sc"].AsInt);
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
		// The server works out which node is last, so the request carries no data.
		return null;
	}
}
