using UnityEngine;

/// <summary>
/// 	Visual effect class in charge of managing the canvas group alphatransition update of the game objects.
///     Visual FX at alpha level.
/// </summary>
public class VisualFXCanvasAlpha : IVisualFX
{
    float mFrom = 1;
    float mInitialValue = 1;

    float mTo;

    /// <summary>
    /// 	Inits a new instance of the <see cref="VisualFXCanvasAlpha"/> class.
    /// </summary>
    /// <param name="_time">Time.</param>
    /// <param name="_function">Function.</param>
    /// <param name="_loop">If set to <c>true</c> loop.</param>
    /// <param name="_from">From.</param>
    /// <param name="_to">To.</param>
    public VisualFXCanvasAlpha(GameObject _parent, float _time, float _offset, IEaseFunction.eType _function, 
                               bool _loop, bool _setInitialValueWhenRestart, float _from, float _to, ICrono.eType _type) 
        : base(_parent, _time, _offset, _function, _loop, _setInitialValueWhenRestart, _type)
    {
        // -1 means start from the object's current alpha.
        if (_from == -1)
        {
            mFrom = UIUtils.getAlpha(mGOParent);
        }
        else
        {
            mFrom = _from;
        }

        mTo = _to;
    }

    public override eVisualFXType Type
    {
        get
        {
            return eVisualFXType.E_ALPHA;
        }
    }

    /// <summary>
    /// 	Sets the initial values associated to each visual effect
    /// </summary>
    public override void setInitialValue()
    {
        mInitialValue = UIUtils.getAlpha(mGOParent);
    }

    /// <summary>
    /// 	Resets the visual effect associated to the game object
    /// </summary>
    public override void resetValue()
    {
        UIUtils.setAlpha(ref mGOParent, mInitialValue);
    }

    /// <summary>
    /// 	Sets the values associated to each visual effect
    /// </summary>
    public override void updateValue(float _time, float _total)
    {
        //Checking going up or down
        float alpha = mTo * mEaseFunction.getValue(_time, _total) + mFrom * (1 - mEaseFunction.getValue(_time, _total));

        //Set the new color to the element
        if (alpha < 0)
        {
            alpha = 0;
        }

        if (alpha > 1)
        {
            alpha = 1;
        }

        //Set the final color to the GO.
        UIUtils.setAlpha(ref mGOParent, alpha);
    }
}
