/*
 * Drives one gift letter row. configure binds named children, adds the reward loot and wires the
 * collect button. Update refreshes texts when the letter's time type differs from mVisualTime, and
 * once the letter expires it deletes it and reloads the Inbox popup. Collecting goes through the
 * game flow, which calls __collectDone afterward.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupInboxGiftsItemCollect : MonoBehaviour
{
	InboxTray.Letter mLetter = null;
	
	GameObject mGOTitle = null;
	GameObject mGODate = null;
	GameObject mGOLoot = null;
	GameObject mGOTooltipAnchor = null;

	InboxTray.Letter.eVisualTimeType mVisualTime = InboxTray.Letter.eVisualTimeType.E_UNKNOWN;

	void __collect()
	{
		ManagerGameFlow.getThis().addActionInboxCollect(mLetter, __collectDone);
	}

	/// <summary>
	/// Only when an Inbox popup exists is its object fetched through enqueue and reloaded, so the
	/// list stops showing the collected letter.
	/// </summary>
	void __collectDone()
	{
		if ( PopupManager.Instance.exists( "Inbox") )
		{
			GameObject goPopup = PopupManager.Instance.enqueue( "Inbox", "Inbox" );
			if ( goPopup != null )
			{
				PopupInbox inbox = goPopup.GetComponent<PopupInbox>();
				if ( inbox != null )
				{
					inbox.reload();
				}
			}
		}
	}
	
	public void configure(InboxTray.Letter _letter)
	{
		mLetter = _letter;

		if (mLetter != null)
		{
			Transform[] components = gameObject.GetComponentsInChildren<Transform>();
			foreach (Transform component in components)
			{
				if (component.name == "Title")
				{
					mGOTitle = component.gameObject;
				}
				else if (component.name == "Date")
				{
					mGODate = component.gameObject;
				}
				else if (component.name == "Loot")
				{
					mGOLoot = component.gameObject;
				}
				else if (component.name == "ButtonCollect")
				{
					// Removing before adding means a row configured more than once still has a
					// single collect handler.
					component.GetComponent<Button>().onClick.RemoveListener(__collect);
					component.GetComponent<Button>().onClick.AddListener(__collect);
				}
				else if (component.name == "TooltipAnchor")
				{
					mGOTooltipAnchor = component.gameObject;
				}
			}

			if (mGOLoot != null)
			{
				UIRewardsHelper.addLoot(mLetter.RewardStr, mGOLoot, mGOTooltipAnchor);
			}
		}

	}

	void Update()
	{
		if (mLetter != null)
		{
			InboxTray.Letter.eVisualTimeType timeType = mLetter.TimeType;
			if ( timeType != mVisualTime )
			{
				translate();
			}

			// After deleting an expired letter, the Inbox popup is reloaded the same way as after
			// collecting.
			if (mLetter.Expired)
			{
				InboxManager.Instance.deleteLetter(mLetter.ID);
				
				if ( PopupManager.Instance.exists( "Inbox") )
				{
					GameObject goPopup = PopupManager.Instance.enqueue( "Inbox", "Inbox" );
					if ( goPopup != null )
					{
						PopupInbox inbox = goPopup.GetComponent<PopupInbox>();
						if ( inbox != null )
						{
							inbox.reload();
						}
					}
				}
			}
		}
	}

	public void translate()
	{
		if ( mLetter != null )
		{
			if (mGODate != null)
			{
				// Combines a translated "time left" label with the letter's time string.
				mGODate.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_TIME_LEFT") + ": " + mLetter.TimeStr;
			}
			
			if (mGOTitle != null)
			{
				mGOTitle.GetComponent<Text>().text = TranslationsManager.Instance.get(mLetter.TID);
			}
		}
	}
}
