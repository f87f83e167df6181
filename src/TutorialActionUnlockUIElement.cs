using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0219 //the variable is assigned but its value is never used

/// <summary>
/// Restores pointer input to Buttons and UIInteractableElements with the given name on the normal
/// and tutorial canvases by turning raycast blocking back on. This reverses the lock action.
/// </summary>
internal class TutorialActionUnlockUIElement : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "unlock";

	//------------------------------------------------------------------
	private string _uiElement;

	//------------------------------------------------------------------
	public TutorialActionUnlockUIElement(string element)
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
			
			// Inactive children are included, so elements that are hidden now are unlocked as
			// well.
			Button[] buttons = canvas.GetComponentsInChildren<Button>(true);
			for(int i = 0; i < buttons.Length; i++)
			{
				// handle the case that the button is actually instantiated
				if (buttons[i].name == _uiElement || buttons[i].name == _uiElement + "(Clone)")
				{
					CanvasGroup group = buttons[i].GetComponent<CanvasGroup>();

					if(group == null)
					{
						// A button that was never locked may have no CanvasGroup, so one is added
						// here before raycasts are enabled.
						group = buttons[i].gameObject.AddComponent<CanvasGroup>();
					}
					// With blocksRaycasts true, the button and its children receive pointer events
					// again.
					group.blocksRaycasts = true;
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
					elements[i].GetComponent<CanvasGroup>().blocksRaycasts = true;
				}
			}
		}
	}
}
