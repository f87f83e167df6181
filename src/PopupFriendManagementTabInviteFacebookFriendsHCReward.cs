/*
 * One reward line on the invite tab. configure writes the goal amount, the reward amount and a
 * goal description built from the translation key with the amount as its argument. It shows the
 * "Obtained" mark only when _obtained is true. The key and amount are kept so translate can
 * rebuild the description after a language change.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupFriendManagementTabInviteFacebookFriendsHCReward : MonoBehaviour
{
	
	private string mGoalDescription;
	private int mAmount;
	
	/// <summary>
	/// Cached in configure. It stays null if the prefab has no "GoalDescription" child, and
	/// translate then does nothing.
	/// </summary>
	private GameObject mGODescription;
	
	
	//--------------------------------------------------------------------------------
	
	public void configure(int _amount,string _goalDescription,int _reward,bool _obtained)
	{
		mAmount = _amount;
		mGoalDescription = _goalDescription;
		
		Transform[] childs = base.gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform t in childs)
		{
			if(t.name == "Amount")
			{
				t.GetComponent<Text>().text = _amount.ToString();
			}
			else if(t.name == "GoalDescription")
			{
				// The stored key is translated with the amount as its argument; for example,
				// amount 5 passes "5".
				t.GetComponent<Text>().text = TranslationsManager.Instance.get(mGoalDescription,mAmount.ToString());
				mGODescription = t.gameObject;
			}
			else if(t.name == "Reward")
			{
				t.GetComponent<Text>().text = _reward.ToString();
			}
			else if(t.name == "Obtained")
			{
				// Only alpha changes, so the mark is faded out rather than disabled.
				t.GetComponent<CanvasGroup>().alpha = (_obtained == true) ? 1.0f : 0.0f;
			}
		}
	}
	
	public void translate()
	{
		if(mGODescription != null)
		{
			mGODescription.GetComponent<Text>().text = TranslationsManager.Instance.get(mGoalDescription,mAmount.ToString());
		}
	}
}
