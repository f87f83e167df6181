/*
 * Eases the main colour of the MeshRenderer on the parent object itself, not its children, from
 * mFrom to mTo. setInitialValue records the material's current _Color, and resetValue writes that
 * record back. updateValue blends each channel using the ease weight. Every method looks up the
 * MeshRenderer anew and does nothing if the object has none.
 */
using UnityEngine;

/// <summary>
/// Animates the r, g and b of the MeshRenderer material's main colour; alpha is kept from the material
/// and is never eased.
/// </summary>
public class VisualFXMeshRendererMaterialColor : IVisualFX
{
    private Color mFrom = Color.white;
    private Color mTo = Color.white;
    /// <summary>
    /// Stays the all-zero default until setInitialValue runs on an object with a MeshRenderer, so a
    /// reset before that writes transparent black.
    /// </summary>
    private Color mInitialValue;
    /// <summary>
    /// Reused on each update; its alpha is overwritten from the material before it is written.
    /// </summary>
    private Color mTempColor = new Color();

    public VisualFXMeshRendererMaterialColor(GameObject _parent, float _time, float _offset, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Color _from, Color _to, ICrono.eType _type)
        : base(_parent, _time, _offset, _function, _loop, _setInitialValueWhenRestart, _type)
    {
        mTo = _to;
        mFrom = _from;
    }

    public override IVisualFX.eVisualFXType Type
    {
        get { return IVisualFX.eVisualFXType.E_MESH_RENDERER_COLOR; }
    }

    public override void setInitialValue()
    {
        if (mGOParent.GetComponent<MeshRenderer>() != null)
        {
            if (mGOParent.GetComponent<MeshRenderer>().material.HasProperty("_Color"))
            {
                mInitialValue = mGOParent.GetComponent<MeshRenderer>().material.GetColor("_Color");
            }
            else
            {
                // Materials without _Color record white as their initial value.
                mInitialValue = Color.white;
            }
        }
    }

    public override void resetValue()
    {
        if (mGOParent.GetComponent<MeshRenderer>() != null)
        {
            mGOParent.GetComponent<MeshRenderer>().material.color = mInitialValue;
        }
    }

    public override void updateValue(float _time, float _total)
    {
        if (mGOParent.GetComponent<MeshRenderer>() != null)
        {
            // Each channel is e * to + (1 - e) * from; e.g. from red to blue with e = 0.5 gives
            // (0.5, 0, 0.5).
            mTempColor.r = mTo.r * mEaseFunction.getValue(_time, _total) + mFrom.r * (1.0f - mEaseFunction.getValue(_time, _total));
            mTempColor.g = mTo.g * mEaseFunction.getValue(_time, _total) + mFrom.g * (1.0f - mEaseFunction.getValue(_time, _total));
            mTempColor.b = mTo.b * mEaseFunction.getValue(_time, _total) + mFrom.b * (1.0f - mEaseFunction.getValue(_time, _total));
            mTempColor.a = mGOParent.GetComponent<MeshRenderer>().material.color.a;

            mGOParent.GetComponent<MeshRenderer>().material.color = mTempColor;
        }
    }
}
