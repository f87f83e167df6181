using UnityEngine;


/// <summary>
/// 	Algorithm to apply to the object FX
/// </summary>
public abstract class IVisualFX
{
    //	Abstract class in charge of managing the visual effects on the objects 
    //	It defines all algorithms objects must be following.
    //	Implementing IVisualFX 

    protected bool mEnabled = true;
    protected GameObject mGOParent;

    //Crono
    protected ICrono mCrono;
    protected IEaseFunction.eType mCurrentFunctionID = IEaseFunction.eType.E_UNKNOWN;

    //Moving function
    protected IEaseFunction mEaseFunction;

    private float mTime;

    private bool mLoop;

    private float mOffset;

    private bool mSetInitialValueWhenRestart;

    /// <summary>
    /// 	Visual Effect Types
    /// </summary>
    public enum eVisualFXType
    {
        E_ALPHA,
        E_MOVEMENT,
        E_MOVEMENT_OFFSET,
        E_MOVEMENT_BEZIER_SPLINE,
        E_ROTATION,
        E_SCALE,
        E_SIZE_DELTA,
        E_TEXTURE_ANIMATE_UVS,
        E_LIGHT_COLOR,
        E_LIGHT_INTENSITY,
        E_LIGHT_STRENGTH,
        E_MESH_RENDERER_COLOR,
        E_GLOW_EFFECT,
        E_MATERIAL_PROPERTY,        //	This one allows apply visual effects to a particular material shader property. 
        E_MATERIAL_COLOR_PROPERTY,  //	This one allows apply visual effects to a particular material color shader property. 
        E_FILL_AMOUNT,      //	Apply a visual effSect to the property fillAmount of the GUI Image for cool loadings bars, visual counters, etc.
        E_SCROLL,
        E_NONE
    };

    /// <summary>
    /// Init runs before the subclass constructor body, so setInitialValue sees the subclass fields
    /// at their defaults.
    /// </summary>
    public IVisualFX(GameObject _parent, float _time, float _offset, IEaseFunction.eType _function, bool _loop, 
                     bool _setInitialValueWhenRestart, ICrono.eType _type = ICrono.eType.E_FIXED)
    {
        Init(_parent, _time, _offset, _function, _loop, _setInitialValueWhenRestart, _type);
    }

    public GameObject GO
    {
        get
        {
            return mGOParent;
        }
    }

    public bool Updating
    {
        get
        {
            return mCrono != null && !mCrono.Finished;
        }
    }


    /// <summary>
    /// 	Returns the type of visual effect.
    /// </summary>
    /// <value>The type.</value>
    public virtual eVisualFXType Type
    {
        get
        {
            return eVisualFXType.E_NONE;
        }
    }

    /// <summary>
    /// 	Inits a new visual effect
    /// </summary>
    protected void Init(GameObject _parent, float _time, float _offset, IEaseFunction.eType _function, bool _loop, 
                        bool _setInitialValueWhenRestart, ICrono.eType _type)
    {
        mGOParent = _parent;

        mTime = _time;
        mOffset = _offset;

        mLoop = _loop;

        // The ease function is only recreated when the type changes, so re-running Init keeps the
        // existing instance.
        if (mCurrentFunctionID != _function)
        {
            mEaseFunction = IEaseFunction.create(_function);
            mCurrentFunctionID = _function;
        }


        // A non-zero offset is a delay: the clock first runs for the offset, and update then
        // restarts it with the real duration.
        if (mCrono == null)
            mCrono = ICrono.newCrono(_offset != 0 ? _offset : _time, _type);

        else
            mCrono.reset(_offset != 0 ? _offset : _time);

        mSetInitialValueWhenRestart = _setInitialValueWhenRestart;
        setInitialValue();
    }

    /// <summary>
    /// 	Updates the visual effect
    /// </summary>
    public void update()
    {
        // Waiting out the delay; no value is applied until the offset clock finishes.
        if (mCrono != null && mOffset != 0)
        {
            if (mCrono.Finished)
            {
                mOffset = 0;
                mCrono.reset(mTime);
            }
        }
        else
        {
            if (mCrono != null)
            {
                //Last update
                if (mTime == 0)
                {
                    // A zero duration jumps straight to the end value, progress 1 of 1, and then
                    // stops.
                    updateValue(1.0f, 1.0f);
                    mCrono = null;
                }
                else
                {
                    if (mGOParent != null)
                    {
                        if (!mCrono.Finished)
                        {
                            // When disabled, the effect is driven to its end value instead of the
                            // clock time.
                            updateValue(mEnabled? mCrono.CurrentTime : mTime, mTime);
                        }
                        else
                        {
                            // Applies the exact end value once so the last frame is not left short
                            // of the target.
                            updateValue(mTime, mTime);

                            if (!mLoop)
                                mCrono = null;
                            else
                            {
                                // Looping restarts with mTime, not the offset, so the delay only
                                // happens once.
                                mCrono.reset(mTime);

                                //Reset use to be use to make loop and the whe should go back to the original values because there are some visual fx that overwrite the current values
                                if (mSetInitialValueWhenRestart)
                                    this.setInitialValue();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    ///     Finish the visual fx
    /// </summary>
    public void finish()
    {
        // Shortens the clock so the next update sees it finished and applies the end value.
        if(mCrono != null)
            mCrono.finish();
    }

    /// <summary>
    /// 	Disable the visual FX blocking its update. 
    /// </summary>
    public void disable()
    {
        mEnabled = false;
    }


    /// <summary>
    /// 	Sets the values associated to each visual effect
    /// </summary>
    public abstract void updateValue(float _time, float _total);

    /// <summary>
    /// 	Sets the initial values associated to each visual effect
    /// </summary>
    public abstract void setInitialValue();

    /// <summary>
    /// Resets the visual fx
    /// </summary>
    /// <example>If the game objects has changed, the visual fx will need reset so it works with the new game object.</example>
    public void reset()
    {
        resetValue();
    }

    /// <summary>
    /// 	Resets the visual effect associated to the game object
    /// </summary>
    public abstract void resetValue();

}
