/*
 * Fills a creature stats widget. setUp walks every descendant once and picks its action by child
 * name: it loads the class, element and magic-house icons and sets the level text. It then hides
 * each layout group whose mode does not match.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreatureStats : MonoBehaviour 
{
	#region INTERNAL __________________________________________________________
	/// <summary>
	/// Selects which of the CEL, EL, CE, CL and MH groups is left visible; E_NONE matches none, so
	/// all five are hidden.
	/// </summary>
	public enum eMode
	{
		E_CLASS_ELEMENT_LEVEL,
		E_CLASS_ELEMENT,
		E_CLASS_LEVEL,
		E_ELEMENT_LEVEL,
		E_MAGIC_HOUSE,
		E_NONE
	}
	#endregion
	
	#region METHODS ___________________________________________________________
	public void setUp(string _class, string _element, string _magicHouseSku, int _level, eMode _mode)
	{
		Transform[] childs = this.gameObject.GetComponentsInChildren<Transform>();
		foreach( Transform child in childs )
		{
			if ( child.name == "Class" )
			{
				// Only E_CLASS_LEVEL uses the list-item class art; every other mode uses the
				// button icon.
				if ( _mode == eMode.E_CLASS_LEVEL )
				{
					UIUtils.loadRawImageKeepingHeightAR( child.gameObject, "UI/Assets/Lists/Creature Item/Info/creature-item-class-" + _class );
				}
				else
				{
					UIUtils.loadRawImageKeepingHeightAR( child.gameObject, "UI/Assets/Buttons/icon-" + _class );
				}
			}
			else if ( child.name == "Element" )
			{
				UIUtils.loadRawImageKeepingHeightAR( child.gameObject, "UI/Assets/Icons/icon-" + _element );
			}
			else if ( child.name == "LevelText" )
			{

				child.GetComponent<Text>().text = _level.ToString();
			}
			else if ( child.name == "MagicHouse" )
			{
				MagicHouseManager.TMagicHouse mh = MagicHouseManager.Instance.getMagicHouse( _magicHouseSku );
				// An unknown magic house sku leaves the icon as it was.
				if ( mh != null )
				{
					UIUtils.loadRawImageKeepingHeightAR( child.gameObject, "UI/Assets/Buttons/Icons/" + mh.Icon );
				}
			}
			else if ( child.name == "CEL" )
			{
				// Groups are only ever hidden here, never reshown, so the matching group relies on
				// the alpha it already has.
				if ( _mode != eMode.E_CLASS_ELEMENT_LEVEL )
				{
					child.gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;
				}
			}
			else if ( child.name == "EL" )
			{
				if ( _mode != eMode.E_ELEMENT_LEVEL )
				{
					child.gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;
				}
			}
			else if ( child.name == "CE" )
			{
				if ( _mode != eMode.E_CLASS_ELEMENT )
				{
					child.gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;
				}
			}
			else if ( child.name == "CL" )
			{
				if ( _mode != eMode.E_CLASS_LEVEL )
				{
					child.gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;
				}
			}
			else if ( child.name == "MH" )
			{
				if ( _mode != eMode.E_MAGIC_HOUSE )
				{
					child.gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;
				}
			}
		}
	}
	#endregion
}
