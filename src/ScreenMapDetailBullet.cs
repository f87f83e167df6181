/*
 * Shows or hides the "Active" child of a map detail bullet through its CanvasGroup alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenMapDetailBullet : MonoBehaviour 
{
	public void setUp( bool _enabled )
	{
		Transform[] lTransforms = this.gameObject.GetComponentsInChildren<Transform>();
		foreach( Transform lTransform in lTransforms )
		{
			if( lTransform.name == "Active" )
			{
				lTransform.GetComponent<CanvasGroup>().alpha = _enabled ? 1.0f : 0.0f;
			}
		}
	}
}
