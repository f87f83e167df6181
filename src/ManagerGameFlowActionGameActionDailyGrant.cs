using System;
using SimpleJSON;

/// <summary>
/// Asks the server to grant the daily reward named by the sku. Like the achievement grant, it
/// changes nothing locally and accepts any reply.
/// </summary>
public class ManagerGameFlowActionGameActionDailyGrant : ManagerGameFlowActionGameAction
{
	string mSku = null;
	Action mCallbackWhenDone = null;
		
	private ManagerGameFlowActionGameActionDailyGrant() {}
	
	/// <summary>
	/// Constructing the object sends the action at once. Set every field before the send call,
	/// because the data for the request is built from them.
	/// </summary>
	public ManagerGameFlowActionGameActionDailyGrant(string _sku, System.Action __callbackWhenDone)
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
		get { return "Getting action (grant daily)";}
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
		get { return IManagerGameFlowAction.eActionType.E_DAILY_GRANT; }
	}
	
	public override string ActionName
	{
		get { return "daily/grant"; }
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
		// The callback takes no arguments and runs only when one was supplied.
		if(mCallbackWhenDone != null)
		{
			mCallbackWhenDone();
		}
	}
	
	protected override void __applyAction()
	{
	}
	
	/// <summary>
	/// Returning true means a daily grant is never flagged out of sync, whatever the server sends
	/// back.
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
		return new JSONClass(){
			{"sku", new JSONData(mSku)}
		};
	}
}
