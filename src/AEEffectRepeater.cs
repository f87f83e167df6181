/*
 * Replays part of the owning timeline action by rewinding the events controller's clock, and keeps
 * track of which of the action's targets is current. The first UpdateEvent arms the loop: it
 * selects the first target through GoToNextTarget and records the start time and position on the
 * action. Later calls wait for the action time to pass the RepeatRPos mark; GoToNextTarget then
 * spends one repeat and jumps back to the RepeatLPos mark. ResetEffect and the exhausted branch of
 * GoToNextTarget write the same exit state to the action.
 */
using UnityEngine;
using SimpleJSON;

/// <summary>
/// 
/// Class AEEffectRepeater.
/// AEEffectRepeater
/// 
/// </summary>
public class AEEffectRepeater : IAEEffect
{
    /// <summary>
    /// Set once UpdateEvent has armed the loop; while false, GoToNextTarget does not rewind time
    /// for a newly chosen target.
    /// </summary>
    private bool m_bTargetLoopEnabled;

    /// <summary>
    /// Index into the action's m_kTargets; -1 means none is chosen yet, so the next advance lands
    /// on 0.
    /// </summary>
    private int m_iTargetIndex;
    /// <summary>
    /// Budget copied from m_iRepeats on arming and handed to m_iNumericalRepeats whenever a target
    /// is taken.
    /// </summary>
    private int m_iNumericalRepeatsDefault;
    /// <summary>
    /// Repeats left for the current target; the target only advances once this reaches zero.
    /// </summary>
    private int m_iNumericalRepeats;
    private int m_iRepeats;
    /// <summary>
    /// Fractions of the action's duration: LPos is the jump-back point, and RPos is the point that
    /// triggers a jump.
    /// </summary>
    private float m_fRepeatLPos;
    private float m_fRepeatRPos;
    private bool m_bApplyToAllTargets;

    /// <summary>
    /// Initializes a new instance of the <see cref="AEEffectRepeater"/> class.
    /// </summary>
    public AEEffectRepeater()
    {
    }

