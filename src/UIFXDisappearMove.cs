/*
 * Slides this object away from its current position by an offset given as fractions of the screen
 * size. It leaves toward the same side that UIFXAppearMove, with the same X and Y, would bring it
 * in from.
 */
#region HEADERS

using System;
using UnityEngine;

#endregion

/////////////////////////////////////////////////////////////////////////
///////////////////////// UIFXDISAPPEARMOVE /////////////////////////////
/////////////////////////////////////////////////////////////////////////
public class UIFXDisappearMove : IUIFXDisappear
{
    #region DATA MEMBERS
    [SerializeField, Range(-1.0f, 1.0f)]
    private float X;
    [SerializeField, Range(-1.0f, 1.0f)]
    private float Y;
    #endregion

    #region API METHODS
    /// <summary>
    /// A zero offset or a non-positive Time leaves the manager empty.
    /// </summary>
    public override void execute()
    {
        mFXs = new VisualFXManager();
        UIFXHelper.applyMove(ref mFXs, gameObject, false, Time, Ease, Delay, X, Y);
    }
    #endregion
}
