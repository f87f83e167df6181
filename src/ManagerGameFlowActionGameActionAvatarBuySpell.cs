using System;
using SimpleJSON;

/// <summary>
/// Buys an avatar spell node locally and then checks the spell point balance against the server's
/// reply.
/// </summary>
public class ManagerGameFlowActionGameActionAvatarBuySpell : ManagerGameFlowActionGameAction
{
	Action mCallbackWhenDone = null;
	string mSpellSku = null;
	
	// Data for out of sync purposes
	int mSpellPoints = 0;
	
	//constructor
	private ManagerGameFlowActionGameActionAvatarBuySpell() {}

	/// <summary>
	/// Both fields are assigned before the send call because the payload and the apply step read
	/// them.
	/// </summary>
	public ManagerGameFlowActionGameActionAvatarBuySpell(string _spellSku, System.Action _callbackWhenDone)
	{
		mCallbackWhenDone = _callbackWhenDone;
		mSpellSku = _spellSku;
		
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
		get { return "Getting action (avatar/buy spell)";}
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
		get { return IManagerGameFlowAction.eActionType.E_AVATAR_BUY_SPELL; }
	}

	public override string ActionName
	{
		get { return "avatar/buyspell"; }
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
	
	/// <summary>
	/// The spell point snapshot is taken before the node is added. The check therefore expects the
	/// server to report the balance as it was before any cost, unless addNode changes that currency
	/// itself.
	/// </summary>
	protected override void __applyAction()
	{
		// set currencies
		mSpellPoints = (int)(PlayerProfile.Instance.getCurrency(Currency.eType.E_SPELL_POINTS));

		// add spell node
		AvatarManager.Instance.addNode(mSpellSku);
		
		// track event
		TrackingStatesManager.TrackAvatarSkill(TrackingStatesManager.eSkillAction.add);
	}
	
	/// <summary>
	/// A reply without "spellPoint" passes. Only a value that is present and differs marks the
	/// action out of sync.
	/// </summary>
	protected override bool __check(string _response)
	{
		bool returnValue = true;
		
		JSONNode jsonSver = JSON.Parse(_response);
		
		// assign spell points
		if((jsonSver["spellPoint"] != null) && (mSpellPoints != jsonSver["spellPoint"].AsInt))
		{			
			LogManager.Instance.logOoS(ActionName, "spellPoint", mSpellPoints, jsonSver["spellPoint"].AsInt);
			returnValue= false;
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
		return new JSONClass(){
			{"sku", new JSONData(mSpellSku)}
		};
	}
}
