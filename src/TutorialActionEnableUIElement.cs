/*
 * Re-enables every Button and UIInteractableElement with the given name on both the normal and the
 * tutorial UI canvases. Buttons become interactable again, and interactable elements receive
 * raycasts again through their CanvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0219 //the variable is assigned but its value is never used

internal class TutorialActionEnableUIElement : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "enable";

	//------------------------------------------------------------------
	private string _uiElement;

	//------------------------------------------------------------------
	public TutorialActionEnableUIElement(string element)
	{
		_uiElement = element;
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// Both layers are searched, so an element with that name on either canvas is affected.
		UIManager.eUILayer[] layers = { UIManager.eUILayer.E_NORMAL_UI, UIManager.eUILayer.E_TUTORIAL_UI };
		for(int l = 0; l < layers.Length; l++)
		{
			GameObject canvas = UIManager.Instance.getCanvasFromLayer(layers[l]);
			
			// The true argument includes inactive objects, so elements that are hidden now are
			// already enabled when they are shown later.
			Button[] buttons = canvas.GetComponentsInChildren<Button>(true);
			for(int i = 0; i < buttons.Length; i++)
			{
				// handle the case that the button is actually instantiated
				if (buttons[i].name == _uiElement || buttons[i].name == _uiElement + "(Clone)")
				{
					// A name such as "Play" matches both "Play" and "Play(Clone)".
					buttons[i].interactable = true;
				}
			}

			UIInteractableElement[] elements = canvas.GetComponentsInChildren<UIInteractableElement>(true);
			for(int i = 0; i < elements.Length; i++)
			{
				// handle the case that the button is actually instantiated
				if (elements[i].name == _uiElement || elements[i].name == _uiElement + "(Clone)")
				{
					// A CanvasGroup must already be present on each matching element.
					elements[i].GetComponent<CanvasGroup>().blocksRaycasts = true;
				}
			}
		}
	}
}
