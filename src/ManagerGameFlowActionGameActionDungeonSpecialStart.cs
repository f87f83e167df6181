using UnityEngine;
using System;
using SimpleJSON;

/// <summary>
/// DungeonStart action asks server to check everything is Ok. Server will return number of rewards
/// and whether are they RP, SC, HC (fixed ammounts) or items (fixed SKUs).
/// </summary>
public class ManagerGameFlowActionGameActionDungeonSpecialStart : ManagerGameFlowActionGameAction
{
	private System.Action mCallbackWhenDone = null;
	private string mDifficultyLevelSku = null;
    private bool mRetry = false;
    private int mHC = 0;
    private int mEnergy = 0;
	
	//------------------------------------------------------------------------//
	// CONSTRUCTORS															  //
	//------------------------------------------------------------------------//
	/// <summary>
	/// Dummy constructor to make sure that arguments are always given.
	/// </summary>
	private ManagerGameFlowActionGameActionDungeonSpecialStart() : base() {}
	
	/// <summary>
	/// Complete constructor.
	/// </summary>
	public ManagerGameFlowActionGameActionDungeonSpecialStart(string _difficultyLevelSku, bool _retry, System.Action _callbackWhenDone) : base()
	{
        // Set vars
        mCallbackWhenDone = _callbackWhenDone;
        // An unknown difficulty level leaves mDifficultyLevelSku null. The action is still sent,
        // with a null level.
        SpecialDungeonManager.TLevel level = SpecialDungeonManager.Instance.getLevelWithDifficultyLevel(_difficultyLevelSku);
		if (level != null)
		{
			mDifficultyLevelSku = level.Sku;
		}
        mRetry = _retry;
        // Hard currency and energy are captured when the action is built, before anything is
        // applied. __check then expects the server's totals to equal these values, because
        // starting this run is not charged on the client.
        mHC = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD);
        mEnergy = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY);
		
		// Send the action
		__sendAction();
	}
	
	//------------------------------------------------------------------------//
	// OVERRIDDEN METHODS													  //
	//------------------------------------------------------------------------//
	/// <summary>
	/// Get the description of the current state of the action for UI purposes 
	/// (use lower case).
	/// </summary>
	/// <value>The status.</value>
	public override string Status
	{
		get { return "Getting action (special dungeon start)"; }
	}
	
	/// <summary>
	/// Get the description of the current progress in the action (percentage 
	/// or whatever).
	/// </summary>
	/// <value>The progress.</value>
	public override string Progress
	{
		get { return string.Empty; }
	}
	
	/// <summary>
	/// Gets the type of the action.
	/// </summary>
	/// <value>The type.</value>
	public override IManagerGameFlowAction.eActionType Type
	{
		get { return IManagerGameFlowAction.eActionType.E_DUNGEON_SPECIAL_START; }
	}
	
	/// <summary>
	/// Gets the action name for the replay engine.
	/// </summary>
	/// <value>The name of the action.</value>
	public override string ActionName
	{
		get { return "dungeon/special/start"; }
	}
	
	/// <summary>
	/// Gets whether the action can be sent now or delayed.
	/// </summary>
	/// <value><c>true</c> if SendNow; otherwise, <c>false</c>.</value>
	public override bool SendNow
	{
		get { return true; }
	}
	
	/// <summary>
	/// Gets whether the user input can be enabled after the action has been applied in local.
	/// </summary>
	/// <value><c>true</c> if the user can introduce input while waiting for server reply, <c>false</c> otherwise.</value>
	public override bool Block
	{
		get { return true; }
	}
	
	/// <summary>
	/// Callback with the reply to send to the manager.
	/// </summary>
	protected override void __replyToGameAction()
	{
		if(mCallbackWhenDone != null) mCallbackWhenDone();
	}
	
	/// <summary>
	/// Applica la acción el juego supuestamente realizada con éxito en el servidor.
	/// </summary>
	protected override void __applyAction()
	{
        // Register the fight in the missions and remember the last played level
		SpecialDungeonManager.TRegion region = SpecialDungeonManager.Instance.getRegionWithLevel(mDifficultyLevelSku);
		// If the level has no region, the mission fight is skipped, but the level is still stored
		// as the last one played.
		if (region != null)
		{
			MissionsManager.Instance.fightPVE(IMission.eDungeonType.E_SPECIAL, region.Sku);
		}
		LevelManager.Instance.setLastPlayed(mDifficultyLevelSku);
	}
	
	/// <summary>
	/// Check if the current progress in the server matches the current progress in the client.
	/// </summary>
	/// <returns>
	/// <c>true</c>, if local progress match the server, <c>false</c> otherwise.
	/// </returns>
	/// <param name="_response">The response from the server.</param>
	protected override bool __check(string _response)
	{
        // A field missing from the response is skipped. Only fields that are present and differ
        // count as out of sync, and the first mismatch stops the check.
        JSONNode response = JSON.Parse(_response);

        // HC
        if( response["hc"] != null
            && response["hc"].AsInt != mHC )
        {
            LogManager.Instance.logOoS(this.ActionName, "hc", mHC, response["hc"].AsInt);
            return false;
        }

        // Energy
        if( response["energy"] != null
            && response["energy"].AsInt != mEnergy )
        {
            LogManager.Instance.logOoS(this.ActionName, "energy", mEnergy, response["energy"].AsInt);
            return false;
        }

        return true;
	}
	
	/// <summary>
	/// Process the action result.
	/// </summary>
	/// <param name="_response">The response from the server.</param>
	protected override void __process(string _response)
	{
		// The action is completed, free the pending action and continue!!!
	}
	
	/// <summary>
	/// Callback of the game action when successful.
	/// </summary>
	public override void onFinish()
	{
	}
	
	/// <summary>
	/// Gets the data to save depending on the action.
	/// </summary>
	/// <returns>A <c>JSONClass</c> object representing the data relevant for the action.</returns>
	public override JSONClass getData()
	{
		return new JSONClass 
		{
			{ "dungeonLevel",	mDifficultyLevelSku },
            { "retry",			new JSONData(mRetry) }
		};
	}
}
