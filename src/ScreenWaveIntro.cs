using UnityEngine;
using UnityEngine.UI;
using System;

public class ScreenWaveIntro : IScreen
{
	//------------------------------------------------------
	// Attributes
	//------------------------------------------------------
	private Crono mCrono = null;
	private GameObject mGOLevelTitle = null;
	private string mLevelName;
	private int mCurrentWave;
	private int mTotalWaves;
	//------------------------------------------------------
	// Methods
	//------------------------------------------------------
	//
	// Popup events
	//
	/// <summary>
	/// Return the NavBarText.
	/// </summary>
	/// <returns>The navigation bar.</returns>
	public override string NavBar  
	{ 
		get 
		{ 
			return string.Empty; 
		}
	}

	/// <summary>
	/// Returns the right navigation bar items.
	/// </summary>
	/// <returns>The right navigation bar components.</returns>
	public override INavBar.eItem[] RightNavBarComponents 
	{ 
		get
		{
			return null;
		}
	}

	/// <summary>
	/// Returns the left navigation bar items.
	/// </summary>
	/// <returns>The left navigation bar components.</returns>
	public override INavBar.eItem[] LeftNavBarComponents 
	{ 
		get
		{
			return null;
		}
	}

	/// <summary>
	/// Returns the action to back button.
	/// </summary>
	/// <returns>The back callback.</returns>
	public override System.Action BackCallback
	{
		get
		{ 
			return null; 
		}
	}
	
	/// <summary>
	/// Returns true if the popup is fully loaded.
	/// </summary>
	/// <returns><c>true</c> if this instance is fully loaded; otherwise, <c>false</c>.</returns>
	public override bool IsFullyLoaded 
	{ 
		get
		{ 
			return true; 
		}
	}

	/// <summary>
	/// Returns the back button action.
	/// </summary>
	/// <returns>The back secondary action.</returns>
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction 
	{ 
		get
		{ 
			return ManagerBack.eBackSecondaryAction.E_NONE; 
		}
	}

	/// <summary>
	/// Configure the current screen.
	/// </summary>
	/// <param name="_params">Parameters.</param>
	public override void configure (string _params = "")
	{
	
	}

	/// <summary>
	/// Must be called after the screen object exists: it starts the timer, finds the "Level" child
	/// and fills its text right away. If several children are named "Level", the last one found
	/// wins.
	/// </summary>
	public void setParams(float _seconds, string _levelName, int _currentWave, int _totalWaves)
	{
		mCurrentWave = _currentWave;
		mTotalWaves = _totalWaves;
		mCrono = new Crono (_seconds);
		mLevelName = _levelName;
		Transform[] lTransforms = base.gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform t in lTransforms)
		{
			if(t.name == "Level")
			{
				mGOLevelTitle = t.gameObject;
			}

		}
		translate ();

	}

	/// <summary>
	/// Closes the screen when the timer finishes.
	/// </summary>
	public override void update()
	{
		// No timer exists until setParams runs, so before that the screen never closes on its own.
		if(mCrono != null && mCrono.Finished)
		{
			close();
		}
	}

	public override void translate()
	{
		// Skips the text when setParams found no "Level" child or no level name was given, so the
		// title keeps its prefab text. The result reads as name, then wave over total, e.g.
		// "Forest - 2 / 5".
		if(mGOLevelTitle != null && mLevelName != null && mLevelName != string.Empty)
		{
			mGOLevelTitle.GetComponent<Text>().text = TranslationsManager.Instance.get(mLevelName) + " - " + mCurrentWave + " / " + mTotalWaves;
		}
	}
}
