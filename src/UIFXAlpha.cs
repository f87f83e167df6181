/*
 * Drives a CanvasGroup alpha tween when a named trigger fires, and can keep the group's
 * interactable flag tied to full transparency. execute starts a fresh VisualFXManager, going
 * either from a source alpha given through AlphaSrcValue or from wherever the helper starts, to
 * AlphaTo. Update runs the base per-frame work and then, if AutoDisable is on, sets interactable
 * from the current alpha.
 */
#region HEADERS

using UnityEngine;

#endregion

/////////////////////////////////////////////////////////////////////////
///////////////////////////// UIFXALPHA /////////////////////////////////
/////////////////////////////////////////////////////////////////////////
public class UIFXAlpha : IUIFXTrigger
{
    #region DATA MEMBERS
    /// <summary>
    /// Target alpha for the tween, kept between 0 and 1 in the Inspector; AlphaSrcValue and setGDC
    /// overwrite it.
    /// </summary>
    [SerializeField, Range(0.0f, 1.0f)]
    private float AlphaTo;
    [SerializeField]
    private IEaseFunction.eType Ease = IEaseFunction.eType.E_LINEAL;
    [SerializeField]
    private bool Loop = false;
    [SerializeField]
    private bool AutoDisable = false;

    /// <summary>
    /// Chooses which applyAlpha overload execute uses; once a source is set, this stays true for
    /// the life of the component.
    /// </summary>
    private bool mAlphaSrcSet = false;
    private float AlphaSrc;

    #endregion

    #region API METHODS

    #region PROPERTIES
    public IEaseFunction.eType EaseFunction
    {
        set
        {
            Ease = value;
        }
    }

    public bool LoopMode
    {
        set
        {
            Loop = value;
        }
    }

    /// <summary>
    /// Setting a source also forces the target to 1, so the next matching execute fades from this
    /// value up to fully opaque, whatever AlphaTo held before.
    /// </summary>
    public float AlphaSrcValue
    {
        set
        {
            mAlphaSrcSet = true;
            AlphaSrc = value;
            AlphaTo = 1f;
        }
    }
    #endregion


    /// <summary>
    /// Sets up a quick linear fade to _alpha over 0.1 seconds that answers to _trigger; Delay and
    /// Loop keep their current values.
    /// </summary>
    public void setGDC(float _alpha, string _trigger)
    {
        Ease = IEaseFunction.eType.E_LINEAL;
        AlphaTo = _alpha;
        Time = 0.1f;
        Trigger = _trigger;
    }

    /// <summary>
    /// Runs only when the given string equals Trigger; each match replaces mFXs with a new manager
    /// before the tween is added.
    /// </summary>
    public override void execute(string _trigger = "")
    {
        if (_trigger == Trigger)
        {
            mFXs = new VisualFXManager();

            if (mAlphaSrcSet)
            {
                UIFXHelper.applyAlpha(ref mFXs, gameObject, AlphaSrc, AlphaTo, Time, Ease, Delay, Loop);
            }
            else
            {
                UIFXHelper.applyAlpha(ref mFXs, gameObject, AlphaTo, Time, Ease, Delay, Loop);
            }
        }
    }

    public override void Update()
    {
        base.Update();

        // Compares alpha to exactly 0, so only a fully transparent group stops taking input. Any
        // other value turns interactable back on every frame, which overrides changes made
        // elsewhere.
        if (AutoDisable && GetComponent<CanvasGroup>() != null)
        {
            if (GetComponent<CanvasGroup>().alpha == 0)
            {
                GetComponent<CanvasGroup>().interactable = false;
            }
            else
            {
                GetComponent<CanvasGroup>().interactable = true;
            }
        }
    }
    #endregion
}
