/*
 * Eases one named float property on the materials of MeshRenderer and SkinnedMeshRenderer
 * components under the parent object, clamping each written value to the range 0 to 1. The
 * constructors collect each matching renderer's material array once into mMaterials. updateValue
 * later writes to those stored arrays rather than querying the renderers again. Single mode blends
 * from one given start value for all materials. Multi mode blends from a start value read per
 * renderer at construction, kept at the same index as its material array.
 */
using UnityEngine;
using System.Collections.Generic;

public class VisualFXMaterialProperty : IVisualFX
{
    private enum eMode
    {
        E_SINGLE = 0,
        E_MULTI
    }

    private float mFrom = 1.0f;
    private float[] mFromSkinnedRenderersMulti;
    private float[] mFromRenderersMulti;
    private float mTo;
    private float mInitialValue = 1.0f;
    private string mProperty = string.Empty;
    private eMode mMode = new eMode();
    /// <summary>
    /// One entry per matching renderer, in the order GetComponentsInChildren returned them;
    /// mFromRenderersMulti shares this indexing.
    /// </summary>
    private List<Material[]> mMaterials;

    public VisualFXMaterialProperty(GameObject _parent, float _time, float _offset, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, float _from, float _to, string _property, ICrono.eType _type)
        : base(_parent, _time, _offset, _function, _loop, _setInitialValueWhenRestart, _type)
    {
        mFrom = _from;
        mTo = _to;
        mProperty = _property;
        mMode = eMode.E_SINGLE;
        mMaterials = new List<Material[]>();

        Renderer[] lRenderers = mGOParent.GetComponentsInChildren<Renderer>();

        for (int i = 0; i < lRenderers.Length; ++i)
        {
            System.Type lType = lRenderers[i].GetType();


            // Exact type comparison, so other renderer kinds and any subclass of these two types
            // are skipped.
            if (lType == typeof(MeshRenderer) || lType == typeof(SkinnedMeshRenderer))
            {
                mMaterials.Add(lRenderers[i].materials);
            }
        }
    }

    public VisualFXMaterialProperty(GameObject _parent, float _time, float _offset, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, float _to, string _property, ICrono.eType _type)
        : base(_parent, _time, _offset, _function, _loop, _setInitialValueWhenRestart, _type)
    {
        mTo = _to;
        mProperty = _property;
        mMode = eMode.E_MULTI;
        mMaterials = new List<Material[]>();

        Renderer[] lRenderers = mGOParent.GetComponentsInChildren<Renderer>();

        for (int i = 0; i < lRenderers.Length; ++i)
        {
            System.Type lType = lRenderers[i].GetType();


            if (lType == typeof(MeshRenderer) || lType == typeof(SkinnedMeshRenderer))
            {
                mMaterials.Add(lRenderers[i].materials);
            }
        }

        // The last material in an array that has the property sets that renderer's start value.
        // With none, the start stays 0 and is never written, because update checks HasProperty in
        // multi mode.
        mFromRenderersMulti = new float[mMaterials.Count];
        for (int i = 0; i < mMaterials.Count; ++i)
        {
            for (int j = 0; j < mMaterials[i].Length; ++j)
            {
                if (mMaterials[i][j].HasProperty(mProperty))
                    mFromRenderersMulti[i] = mMaterials[i][j].GetFloat(mProperty);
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
            // The 0.5 is overwritten in both modes before it is used.
            float lFinalAlpha = 0.5f;

            switch (mMode)
            {
                case eMode.E_SINGLE:
                    lFinalAlpha = mTo * mEaseFunction.getValue(_time, _total) + mFrom * (1.0f - mEaseFunction.getValue(_time, _total));

                    // Clamp to 0..1; e.g. start 0.2, end 1.4: e = 0.5 gives 0.8, while e = 1 gives
                    // 1.4, written as 1.
                    if (lFinalAlpha < 0.0f)
                        lFinalAlpha = 0.0f;
                    else if (lFinalAlpha > 1.0f)
                        lFinalAlpha = 1.0f;

                    for (int i = 0; i < mMaterials.Count; ++i)
                    {
                        Material[] lMaterial = mMaterials[i];

                        if (lMaterial != null)
                        {
                            for (int j = 0; j < lMaterial.Length; ++j)
                            {
                                // Single mode has no HasProperty check, so every stored material
                                // gets the value.
                                lMaterial[j].SetFloat(mProperty, lFinalAlpha);
                            }
                        }
                    }
                    break;
                case eMode.E_MULTI:

                    for (int i = 0; i < mMaterials.Count; ++i)
                    {
                        Material[] lMaterial = mMaterials[i];

                        if (lMaterial != null)
                        {
                            // The start value comes from index i, matching the material array
                            // stored at that position.
                            lFinalAlpha = mTo * mEaseFunction.getValue(_time, _total) + mFromRenderersMulti[i] * (1.0f - mEaseFunction.getValue(_time, _total));

                            if (lFinalAlpha < 0.0f)
                                lFinalAlpha = 0.0f;
                            else if (lFinalAlpha > 1.0f)
                                lFinalAlpha = 1.0f;

                            for (int j = 0; j < lMaterial.Length; ++j)
                            {
                                if (lMaterial[j].HasProperty(mProperty))
                                    lMaterial[j].SetFloat(mProperty, lFinalAlpha);
                            }
                        }
                    }
                    break;
            }
        }
    }
}
