using UnityEngine;

internal class TutorialActionShowElementalDiagram : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "showElementalDiagram";

	//------------------------------------------------------------------
	private bool _show;

	//------------------------------------------------------------------
	public TutorialActionShowElementalDiagram(string show)
	{
		// "true" shows the diagram of which element counters which, "false" takes it away.
		_show = bool.Parse(show);
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		if(_show)
		{
			// Laid out on the tutorial layer like the dialog, and kept as a highlight so
			// "removeHighlight" also takes it away.
			UIManager.Instance.addElementToLayer(TutorialFactory.ElementDiagram, UIManager.eUILayer.E_TUTORIAL_UI, false);
			TutorialManager.Instance.SetCurrentHighlight(TutorialFactory.ElementDiagram, false);
		}
		else
		{
			GameObject diagram = TutorialFactory.ElementDiagram;
			UIManager.Instance.removeElementFromLayer(diagram);
			GameObject.Destroy(diagram);
		}
	}
}
