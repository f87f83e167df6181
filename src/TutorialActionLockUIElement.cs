/*
 * Makes Buttons and UIInteractableElements with the given name on the normal and tutorial canvases
 * ignore pointer input by turning off raycast blocking on their CanvasGroup. A button's
 * interactable flag is left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0219 //the variable is assigned but its value is never used

internal class TutorialActionLockUIElement : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "lock";

	//------------------------------------------------------------------
	private string _uiElement;

	//------------------------------------------------------------------
	public TutorialActionLockUIElement(string element)
	{
		_uiElement = element;
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		UIManager.eUILayer[] layers = { UIManager.eUILayer.E_NORMAL_UI, UIManager.eUILayer.E_TUTORIAL_UI };
		for(int l = 0; l < layers.Length; l++)
		{
			GameObject canvas = UIManager.Instance.getCanvasFromLayer(layers[l]);
			
			// Inactive children are included, so elements that are hidden now stay locked when
			// they are shown.
			Button[] buttons = canvas.GetComponentsInChildren<Button>(true);
			for(int i = 0; i < buttons.Length; i++)
			{
				// handle the case that the button is actually instantiated
				if (buttons[i].name == _uiElement || buttons[i].name == _uiElement + "(Clone)")
				{
					CanvasGroup group = buttons[i].GetComponent<CanvasGroup>();

					if(group == null)
					{
						// A button may not have a CanvasGroup, so one is added here, and it stays
						// on the button after this call.
						group = buttons[i].gameObject.AddComponent<CanvasGroup>();
					}
					// With blocksRaycasts false, the button and its children receive no pointer
					// events.
					group.blocksRaycasts = false;
				}
			}
			
			UIInteractableElement[] elements = canvas.GetComponentsInChildren<UIInteractableElement>(true);
			for(int i = 0; i < elements.Length; i++)
			{
				// handle the case that the button is actually instantiated
				if (elements[i].name == _uiElement || elements[i].name == _uiElement + "(Clone)")
				{
					// No CanvasGroup is added to interactable elements, so one must already be
					// present.
					elements[i].GetComponent<CanvasGroup>().blocksRaycasts = false;
				}
			}
		}
	}
}
