using UnityEngine;

/// <summary>
/// Reverses "lockAll" for the UI elements only; the 3D touches come back with "unlockCanvas3D".
/// </summary>
internal class TutorialActionUnlockUIElementsAll : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "unlockAll";

	//------------------------------------------------------------------
	public TutorialActionUnlockUIElementsAll()
	{}

	//------------------------------------------------------------------
	public override void Execute()
	{
		TutorialActionLockUIElementsAll.SetLayersBlockRaycasts(true);
	}
}
