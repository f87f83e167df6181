/*
 * A component that, in Awake, names its object so getThis can find it and asks DailyRewardsManager
 * to reload its content.
 */
using UnityEngine;

public class ManagerDailyRewards : IManager
{
    //----------------------------------------------------------------------------------------------------------------------
    static ManagerDailyRewards mThis;
    //----------------------------------------------------------------------------------------------------------------------
    int mCurrentDay = 10;
    //----------------------------------------------------------------------------------------------------------------------
    public int CurrentDay
    {
        // Nothing here changes mCurrentDay, so this returns its initial 10.
        get { return mCurrentDay; }
    }
    //----------------------------------------------------------------------------------------------------------------------
    public static ManagerDailyRewards getThis()
    {
        if(mThis == null)
        {
            GameObject singletonObject = GameObject.Find("DailyRewardsManager");
            // Throws if no object named DailyRewardsManager exists, because GetComponent is then
            // called on null.
            mThis = singletonObject.GetComponent<ManagerDailyRewards>();
        }
        return mThis;
    }
    //---------------------------------------------
    void Awake()
    {
        gameObject.name = "DailyRewardsManager";

        // Runs on every Awake of this component.
        DailyRewardsManager.Instance.reloadContent();
    }
}
