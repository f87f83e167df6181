using System;
using SimpleJSON;

/// <summary>
/// Asks the server to grant the achievement with the given sku. Nothing changes locally, and any
/// reply is accepted.
/// </summary>
public class ManagerGameFlowActionGameActionAchievementGrant : ManagerGameFlowActionGameAction
{
	string mSku = null;
	Action mCallbackWhenDone = null;

	private ManagerGameFlowActionGameActionAchievementGrant() {}
	
	/// <summary>
	/// The request goes out from the constructor, so building an instance is enough to send it.
	/// There is no separate start call.
	/// </summary>
	public ManagerGameFlowActionGameActionAchievementGrant(string _sku, System.Action __callbackWhenDone)
	{
		mSku = _sku;
		mCallbackWhenDone = __callbackWhenDone;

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
		get { return "Getting action (grant achievement)";}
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
		get { return IManagerGameFlowAction.eActionType.E_ACHIEVEMENT_GRANT; }
	}

	public override string ActionName
	{
		get { return "achievement/grant"; }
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
		// A null callback is allowed; the reply then completes with no notification.
		if(mCallbackWhenDone != null)
		{
			mCallbackWhenDone();
		}
	}

	protected override void __applyAction()
	{
	}

	/// <summary>
	/// The reply is never compared with local state, so this action cannot report an out-of-sync
	/// result.
	/// </summary>
	protected override bool __check(string _response)
	{
		return true;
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
		// The sku is passed through as given, so a null sku is sent as it is.
		return new JSONClass(){
			{"sku", new JSONData(mSku)}
		};
	}

}
