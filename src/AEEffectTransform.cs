/*
 * Moves and turns the affected object over a timeline event, sampling an eased interpolation from
 * a starting pose toward a goal chosen by the PositionTo and RotateTo settings.
 * SetEventRelatedToThis finds the pose this event starts from by replaying every earlier
 * TransformDest event in the chain, oldest first, each sampled at the moment the next one begins.
 * UpdateEvent then samples this event at the controller's current time from that starting pose and
 * writes the result to the transform. ConfigureInternals must run before either, because it builds
 * the curve modifier that CalculateTransformMoment reads.
 */
using UnityEngine;
using SimpleJSON;

/// <summary>
/// 
/// Class AEEffectTransform.
/// AEEffectTransform
/// 
/// </summary>
public class AEEffectTransform : IAEEffect
{
    /// <summary>
    /// Eases the linear event progress; CalculateTransformMoment uses this one instance for every
    /// event it samples, including the earlier events that SetEventRelatedToThis replays.
    /// </summary>
    private AEEffectCurveModifier m_kTranslationCurveModifier = null;        // Curve modifier of the translation

    /// <summary>
    /// Pose this event starts from, computed by SetEventRelatedToThis and used as the initial pose
    /// on every UpdateEvent.
    /// </summary>
    private Vector3 m_fOffsetPosition = default(Vector3);
    private Quaternion m_fOffsetRotation = default(Quaternion);

    private Vector3 m_kNewPosition = Vector3.zero;
    private Quaternion m_kNewRotation = Quaternion.identity;

    /// <summary>
    /// Fraction of the way toward the goal at which the event ends; 1 reaches the goal and 0.5
    /// stops halfway.
    /// </summary>
    private float m_fCurrentTransformDest;
    private string m_strPositionTo;
    private string m_strRotateTo;

    /// <summary>
    /// Initializes a new instance of the <see cref="AEEffectTransform"/> class.
    /// </summary>
    public AEEffectTransform()
    {
    }

    /// <summary>
    /// Override for GetEffectName.
    /// </summary>
    public override string GetEffectName
    {
        get
        {
            return "AEEffectTransform";
        }
    }

    public override bool IsExecuteOnce
    {
        get { return false; }
    }

    /// <summary>
    /// Configures the internals.
    /// </summary>
    public override void ConfigureInternals()
    {
        int iEffectCurveIndex = m_kEventJSONData["CurveIndex"].AsInt;
        // The integer index is cast straight to the curve type enum.
        m_kTranslationCurveModifier = new AEEffectCurveModifier((AEEffectCurveModifier.ECurveModifierType)iEffectCurveIndex);

        m_fOffsetPosition = default(Vector3);
        m_fOffsetRotation = default(Quaternion);

        m_fCurrentTransformDest = m_kEventJSONData["TransformDest"].AsFloat;
        m_strPositionTo = (string)m_kEventJSONData["PositionTo"];
        m_strRotateTo = (string)m_kEventJSONData["RotateTo"];
    }

    /// <summary>
    /// Resets effect data.
    /// </summary>
    public override void ResetEffect()
    {
    }

