using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 	Visual effect class in charge of managing the fillAmount property update of the UI image.
/// </summary>
public class VisualFXImageFillAmount : IVisualFX
{
    float mFrom;

    float mTo;
    float mInitialValue;

    /// <summary>
    /// 	Inits a new instance of the <see cref="VisualFXImageFillAmount"/> class.
    /// </summary>
    /// <param name="_time">Time.</param>
    /// <param name="_function">Function.</param>
    /// <param name="_loop">If set to <c>true</c> loop.</param>
    /// <param name="_from">From.</param>
    /// <param name="_to">To.</param>
    public VisualFXImageFillAmount(GameObject _parent, float _time, float _offset, IEaseFunction.eType _function, bool _loop, 
                                    bool _setInitialValueWhenRestart, float _from, float _to, ICrono.eType _type) : 
        base(_parent, _time, _offset, _function, _loop, _setInitialValueWhenRestart, _type)
    {
        this.mTo = _to;
        this.mFrom = _from;
    }

    public override eVisualFXType Type
    {
        get
        {
            return eVisualFXType.E_FILL_AMOUNT;
        }
    }

    /// <summary>
    /// 	Sets the initial values associated to each visual effect
    /// </summary>
    public override void setInitialValue()
    {
        // Requires an Image component; there is no null check, unlike the light effects.
        mInitialValue = mGOParent.GetComponent<Image>().fillAmount;
    }

    /// <summary>
    /// 	Resets the visual effect associated to the game object
    /// </summary>
    public override void resetValue()
    {
        mGOParent.GetComponent<Image>().fillAmount = mInitialValue;
    }

    /// <summary>
    /// 	Sets the values associated to each visual effect
    /// </summary>
    public override void updateValue(float _time, float _total)
    {
        // Not clamped, so an ease value past 1 gives a fill amount outside 0..1.
        mGOParent.GetComponent<Image>().fillAmount = mTo * mEaseFunction.getValue(_time, _total) + 
                mFrom * (1 - mEaseFunction.getValue(_time, _total));
    }
}
