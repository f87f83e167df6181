using UnityEngine;

/// <summary>
/// Title + Text tooltip class.
/// 
/// How to use it:
/// - Add a TooltipDestroyer to your object(s).
/// - Setup a listener to Tooltip Manager to set correct Time to Appear (and Time to Disappear, Optionally).
/// </summary>
public class TitleTextTooltip : ITooltip 
{	
	//------------------------------------------------------------------------//
	// MEMBERS																  //
	//------------------------------------------------------------------------//
	private GameObject mGOTitle = null;
	private GameObject mGOText = null;

	private string mTIDTitle = string.Empty;
	private string mTIDText = string.Empty;
	private string mTurns = string.Empty;

	//------------------------------------------------------------------------//
	// METHODS																  //
	//------------------------------------------------------------------------//
	public override void configure(params string[] _parameters)
	{
		// Any other parameter count keeps the previous TIDs and turns, so the tooltip shows stale
		// content.
		if(_parameters.Length == 3)
		{
			mTIDTitle = _parameters[0];
			mTIDText = _parameters[1];
			mTurns = _parameters[2];
		}
		
		//Search for the texts objects
		Transform[] childs = base.gameObject.GetComponentsInChildren<Transform>();
		// Children are matched by exact name, and the last match wins.
		foreach(Transform _auxTransform in childs)
		{
			if(_auxTransform.name == "Title")
				mGOTitle = _auxTransform.gameObject;
			else if(_auxTransform.name == "Text")
				mGOText = _auxTransform.gameObject;
		}
	}
	
	//------------------------------------------------------------------------//
	public override void translate() 
	{
		// An empty TID leaves whatever text the prefab already holds.
		if(mGOTitle != null && mTIDTitle != string.Empty)
		{
			mGOTitle.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get(mTIDTitle);
		}
		if(mGOText != null && mTIDText != string.Empty)
		{
			string auxText = TranslationsManager.Instance.get(mTIDText);
			// Turns of "1", "-1" and "0" add no note, and neither does an empty string; any other
			// value, such as "2", appends the green reuse note.
			if(mTurns != "1" && mTurns != "-1" && mTurns != "0")
			{
				auxText += ". <color=#008000>" + TranslationsManager.Instance.get("TID_REUSABLE_IN_TURNS", mTurns) + "</color>";
			}
			mGOText.GetComponent<UnityEngine.UI.Text>().text = auxText;
		}
	}
}
