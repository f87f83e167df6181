/*
 * Eases one named colour property across the materials of the MeshRenderer and SkinnedMeshRenderer
 * components found under the parent object. The renderer lists are captured once in the
 * constructor, so renderers added later are not touched. updateValue takes elapsed and total time
 * and asks the ease function for a weight. It uses that weight to blend from a start colour toward
 * mTo, then writes the result into the materials. In single mode one shared start colour is used;
 * in multi mode each renderer keeps the colour it had at construction.
 */
using UnityEngine;

public class VisualFXMaterialColorProperty : IVisualFX
{
    /// <summary>
    /// Single mode blends from one given colour for every renderer; multi mode blends from each
    /// renderer's own colour, read at construction.
    /// </summary>
    private enum eMode
    {
        E_SINGLE = 0,
        E_MULTI
    }

    private Color mFrom = Color.white;
    /// <summary>
    /// Multi-mode start colours, one per renderer, indexed like mSkinnedRenderers and mRenderers
    /// respectively.
    /// </summary>
    private Color[] mFromSkinnedRenderersMulti;
    private Color[] mFromRenderersMulti;
    private Color mTo = Color.black;
    private Color mInitialValue = Color.white;
    private string mProperty = string.Empty;
    private eMode mMode = new eMode();

    private SkinnedMeshRenderer[] mSkinnedRenderers;
    private MeshRenderer[] mRenderers;

    public VisualFXMaterialColorProperty(GameObject _parent, float _time, float _offset, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Color _from, Color _to, string _property, ICrono.eType _type)
        : base(_parent, _time, _offset, _function, _loop, _setInitialValueWhenRestart, _type)
    {
        mFrom = _from;
        mTo = _to;
        mProperty = _property;
        mMode = eMode.E_SINGLE;
        // GetComponentsInChildren also returns a matching component on the parent object itself,
        // not only on its children.
        mSkinnedRenderers = mGOParent.GetComponentsInChildren<SkinnedMeshRenderer>();
        mRenderers = mGOParent.GetComponentsInChildren<MeshRenderer>();
    }

    public VisualFXMaterialColorProperty(GameObject _parent, float _time, float _offset, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Color _to, string _property, ICrono.eType _type)
        : base(_parent, _time, _offset, _function, _loop, _setInitialValueWhenRestart, _type)
    {
        mTo = _to;
        mProperty = _property;
        mMode = eMode.E_MULTI;
        mSkinnedRenderers = mGOParent.GetComponentsInChildren<SkinnedMeshRenderer>();
        mRenderers = mGOParent.GetComponentsInChildren<MeshRenderer>();
        mFromSkinnedRenderersMulti = new Color[mSkinnedRenderers.Length];
        mFromRenderersMulti = new Color[mRenderers.Length];

        // One colour is stored per renderer, not per material. If several materials carry the
        // property, the last one in the array wins. A renderer with none keeps the all-zero
        // default, which update never uses because it writes only to materials that have the
        // property.
        for (int i = 0; i < mSkinnedRenderers.Length; ++i)
        {
            SkinnedMeshRenderer child = mSkinnedRenderers[i];

            for (int j = 0; j < child.materials.Length; ++j)
            {                
                if (child.materials[j].HasProperty(mProperty))
                    mFromSkinnedRenderersMulti[i] = child.materials[j].GetColor(mProperty);
            }
        }

        for (int i = 0; i < mRenderers.Length; ++i)
        {
            MeshRenderer child = mRenderers[i];

            for (int j = 0; j < child.materials.Length; ++j)
            {
                if (child.materials[j].HasProperty(mProperty))
                    mFromRenderersMulti[i] = child.materials[j].GetColor(mProperty);
            }
        }
    }

    public override IVisualFX.eVisualFXType Type
    {
        get { return IVisualFX.eVisualFXType.E_MATERIAL_PROPERTY; }
    }

    public override void setInitialValue()
    {

    }

    public override void resetValue()
    {

    }

    public override void updateValue(float _time, float _total)
    {
        if (mProperty != string.Empty)
        {
            Color lNewColor;

            switch (mMode)
            {
                case eMode.E_SINGLE:
                    // The ease value e weights mTo and 1 - e weights the start, across all four
                    // channels including alpha; e.g. e = 0.25 from white to black gives (0.75,
                    // 0.75, 0.75, 1).
                    lNewColor = mTo * mEaseFunction.getValue(_time, _total) + mFrom * (1.0f - mEaseFunction.getValue(_time, _total));

                    // Single mode writes every material without a HasProperty check, unlike multi
                    // mode.
                    for (int i = 0; i < mSkinnedRenderers.Length; ++i)
                    {
                        SkinnedMeshRenderer child = mSkinnedRenderers[i];

                        for (int j = 0; j < child.materials.Length; ++j)
                        {
                            child.materials[j].SetColor(mProperty, lNewColor);
                        }
                    }

                    for (int i = 0; i < mRenderers.Length; ++i)
                    {
                        MeshRenderer child = mRenderers[i];

                        for (int j = 0; j < child.materials.Length; ++j)
                        {
                            child.materials[j].SetColor(mProperty, lNewColor);
                        }
                    }
                    break;
                case eMode.E_MULTI:

                    for (int i = 0; i < mSkinnedRenderers.Length; ++i)
                    {
                        SkinnedMeshRenderer child = mSkinnedRenderers[i];
                        // Recomputed per renderer because each has its own start colour at index
                        // i.
                        lNewColor = mTo * mEaseFunction.getValue(_time, _total) + mFromSkinnedRenderersMulti[i] * (1.0f - mEaseFunction.getValue(_time, _total));

                        for (int j = 0; j < child.materials.Length; ++j)
                        {
                            // Materials lacking the property are left unchanged.
                            if (child.materials[j].HasProperty(mProperty))
                                child.materials[j].SetColor(mProperty, lNewColor);
                        }
                    }

                    for (int i = 0; i < mRenderers.Length; ++i)
                    {
                        MeshRenderer child = mRenderers[i];
                        lNewColor = mTo * mEaseFunction.getValue(_time, _total) + mFromRenderersMulti[i] * (1.0f - mEaseFunction.getValue(_time, _total));

                        for (int j = 0; j < child.materials.Length; ++j)
                        {
                            if (child.materials[j].HasProperty(mProperty))
                                child.materials[j].SetColor(mProperty, lNewColor);
                        }
                    }
                    break;
            }
        }
    }
}