    /// <summary>
    /// Returns the pose at fSamplingTime without touching any transform, which is what lets
    /// SetEventRelatedToThis replay past events; it reads only this effect's curve modifier and
    /// assigned targets besides its arguments.
    /// </summary>
    public void CalculateTransformMoment
    (
        AEEventsController.AETimeLineEvent kRelatedEvent,
        double fSamplingTime,
        Vector3 kInitPosition, Quaternion kInitRotation,
        float fCurrentTransformDest, string strPositionTo, string strRotateTo,
        out Vector3 kPositionMoment, out Quaternion kRotationMoment
    )
    {
        Vector3 kTargetPosition = Vector3.zero;
        Vector3 kLookTargetPosition = Vector3.zero;
        Quaternion kTargetRotation = Quaternion.identity;

        // Any PositionTo value other than the three handled here leaves the goal at the world
        // origin.
        if (strPositionTo == "InitPos")
        {
            // Target position is the one in the initial position
            kLookTargetPosition = kRelatedEvent.m_kAssignedTimeLineAction.m_kStartingPosition;
            Vector3 kDirInitScenePos = (kLookTargetPosition - kInitPosition);
            // Example: moving from (0,0,10) back toward a starting position of (0,0,0) with
            // TransformDest 0.5 gives (0,0,5).
            kTargetPosition = kInitPosition + (kDirInitScenePos * fCurrentTransformDest);
        }
        else if (strPositionTo == "TargetAverage")
        {
            // Checks if there is any target to go
            if (kRelatedEvent.m_kAssignedTimeLineAction.m_kTargets.Count > 0)
            {
                // Target position is the average of the defined targets
                Vector3 kTargetsPositionAverage = Vector3.zero;
                // The average is taken over this effect's assigned action's targets, and the goal
                // is measured from the action's starting position, not from kInitPosition.
                for (int i = 0; i < m_kAssignedEvent.m_kAssignedTimeLineAction.m_kTargets.Count; i++)
                {
                    kTargetsPositionAverage += m_kAssignedEvent.m_kAssignedTimeLineAction.m_kTargets[i].transform.position;
                }

                kTargetsPositionAverage /= m_kAssignedEvent.m_kAssignedTimeLineAction.m_kTargets.Count;
                Vector3 kDirScenePosTargetsPositionAverage = (kTargetsPositionAverage - kRelatedEvent.m_kAssignedTimeLineAction.m_kStartingPosition);
                kLookTargetPosition = kRelatedEvent.m_kAssignedTimeLineAction.m_kStartingPosition;
                kLookTargetPosition += kDirScenePosTargetsPositionAverage * fCurrentTransformDest;
                kTargetPosition = kLookTargetPosition;
            }
            else
            {
                // With no targets to average, control falls into the single-target case below.
                strPositionTo = "Target";
            }
        }

        if (strPositionTo == "Target")
        {
            // Checks if there is any target to go
            if (kRelatedEvent.m_kAssignedTimeLineAction.m_kTarget != null)
            {
                // Target position is the one of the defined target
                kLookTargetPosition = kRelatedEvent.m_kAssignedTimeLineAction.m_kTarget.transform.position;

                // Shortens the approach by half the depth of each box collider plus its centre z
                // offset, so the two bodies stop at their surfaces instead of overlapping.
                float fLookTargetCompensation = 0f;

                // Apply compensation to the target to let's avoid this situation
                //  -> (C) __-> Target <(Z of collider) -__ (Z of collider) -__ (R)....(X) Target                

                if (kRelatedEvent.m_kAssignedTimeLineAction.m_kTarget != null)
                {
                    BoxCollider kTargetCollider = kRelatedEvent.m_kAssignedTimeLineAction.m_kTarget.GetComponentInChildren<BoxCollider>();

                    if (kTargetCollider != null)
                    {
                        fLookTargetCompensation += kTargetCollider.bounds.size.z * 0.5f;
                        fLookTargetCompensation += kTargetCollider.center.z;
                    }
                }

                if (kRelatedEvent.m_kAssignedTimeLineAction.m_kAffectedGO != null)
                {
                    BoxCollider kAffectedCollider = kRelatedEvent.m_kAssignedTimeLineAction.m_kAffectedGO.GetComponentInChildren<BoxCollider>();

                    if(kAffectedCollider != null)
                    {
                        fLookTargetCompensation += kAffectedCollider.bounds.size.z * 0.5f;
                        fLookTargetCompensation += kAffectedCollider.center.z;
                    }
                }

                Vector3 kLookTargetDir = kLookTargetPosition - kInitPosition;            
                // Example: a target 10 away with both colliders 2 deep and centred gives
                // compensation 2 and distance 8; TransformDest 0.5 then puts the goal 4 from the
                // start. The clamp keeps a large compensation from putting the goal behind the
                // start.
                float dist = kLookTargetDir.magnitude - fLookTargetCompensation;
                if (dist < 0f)
                {
                    dist = 0f;
                }

                kLookTargetPosition = kInitPosition + (kLookTargetDir.normalized * dist);
                                
                kLookTargetDir = kLookTargetPosition - kInitPosition;
                kTargetPosition = kInitPosition + (kLookTargetDir * fCurrentTransformDest);
            }
            else
            {
                // Without a current target the object stays where it starts.
                kLookTargetPosition = kInitPosition;
                kTargetPosition = kInitPosition;
            }
        }
        
        // A RotateTo value not matched by any of these checks keeps the identity rotation.
        if (strRotateTo == "Nothing")
        {
            // No rotation
            kTargetRotation = kInitRotation;
        }
        
        if (strRotateTo == "Target")
        {
            // Target rotation is the one looking to the other target
            Vector3 kLookingDir = kTargetPosition - kInitPosition;

            if (kRelatedEvent.m_kAssignedTimeLineAction.m_kTarget != null)
            {
                // When a target exists, looking at the target itself takes precedence over looking
                // at the computed goal.
                kLookingDir = kRelatedEvent.m_kAssignedTimeLineAction.m_kTarget.transform.position - kInitPosition;
            }

            // Flattening limits the turn to yaw; a target straight above or below gives a zero
            // vector, and the initial rotation is then kept.
            kLookingDir.y = 0f;
            kLookingDir.Normalize();

            if(kLookingDir != Vector3.zero)
            {
                kTargetRotation = Quaternion.LookRotation(kLookingDir);
            }
            else
            {
                kTargetRotation = kInitRotation;
            }
        }
        else if (strRotateTo == "Origin")
        {
            // Target rotation is the starting rotation of the action
            kTargetRotation = kRelatedEvent.m_kAssignedTimeLineAction.m_kStartingRotation;
        }
        
        // Receives params to use in calculations
        double fEventStarting = kRelatedEvent.GetStartingTimeProcessed();
        double fEventCurrentTime = fSamplingTime - fEventStarting;
        float fEventPercent = (float)(fEventCurrentTime / kRelatedEvent.GetDurationTimeProcessed());

        // Percent Fix Min
        if (fEventPercent < 0f)
        {
            fEventPercent = 0f;
        }

        // Percent Fix Max
        if (fEventPercent > 1f)
        {
            fEventPercent = 1f;
        }

        // Clamped both before and after the curve, so a curve that overshoots cannot push the pose
        // past the start or the goal.
        fEventPercent = m_kTranslationCurveModifier.GetDeltaProcessed(fEventPercent);

        // Percent Fix Min
        if (fEventPercent < 0f)
        {
            fEventPercent = 0f;
        }

        // Percent Fix Max
        if (fEventPercent > 1f)
        {
            fEventPercent = 1f;
        }

        // And Lerp!!! The Transform way
        Vector3 kDirScenePos = (kTargetPosition - kInitPosition);
        kPositionMoment = kInitPosition + (kDirScenePos * fEventPercent);

        // Rotation runs twice as fast as position: at an eased progress of 0.3 it is 60% turned,
        // and from 0.5 onward it has fully reached the target rotation.
        float kPercentVelocity = (fEventPercent * 2f);

        if(kPercentVelocity > 1f)
        {
            kPercentVelocity = 1f;
        }

        kRotationMoment = Quaternion.Slerp(kInitRotation, kTargetRotation, kPercentVelocity);
    }

