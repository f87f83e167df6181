/*
 * Fills a tooltip with a translated title, translated text and a horizontal strip of icon images.
 * configure stores two translation keys and a turn count, finds the children named "Title", "Text"
 * and "EffectsHolder", and builds a scroll box on the tooltip object. setIcons and translate use
 * those references, so configure must run before them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Title + Text + Icons tooltip class.
/// 
/// How to use it:
/// - Add a TooltipDestroyer to your object(s).
/// - Setup a listener to Tooltip Manager to set correct Time to Appear (and Time to Disappear, Optionally).
/// </summary>
public class TitleTextIconsTooltip : ITooltip 
{	
	//------------------------------------------------------------------------//
	// MEMBERS																  //
	//------------------------------------------------------------------------//
	private GameObject mGOTitle = null;
	private GameObject mGOText = null;
	private GameObject mGOBox = null;
	private GameObject mGOEffectsHolder = null;

	private string mTIDTitle = string.Empty;
	private string mTIDText = string.Empty;
	private string mTurns = string.Empty;

	//------------------------------------------------------------------------//
	// METHODS																  //
	//------------------------------------------------------------------------//
	public override void configure(params string[] _parameters)
	{
		// With any other parameter count the keys keep their previous values, empty by default,
		// and translate then leaves those texts untouched.
		if(_parameters.Length == 3)
		{
			mTIDTitle = _parameters[0];
			mTIDText = _parameters[1];
			mTurns = _parameters[2];
		}
		
		//Search for the texts objects
		Transform[] childs = base.gameObject.GetComponentsInChildren<Transform>();
		// If several children share one of these names, the last one in hierarchy order is kept.
		foreach(Transform _auxTransform in childs)
		{
			if(_auxTransform.name == "Title")
				mGOTitle = _auxTransform.gameObject;
			else if(_auxTransform.name == "Text")
				mGOText = _auxTransform.gameObject;
			else if(_auxTransform.name == "EffectsHolder")
				mGOEffectsHolder = _auxTransform.gameObject;
		}
		mGOBox = ScrollBox.create(false, true, false, gameObject, gameObject, "Scroll", ScrollBox.eScrollType.E_HORIZONTAL, false, 0);
	}

	//------------------------------------------------------------------------//
	public override void setIcons(List<string> _icons)
	{
		// An empty or null list hides the icon holder with alpha 0; a null list also returns
		// before any prefab is loaded.
		mGOEffectsHolder.GetComponent<CanvasGroup>().alpha = (_icons != null && _icons.Count > 0) ? 1 : 0;
		if(_icons == null)
			return;
		
		GameObject pref = Resources.Load<GameObject>("UI/Prefabs/Tooltips/TitleTextTooltip Items/TooltipIcon");	
		foreach(string _icon in _icons)
		{
			GameObject _newIcon = Object.Instantiate(pref);
			_newIcon.GetComponent<Image>().sprite = Resources.Load<Sprite>(_icon);

			ScrollBox _box = mGOBox.GetComponent<ScrollBox>();
			// Each icon becomes a new item in the scroll box built by configure.
			_box.add(_newIcon, true);
		}
	}
	
	//------------------------------------------------------------------------//
	public override void translate() 
	{
		if(mGOTitle != null && mTIDTitle != string.Empty)
		{
			mGOTitle.GetComponent<Text>().text = TranslationsManager.Instance.get(mTIDTitle);
		}
		if(mGOText != null && mTIDText != string.Empty)
		{
			string auxText = TranslationsManager.Instance.get(mTIDText);
			// Turn values "1", "-1" and "0" add nothing; a value such as "3" appends a green reuse
			// note built with that count.
			if(mTurns != "1" && mTurns != "-1" && mTurns != "0")
			{
				auxText += ". <color=#008000>" + TranslationsManager.Instance.get("TID_REUSABLE_IN_TURNS", mTurns) + "</color>";
			}
			mGOText.GetComponent<Text>().text = auxText;
		}
	}
}
