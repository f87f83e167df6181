using UnityEngine;

internal class TutorialActionUnlockCanvas3D : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "unlockCanvas3D";

	//------------------------------------------------------------------
	public TutorialActionUnlockCanvas3D()
	{}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// Gives back the taps on 3D canvases, such as the city buildings, that "lockAll" took.
		UIUtils.setTouchesEnabledForCanvas3D(true);
	}
}
