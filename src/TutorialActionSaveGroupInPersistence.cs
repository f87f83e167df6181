/*
 * When executed, asks the tutorial manager singleton to send its current group to persistence. The
 * action holds no state and takes no parameters.
 */
using UnityEngine;

internal class TutorialActionSaveGroupInPersistence : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "saveGroupInPersistence";

	//------------------------------------------------------------------
	public TutorialActionSaveGroupInPersistence()
	{}

	//------------------------------------------------------------------
	public override void Execute()
	{
		TutorialManager.Instance.SendCurrentGroupToPersistence();	
	}
}
