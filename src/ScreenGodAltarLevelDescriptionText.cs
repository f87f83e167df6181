using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One upgrade description line showing a done, current or next tab with an optional bonus value
/// and translated text.
/// </summary>
public class ScreenGodAltarLevelDescriptionText : MonoBehaviour 
{
	// needed gameobjects
	private GameObject mGODoneTab = null;
	private GameObject mGONextTab = null;
	private GameObject mGOUpgradeTab = null;
	private GameObject mGOText = null;
		
	// cached values 
	private string mTID = null;

	public enum eStatus
	{
		E_DONE,					// status for done levels
		E_CURRENT,				// status for current levels
		E_NEXT					// status for future levels
	}

	/// <summary>
	/// Finds the Done, Next and Upgrade children; if any is missing nothing is shown or set, but
	/// translate() still runs.
	/// </summary>
	public void configure( eStatus _status, string _tid, string _suffix, float _amount, bool _useAmount = true, bool _multiply = true )
	{
		UIUtils.uiTrigger( string.Empty, gameObject );
		mTID = _tid;

		// get all children object
		Transform[] gos = gameObject.GetComponentsInChildren<Transform>();

		// get all needed display objects
		foreach( Transform trans in gos )
		{
			if( trans.name == "Done" )
			{
				mGODoneTab = trans.gameObject;
			}
			else if( trans.name == "Next" )
			{
				mGONextTab = trans.gameObject;
			}
			else if( trans.name == "Upgrade" )
			{
				mGOUpgradeTab = trans.gameObject;
			}
		}

		// check if we found them
		if( mGODoneTab != null && mGONextTab != null && mGOUpgradeTab != null )
		{
			GameObject go = null;

			// hide all
			mGODoneTab.GetComponent<CanvasGroup>().alpha = 0.0f;
			mGONextTab.GetComponent<CanvasGroup>().alpha = 0.0f;
			mGOUpgradeTab.GetComponent<CanvasGroup>().alpha = 0.0f;

			// now show what is needed according to status
			switch( _status )
			{
			case eStatus.E_DONE:
				go = mGODoneTab;
				break;
			case eStatus.E_NEXT:
				go = mGONextTab;
				break;
			case eStatus.E_CURRENT:
				go = mGOUpgradeTab;
				break;
			}

			// The switch covers every eStatus value, so go is always set here.
			go.GetComponent<CanvasGroup>().alpha = 1.0f;

			// Fractions under 1 in size are treated as ratios and turned into percentages: 0.15
			// becomes 15, while 2.5 is left as is.
			if( _multiply && Mathf.Abs( _amount ) < 1.0f )
			{
				_amount *= 100.0f;
			}

			// Only positive values get a plus sign; negatives keep their own minus and zero has
			// none.
			string amountSign = (_amount > 0.0f)?("+"):(string.Empty);

			// get all children gameObject of chozen status object
			gos = go.GetComponentsInChildren<Transform>();
			
			// get all needed display objects
			foreach( Transform trans in gos )
			{
				// Only the Text child of the shown status tab is kept, so translate() writes into
				// the visible one.
				if( trans.name == "Text" )
				{
					mGOText = trans.gameObject;
				}
				else if( _useAmount && trans.name == "Value" )
				{
					// set text amount
					if( _multiply )
					{
						// Rounded to a whole number here, so 0.155 shows as "+16" plus the suffix.
						trans.GetComponent<Text>().text = amountSign + Mathf.RoundToInt( _amount ) + _suffix;
					}
					else
					{
						trans.GetComponent<Text>().text = amountSign + _amount + _suffix;
					}
				}
			}
		}

		translate();
	}
	
	public void translate()
	{
		// Does nothing until configure() has found a Text child and a non-empty text id was given.
		if( mGOText != null && mTID != null && mTID != string.Empty )
		{
			mGOText.GetComponent<Text>().text = TranslationsManager.Instance.get( mTID, string.Empty, string.Empty, string.Empty );
		}
	}
}
