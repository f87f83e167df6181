using UnityEngine;

/// <summary>
/// Puts the highlight circles on the named object. The helpers below are shared by the other
/// highlight actions.
/// </summary>
internal class TutorialActionShowHighlight : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "showHighlight";

	//------------------------------------------------------------------
	private string _uiElement;

	//------------------------------------------------------------------
	public TutorialActionShowHighlight(string element)
	{
		_uiElement = element;
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		Highlight(GameObject.Find(_uiElement));
	}

	//------------------------------------------------------------------
	/// <summary>
	/// The screen of that type under the normal layer, or null.
	/// </summary>
	internal static T GetScreen<T>() where T : Component
	{
		GameObject canvas = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI);
		return (canvas != null) ? canvas.GetComponentInChildren<T>() : null;
	}

	//------------------------------------------------------------------
	/// <summary>
	/// Highlights _target; a null target shows nothing.
	/// </summary>
	internal static GameObject Highlight(GameObject _target)
	{
		return (_target != null) ? HighlightAt(_target.transform.position) : null;
	}

	//------------------------------------------------------------------
	/// <summary>
	/// Shows the circles at a position in the UI camera's world space and keeps them as the current
	/// highlight on the tutorial layer, so "removeHighlight" destroys them.
	/// </summary>
	internal static GameObject HighlightAt(Vector3 _position)
	{
		GameObject highlight = TutorialFactory.TutorialHighlight;
		highlight.transform.position = _position;
		TutorialManager.Instance.SetCurrentHighlight(highlight);

		// Flattened onto the tutorial canvas plane.
		Vector3 v = highlight.transform.localPosition;
		v.z = 0f;
		highlight.transform.localPosition = v;
		return highlight;
	}

	//------------------------------------------------------------------
	/// <summary>
	/// A position in the 3D scene, converted as UIManager places 2D elements over it.
	/// </summary>
	internal static GameObject HighlightInScene(Vector3 _scenePosition)
	{
		Vector3 v = CameraManager.SharedInstance.SceneCam.WorldToViewportPoint(_scenePosition);
		return HighlightAt(CameraManager.SharedInstance.SceneCamUI.ViewportToWorldPoint(v));
	}
}
