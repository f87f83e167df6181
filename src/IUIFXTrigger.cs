/*
 * Base for effects started by a named trigger. Subclasses implement execute(trigger), and whenever
 * mFXs holds a VisualFXManager the overridable Update advances it each frame. Time and Delay are
 * serialized without the 0 to 6 range used by the appear and disappear bases, and both FXTime and
 * TriggerName can be changed at runtime.
 */
using UnityEngine;

public abstract class IUIFXTrigger : MonoBehaviour
{
    [SerializeField] protected string Trigger = string.Empty;

    [SerializeField]
    protected float Time = 0.0f;
    [SerializeField]
    protected float Delay = 0.0f;
    protected VisualFXManager mFXs = null;

    //-------------------------------------------------------------------------------------
    public string TriggerName
    {
        get
        {
            return Trigger;
        }
        set
        {
            Trigger = value;
        }
    }
    //-------------------------------------------------------------------------------------
    public bool Updating
    {
        get
        {
            return (mFXs != null) ? mFXs.Updating : false;
        }
    }
    //-------------------------------------------------------------------------------------
    public float FXTime
    {
        get
        {
            return Time;
        }
        set
        {
            Time = value;
        }
    }
    //-------------------------------------------------------------------------------------
    public abstract void execute(string _trigger = "");
    //-------------------------------------------------------------------------------------
    // Para poder llamar desde fuera con un time custom.
    public void execute(float _timeOverride, string _trigger = "")
    {
        // The override is written into Time, so it stays in effect for every later execute call
        // and FXTime reports it.
        Time = _timeOverride;
        execute(_trigger);
    }
    //-------------------------------------------------------------------------------------
    public void stop(string _trigger = "")
    {
        // An empty Trigger lets any request stop the effect; otherwise only a matching name does.
        // For example, Trigger "hit" ignores both stop("") and stop("idle").
        if (Trigger.Length == 0 || _trigger == Trigger)
        {
            if (mFXs != null)
            {
                mFXs.resetAll();
                mFXs = null;
            }
        }
    }

    //-------------------------------------------------------------------------------------
    public virtual void Update()
    {
        if (mFXs != null)
            mFXs.update();
    }

}  //	class IUIFXTrigger
