/*
 * Screen with no nav bar and no back callback that reports itself fully loaded at once; its
 * configure, update and translate do nothing.
 */
using UnityEngine;

public class ScreenScenarioUnloader : IScreen
{
	
	public override string NavBar
	{
		get
		{
			return string.Empty;
		}
	}

	public override INavBar.eItem[] RightNavBarComponents
	{
		get
		{
			return (null);
		}
	}

	public override INavBar.eItem[] LeftNavBarComponents
	{
		get
		{
			return (null);
		}
	}

	public override System.Action BackCallback
	{
		get
		{
			return null;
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
		get
		{
			return ManagerBack.eBackSecondaryAction.E_NONE;
		}
	}

	public override void configure(string _params = "")
	{
	}
		
	public override void update()
	{	
	}

	public override void translate()
	{
	}

}
