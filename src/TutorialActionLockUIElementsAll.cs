using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "lock" for every Button and UIInteractableElement of the normal and tutorial layers, and the
/// touches of the 3D canvases. "unlockAll" gives the UI back and "unlockCanvas3D" the 3D touches.
/// </summary>
internal class TutorialActionLockUIElementsAll : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "lockAll";

	//------------------------------------------------------------------
	public TutorialActionLockUIElementsAll()
	{}

	//------------------------------------------------------------------
	public override void Execute()
	{
		SetLayersBlockRaycasts(false);
		UIUtils.setTouchesEnabledForCanvas3D(false);
	}

	//------------------------------------------------------------------
	internal static void SetLayersBlockRaycasts(bool _block)
	{
		UIManager.eUILayer[] layers = { UIManager.eUILayer.E_NORMAL_UI, UIManager.eUILayer.E_TUTORIAL_UI };
		for(int l = 0; l < layers.Length; l++)
		{
			GameObject canvas = UIManager.Instance.getCanvasFromLayer(layers[l]);
			if(canvas != null)
			{
				SetBlockRaycasts(canvas, _block);
			}
		}
	}

	//------------------------------------------------------------------
	/// <summary>
	/// Like "lock"/"unlock" on every Button and UIInteractableElement under _root, _root included;
	/// a missing CanvasGroup is added and stays.
	/// </summary>
	internal static void SetBlockRaycasts(GameObject _root, bool _block)
	{
		Button[] buttons = _root.GetComponentsInChildren<Button>(true);
		for(int i = 0; i < buttons.Length; i++)
		{
			__group(buttons[i].gameObject).blocksRaycasts = _block;
		}

		UIInteractableElement[] elements = _root.GetComponentsInChildren<UIInteractableElement>(true);
		for(int i = 0; i < elements.Length; i++)
		{
			__group(elements[i].gameObject).blocksRaycasts = _block;
		}
	}

	//------------------------------------------------------------------
	private static CanvasGroup __group(GameObject _go)
	{
		CanvasGroup group = _go.GetComponent<CanvasGroup>();
		return (group != null) ? group : _go.AddComponent<CanvasGroup>();
	}
}
