using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// DungeonEnd action asks server to check everything is Ok. Server will return number of rewards and whether
/// are they Rep, SC, HC (fixed ammounts) or items (fixed SKUs). This action can't be directly connected with a
/// RecordQueue, but must be called by an Action called <code>DungeonEndWrapper</code>.
/// </summary>
public class ManagerGameFlowActionGameActionDungeonSpecialEnd : ManagerGameFlowActionGameActionPlayableRegionHelper
{
	private System.Action mCallbackWhenDone = null;
	private string mDifficultyLevelSku = null;
    private bool mSuccess = false;
    private List<string> mCreatures = null;
    private int mCurrentWave = 0;
	
	//------------------------------------------------------------------------//
	// CONSTRUCTORS															  //
	//------------------------------------------------------------------------//
	/// <summary>
	/// Dummy constructor to make sure that arguments are always given.
	/// </summary>
	private ManagerGameFlowActionGameActionDungeonSpecialEnd() : base() {}
	
	/// <summary>
	/// Complete constructor.
	/// </summary>
	public ManagerGameFlowActionGameActionDungeonSpecialEnd(
        string _difficultyLevelSku,
        int _wave,
        bool _success,
        List<IProcessedReward> _rewards,
        string[] _creatures,
		System.Action _callbackWhenDone) : base()
	{
        // Set vars
        mCallbackWhenDone = _callbackWhenDone;
        mSuccess = _success;
        mDifficultyLevelSku = _difficultyLevelSku;
        mCurrentWave = _wave;

        // Copy rewards
        mRewards = new List<IProcessedReward>();
        // The caller's list is copied into a fresh list, so later changes to the caller's list
        // don't alter what getData sends. A null _rewards throws here.
        foreach(IProcessedReward reward in _rewards)
        {
            mRewards.Add(reward);
        }

        // Keep only the used ids in _creatures
        mCreatures = new List<string>();
        foreach(string item in _creatures)
        {
            // Empty strings mark unused creature slots. They are dropped so only real ids are
            // counted and sent. A null entry is not equal to string.Empty, so it is kept.
            if (item != string.Empty)
            {
                mCreatures.Add(item);
            }
        }

		// Send the action
		__sendAction();
	}

    /// <summary>
    /// Complete constructor for when you don't want rewards.
    /// </summary>
    public ManagerGameFlowActionGameActionDungeonSpecialEnd(
        string _difficultyLevelSku,
        int _wave,
        bool _success,
        string[] _creatures,
        System.Action _callbackWhenDone) : base()
    {
        // Set vars
        mCallbackWhenDone = _callbackWhenDone;
        mSuccess = _success;
        mDifficultyLevelSku = _difficultyLevelSku;
        mCurrentWave = _wave;
        // A null mRewards makes getData leave out the "rewards" key entirely, rather than sending
        // an empty array.
        mRewards = null;

        // Keep only the used ids in _creatures
        mCreatures = new List<string>();
        foreach(string item in _creatures)
        {
            if (item != string.Empty)
            {
                mCreatures.Add(item);
            }
        }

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
		get { return "Getting action (special dungeon end)"; }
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
		get { return IManagerGameFlowAction.eActionType.E_DUNGEON_SPECIAL_END; }
	}
	
	/// <summary>
	/// Gets the action name for the replay engine.
	/// </summary>
	/// <value>The name of the action.</value>
	public override string ActionName
	{
		get { return "dungeon/special/end"; }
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
	/// Callback with the reply to send to the manager.
	/// </summary>
	protected override void __replyToGameAction()
	{
		if(mCallbackWhenDone != null) mCallbackWhenDone();
	}
	
	/// <summary>
	/// Applies the game action assuming it was successfully performed in the server.
	/// </summary>
	protected override void __applyAction()
	{
        // Calculates and stores current coins, hc, energy...
		__calculateCurrentStats();
        // Every creature sent at the end of the run is added to the count, whether the run was won
        // or lost.
        mNumCreatures += mCreatures.Count;

		// Register the win in the missions
		SpecialDungeonManager.TRegion region = SpecialDungeonManager.Instance.getRegionWithDifficultyLevel(mDifficultyLevelSku);
		// Only a win counts for missions. An unknown difficulty level has no region, so no mission
		// progress is recorded for it.
		if (region != null && mSuccess)
		{
			MissionsManager.Instance.winPVE(IMission.eDungeonType.E_SPECIAL, region.Sku);
		}

        // Unlock next dungeon
        if (mSuccess)
        {
			// Only a win unlocks the next level; a failed run leaves progress as it is.
			SpecialDungeonManager.Instance.unlock(mDifficultyLevelSku);
        }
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
        // Check all rewards obtained
        bool rewardsOk = __checkRewards(_response);        
            
        // All checks done
        return rewardsOk;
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
		JSONClass data = new JSONClass();
		data["dungeonLevel"] = mDifficultyLevelSku;

        // Win info
        data["success"] = new JSONData(mSuccess);

        // POST information: inital data
        if (mRewards != null)
        {
            // Each reward is sent as its own stored JSON node, so the server receives exactly the
            // rewards that were processed on the client.
            JSONArray rewardsJson = new JSONArray();
            foreach(IProcessedReward reward in mRewards)
            {
                rewardsJson.Add(reward.Node);
            }
            data["rewards"] = rewardsJson;
        }

        // Monster info
        JSONArray monstersJsonArray = new JSONArray();
        // The creatures key is always sent, even if the array is empty.
        if (mCreatures != null)
        {
            foreach(string item in mCreatures)
            {
                monstersJsonArray.Add(item);
            }
        }
        data["creatures"] = monstersJsonArray;

        // Dev: report used seed
        JSONArray debugJsonArray = new JSONArray();
        // The rolls recorded by RandomMD5 go with the request, so the server can compare them with
        // the random draws made during the run.
        foreach( int seed in RandomMD5.Instance.DebugRolls )
        {
            debugJsonArray.Add(new JSONData(seed));
        }
        data["debug"] = debugJsonArray;
		
		// Done!
		return data;
	}
}
