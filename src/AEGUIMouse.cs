/*
 * Keeps static state about input that any code can read: whether left Control is held, and which
 * GUI object the mouse last hovered, stored as both a path and a reference. OnMouseOver on an
 * object with an enabled Collider2D records that object and starts a 50-unit timer. Update clears
 * the record once that timer has finished.
 */
using UnityEngine;

public class AEGUIMouse : MonoBehaviour 
{
	public static string s_strCurrentMouseOverGUI = string.Empty;
	public static GameObject s_kCurrentMouseOverGUIObject = null;
	public static DeltaTimer s_kOverGUIElementTimer = new DeltaTimer (false);
	
	public static bool s_bPressingLeftControl = false;

	// Initialiser
	void Start ()
	{
	}
	
	// Update each frame
	void Update () 
	{ 

		if (Input.GetKeyDown (KeyCode.LeftControl))
		{
			s_bPressingLeftControl = true;
		}
		else if (Input.GetKeyUp (KeyCode.LeftControl))
		{
			s_bPressingLeftControl = false;
		}

		if (s_strCurrentMouseOverGUI.Length > 0)
		{
			if (s_kOverGUIElementTimer.IsFinished())
			{
				s_strCurrentMouseOverGUI = string.Empty;
				s_kCurrentMouseOverGUIObject = null;
			}
		}
	}

	void OnMouseOver()
	{
		Collider2D item = this.transform.GetComponent<Collider2D>();
		// Nothing new is recorded until the running timer has finished, not even a repeat hover on
		// the same object.
		if (item && s_kOverGUIElementTimer.IsFinished() && item.enabled)
		{
			s_strCurrentMouseOverGUI = AEEditorManager.GetGameObjectPath(this.transform.gameObject);
			s_kCurrentMouseOverGUIObject = this.transform.gameObject;
			s_kOverGUIElementTimer.Start(50.0f);
		}
	}
}
