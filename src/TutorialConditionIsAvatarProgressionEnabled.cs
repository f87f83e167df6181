/*
 * Passes AvatarManager's SkillLevelUnlocked flag straight through, so the condition is met as soon
 * as that flag is true. It takes no parameters.
 */
using UnityEngine;

internal class TutorialConditionIsAvatarProgressionEnabled : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "isAvatarProgressionEnabled";

	//------------------------------------------------------------------
	public TutorialConditionIsAvatarProgressionEnabled()
	{}

	//------------------------------------------------------------------
	public override bool IsMet()
	{
		return AvatarManager.Instance.SkillLevelUnlocked;
	}
}