    /// <summary>
    /// Override for GetEffectName.
    /// </summary>
    public override string GetEffectName
    {
        get
        {
            return "AEEffectRepeater";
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
        m_iTargetIndex = -1;
        m_iNumericalRepeatsDefault = 0;
        m_iNumericalRepeats = 0;

        m_bTargetLoopEnabled = false;

        // Missing keys fall back to zero, so no Repeats means no repeating, and missing positions
        // map to the action's start.
        if (m_kEventJSONData["Repeats"] != null)
        {
            m_iRepeats = m_kEventJSONData["Repeats"].AsInt;
        }
        else
        {
            m_iRepeats = 0;
        }

        if (m_kEventJSONData["RepeatLPos"] != null)
        {
            m_fRepeatLPos = m_kEventJSONData["RepeatLPos"].AsFloat;
        }
        else
        {
            m_fRepeatLPos = 0f;
        }

        if (m_kEventJSONData["RepeatRPos"] != null)
        {
            m_fRepeatRPos = m_kEventJSONData["RepeatRPos"].AsFloat;
        }
        else
        {
            m_fRepeatRPos = 0f;
        }

        m_bApplyToAllTargets = m_kEventJSONData["AllTargets"].AsBool;
    }

    /// <summary>
    /// Resets effect data.
    /// </summary>
    public override void ResetEffect()
    {
        m_iTargetIndex = -1;
        m_iNumericalRepeatsDefault = 0;
        m_iNumericalRepeats = 0;

        m_kAssignedEvent.m_kAssignedTimeLineAction.m_bIsRepeaterEnabled = false;
        m_kAssignedEvent.m_kAssignedTimeLineAction.m_bRepeaterHasExited = true;

        if (m_kEventsController != null)
        {
            m_kAssignedEvent.m_kAssignedTimeLineAction.m_fRepeaterFinishTime = m_kAssignedEvent.m_fStartingTime + m_kAssignedEvent.m_fDurationTime;
        }

        m_kAssignedEvent.m_kAssignedTimeLineAction.m_kRepeaterFinishPosition = m_kAffectedGO.transform.position;
        m_bTargetLoopEnabled = false;

        // Needs at least one entry in m_kTargets; the current target returns to the first one.
        m_kAssignedEvent.m_kAssignedTimeLineAction.m_kTarget = m_kAssignedEvent.m_kAssignedTimeLineAction.m_kTargets[0];
    }

    /// <summary>
    /// Gests the next target.
    /// </summary>
    /// <returns><c>true</c>, if next target was gote, <c>false</c> otherwise.</returns>
    public bool GoToNextTarget()
    {
        bool bCameToAGoodTarget = true;

        if (bCameToAGoodTarget)
        {
            if (m_iNumericalRepeats == 0)
            {
                bool bGoodNumberForTargetApply = false;
                m_iTargetIndex += 1;

                // Without AllTargets only index 0 qualifies, so the loop ends after the first
                // target.
                if (m_bApplyToAllTargets || (!m_bApplyToAllTargets && m_iTargetIndex == 0))
                {
                    bGoodNumberForTargetApply = true;
                }

                if (bGoodNumberForTargetApply && m_iTargetIndex < m_kAssignedEvent.m_kAssignedTimeLineAction.m_kTargets.Count)
                {
                    if (m_kEventsController != null)
                    {
                        // Refilled only when an events controller exists; without one the count
                        // stays zero.
                        m_iNumericalRepeats = m_iNumericalRepeatsDefault;
                        m_kAssignedEvent.m_kAssignedTimeLineAction.m_kTarget = m_kAssignedEvent.m_kAssignedTimeLineAction.m_kTargets[m_iTargetIndex];

                        // For the first target the loop is not armed yet, so time is not rewound;
                        // later targets restart from the event's processed start.
                        if (m_bTargetLoopEnabled)
                        {
                            double fEventStarting = m_kAssignedEvent.GetStartingTimeProcessed();
                            m_kEventsController.ForceCurrentActionsTime(fEventStarting, true);
                        }
                    }

                    return true;
                }
                else
                {
                    // Out of targets: restore the first target, reset the index and publish the
                    // exit state; control then falls through to return false.
                    m_kAssignedEvent.m_kAssignedTimeLineAction.m_kTarget = m_kAssignedEvent.m_kAssignedTimeLineAction.m_kTargets[0];
                    m_iTargetIndex = -1;
                    m_kAssignedEvent.m_kAssignedTimeLineAction.m_bIsRepeaterEnabled = false;
                    m_kAssignedEvent.m_kAssignedTimeLineAction.m_bRepeaterHasExited = true;

                    if (m_kEventsController != null)
                    {
                        m_kAssignedEvent.m_kAssignedTimeLineAction.m_fRepeaterFinishTime = m_kAssignedEvent.m_fStartingTime + m_kAssignedEvent.m_fDurationTime;
                    }

                    m_kAssignedEvent.m_kAssignedTimeLineAction.m_kRepeaterFinishPosition = m_kAffectedGO.transform.position;

                    m_bTargetLoopEnabled = false;
                }
            }
            else
            {
                m_iNumericalRepeats--;

                if (m_kEventsController != null)
                {
                    // Example: an action starting at 10 with duration 4 and RepeatLPos 0.25
                    // rewinds the clock to 11.
                    double fTimeRepeatLPos = m_kAssignedEvent.m_kAssignedTimeLineAction.m_fStartingTime + m_fRepeatLPos * m_kAssignedEvent.m_kAssignedTimeLineAction.m_fDurationTime;

                    m_kEventsController.ForceCurrentActionsTime(fTimeRepeatLPos, true);
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Updates the event sending pTargetGO.
    /// </summary>
    /// <param name="pTargetGO">The target game object to use in case is necessary.</param>
    public override void UpdateEvent(GameObject pTargetGO)
    {
        bool bToOnlyRepeatTimesHereInThisApp = true;

        if (bToOnlyRepeatTimesHereInThisApp)
        {
            if (!m_bTargetLoopEnabled)
            {
                // The budget is loaded before GoToNextTarget so that call copies it into
                // m_iNumericalRepeats for target 0.
                m_iTargetIndex = -1;

                m_bTargetLoopEnabled = false;

                m_iNumericalRepeatsDefault = m_iRepeats;

                GoToNextTarget();

                m_kAssignedEvent.m_kAssignedTimeLineAction.m_bIsRepeaterEnabled = true;
                m_kAssignedEvent.m_kAssignedTimeLineAction.m_fRepeaterStartingTime = m_kAssignedEvent.m_fStartingTime;
                m_kAssignedEvent.m_kAssignedTimeLineAction.m_kRepeaterStartingPosition = m_kAffectedGO.transform.position;

                m_bTargetLoopEnabled = true;
            }
            else if(m_iNumericalRepeatsDefault > 0 && m_kEventsController != null)
            {
                // Example: start 10, duration 4 and RepeatRPos 0.75 give 13. With Repeats 2 the
                // span from the LPos mark to 13 plays three times; once the count reaches zero,
                // later crossings do nothing here.
                double fTimeRepeatRPos = m_kAssignedEvent.m_kAssignedTimeLineAction.m_fStartingTime + m_fRepeatRPos * m_kAssignedEvent.m_kAssignedTimeLineAction.m_fDurationTime;

                if(m_kEventsController.m_fCurrentActionsTime >= fTimeRepeatRPos)
                {
                    if (m_iNumericalRepeats > 0)
                    {
                        GoToNextTarget();
                    }
                }
            }
        }
        else
        {
            if (!m_bTargetLoopEnabled)
            {
                m_iTargetIndex = -1;

                m_bTargetLoopEnabled = false;

                m_iNumericalRepeatsDefault = m_iRepeats;

                m_kAssignedEvent.m_kAssignedTimeLineAction.m_bIsRepeaterEnabled = true;
                m_kAssignedEvent.m_kAssignedTimeLineAction.m_fRepeaterStartingTime = m_kAssignedEvent.m_fStartingTime;
                m_kAssignedEvent.m_kAssignedTimeLineAction.m_kRepeaterStartingPosition = m_kAffectedGO.transform.position;

                m_bTargetLoopEnabled = true;
            }
        }
    }
}
