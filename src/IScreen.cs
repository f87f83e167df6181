using UnityEngine;
using System;

/// <summary>
/// Base screen for the UI, it includes common things for all the screens.
/// Additional member:
/// - bool MustPlayDroneMusic
/// Back members:
/// - BackSecondaryAction
/// Additional methods:
/// - loadMusic
/// - loadNavBar
/// </summary>
public abstract class IScreen : UIBase
{
	//------------------------------------------------------------------------//
	// MEMBERS 																  //
	//------------------------------------------------------------------------//
	[SerializeField]
	private bool mNeedsToLoadBackground = false; 	//Will the common background black&gray be shown for this scene?
	[SerializeField]
	private string mBackgroundImage = string.Empty;

	protected GameObject mGONavBar = null;
	public GameAudioComposer AudioObject;
	public bool mMustPlayDroneMusic;

	//------------------------------------------------------------------------//
	// GETTERS AND SETTERS													  //
	//------------------------------------------------------------------------//
	public bool NeedsToLoadBackground
	{
		get { return this.mNeedsToLoadBackground; }
	}

	public string BackgroundImage
	{
		get { return this.mBackgroundImage; }
	}
	
	public GameObject GONavBar
	{
		get { return this.mGONavBar; }
	}

	public abstract string NavBar 
	{
		get;
	}
	
	public abstract INavBar.eItem[] RightNavBarComponents 
	{
		get;
	}
	
	public abstract INavBar.eItem[] LeftNavBarComponents 
	{
		get;
	}
	
	public abstract override Action BackCallback
	{
		get;
	}

	public abstract override bool IsFullyLoaded { get; }

	public abstract override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{
		get;
	}

	//------------------------------------------------------------------------//
	// METHODS																  //
	//------------------------------------------------------------------------//
	public abstract override void configure(string _params = "");

	public override void updateBase()
	{
		this.update();
	}

	public abstract override void translate();

	public abstract void update();

	public virtual void loadMusic ()
	{
		// The composer found in the scene is compared with the serialized one to decide whether to
		// reuse it or replace it.
		GameAudioComposer audiobject = (GameAudioComposer)FindObjectOfType (typeof(GameAudioComposer));
		// With no serialized composer, whatever is found in the scene is adopted, even if nothing
		// is found, and its drones are left untouched.
		if (AudioObject == null) {
			AudioObject = audiobject;
		} else if (audiobject == null) {
			// A copy is instantiated so the serialized reference is never played directly, and
			// DontDestroyOnLoad keeps it alive across scene loads.
			AudioObject = GameObject.Instantiate<GameAudioComposer> (AudioObject).GetComponent<GameAudioComposer> ();
			DontDestroyOnLoad (AudioObject);
			if(AudioObject != null) { AudioObject.fadeAudioDronesTo (mMustPlayDroneMusic, 0.01f); }
		} else {
			// A matching ID keeps the running music without restarting it; a different ID fades
			// the old composer out over 0.5 and starts the new one.
			if(audiobject.GetComponent<GameAudioComposer>().ID != AudioObject.GetComponent<GameAudioComposer>().ID) {
				audiobject.stopAndDestroy (0.5f);
				AudioObject = GameObject.Instantiate<GameAudioComposer> (AudioObject).GetComponent<GameAudioComposer> ();
				DontDestroyOnLoad (AudioObject);
				if(AudioObject != null) { AudioObject.fadeAudioDronesTo (mMustPlayDroneMusic, 0.01f); }
			} else {
				AudioObject = audiobject;
				if(AudioObject != null) { AudioObject.fadeAudioDronesTo (mMustPlayDroneMusic, 0.01f); }
			}
		}
	}

	public void loadNavBar() 
	{
		// An empty or null NavBar name means this screen has no navigation bar, and mGONavBar
		// stays null.
		if(NavBar != null && NavBar != string.Empty)
		{
			//Instanciating NavBar and associate it to this Screen
			mGONavBar = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Navigation/NavigationBars/" + NavBar));
			// Passing false keeps the prefab's local layout instead of its world position.
			mGONavBar.transform.SetParent(this.transform, false);
			mGONavBar.GetComponent<INavBar>().setRightNavigationItems(RightNavBarComponents, true);	//Set right items
			mGONavBar.GetComponent<INavBar>().setLeftNavigationItems(LeftNavBarComponents);			//Set left items
		}
	}

	protected void __setTitleTID(string _tid)
	{
		// The bar may be missing or lack an INavBar, so these calls do nothing until loadNavBar
		// has created one.
		if(mGONavBar != null && mGONavBar.GetComponent<INavBar>() != null)
		{
			mGONavBar.GetComponent<INavBar>().setTitleTID(_tid);
		}
	}

	protected void __setBackButtonMode(IBackButton.eType _type)
	{
		if(mGONavBar != null && mGONavBar.GetComponent<INavBar>() != null)
		{
			mGONavBar.GetComponent<INavBar>().setBackButtonMode(_type);
		}
	}

	/// <summary>
	/// Get the position of a specific element of the navbar on the screen.
	/// </summary>
	/// <returns>The anchor point of a given item, Vector3.zero if NavBar is null.</returns>
	/// <param name="_item">Item to get the position.</param>
	public Vector3 getAnchorPoint(INavBar.eItem _item)
	{
		if(mGONavBar != null && mGONavBar.GetComponent<INavBar>() != null)
		{
			return mGONavBar.GetComponent<INavBar>().getAnchorPoint(_item);
		}
		return Vector3.zero;
	}
}
