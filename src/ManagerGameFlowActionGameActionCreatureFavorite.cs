using System;
using SimpleJSON;

/// <summary>
/// Toggles a creature's favourite flag locally and expects the server to report the same resulting
/// state.
/// </summary>
public class ManagerGameFlowActionGameActionCreatureFavorite : ManagerGameFlowActionGameAction
{
	string mCreatureSku = string.Empty;
	Action mCallbackWhenDone = null;
	bool mIsFavorite;
	
	//constructor
	private ManagerGameFlowActionGameActionCreatureFavorite() {}
	
	public ManagerGameFlowActionGameActionCreatureFavorite(string _creatureSku, System.Action _callbackWhenDone)
	{
		// create object(s)
		mCreatureSku = _creatureSku.Replace("\"", string.Empty);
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
		get { return "Getting action (make favorite)";}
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
		get { return IManagerGameFlowAction.eActionType.E_CREATURE_FAVORITE; }
	}

	public override string ActionName
	{
		get { return "creature/favourite"; }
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
		// set to favorite
		CreatureData creatureData = CreatureManager.Instance.get(mCreatureSku);
		if(creatureData != null)
		{
			// This toggles rather than sets the flag, so sending the action twice returns the
			// creature to its original state.
			creatureData.IsFavorite = !creatureData.IsFavorite;
			// If the creature is not found, mIsFavorite keeps its default of false, and that is
			// what the reply is compared against.
			mIsFavorite = creatureData.IsFavorite;
		}
	}
	
	protected override bool __check(string _response)
	{

		JSONNode jsonSver = JSON.Parse(_response);
		
		// Only a parsed reply whose "favourite" equals the local state returns true. A missing
		// field also returns false.
		if(jsonSver != null && (jsonSver["favourite"] != null) && (mIsFavorite == jsonSver["favourite"].AsBool))
		{
			LogManager.Instance.logOoS(ActionName, "favourite", mIsFavorite, jsonSver["favourite"].AsInt);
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
		// int.Parse throws on a sku that is not numeric, so this action only works with numeric
		// creature ids.
		return new JSONClass(){
			{"id", new JSONData(int.Parse(mCreatureSku))}
		};
	}
}
