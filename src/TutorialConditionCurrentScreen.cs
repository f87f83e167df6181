/*
 * Checks whether a named screen is, or is not, reported by ScreenManager as being on top. The
 * second parameter chooses which, and it defaults to "true".
 */
using UnityEngine;

internal class TutorialConditionCurrentScreen : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "currentScreen";

	//------------------------------------------------------------------
	private string _screenName;
	private bool _isCurrent;

	//------------------------------------------------------------------
	public TutorialConditionCurrentScreen(string screenName, string _current = "true")
	{
		_screenName = screenName;
		_isCurrent = bool.Parse(_current);
	}

	//------------------------------------------------------------------
	public override bool IsMet()
	{
		// The negated XOR is an equality test: with _isCurrent false, the condition is met only
		// while the screen is not on top.
		return !(ScreenManager.Instance.isOnTop(_screenName) ^ _isCurrent);
	}
}
