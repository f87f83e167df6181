/*
 * Keeps an ordered list of IVisualFX effects that callers build through the add* methods, each
 * bound to a GameObject with a duration, a delay, an ease function type, loop and restart flags
 * and a crono type. Callers then step the whole list by calling update() once per frame, poll
 * Updating to learn whether anything still runs, and use finish, disable, reset or the clear
 * overloads to stop or drop effects. Overloads that take no start value read it from the object's
 * current state at the moment of the call. Because Vector and Color values are structs, that start
 * is a snapshot taken then, not when the effect begins after its delay. The list is the only
 * shared state; effects are removed only by the clear overloads.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Holds a flat list of visual effects and drives them as a group or by type; effects are never
/// removed when they finish, only by clear().
/// </summary>
public class VisualFXManager
{
    /// <summary>
    /// Effects in insertion order; positions in this list are the indices changeMovementOffset
    /// takes, and they shift down whenever clear(_go) removes an earlier entry.
    /// </summary>
    private List<IVisualFX> mVisualFXs;

    public VisualFXManager()
    {
        // Created once here and never replaced, so the add* methods and the clear overloads all
        // work on this same list.
        mVisualFXs = new List<IVisualFX>();
    }

    /// <summary>
    /// True while at least one effect still reports Updating; null entries are skipped, and an
    /// empty list gives false.
    /// </summary>
    public bool Updating
    {
        get
        {
            // The getter returns on the first effect that reports Updating, so later entries are
            // not queried; with [A idle, B running, C], C's Updating is never read and the result
            // is true.
            if (mVisualFXs != null)
            {
                for (int i = 0; i < mVisualFXs.Count; ++i)
                {
                    if (mVisualFXs[i] != null)
                    {
                        if (mVisualFXs[i].Updating)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Advances every effect by one step; it must be called each frame for any effect to progress.
    /// </summary>
    public void update()
    {
        // Effects are stepped in list order, so when two effects write the same property on one
        // object in a frame, the one added later writes last.
        if (mVisualFXs != null)
        {
            for (int i = 0; i < mVisualFXs.Count; ++i)
            {
                if (mVisualFXs[i] != null)
                {
                    mVisualFXs[i].update();
                }
            }
        }
    }

    /// <summary>
    /// Asks every effect to finish; null entries are skipped.
    /// </summary>
    public void finish()
    {
        // finish() only forwards the call; finished effects stay in the list and still count for
        // hasFXs().
        if (mVisualFXs != null)
        {
            for (int i = 0; i < mVisualFXs.Count; ++i)
            {
                if (mVisualFXs[i] != null)
                {
                    mVisualFXs[i].finish();
                }
            }
        }
    }

    /// <summary>
    /// Unlike update() and finish(), this does not skip nulls, so a null entry throws here.
    /// </summary>
    public void disable(IVisualFX.eVisualFXType _type)
    {
        // Every entry whose Type matches is disabled, not just the first; with two movement
        // effects on different objects, both stop.
        for (int i = 0; i < mVisualFXs.Count; ++i)
        {
            if (mVisualFXs[i].Type == _type)
            {
                (mVisualFXs[i] as IVisualFX).disable();
            }
        }
    }

    /// <summary>
    /// Same Type filter as disable, and like it this loop does not skip null entries.
    /// </summary>
    public void reset(IVisualFX.eVisualFXType _type)
    {
        for (int i = 0; i < mVisualFXs.Count; ++i)
        {
            if (mVisualFXs[i].Type == _type)
            {
                (mVisualFXs[i] as IVisualFX).reset();
            }
        }
    }

    /// <summary>
    /// Also does not skip null entries.
    /// </summary>
    public void disableAll()
    {
        // Touches every entry regardless of type; a null entry throws here, as in disable(_type).
        for (int i = 0; i < mVisualFXs.Count; ++i)
        {
            (mVisualFXs[i] as IVisualFX).disable();
        }
    }

    /// <summary>
    /// Like disableAll, this resets every entry of every type and does not skip null entries.
    /// </summary>
    public void resetAll()
    {
        for (int i = 0; i < mVisualFXs.Count; ++i)
        {
            (mVisualFXs[i] as IVisualFX).reset();
        }
    }

    /// <summary>
    /// Always removes index 0, once per original element; the count is read once up front because
    /// RemoveAt shrinks the list during the loop.
    /// </summary>
    public void clear()
    {
        // For example, with three effects lCount is 3; each pass removes index 0, leaving two,
        // then one, then none.
        for (int i = 0, lCount = mVisualFXs.Count; i < lCount; ++i)
        {
            mVisualFXs[0] = null;
            mVisualFXs.RemoveAt(0);
        }
    }

    /// <summary>
    /// Removes every effect bound to _go; i is stepped back after each removal so the element
    /// shifted into slot i is not skipped.
    /// </summary>
    public void clear(GameObject _go)
    {
        // For example, with [A on _go, B on _go, C elsewhere]: i=0 removes A and i becomes -1, the
        // loop raises it to 0, B now at index 0 is removed the same way, and C at index 0 is kept.
        for (int i = 0; i < mVisualFXs.Count; ++i)
        {
            // Entries are matched by their GO property, so every effect bound to that object is
            // removed whatever its type.
            if (mVisualFXs[i].GO == _go)
            {
                mVisualFXs.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Counts entries, not running effects: since finished effects stay listed, this can be true
    /// while Updating is false.
    /// </summary>
    public bool hasFXs()
    {
        return mVisualFXs.Count > 0;
    }

    /// <summary>
    /// Both endpoints come from the caller and nothing is read from _parent here; _local is passed
    /// through to the effect unchanged.
    /// </summary>
    public void addMovement(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Vector3 _from, Vector3 _to, bool _local = false, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        mVisualFXs.Add(new VisualFXTransformMovement(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _from, _to, _local, _type));
    }

    /// <summary>
    /// Starts from the current world or local position, chosen to match _local, so the first frame
    /// does not jump.
    /// </summary>
    public void addMovement(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Vector3 _to, bool _local = false, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        // The start is read from the same space the effect will write to, so a world-space effect
        // starts at transform.position and a local one at transform.localPosition.
        if (!_local)
            mVisualFXs.Add(new VisualFXTransformMovement(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _parent.transform.position, _to, _local, _type));
        else
            mVisualFXs.Add(new VisualFXTransformMovement(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _parent.transform.localPosition, _to, _local, _type));
    }

    /// <summary>
    /// Explicit start and end; _amplitude and _height are passed through to the effect unchanged.
    /// </summary>
    public void addSinMovement(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Vector3 _from, Vector3 _to, float _amplitude, float _height, bool _local = false, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        mVisualFXs.Add(new VisualFXTransformSinMovement(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _from, _to, _amplitude, _height, _local, _type));
    }

    /// <summary>
    /// Same choice of starting point as addMovement: world position, or local position when _local
    /// is set.
    /// </summary>
    public void addSinMovement(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Vector3 _to, float _amplitude, float _height, bool _local = false, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        if (!_local)
            mVisualFXs.Add(new VisualFXTransformSinMovement(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _parent.transform.position, _to, _amplitude, _height, _local, _type));
        else
            mVisualFXs.Add(new VisualFXTransformSinMovement(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _parent.transform.localPosition, _to, _amplitude, _height, _local, _type));
    }

    /// <summary>
    /// Explicit sizes; nothing is read from the object, so no RectTransform is looked up here.
    /// </summary>
    public void addSizeDelta(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Vector2 _from, Vector2 _to, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        mVisualFXs.Add(new VisualFXTransformSizeDelta(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _from, _to, _type));
    }

    /// <summary>
    /// The start value is the RectTransform's current
    /// sizeDelta.
    /// </summary>
    public void addSizeDelta(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Vector2 _to, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        // sizeDelta is a Vector2 struct, so the start size is copied now; a layout change during
        // the delay does not move it.
        mVisualFXs.Add(new VisualFXTransformSizeDelta(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _parent.GetComponent<RectTransform>().sizeDelta, _to, _type));
    }

    /// <summary>
    /// The effect receives only _offsets and the timing arguments; no start position is read from
    /// the object here.
    /// </summary>
    public void addMovementOffset(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Vector3 _offsets, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        mVisualFXs.Add(new VisualFXMovementOffset(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _offsets, _type));
    }

    /// <summary>
    /// The spline is handed to the effect as is; no start position is read from _parent here.
    /// </summary>
    public void addMovementBezierSpline(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, BezierSpline _spline, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        mVisualFXs.Add(new VisualFXMovementBezierSpline(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _spline, _type));
    }

    /// <summary>
    /// The entry at iFXIdx must be a VisualFXMovementOffset, or the cast throws; an index out of
    /// range is ignored. The type argument is not passed to Change.
    /// </summary>
    public void changeMovementOffset(int iFXIdx, GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Vector3 _offsets, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        // Indices follow insertion order among all effect types; with three entries, 3 and -1 are
        // both ignored and nothing changes.
        if (iFXIdx >= 0 && iFXIdx < mVisualFXs.Count)
        {
            VisualFXMovementOffset lMO = (VisualFXMovementOffset)mVisualFXs[iFXIdx];
            // Change updates the existing effect in place, so its position in the list and any
            // index held elsewhere stay valid.
            lMO.Change(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _offsets);
        }
    }

    /// <summary>
    /// Explicit start and end scale; nothing is read from _parent here.
    /// </summary>
    public void addScale(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Vector3 _from, Vector3 _to, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        mVisualFXs.Add(new VisualFXTransformScale(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _from, _to, _type));
    }

    public void addScale(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Vector3 _to, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        // The start is localScale, so this overload always starts from scale relative to the
        // parent.
        mVisualFXs.Add(new VisualFXTransformScale(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _parent.transform.localScale, _to, _type));
    }

    /// <summary>
    /// Nothing is added when the object has no Image, so hasFXs() and Updating behave as if no call
    /// was made.
    /// </summary>
    public void addFillAmount(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, float _from, float _to, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        if (_parent.GetComponent<Image>() != null)
        {
            mVisualFXs.Add(new VisualFXImageFillAmount(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _from, _to, _type));
        }
    }

    /// <summary>
    /// Starts from the Image's current fillAmount.
    /// </summary>
    public void addFillAmount(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, float _to, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        if (_parent.GetComponent<Image>() != null)
        {
            mVisualFXs.Add(new VisualFXImageFillAmount(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _parent.GetComponent<Image>().fillAmount, _to, _type));
        }
    }

    public void addUVs(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Vector2 _offsets, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        mVisualFXs.Add(new VisualFXTextureAnimateUVs(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _offsets, _type));
    }

    /// <summary>
    /// Explicit start and end angles; the shortest flag is passed through to the effect unchanged.
    /// </summary>
    public void addRotation(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Vector3 _from, Vector3 _to, bool shortest, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        mVisualFXs.Add(new VisualFXTransformRotation(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _from, _to, shortest, _type));
    }

    public void addRotation(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Vector3 _to, bool shortest, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        // The start comes from localEulerAngles, which Unity reports in the 0 to 360 range, so an
        // object set to -90 on an axis starts from 270 on that axis.
        mVisualFXs.Add(new VisualFXTransformRotation(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _parent.transform.localEulerAngles, _to, shortest, _type));
    }

    /// <summary>
    /// Unlike the overload that reads the Light's colour, this one adds the effect without checking
    /// for a Light component.
    /// </summary>
    public void addLightColor(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Color _from, Color _to, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        mVisualFXs.Add(new VisualFXLightColor(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _from, _to, _type));
    }

    /// <summary>
    /// Nothing is added without a Light component. The overload with an explicit _from does not
    /// check this.
    /// </summary>
    public void addLightColor(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Color _to, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        if (_parent.GetComponent<Light>() != null)
        {
            // The Light's colour is copied now as the start, so later colour changes during the
            // delay are not picked up.
            mVisualFXs.Add(new VisualFXLightColor(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _parent.GetComponent<Light>().color, _to, _type));
        }
    }

    /// <summary>
    /// Explicit colours; unlike the overload without _from, this one adds the effect without
    /// checking for a MeshRenderer.
    /// </summary>
    public void addMeshRendererMaterialColor(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Color _from, Color _to, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        mVisualFXs.Add(new VisualFXMeshRendererMaterialColor(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _from, _to, _type));
    }

    /// <summary>
    /// Reading .material on a MeshRenderer gives it its own material instance; the current colour
    /// is the start value.
    /// </summary>
    public void addMeshRendererMaterialColor(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Color _to, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        if (_parent.GetComponent<MeshRenderer>() != null)
        {
            mVisualFXs.Add(new VisualFXMeshRendererMaterialColor(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _parent.GetComponent<MeshRenderer>().material.color, _to, _type));
        }
    }

    /// <summary>
    /// This overload does not check for a GlowEffect component before adding the effect.
    /// </summary>
    public void addGlowEffectColor(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Color _from, Color _to, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        mVisualFXs.Add(new VisualFXGlowEffect(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _from, _to, _type));
    }

    public void addGlowEffectColor(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Color _to, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        // Nothing is added when the object has no GlowEffect; otherwise its current glowTint is
        // copied as the start colour.
        if (_parent.GetComponent<GlowEffect>() != null)
        {
            mVisualFXs.Add(new VisualFXGlowEffect(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _parent.GetComponent<GlowEffect>().glowTint, _to, _type));
        }
    }

    /// <summary>
    /// Explicit alpha range; no component is looked up here.
    /// </summary>
    public void addAlpha(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, float _from, float _to, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        mVisualFXs.Add(new VisualFXCanvasAlpha(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _from, _to, _type));
    }

    public void addAlpha(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, float _to, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        // -1 is passed as the from value in place of a real alpha.
        mVisualFXs.Add(new VisualFXCanvasAlpha(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, -1.0f, _to, _type));
    }

    /// <summary>
    /// Explicit start and end only; there is no overload that reads the current value, and no Light
    /// check is made here.
    /// </summary>
    public void addLightIntensity(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, float _from, float _to, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        mVisualFXs.Add(new VisualFXLightIntensity(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _from, _to, _type));
    }

    /// <summary>
    /// As with light intensity, both values come from the caller and no component is checked here.
    /// </summary>
    public void addLightStrength(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, float _from, float _to, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        mVisualFXs.Add(new VisualFXLightStrength(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _from, _to, _type));
    }

    /// <summary>
    /// The property name is passed through unchanged with the explicit values; nothing is read from
    /// the material here.
    /// </summary>
    public void addMaterialProperty(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, float _from, float _to, string _property, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        mVisualFXs.Add(new VisualFXMaterialProperty(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _from, _to, _property, _type));
    }

    public void addMaterialProperty(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, float _to, string _property, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        // Only _to and _property are passed, so any start value is obtained by
        // VisualFXMaterialProperty, not by this manager.
        mVisualFXs.Add(new VisualFXMaterialProperty(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _to, _property, _type));
    }

    /// <summary>
    /// Explicit colours with a property name; no renderer or material is looked up here.
    /// </summary>
    public void addMaterialColorProperty(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Color _from, Color _to, string _property, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        mVisualFXs.Add(new VisualFXMaterialColorProperty(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _from, _to, _property, _type));
    }

    public void addMaterialColorProperty(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, Color _to, string _property, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        // As with the float variant, no start colour is passed, so VisualFXMaterialColorProperty
        // has to obtain it.
        mVisualFXs.Add(new VisualFXMaterialColorProperty(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _to, _property, _type));
    }

    /// <summary>
    /// Takes no start or end values; only the timing, ease, loop and crono arguments reach the
    /// effect.
    /// </summary>
    public void addScroll(GameObject _parent, float _time, float _delay, IEaseFunction.eType _function, bool _loop, bool _setInitialValueWhenRestart, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        mVisualFXs.Add(new VisualFXScroll(_parent, _time, _delay, _function, _loop, _setInitialValueWhenRestart, _type));
    }
}