    public override void SetEventRelatedToThis(AEEventsController.AETimeLineEvent kRelatedEvent)
    {
        m_kRelatedEventWithThis = kRelatedEvent;
        
        m_fOffsetPosition = Vector3.zero;
        m_fOffsetRotation = Quaternion.identity;

        if(m_kRelatedEventWithThis != null)
        {
            AEEventsController.AETimeLineEvent kLookRelatedEventWithThis = kRelatedEvent;

            // Collects the related event followed by each earlier TransformDest event, newest
            // first; the walk ends when the controller finds no earlier one.
            System.Collections.Generic.List<AEEventsController.AETimeLineEvent> kCollectionOfRelatedEventWithThis = new System.Collections.Generic.List<AEEventsController.AETimeLineEvent>();

            bool bExited = false;

            while (!bExited)
            {
                kCollectionOfRelatedEventWithThis.Add(kLookRelatedEventWithThis);

                // Finds type until no other exist
                kLookRelatedEventWithThis = m_kEventsController.FindTypeEventPreviousToThis(kLookRelatedEventWithThis, "TransformDest", true, false);

                if (kLookRelatedEventWithThis == null)
                {
                    bExited = true;
                }
            }

            // Process transform values one by one
            Vector3 kCurrentTempPosition = m_kAssignedEvent.m_kAssignedTimeLineAction.m_kStartingPosition;
            Quaternion kCurrentTempRotation = m_kAssignedEvent.m_kAssignedTimeLineAction.m_kStartingRotation;

            // Replays from the oldest event: each is sampled at the processed start of the event
            // after it, or of this event for the newest, starting from the pose the previous one
            // produced. Example: with [E2, E1], E1 is sampled at E2's start from the action's
            // starting pose, then E2 at this event's start from E1's result.
            for (int i = kCollectionOfRelatedEventWithThis.Count - 1; i >= 0; i--)
            {
                double fCurrentEndTime = 0;

                if (i > 0)
                {
                    fCurrentEndTime = kCollectionOfRelatedEventWithThis[i - 1].GetStartingTimeProcessed();
                }
                else
                {
                    fCurrentEndTime = m_kAssignedEvent.GetStartingTimeProcessed();
                }

                // The out parameters write straight into the offset fields, so after the last
                // iteration they hold the pose this event begins from.
                CalculateTransformMoment(kCollectionOfRelatedEventWithThis[i],
                    fCurrentEndTime,
                    kCurrentTempPosition, kCurrentTempRotation,
                    kCollectionOfRelatedEventWithThis[i].m_kAEEffect.GetJSONParams["TransformDest"].AsFloat,
                    kCollectionOfRelatedEventWithThis[i].m_kAEEffect.GetJSONParams["PositionTo"],
                    kCollectionOfRelatedEventWithThis[i].m_kAEEffect.GetJSONParams["RotateTo"],
                    out m_fOffsetPosition, out m_fOffsetRotation
                );

                kCurrentTempPosition = m_fOffsetPosition;
                kCurrentTempRotation = m_fOffsetRotation;
            }
        }
        else
        {
            // With no related event, the action's starting pose is used directly.
            m_fOffsetPosition = m_kAssignedEvent.m_kAssignedTimeLineAction.m_kStartingPosition;
            m_fOffsetRotation = m_kAssignedEvent.m_kAssignedTimeLineAction.m_kStartingRotation;
        }        
    }

    /// <summary>
    /// Updates the event sending pTargetGO.
    /// </summary>
    /// <param name="pTargetGO">The target game object to use in case is necessary.</param>
    public override void UpdateEvent(GameObject pTargetGO)
    {
        // Sampled every update from the fixed starting pose rather than from the current
        // transform, so jumping the clock backward or forward gives the same pose as playing
        // through.
        CalculateTransformMoment(m_kAssignedEvent, m_kEventsController.m_fCurrentActionsTime, m_fOffsetPosition, m_fOffsetRotation, m_fCurrentTransformDest, m_strPositionTo, m_strRotateTo, out m_kNewPosition, out m_kNewRotation);

        m_kAffectedGO.transform.position = m_kNewPosition;
        m_kAffectedGO.transform.rotation = m_kNewRotation;
        
        // The position has changed, so the ground shadow mesh is flagged for rebuild.
        if(m_kEventsController.m_kGroundShadowModifier != null)
        {
            m_kEventsController.m_kGroundShadowModifier.SetMeshUpdateNeeded();
        }
    }
}
