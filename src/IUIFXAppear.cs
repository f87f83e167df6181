/*
 * Holds the shared state for appearance effects: Time, Delay and Ease are set in the Inspector,
 * with Time and Delay limited to 0 to 6 seconds. Subclasses implement execute. Whenever mFXs holds
 * a VisualFXManager, Unity's per-frame Update advances it. Updating is false while no manager is
 * held, and stop resets the manager's effects and clears mFXs, which ends the per-frame updates
 * until mFXs is set again.
 */
using UnityEngine;

public abstract class IUIFXAppear : MonoBehaviour
{
    protected VisualFXManager mFXs = null;

    //  Config.
    [SerializeField] [Range(0.0f, 6.0f)] protected float Time = 0.0f;
    [SerializeField] [Range(0.0f, 6.0f)] protected float Delay = 0.0f;
    [SerializeField] protected IEaseFunction.eType Ease = IEaseFunction.eType.E_LINEAL;

    //-------------------------------------------------------------------------------------
    public bool Updating
    {
        get
        {
            return (mFXs != null) ? mFXs.Updating : false;
        }
    }
    //-------------------------------------------------------------------------------------
    public float FXTime
    {
        get
        {
            return Time;
        }
    }
    //-------------------------------------------------------------------------------------
    public abstract void execute();
    //-------------------------------------------------------------------------------------
    public void stop()
    {
        if (mFXs != null)
        {
            mFXs.resetAll();
            mFXs = null;
        }
    }

    //-------------------------------------------------------------------------------------
    public void Update()
    {
        if (mFXs != null)
        {
            mFXs.update();
        }
    }

}  //	class IUIFXAppear
