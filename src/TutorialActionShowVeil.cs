using UnityEngine;

internal class TutorialActionShowVeil : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "showVeil";

	//------------------------------------------------------------------
	private string _uiElement;

	//------------------------------------------------------------------
	public TutorialActionShowVeil(string element)
	{
		_uiElement = element;
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// Darkens the UI except the named object; nothing happens when it is not found.
		TutorialManager.Instance.VeilObject(GameObject.Find(_uiElement));
	}
}
