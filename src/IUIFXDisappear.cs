/*
 * Shares the same shape as the appear base, for disappearance effects. Inspector-set Time and
 * Delay are limited to 0 to 6 seconds, and Ease picks the curve. Subclasses supply execute, and
 * the per-frame Update advances mFXs only while it is non-null. stop resets that manager and
 * clears it, so Updating then reads false and nothing is advanced until mFXs is assigned again.
 */
using UnityEngine;

public abstract class IUIFXDisappear : MonoBehaviour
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
    public abstract void execute();
    //-------------------------------------------------------------------------------------
    public float FXTime
    {
        get
        {
            return Time;
        }
    }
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

}  //	class IUIFXDisappear
