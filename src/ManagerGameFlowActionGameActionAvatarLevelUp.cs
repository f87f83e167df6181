using System;
using System.Collections.Generic;
using SimpleJSON;

using System.Collections.Generic;

/// <summary>
/// Sends the avatar's new level and XP. The level-up rewards are prepared when the object is built,
/// and the reply is checked through the shared rewards helper.
/// </summary>
public class ManagerGameFlowActionGameActionAvatarLevelUp : ManagerGameFlowActionGameActionPlayableRegionHelper
{
	
	//constructor
	public ManagerGameFlowActionGameActionAvatarLevelUp() : base()
	{
		// data
		List<IProcessedReward> tempList = UIRewardsHelper.getRewardsDict(AvatarManager.Instance.Rewards,
		                                                                 IUIReward.eVictoryType.E_BOTH,
		                                                                 0,
		                                                                 1);		                                                     
		                                                                
		
		// Convert dictionary into UI rewards list
		UIRewardsHelper.getRewards(tempList, InboxTray.Letter.eSource.btl, false);
		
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
		get { return "Getting action (avatar/level up)";}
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
		get { return IManagerGameFlowAction.eActionType.E_AVATAR_LEVEL_UP; }
	}

	public override string ActionName
	{
		get { return "avatar/levelup"; }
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
	}
		
	// Sync with ManagerGameFlowActionGameActionSynchronise.__applyAction
	protected override void __applyAction()
	{
		__calculateCurrentStats ();

		// refill energy up to the maximum
		if(PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY) < AvatarManager.Instance.MaxRefillEnergy)
		{
			PlayerProfile.Instance.setCurrency(Currency.eType.E_ENERGY, AvatarManager.Instance.MaxRefillEnergy, true);
		}
	}
	
	protected override bool __check(string _response)
	{
		return(__checkRewards(_response));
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
		// Level and XP are read when the payload is built, not when the object is constructed, so
		// they reflect any changes made by the apply step.
		return new JSONClass(){
			{"level", new JSONData(AvatarManager.Instance.Level)},
			{"xp", new JSONData(AvatarManager.Instance.XP)}
		};
	}
}
