using UnityEngine;

internal class TutorialActionShowArrowHighlight : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "showArrowHighlight";

	//------------------------------------------------------------------
	private string _uiElement;
	private float _yOffset;

	//------------------------------------------------------------------
	public TutorialActionShowArrowHighlight(string element)
	{
		// "name" or "name,yOffset"; the arrows are raised by yOffset above the object.
		string[] parts = element.Split(',');
		_uiElement = parts[0];
		_yOffset = (parts.Length > 1) ? float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) : 0f;
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		GameObject go = GameObject.Find(_uiElement);
		if(go != null)
		{
			// TutorialArrowsOn already puts them on the tutorial layer; they are only kept as a
			// highlight so "removeHighlight" destroys them.
			TutorialManager.Instance.SetCurrentHighlight(TutorialFactory.TutorialArrowsOn(go, _yOffset), false);
		}
	}
}
