/*
 * Spins this object into view around one axis, picked by the FX flags, or at random when only the
 * Random flag is set. The X and Y variants first snap the rotation to ±90 degrees and then turn
 * three more quarter turns. The Z variants make one full turn starting from the current angles.
 */
#region HEADERS

using UnityEngine;

#endregion

/////////////////////////////////////////////////////////////////////////
//////////////////////////// UIFXAPPEARROTATE ///////////////////////////
/////////////////////////////////////////////////////////////////////////
public class UIFXAppearRotate : IUIFXAppear
{
    #region ENUMS
    /// <summary>
    /// Values are single bits (1, 2, 4 … 64), so a stored value can combine several; execute tests
    /// them in declaration order and the first set bit wins.
    /// </summary>
    public enum eRotateFX : int
    {
        CounterClockWiseX = (1 << 0),
        ClockWiseX = (1 << 1),
        CounterClockWiseY = (1 << 2),
        ClockWiseY = (1 << 3),
        CounterClockWiseZ = (1 << 4),
        ClockWiseZ = (1 << 5),
        Random = (1 << 6),
    }
    #endregion

    #region DATA MEMBERS
    [SerializeField]
    private eRotateFX FX = eRotateFX.CounterClockWiseX;
    #endregion

    #region API METHODS
    /// <summary>
    /// If no bit is set, the new manager is left empty and nothing animates.
    /// </summary>
    public override void execute()
    {
        mFXs = new VisualFXManager();
        if ((FX & eRotateFX.CounterClockWiseX) != 0)
        {
            UIFXHelper.applyRotatePlusX(ref mFXs, gameObject, true, Time, Ease, Delay);
        }
        else if ((FX & eRotateFX.ClockWiseX) != 0)
        {
            UIFXHelper.applyRotateMinusX(ref mFXs, gameObject, true, Time, Ease, Delay);
        }
        else if ((FX & eRotateFX.CounterClockWiseY) != 0)
        {
            UIFXHelper.applyRotatePlusY(ref mFXs, gameObject, true, Time, Ease, Delay);
        }
        else if ((FX & eRotateFX.ClockWiseY) != 0)
        {
            UIFXHelper.applyRotateMinusY(ref mFXs, gameObject, true, Time, Ease, Delay);
        }
        else if ((FX & eRotateFX.CounterClockWiseZ) != 0)
        {
            UIFXHelper.applyRotatePlusZ(ref mFXs, gameObject, true, Time, Ease, Delay);
        }
        else if ((FX & eRotateFX.ClockWiseZ) != 0)
        {
            UIFXHelper.applyRotateMinusZ(ref mFXs, gameObject, true, Time, Ease, Delay);
        }
        else if ((FX & eRotateFX.Random) != 0)
        {
            // The integer overload of Random.Range excludes its upper bound, so type is 0, 1 or 2
            // (X, Y or Z) and clockwise is 0 or 1; every pair lands in one branch.
            int type = Random.Range(0, 3);
            int clockwise = Random.Range(0,2);
            if (type == 0)
            {
                if (clockwise == 0)
                {
                    UIFXHelper.applyRotatePlusX(ref mFXs, gameObject, true, Time, Ease, Delay);
                }
                else if (clockwise == 1)
                {
                    UIFXHelper.applyRotateMinusX(ref mFXs, gameObject, true, Time, Ease, Delay);
                }
            }
            else if (type == 1)
            {
                if (clockwise == 0)
                {
                    UIFXHelper.applyRotatePlusY(ref mFXs, gameObject, true, Time, Ease, Delay);
                }
                else if (clockwise == 1)
                {
                    UIFXHelper.applyRotateMinusY(ref mFXs, gameObject, true, Time, Ease, Delay);
                }
            }
            else if (type == 2)
            {
                if (clockwise == 0)
                {
                    UIFXHelper.applyRotatePlusZ(ref mFXs, gameObject, true, Time, Ease, Delay);
                }
                else if (clockwise == 1)
                {
                    UIFXHelper.applyRotateMinusZ(ref mFXs, gameObject, true, Time, Ease, Delay);
                }
            }
        }
    }
    #endregion
}
