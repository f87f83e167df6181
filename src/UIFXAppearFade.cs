/*
 * Fades this object in from alpha 0 to 1 through a CanvasGroup, which the helper adds if one is
 * missing.
 */
#region HEADERS

using UnityEngine;

#endregion

/////////////////////////////////////////////////////////////////////////
/////////////////////////// UIFXAPPEARFADE //////////////////////////////
/////////////////////////////////////////////////////////////////////////
public class UIFXAppearFade : IUIFXAppear
{
    #region API METHODS
    /// <summary>
    /// The helper sets alpha to 0 at once, so the object stays hidden during the Delay before the
    /// fade starts.
    /// </summary>
    public override void execute()
    {
        mFXs = new VisualFXManager();
        UIFXHelper.applyFade(ref mFXs, gameObject, true, Time, Ease, Delay);
    }
    #endregion
}
