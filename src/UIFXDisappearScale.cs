/*
 * Shrinks this object from scale one to zero, starting from one and not from whatever scale it
 * currently has.
 */
#region HEADERS

using UnityEngine;

#endregion

/////////////////////////////////////////////////////////////////////////
//////////////////////////// UIFXDISAPPEARSCALE /////////////////////////
/////////////////////////////////////////////////////////////////////////
public class UIFXDisappearScale : IUIFXDisappear
{
    #region API METHODS
    /// <summary>
    /// Each call replaces mFXs with a new manager holding only this scale tween.
    /// </summary>
    public override void execute()
    {
        mFXs = new VisualFXManager();
        UIFXHelper.applyScale(ref mFXs, gameObject, false, Time, Ease, Delay);
    }
    #endregion
}
