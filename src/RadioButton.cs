using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// A radio button element.
/// </summary>
public class RadioButton : MonoBehaviour
{
	public delegate void onSelectedDelegate(RadioButton mRelatedRadioButton);

	// Module members.
    private GameObject mGOUnselectedTab;
    private GameObject mGOSelectedTab;
	private onSelectedDelegate mSelectedDelegate;
    private List<RadioButton> mLinkedRadioButtons = new List<RadioButton>();

	/// <summary>
	/// Enables or disables the game object.
	/// </summary>
	/// <param name="_go">Game object to test.</param>
	/// <param name="_enabled">Specifies whether or not the tab is enabled.</param>
	private void __enabled( GameObject _go, bool _enabled )
	{
		CanvasGroup rCG = _go.GetComponent<CanvasGroup>();
		// Alpha, interactable and raycast blocking move together, so a hidden tab cannot take
		// clicks.
		rCG.alpha = _enabled ? 1f : 0f;
		rCG.interactable = _enabled;
		rCG.blocksRaycasts = _enabled;
	}

	/// <summary>
	/// Makes this radio button selected.
	/// </summary>
	private void __selected()
	{
		this.__enabled( mGOUnselectedTab, false );
		this.__enabled( mGOSelectedTab, true );

		for (int i = 0; i < mLinkedRadioButtons.Count; i++)
		{
			// Every linked button is unselected, so only this one shows its selected tab.
			mLinkedRadioButtons[i].unSelect();
		}
			
		// The callback fires after the tab states change, so it sees this button already selected.
		if (mSelectedDelegate != null)
		{
			mSelectedDelegate( this );
		}
	}

	/// <summary>
	/// Sets the title of the radio button.
	/// </summary>
	/// <param name="_title">Title of the radio button.</param>
	public void setTitle( string _title )
	{
        // Both tabs carry the same title, so the text does not change when selection switches.
        this.transform.Find("UnselectedTab/Title").GetComponent<Translator>().SetTID(_title);
        this.transform.Find("SelectedTab/Title").GetComponent<Translator>().SetTID(_title);
   }

	/// <summary>
	/// Sets the icon texture of both tabs.
	/// </summary>
	/// <param name="_icon">Resource path of the icon.</param>
	public void setIcon( string _icon )
	{
		Texture rTexture = Resources.Load(_icon) as Texture;
		// A path that fails to load leaves both existing icons unchanged.
		if (rTexture != null) 
		{
			this.transform.Find ("UnselectedTab/Icon").GetComponent<RawImage> ().texture = rTexture;
			this.transform.Find ("SelectedTab/Icon").GetComponent<RawImage> ().texture = rTexture;
		} 
	}

    /// <summary>
    /// Links this radio button with another one in the scene.
    /// </summary>
    /// <param name="_radioButton">Radio button to link with.</param>
    /// <param name="_parentRadioButton">Specifies whether or not to have the radio button be the parent radio button.</param>
    public void linkWith( RadioButton _radioButton, bool _parentRadioButton = true )
    {
        if (!mLinkedRadioButtons.Contains(_radioButton))
        {
            mLinkedRadioButtons.Add(_radioButton);

            if( _parentRadioButton)
            {
                // Passing false stops the reverse link from linking back again; the Contains check
                // also blocks duplicates.
                _radioButton.linkWith(this, false);
            }
        }
    }

    /// <summary>
    /// Sets the selected callback delegate function.
    /// </summary>
    /// <param name="_selectedDelegate">Selected delegate function.</param>
    public void setSelectedDelegate( onSelectedDelegate _selectedDelegate )
	{
		mSelectedDelegate = _selectedDelegate;
	}

	/// <summary>
	/// Makes this radio button unselected.
	/// </summary>
	public void unSelect()
	{
		this.__enabled( mGOUnselectedTab, true );
		this.__enabled( mGOSelectedTab, false );
	}

	/// <summary>
	/// Configure this instance.
	/// </summary>
	public void configure( string _params = "" )
	{
		// Find the tabs and hook up the check box button.
		Transform[] rTransforms = this.gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform rT in rTransforms)
		{
			if (rT.name == "UnselectedTab") 
			{
				mGOUnselectedTab = rT.gameObject;
			} 
			else if( rT.name == "SelectedTab" ) 
			{
				mGOSelectedTab = rT.gameObject;
            } 
			else if (rT.name == "CheckBox")
			{
                // Each configure call adds another listener, so calling it more than once fires
                // the selection that many times per click.
                rT.gameObject.GetComponent<Button>().onClick.AddListener( __selected );
            }
		}

		// Unselect the tab now.
		this.unSelect();
	}

	// Use this for initialization
	public void Awake () 
	{
		// Runs on Awake, so every button starts unselected before any link or delegate is set.
		configure();
	}
	
	// Update is called once per frame
	public void Update () 
	{
	
	}
}
