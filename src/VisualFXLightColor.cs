using UnityEngine;

/// <summary>
/// 	Visual effect class in charge of managing the color property update of the game objects.
/// </summary>
public class VisualFXLightColor : IVisualFX
{
    Color mInitialValue;
    Color mFrom = Color.white;
    Color mTo = Color.white;
    Color mTempColor = new Color();

    /// <summary>
    /// 	Inits a new instance of the <see cref="VisualFXLightColor"/> class.
    /// </summary>
    /// <param name="_from">From.</param>
    /// <param name="_to">To.</param>
    public VisualFXLightColor(GameObject _parent, float _time, float _offset, IEaseFunction.eType _function, bool _loop, 
                              bool _setInitialValueWhenRestart, Color _from, Color _to, ICrono.eType _type) : 
        base(_parent, _time, _offset, _function, _loop, _setInitialValueWhenRestart, _type)
    {
        mTo = _to;
        mFrom = _from;
    }

    public override eVisualFXType Type
    {
        get
        {
            return eVisualFXType.E_LIGHT_COLOR;
        }
    }

    /// <summary>
    /// 	Sets the initial values associated to each visual effect
    /// </summary>
    public override void setInitialValue()
    {
        // Without a Light the initial colour is not recorded and stays default.
        if (mGOParent.GetComponent<Light>() != null)
            mInitialValue = mGOParent.GetComponent<Light>().color;
    }

    /// <summary>
    /// 	Resets the visual effect associated to the game object
    /// </summary>
    public override void resetValue()
    {
        if (mGOParent.GetComponent<Light>() != null)
            mGOParent.GetComponent<Light>().color = mInitialValue;
    }

    /// <summary>
    /// 	Sets the values associated to each visual effect
    /// </summary>
    public override void updateValue(float _time, float _total)
    {
        if (mGOParent.GetComponent<Light>() != null)
        {
            // RGB only, blended by the ease value; alpha stays at mTempColor's value.
            mTempColor.r = mTo.r * mEaseFunction.getValue(_time, _total) + mFrom.r * (1 - mEaseFunction.getValue(_time, _total));
            mTempColor.g = mTo.g * mEaseFunction.getValue(_time, _total) + mFrom.g * (1 - mEaseFunction.getValue(_time, _total));
            mTempColor.b = mTo.b * mEaseFunction.getValue(_time, _total) + mFrom.b * (1 - mEaseFunction.getValue(_time, _total));

            //Set the final color to the GO.
            mGOParent.GetComponent<Light>().color = mTempColor;
        }
    }
}
