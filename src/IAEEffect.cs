using UnityEngine;
using SimpleJSON;

/// <summary>
/// Base for timed effects that are driven by timeline events and configured from a JSON string.
/// </summary>
public abstract class IAEEffect
{
    /// <summary>
    /// The m_k event JS on_ data.
    /// </summary>
    protected JSONNode m_kEventJSONData;

    /// <summary>
    /// The m_k affected game object.
    /// </summary>
    protected GameObject m_kAffectedGO;
    /// <summary>
    /// The m_k assigned event.
    /// </summary>
    protected AEEventsController.AETimeLineEvent m_kAssignedEvent;

    /// <summary>
    /// The m_k related event with this.
    /// </summary>
    protected AEEventsController.AETimeLineEvent m_kRelatedEventWithThis;
    /// <summary>
    /// The m_k events controller.
    /// </summary>
    protected AEEventsController m_kEventsController;

    protected IAEEffect()
    {
    }

    /// <summary>
    /// Gets the get JSO n_ params.
    /// </summary>
    /// <value>The get JSO n_ params.</value>
    public JSONNode GetJSONParams
    {
        get { return m_kEventJSONData; }
    }

    /// <summary>
    /// Gets the name of the get effect.
    /// </summary>
    /// <value>The name of the get effect.</value>
    public abstract string GetEffectName { get; }

    /// <summary>
    /// Gets a value indicating whether this instance is execute once.
    /// </summary>
    /// <value><c>true</c> if this instance is execute once; otherwise, <c>false</c>.</value>
    public abstract bool IsExecuteOnce { get; }

    /// <summary>
    /// Configure the specified effect.
    /// </summary>
    /// <param name="kAffectedGO">K affected game object.</param>
    public void ConfigureEffect(GameObject kAffectedGO, AEEventsController.AETimeLineEvent kAssignedEvent, 
        string strJSONParams, AEEventsController kEventsController)
    {
        m_kAffectedGO = kAffectedGO;
        m_kAssignedEvent = kAssignedEvent;
        // strJSONParams is parsed on every configure call, so reconfiguring replaces all earlier
        // settings.
        m_kEventJSONData = JSONNode.Parse(strJSONParams);
        m_kEventsController = kEventsController;
        // Called after every field is assigned so subclasses can read the parsed JSON, the
        // affected object and the controller.
        ConfigureInternals();
    }

    /// <summary>
    /// Configures the internals.
    /// </summary>
    public abstract void ConfigureInternals();
    /// <summary>
    /// Resets the event.
    /// </summary>
    public abstract void ResetEffect();

    /// <summary>
    /// Updates the event.
    /// </summary>
    /// <param name="pTargetGO">P target game object.</param>
    public abstract void UpdateEvent(GameObject pTargetGO);


    /// <summary>
    /// Sets the event related to this.
    /// </summary>
    /// <param name="kRelatedEvent">K related event.</param>
    public virtual void SetEventRelatedToThis(AEEventsController.AETimeLineEvent kRelatedEvent)
    {
        // Links another timeline event to this effect; a later call overwrites the earlier link,
        // and until this is called GetEventRelatedToThis returns null.
        m_kRelatedEventWithThis = kRelatedEvent;
    }

    /// <summary>
    /// Gets the event related to this.
    /// </summary>
    /// <returns>The event related to this.</returns>
    public AEEventsController.AETimeLineEvent GetEventRelatedToThis()
    {
        return m_kRelatedEventWithThis;
    }
}
