/*
 * Met whenever no tutorial message object exists. This includes the time before any message object
 * was created, not only after one is destroyed.
 */
using UnityEngine;

internal class TutorialConditionIsConversationDialogDestroyed : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "isConversationDialogDestroyed";

	//------------------------------------------------------------------
	public TutorialConditionIsConversationDialogDestroyed()
	{}

	//------------------------------------------------------------------
	public override bool IsMet()
	{
		return !TutorialFactory.IsMessageObjectCreated;
	}
}
