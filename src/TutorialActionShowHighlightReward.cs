using UnityEngine;

internal class TutorialActionShowHighlightReward : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "showHighlightReward";

	//------------------------------------------------------------------
	private IUIReward.eRewardType _type;

	//------------------------------------------------------------------
	public TutorialActionShowHighlightReward(string type)
	{
		// Reward names as in reward strings: "sc", "scVictory"...
		_type = IUIReward.rewardTypeStrToEnum(type);
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// Highlights the first reward of the type in the level loot of the map detail screen.
		ScreenMapDetail s = TutorialActionShowHighlight.GetScreen<ScreenMapDetail>();
		if(s != null)
		{
			TutorialActionShowHighlight.Highlight(s.getFirstRewardOfType(_type));
		}
	}
}
