/*
 * Shows the instant-dungeon loot in a horizontal scroll list and leaves for the map detail state
 * when Collect is pressed, on back, or on a forced close.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupTicketsReward : IPopup
{
	private UIScrollList mScrollList;

	override public string NavBar {
		get { return string.Empty; }
	}
	
	override public INavBar.eItem[] NavBarComponents {
		get { return null; }
	}

	override public Action BackCallback {
		get { return __no; }
	}

	override public ManagerBack.eBackSecondaryAction BackSecondaryAction {
		get { return ManagerBack.eBackSecondaryAction.E_NONE; }
	}

	private void __no()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_MAP_DETAIL, null);
		close();
	}
	
	override public bool IsFullyLoaded {
		// Counts as loaded before configure has built the list, and afterwards only once the list
		// reports Loaded.
		get { return (mScrollList!=null) ? mScrollList.Loaded : true; }
	}

	public override void configure(string _params = "")
	{
		// The scroll list is limited by the instant-loot filter, so it shows the rewards left for
		// this popup by the instant tickets flow.
		mScrollList = new UIScrollList(ScrollBox.eScrollType.E_HORIZONTAL, gameObject, true, true, false, string.Empty, "Loot", new UIScrollListFilterClass[]{UIScrollListFilterClass.idInstantLoot()});
		Transform[] t = gameObject.GetComponentsInChildren<Transform>();
		for(int i = 0; i < t.Length; ++i)
		{
			if(t[i].name == "ButtonCollect")
			{
				t[i].GetComponent<Button>().onClick.AddListener(__no);
			}
		}
	}
	
	public override void update()
	{}
	
	public override void forceClose()
	{
		__no();
	}
	
	public override void translate()
	{
	}
}
