/*
 * Tutorial action "lockScrollRects": disables the ScrollRect components with a given name on the
 * normal and tutorial UI canvases, so those lists stop scrolling; the shared static helper takes
 * an enabled flag and can also turn them back on.
 */
using UnityEngine;
using UnityEngine.UI;

internal class TutorialActionLockScrollRects : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "lockScrollRects";

	//------------------------------------------------------------------
	private string _uiElement;

	//------------------------------------------------------------------
	public TutorialActionLockScrollRects(string element)
	{
		_uiElement = element;
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		SetScrollRectsEnabled(_uiElement, false);
	}

	//------------------------------------------------------------------
	internal static void SetScrollRectsEnabled(string _uiElement, bool _enabled)
	{
		UIManager.eUILayer[] layers = { UIManager.eUILayer.E_NORMAL_UI, UIManager.eUILayer.E_TUTORIAL_UI };
		for(int l = 0; l < layers.Length; l++)
		{
			GameObject canvas = UIManager.Instance.getCanvasFromLayer(layers[l]);
			if(canvas == null)
			{
				continue;
			}

			// Inactive children are searched too, so a list that is hidden now still has its
			// ScrollRect disabled when it is shown.
			ScrollRect[] scrolls = canvas.GetComponentsInChildren<ScrollRect>(true);
			for(int i = 0; i < scrolls.Length; i++)
			{
				// Every ScrollRect with that name, instantiated ones included.
				if (scrolls[i].name == _uiElement || scrolls[i].name == _uiElement + "(Clone)")
				{
					// Only the component is switched; the objects themselves stay active and
					// visible.
					scrolls[i].enabled = _enabled;
				}
			}
		}
	}
}
