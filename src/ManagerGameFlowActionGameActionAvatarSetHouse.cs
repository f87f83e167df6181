using System;
using SimpleJSON;

/// <summary>
/// Sets the avatar's house, resets the spell points spent so far, and checks hard currency and
/// spell points against the server.
/// </summary>
public class ManagerGameFlowActionGameActionAvatarSetHouse : ManagerGameFlowActionGameAction
{
	Action mCallbackWhenDone = null;
	string mHouseSku = null;
	bool mIsFree;

	// Data for out of sync purposes
	int mHC = 0;
	int mSpellPoints = 0;
	
	private ManagerGameFlowActionGameActionAvatarSetHouse() {}
	
	public ManagerGameFlowActionGameActionAvatarSetHouse(string _houseSku, System.Action _callbackWhenDone)
	{
		mCallbackWhenDone = _callbackWhenDone;
		mHouseSku = _houseSku;
		// A first house counts as free. This is decided from the house sku before this action
		// changes it, so it has to be read here in the constructor and not during apply.
		mIsFree = (AvatarManager.Instance.HouseSku == string.Empty);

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
		get { return "Getting action (avatar/set house)";}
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
		get { return IManagerGameFlowAction.eActionType.E_AVATAR_SET_HOUSE; }
	}
	
	public override string ActionName
	{
		get { return "avatar/sethouse"; }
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
	/// Hard currency is read before anything else changes. The spent spell points are returned to
	/// the balance before that balance is recorded.
	/// </summary>
	protected override void __applyAction()
	{	
		// set currencies
		mHC = (int)(PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD));
		// getUsedSpellPointsAndReset both returns the points and clears them, so this call must
		// run exactly once for each house change.
		PlayerProfile.Instance.incCurrency(Currency.eType.E_SPELL_POINTS, AvatarManager.Instance.getUsedSpellPointsAndReset(), true);
		mSpellPoints = (int)(PlayerProfile.Instance.getCurrency(Currency.eType.E_SPELL_POINTS));
		
		// apply house
		AvatarManager.Instance.HouseSku = mHouseSku;
				
		// track event
		TrackingStatesManager.TrackAvatarSetHouse(mIsFree);
	}
	
	/// <summary>
	/// Each of "spellPoint" and "hc" is compared only if the reply contains it. Both are checked,
	/// so both can be logged in the same reply.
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
		
		// assign hc
		if((jsonSver["hc"] != null) && (mHC != jsonSver["hc"].AsInt))
		{			
			LogManager.Instance.logOoS(ActionName, "hc", mHC, jsonSver["hc"].AsInt);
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
		// "initHouse" tells the server whether this was the free first pick, and "magicHouse"
		// carries the chosen sku.
		return new JSONClass(){
			{"initHouse", new JSONData(mIsFree)},
			{"magicHouse", new JSONData(mHouseSku)}
		};
	}

}
