/*
 * Builds a horizontal scrolling list with one item per daily reward entry, marking each item as
 * completed, current or uncompleted against the rewards manager's current day. configure gets the
 * rewards manager object from the game loop, creates the scroll box, finds the title and
 * reward-name labels by child name, fills the list and then calls translate to write the label
 * texts. Both configure and translate do nothing if the manager object or its ManagerDailyRewards
 * component is missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupDailyReward : IPopup
{
	public override string NavBar
	{
		get { return string.Empty; }
	}

	public override INavBar.eItem[] NavBarComponents
	{
		get { return null; }
	}

	public override System.Action BackCallback
	{
		get { return null; }
	}

	public override bool IsFullyLoaded
	{
		get { return true; }
	}

	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{
        get { return ManagerBack.eBackSecondaryAction.E_NONE; }
	}

	/// <summary>
	/// Found or created in configure and read by translate; each stays null if configure cannot
	/// find it.
	/// </summary>
	private GameObject mGOBox = null;
	private GameObject mGOTitle = null;
	private GameObject mGORewardName = null;
	private GameObject mGODailyRewards = null;

	public override void configure( string _params = "" )
	{
		mGODailyRewards = GameLoop.getThis().DailyRewardsManager;
		if( mGODailyRewards != null && mGODailyRewards.GetComponent<ManagerDailyRewards>() != null )
		{
			ManagerDailyRewards manager = mGODailyRewards.GetComponent<ManagerDailyRewards>();

			// create box
			mGOBox = ScrollBox.create( true, false, false, gameObject, gameObject, "Scroll", ScrollBox.eScrollType.E_HORIZONTAL );

			// Only active descendants are returned, plus the popup itself; if two children share a
			// name, the last one visited is kept.
			Transform[] allTransforms = gameObject.GetComponentsInChildren<Transform>();
			foreach( Transform t in allTransforms )
			{
				if( t.name == "Reward Name" )
				{
					mGORewardName = t.gameObject;
				}
				else if( t.name == "Title" )
				{
					mGOTitle = t.gameObject;
				}
			}

			if( mGOBox != null )
			{
				int count = DailyRewardsManager.Instance.CountDailyRewards;
				for( int i = 0; i < count; ++i )
				{
					DailyRewardsManager.TDailyReward reward = DailyRewardsManager.Instance.getDailyRewardAt( i );

					// A skipped null entry creates no item, but day numbers still come from i, so
					// later items keep their day positions.
					if( reward == null )
					{
						continue;
					}

					GameObject go = GameObject.Instantiate( __getPrefab( "UI/Popups/PopupDailyReward Items/PopupDailyRewardItem", true ) );

					if( go != null )
					{
						PopupDailyRewardItem.eState state = PopupDailyRewardItem.eState.E_UNCOMPLETED;

						// Days count from 1. With CurrentDay 3, days 1 and 2 are completed, day 3
						// is current, and days 4 and later are uncompleted.
						int currentDay = i + 1;
						if( currentDay < manager.CurrentDay )
						{
							state = PopupDailyRewardItem.eState.E_COMPLETED;
						}
						else if( currentDay == manager.CurrentDay )
						{
							state = PopupDailyRewardItem.eState.E_CURRENT;
						}
						
						go.GetComponent<PopupDailyRewardItem>().configure( state, currentDay, reward.Path, reward.Amount );
						mGOBox.GetComponent<ScrollBox>().add( go, true );
					}
				}
			}

			// Called after the list is built so the labels have text when the popup first shows.
			translate();
		}
	}

	public override void forceClose() {}

	public override void update() {}

	public override void translate()
	{
		if( mGODailyRewards != null && mGODailyRewards.GetComponent<ManagerDailyRewards>() != null )
		{
			ManagerDailyRewards manager = mGODailyRewards.GetComponent<ManagerDailyRewards>();

			if( mGORewardName != null )
			{
				// The index here is CurrentDay while items use i + 1 for day numbers; with
				// CurrentDay 3 this reads index 3, which is day 4.
				DailyRewardsManager.TDailyReward nextReward = DailyRewardsManager.Instance.getDailyRewardAt( manager.CurrentDay );
				if( nextReward != null )
				{
					mGORewardName.GetComponent<Text>().text = TranslationsManager.Instance.get( nextReward.Name );
				}
			}

			if( mGOTitle != null )
			{
				// The current day is passed as the argument of the title translation key.
				mGOTitle.GetComponent<Text>().text = TranslationsManager.Instance.get( "TID_DAILY_REWARD_POPUP_TITLE", manager.CurrentDay.ToString() );
			}
		}
	}
}
