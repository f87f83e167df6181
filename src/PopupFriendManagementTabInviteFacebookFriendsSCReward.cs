/*
 * Shows a soft-currency reward card with the friend count needed, the goal text, the reward amount
 * and an "Obtained" mark.
 */
using UnityEngine;
using UnityEngine.UI;


public class PopupFriendManagementTabInviteFacebookFriendsSCReward : MonoBehaviour
{
    /// <summary>
    /// The description key and amount are kept so translate can rebuild the goal text after a
    /// language change.
    /// </summary>
    private string mGoalDescription;
    private int mAmount;
    private GameObject mGODescription; // To put translation
    
    public void configure(int _amount, string _goalDescription, int _reward, bool _obtained)
    {
        this.mAmount = _amount;
        this.mGoalDescription = _goalDescription;
        Transform[] ts = base.gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
        {
            if (t.name == "Amount")
            {
                t.GetComponent<Text>().text = _amount.ToString();
            }
            else if (t.name == "GoalDescription")
            {
                t.GetComponent<Text>().text = TranslationsManager.Instance.get(this.mGoalDescription, this.mAmount.ToString());
                this.mGODescription = t.gameObject;
            }
            else if (t.name == "Reward")
            {
                t.GetComponent<Text>().text = _reward.ToString();
            }
            else if (t.name == "Obtained")
            {
                // The obtained mark is fully visible (alpha 1) or fully transparent (alpha 0);
                // only its alpha changes.
                t.GetComponent<CanvasGroup>().alpha = _obtained ? 1 : 0;
            }
        }
    }
    
    public void translate()
    {
        if (this.mGODescription != null)
        {
            // Rebuilds the same text that configure built, passing the amount as the argument to
            // the translation key.
            this.mGODescription.GetComponent<Text>().text = TranslationsManager.Instance.get(this.mGoalDescription, this.mAmount.ToString());
        }
    }
}
