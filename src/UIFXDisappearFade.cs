/*
 * Fades this object out from alpha 1 to 0 through a CanvasGroup, which the helper adds if one is
 * missing.
 */
#region HEADERS

using UnityEngine;

#endregion

/////////////////////////////////////////////////////////////////////////
///////////////////////// UIFXDISAPPEARFADE /////////////////////////////
/////////////////////////////////////////////////////////////////////////
public class UIFXDisappearFade : IUIFXDisappear
{
    #region API METHODS
    /// <summary>
    /// The helper forces alpha to 1 first, so a partly faded object jumps to opaque before fading
    /// out.
    /// </summary>
    public override void execute()
    {
        mFXs = new VisualFXManager();
        UIFXHelper.applyFade(ref mFXs, gameObject, false, Time, Ease, Delay);
    }
    #endregion
}
