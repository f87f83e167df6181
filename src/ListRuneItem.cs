using UnityEngine;

///<summary>
///IClassName:
///Class that manages each item of the scrolllist containing sprite runes.
///</summary>
public class ListRuneItem : IScrollBoxItem
{
	// Public
	public string RuneSku
	{
		get { return mRuneSku; }
	}

	public bool Enabled
	{
		// Only toggles visibility of the highlight; before configure finds "SelectedBG", or for an
		// unknown rune, setting it does nothing.
		set {
			if( mGOSelected != null ) {
				mGOSelected.GetComponent<CanvasGroup>().alpha = value ? 1 : 0;
			}
		}
	}

	// Private
	private GameObject mGOSelected;

	private string mRuneSku = string.Empty;

    /// <summary>
    /// Configures a rune element with a determined sku.
    /// </summary>
    /// <param name="_runeSku">"sku" string.</param>
    public void configure( string _runeSku )
    {
		// The sku is kept even when no rune matches it, in which case no icon is built and no
		// highlight is bound.
		mRuneSku = _runeSku;
		RuneManager.TRune rune = RuneManager.Instance.getRune( mRuneSku );
		if( rune != null ) {
			Transform[] loader = gameObject.GetComponentsInChildren<Transform>();
			foreach( Transform t in loader ) {
				if( t.name == "RuneAnchor" ) {
					rune.buildIcon( t.gameObject, false );
				} else if( t.name == "SelectedBG" ) {
					mGOSelected = t.gameObject;
					// Every configure starts with the highlight hidden, so selection must be
					// reapplied afterwards.
					mGOSelected.GetComponent<CanvasGroup>().alpha = 0;
				}
			}
		}
    }
    /// <summary>
    /// Sets up this object attributes with passed object attributes.
    /// </summary>
    /// <param name="_go">GameObject to pick the settings from.</param>
    public override void clone( GameObject _go )
    {
    }
    /// <summary>
    /// Translates all texts.
    /// </summary>
    public override void translate()
    {
    }
}
