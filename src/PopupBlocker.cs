/*
 * On Awake, wires every descendant named Button to close the topmost popup through PopupManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupBlocker : MonoBehaviour 
{
	void closePopUp()
	{
		PopupManager.Instance.closeUpper();
	}
	
	void Awake()
	{
		Transform[] children = this.GetComponentsInChildren<Transform>();
		foreach ( Transform child in children )
		{
			if ( child.name == "Button" )
			{
				child.gameObject.GetComponent<Button>().onClick.AddListener( this.closePopUp );
			}
		}
	}
}
