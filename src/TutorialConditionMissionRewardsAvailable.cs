using UnityEngine;

internal class TutorialConditionMissionRewardsAvailable : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "missionRewardsAvailable";

	//------------------------------------------------------------------
	private int _number;

	//------------------------------------------------------------------
	public TutorialConditionMissionRewardsAvailable(string param = "1")
	{
		_number = int.Parse(param);
	}

	//------------------------------------------------------------------
	public override bool IsMet()
	{
		// Relational operators bind tighter than equality, so this compares the result with
		// (_number > 0). A value of "1" waits for achievements to collect or in progress, and "0"
		// waits for none.
		return (MissionsManager.Instance.haveToCollectOrInProgress(IMission.eMissionType.E_ACHIEVEMENT, true)) == _number > 0;
	}
}
