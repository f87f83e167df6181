/*
 * Finds an object by name and registers two highlights on it: the circles from Highlight, then the
 * arrows from TutorialFactory.
 */
using UnityEngine;

/// <summary>
/// Both highlights on one object: the circles, and the arrows pointing at it.
/// </summary>
internal class TutorialActionShowHighlightInArrows : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "showHighlightInArrows";

	//------------------------------------------------------------------
	private string _uiElement;

	//------------------------------------------------------------------
	public TutorialActionShowHighlightInArrows(string element)
	{
		_uiElement = element;
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		GameObject go = GameObject.Find(_uiElement);
		// Find gives null when no active object has that name.
		if(go != null)
		{
			TutorialActionShowHighlight.Highlight(go);
			// The arrows are registered after the circles.
			TutorialManager.Instance.SetCurrentHighlight(TutorialFactory.TutorialArrowsOn(go, 0f), false);
		}
	}
}
