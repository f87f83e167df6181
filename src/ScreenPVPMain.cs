/*
 * Shows the PVP hub screen and lets the player switch between its tab panels. configure starts the
 * PVP battle setup, finds the tab panels and the tab button bar among the child objects by name,
 * and connects the bar to __tabSelected. Only the defense tab is left selectable, and it is shown
 * first. The defense panel calls back into __onTest, which moves the game to arena selection. The
 * back action moves the game to the city state and closes this screen once that change is done.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenPVPMain : IScreen
{
	ButtonGroup mButtonGroup = null;

	GameObject mGOTabMain = null;
	GameObject mGOTabDefense = null;
	GameObject mGOTabLeagues = null;
	GameObject mGOTabHistoric = null;

	public override string NavBar
	{
		get
		{
			return "ScreenNavigationBar";
		}
	}

	public override INavBar.eItem[] RightNavBarComponents
	{
		get
		{
			return new INavBar.eItem[] { INavBar.eItem.E_CURRENCY_SOFT, INavBar.eItem.E_CURRENCY_PVP_ENERGY };
		}
	}

	public override INavBar.eItem[] LeftNavBarComponents
	{
		get
		{
			return new INavBar.eItem[] { INavBar.eItem.E_BACK_BUTTON };
		}
	}

	public override bool IsFullyLoaded
	{
		get
		{
			return true;
		}
	}

	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{
		get { return ManagerBack.eBackSecondaryAction.E_NONE; }
	}

	public override Action BackCallback
	{
		get { return __close; }
	}

	/// <summary>
	/// Hides a tab through its CanvasGroup (zero alpha, no raycasts, not interactable) instead of
	/// deactivating it, so the tab's objects stay alive. The tab is expected to have a CanvasGroup.
	/// </summary>
	void __setTabEnabled(GameObject _goTab, bool _enabled)
	{
		if (_goTab != null)
		{
			CanvasGroup group = _goTab.GetComponent<CanvasGroup>();
			group.alpha = (_enabled) ? 1.0f : 0.0f;
			group.blocksRaycasts = group.interactable = _enabled;
		}
	}

	/// <summary>
	/// _force is not used. Each index is compared separately, so _tab 1 shows SetDefense and hides
	/// the other three, and a value outside 0–3 hides all four.
	/// </summary>
	void __tabSelected(int _tab, bool _force)
	{
		__setTabEnabled(mGOTabMain, _tab == 0);
		__setTabEnabled(mGOTabDefense, _tab == 1);
		__setTabEnabled(mGOTabLeagues, _tab == 2);
		__setTabEnabled(mGOTabHistoric, _tab == 3);
	}

	void __onTest()
	{
		if (mGOTabDefense != null && mGOTabDefense.GetComponent<ScreenPVPMainSetDefense>() != null)
		{
			// The state parameter is the string "True". The screen closes right away, without
			// waiting for the state change to finish.
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_ARENA_SELECT, null, true.ToString());
			close();
		}
	}

	void __close()
	{
		// Closing is deferred to __closeDone, which runs as the completion callback of the state
		// change.
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING, __closeDone);
	}

	void __closeDone()
	{
		close();
	}

	public override void configure(string _params = "")
	{
		ManagerConfigurePVPBattle.getThis().startPVPBattle();

		// Children are matched by exact name. If two children share a name, the later one in the
		// traversal replaces the earlier one.
		Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform t in transforms)
		{
			if (t.name == "ButtonGroup")
			{
				mButtonGroup = new ButtonGroup(__tabSelected, t.gameObject);
			}
			if (t.name == "Main")
			{
				mGOTabMain = t.gameObject;
			}
			if (t.name == "SetDefense")
			{
				mGOTabDefense = t.gameObject;
				// The SetDefense child needs a ScreenPVPMainSetDefense component. Its play button
				// is routed to __onTest here.
				mGOTabDefense.GetComponent<ScreenPVPMainSetDefense>().configure(__onTest);
			}
			if (t.name == "Leagues")
			{
				mGOTabLeagues = t.gameObject;
			}
			if (t.name == "Historic")
			{
				mGOTabHistoric = t.gameObject;
			}
		}

		// Buttons 0, 2 and 3 are turned off, which leaves the defense tab (index 1) as the only
		// selectable tab.
		if (mButtonGroup != null)
		{
			mButtonGroup.setEnabled(0, false);
			mButtonGroup.setEnabled(2, false);
			mButtonGroup.setEnabled(3, false);
		}

		// Selects the defense tab as the initial view through the button group that was built with
		// __tabSelected.
		mButtonGroup.forceClick(1);
	}

	public override void update()
	{
	}

	public override void translate()
	{
		// Only the defense tab holds text that needs retranslating.
		if (mGOTabDefense != null)
		{
			mGOTabDefense.GetComponent<ScreenPVPMainSetDefense>().translate();
		}
	}
}
