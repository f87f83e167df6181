/*
 * Writes the current and upgrade level labels into child Text objects, finding those children by
 * name on first use.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelPreview : MonoBehaviour 
{
	#region ATTRIBUTES ________________________________________________________
	private GameObject mGOCurrent = null;
	private GameObject mGOUpgrade = null;
    #endregion
	#region METHODS ___________________________________________________________
	/// <summary>
	/// Searches all descendants; a missing child stays null, so later calls that need it run this
	/// search again.
	/// </summary>
	void __configure()
	{
		Transform[] children = this.gameObject.GetComponentsInChildren<Transform>();
		foreach ( Transform child in children )
		{
			if ( child.name == "LevelCurrent" )
			{
				this.mGOCurrent = child.gameObject;
			}
			else if ( child.name == "LevelUpgrade" )
			{
				this.mGOUpgrade = child.gameObject;
			}
		}
	}

	public void setCurrent(string _value)
	{
		if( this.mGOCurrent == null ) // Not yet configured.
			this.__configure();
		
		if ( this.mGOCurrent != null )
		{
			// The current label is the translated TID_LEVEL text, a space and the value; the
			// upgrade label shows the value as given.
			this.mGOCurrent.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_LEVEL", string.Empty, string.Empty, string.Empty) + " " + _value;
		}
	}

	public void setUpgrade(string _value)
	{
		if( this.mGOUpgrade == null ) // Not yet configured.
			this.__configure();
	
		if ( this.mGOUpgrade != null )
		{
			this.mGOUpgrade.GetComponent<Text>().text =  _value;
		}
	}
    #endregion


}
