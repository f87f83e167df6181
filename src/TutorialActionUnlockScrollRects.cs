/// <summary>
/// Reverses "lockScrollRects".
/// </summary>
internal class TutorialActionUnlockScrollRects : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "unlockScrollRects";

	//------------------------------------------------------------------
	private string _uiElement;

	//------------------------------------------------------------------
	public TutorialActionUnlockScrollRects(string element)
	{
		// Name of the object handed to SetScrollRectsEnabled, stored as given with no lookup here.
		_uiElement = element;
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// The named object is looked up inside SetScrollRectsEnabled when the step runs, not when
		// it is built.
		TutorialActionLockScrollRects.SetScrollRectsEnabled(_uiElement, true);
	}
}
