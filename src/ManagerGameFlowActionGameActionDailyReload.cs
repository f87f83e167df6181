using System;
using SimpleJSON;

/// <summary>
/// Asks the server to reload the daily rewards. It sends no payload, applies nothing locally and
/// accepts any reply.
/// </summary>
public class ManagerGameFlowActionGameActionDailyReload : ManagerGameFlowActionGameAction
{
	Action mCallbackWhenDone = null;
		
	private ManagerGameFlowActionGameActionDailyReload() {}
	
	/// <summary>
	/// The only input is the callback, and the send happens inside the constructor.
	/// </summary>
	public ManagerGameFlowActionGameActionDailyReload(System.Action __callbackWhenDone)
	{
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
		get { return "Getting action (reload daily)";}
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
		get { return IManagerGameFlowAction.eActionType.E_DAILY_RELOAD; }
	}
	
	public override string ActionName
	{
		get { return "daily/reload"; }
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
	}
	
	/// <summary>
	/// There is nothing to compare against, so every reply counts as in sync.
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
		// A null payload means the request carries no data fields, only the action name.
		return null;
	}
}
