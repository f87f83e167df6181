/*
 * Scrolls the UVs of this object by (X, Y) over Time when the matching trigger arrives. The helper
 * always passes both loop flags as true and does nothing when X and Y are both zero or Time is not
 * positive.
 */
#region HEADERS
using UnityEngine;
using System;
#endregion

/////////////////////////////////////////////////////////////////////////
///////////////////////////// UIFXAnimateUVs ////////////////////////////
/////////////////////////////////////////////////////////////////////////
public class UIFXAnimateUVs : IUIFXTrigger
{
    #region DATA MEMBERS
    [SerializeField, Range(-1.0f, 1.0f)]
    private float X;
    [SerializeField, Range(-1.0f, 1.0f)]
    private float Y;
    [SerializeField]
    private IEaseFunction.eType Ease = IEaseFunction.eType.E_LINEAL;
    #endregion

    #region API METHODS
    /// <summary>
    /// Each matching call drops the previous manager and builds the UV effect on a new one.
    /// </summary>
    public override void execute(string _trigger = "")
    {
        if (_trigger == Trigger)
        {
            mFXs = new VisualFXManager();
            UIFXHelper.applyUV(ref mFXs, gameObject, Time, Ease, Delay, X, Y);
        }
    }
    #endregion
}
