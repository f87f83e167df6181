using UnityEngine;

/// <summary>
/// 	Visual effect class in charge of managing the strength of the light update of the game objects.
/// </summary>
public class VisualFXLightStrength : IVisualFX
{
    float mFrom = 1;
    float mInitialValue = 1;

    float mTo;

    /// <summary>
    /// 	Inits a new instance of the <see cref="VisualFXLightStrength"/> class.
    /// </summary>
    /// <param name="_time">Time.</param>
    /// <param name="_function">Function.</param>
    /// <param name="_loop">If set to <c>true</c> loop.</param>
    /// <param name="_from">From.</param>
    /// <param name="_to">To.</param>
    public VisualFXLightStrength(GameObject _parent, float _time, float _offset, IEaseFunction.eType _function, bool _loop, 
                                 bool _setInitialValueWhenRestart, float _from, float _to, ICrono.eType _type) 
        : base(_parent, _time, _offset, _function, _loop, _setInitialValueWhenRestart, _type)
    {
        // -1 takes the light's current shadow strength; without a Light, -1 itself becomes the
        // start value.
        if (_from == -1 && _parent.GetComponent<Light>() != null)
        {
            mFrom = _parent.GetComponent<Light>().shadowStrength;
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
            return eVisualFXType.E_LIGHT_STRENGTH;
        }
    }

    /// <summary>
    /// 	Sets the initial values associated to each visual effect
    /// </summary>
    public override void setInitialValue()
    {
        if (mGOParent.GetComponent<Light>() != null)
            mInitialValue = mGOParent.GetComponent<Light>().shadowStrength;
    }

    /// <summary>
    /// 	Resets the visual effect associated to the game object
    /// </summary>
    public override void resetValue()
    {
        if (mGOParent.GetComponent<Light>() != null)
            mGOParent.GetComponent<Light>().shadowStrength = mInitialValue;
    }

    /// <summary>
    /// 	Sets the values associated to each visual effect
    /// </summary>
    public override void updateValue(float _time, float _total)
    {
        if (mGOParent.GetComponent<Light>() != null)
        {
            //Checking going up or down
            float intensity = mTo * mEaseFunction.getValue(_time, _total) + mFrom * (1 - mEaseFunction.getValue(_time, _total));

            //Set the final shadow strength to the light.
            mGOParent.GetComponent<Light>().shadowStrength = intensity;
        }
    }
}
