/*
 * Moves this object by a fixed offset of (X, Y) units when the matching trigger arrives,
 * optionally looping. The helper skips the move when both values are 0 or Time is not positive.
 */
#region HEADERS

using UnityEngine;

#endregion

/////////////////////////////////////////////////////////////////////////
///////////////////////////// UIFXMOVEMENTWITHOFFSET ////////////////////
/////////////////////////////////////////////////////////////////////////
public class UIFXMovementWithOffset : IUIFXTrigger
{
    #region DATA MEMBERS
    /// <summary>
    /// Offset values are used directly as world units, since the helper scales them by one.
    /// </summary>
    [SerializeField, Range(-2048.0f, 2048.0f)]
    public float X;
    [SerializeField, Range(-2048.0f, 2048.0f)]
    public float Y;
    [SerializeField]
    public IEaseFunction.eType Ease = IEaseFunction.eType.E_LINEAL;
    /// <summary>
    /// Passed to both loop flags of the movement.
    /// </summary>
    [SerializeField]
    public bool Loop = true;
    #endregion

    #region API METHODS
    /// <summary>
    /// Each matching call replaces mFXs, so only the newest offset movement is kept in this field.
    /// </summary>
    public override void execute(string _trigger = "")
    {
        if (_trigger == Trigger)
        {
            mFXs = new VisualFXManager();
            UIFXHelper.applyMovementOffset(ref mFXs, gameObject, Time, Ease, Delay, X, Y, Loop);
        }
    }
    #endregion
}
