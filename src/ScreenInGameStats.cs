/*
 * Shows a frame-rate and time-scale readout. configure finds the child objects named "FPS" and
 * "Time". Every update then writes into their Text components, taking figures from an FPS
 * component on the game loop.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenInGameStats : IScreen
{
	public override string 				NavBar 						{ get { return string.Empty; } }
	public override INavBar.eItem[] 	RightNavBarComponents 		{ get { return null; } }
	public override INavBar.eItem[] 	LeftNavBarComponents 		{ get { return null; } }
	public override System.Action 		BackCallback 				{ get { return null; } }
	public override bool 				IsFullyLoaded 				{ get { return true; } }
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction { get { return ManagerBack.eBackSecondaryAction.E_NONE; } }

	private GameObject 				mGOFPS						= null;
	private GameObject 				mGOTime						= null;
	private FPS 					mFPS						= null;
	
	public override void configure (string _params = "")
	{
		// Inactive children are left out of the search. If two children share a name, the last one
		// found is kept.
		Transform[] lTransforms = gameObject.transform.GetComponentsInChildren<Transform>(); 
		foreach(Transform lTransform in lTransforms)
		{
			if(lTransform.name == "FPS")
			{
				mGOFPS = lTransform.gameObject;
			}
			else if(lTransform.name == "Time")
			{
				mGOTime = lTransform.gameObject;
			}
		}
	}

	public override void update ()
	{
		// Nothing is written unless configure found both labels.
		if(mGOFPS != null && mGOTime != null)
		{
			// The FPS component is looked up again on each update until it is found, and then it
			// is cached.
			if(mFPS == null)
			{
				mFPS = GameLoop.getThis().GetComponent<FPS>();
			}
			if(mFPS != null)
			{
				
				// For example, Frames 60 and MS 16.666 produce "FPSs: 60 (16.67ms)", because F2
				// rounds to two decimals.
				mGOFPS.GetComponent<Text>().text = "FPSs: " + mFPS.Frames + " ("+mFPS.MS.ToString("F2")+"ms)";
				mGOTime.GetComponent<Text>().text = "Time scale: "+Time.timeScale;
			}
		}
	}
	
	public override void translate ()
	{
	}
}
