using System;

using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Plays a character's queued actions on a millisecond clock. Each frame it collects the events due
/// now, runs them in a fixed priority order, and then drops events that were not refreshed this
/// frame. Secondary instances run on the same GameObject alongside this one.
/// </summary>
public class AEEventsController : MonoBehaviour 
{
    /// <summary>
    /// One effect instance inside a queued action. Its own start and duration are fractions of the
    /// owning action's length, not milliseconds.
    /// </summary>
    public class AETimeLineEvent
    {
        public AETimeLineEvent(GameObject pAffectedGO, AETimeLineAction kAction)
        {
            m_kEventsController = null;

            m_kAffectedGO = pAffectedGO;

            m_kAssignedTimeLineAction = kAction;

            m_kAEEffect = null;
            m_bActive = false;
            m_bIsFinished = false;
            m_bFinishedOnce = false;
            m_bExecutedOnce = false;
            m_bHasBeenUpdated = false;
            m_bStretchEnabled = true;
            m_bMuted = false;
            m_fTimeScale = 1.0f;
        }

        /// <summary>
        /// If the effect type name does not resolve, m_kAEEffect stays null.
        /// AETimeLineAction.PrepareTimeLineEvents then leaves the event out of the timeline.
        /// </summary>
        public void PrepareTimeLineEvent(ActionEvent kAction, AEEventsController kEventsController, float fTimeScale)
        {
            Type kAEEffectType = Type.GetType(kAction.m_strAEEffectName);

            if (kAEEffectType != null)
            {
                m_kAEEffect = (IAEEffect)Activator.CreateInstance(kAEEffectType);

                if (m_kAEEffect != null)
                {
                    m_bStretchEnabled = kAction.m_bStretchEnabled;
                    m_bMuted = kAction.m_bMuted;
                    m_fTimeScale = fTimeScale;
                    m_fStartingTime = kAction.m_fStartingTime;
                    m_fDurationTime = kAction.m_fDurationTime;
                    m_kAEEffect.ConfigureEffect(m_kAffectedGO, this, kAction.m_strAEEffectJSONData, kEventsController);
                }
            }
            else
            {
                Debug.Log("WARNING! Effects of type " + kAction.m_strAEEffectName + " must be erased from CharacterActionsData.asset manually !!. Action: " + m_kAssignedTimeLineAction.m_kAssignedCharacterAction.m_strActionName);
            }
        }

        /// <summary>
        /// Returns the absolute start in milliseconds: action start plus fraction times action
        /// length. Example: an action starting at 5000 and lasting 600, with this event at 0.25,
        /// gives 5150.
        /// </summary>
        public double GetStartingTimeProcessed()
        {
            return (m_kAssignedTimeLineAction.m_fStartingTime + (m_fStartingTime * m_kAssignedTimeLineAction.m_fDurationTime));
        }

        /// <summary>
        /// Returns the length in milliseconds. Example: a fraction of 0.5 of a 600 ms action gives
        /// 300.
        /// </summary>
        public double GetDurationTimeProcessed()
        {
            return (m_fDurationTime * m_kAssignedTimeLineAction.m_fDurationTime);
        }

        public GameObject m_kAffectedGO;
        public AETimeLineAction m_kAssignedTimeLineAction;
        public AEEventsController m_kEventsController;
        public IAEEffect m_kAEEffect;
        public float m_fStartingTime;
        public float m_fDurationTime;
        public float m_fTimeScale;
        public bool m_bActive;
        public bool m_bIsFinished;
        public bool m_bFinishedOnce;
        public bool m_bExecutedOnce;
        public bool m_bHasBeenUpdated;
        public bool m_bStretchEnabled;
        public bool m_bMuted;
    };

    /// <summary>
    /// One queued character action. Its start and duration are in the same milliseconds as
    /// m_fCurrentActionsTime.
    /// </summary>
    public class AETimeLineAction
    {
        public AETimeLineAction()
        {
            m_kEventsController = null;
            m_kTimeLineActionEvents = new List<AETimeLineEvent>();

            m_kStartingPosition = new Vector3();
            m_kStartingRotation = new Quaternion();
            
            m_bIsStarted = false;
            m_bMustPlayCameraEvents = false;
        }

        /// <summary>
        /// Rebuilds the event list from scratch, so calling this again replaces every event instead
        /// of adding to them. Events that are muted, stretch-disabled, or whose effect type cannot
        /// be created are left out.
        /// </summary>
        public void PrepareTimeLineEvents(CharacterAction kAction, AEEventsController kEventsController, float fTimeScale)
        {
            m_kEventsController = kEventsController;
            m_kTimeLineActionEvents.Clear();
            m_fTimeScale = fTimeScale;

            // Create all needed time line AE events info
            for (int a = 0; a < kAction.m_kActionEvents.Count; a++ )
            {
                // Check if the event is muted
                if (kAction.m_kActionEvents[a].m_bStretchEnabled && !kAction.m_kActionEvents[a].m_bMuted)
                {
                    AEEventsController.AETimeLineEvent newAEEvent = new AEEventsController.AETimeLineEvent(m_kAffectedGO, this);
                    newAEEvent.PrepareTimeLineEvent(kAction.m_kActionEvents[a], m_kEventsController, m_fTimeScale);

                    if (newAEEvent.m_kAEEffect != null)
                    {
                        m_kTimeLineActionEvents.Add(newAEEvent);
                    }
                }
            }
        }

        public AEEventsController m_kEventsController;

        public CharacterAction m_kAssignedCharacterAction;
        public GameObject m_kAffectedGO;
        public GameObject m_kTarget;
        public List<GameObject> m_kTargets;
        public string m_strJSONParams;
        public double m_fStartingTime;
        public float m_fDurationTime;
        public float m_fTimeScale;
        public Vector3 m_kStartingPosition;
        public Quaternion m_kStartingRotation;

        public List<AETimeLineEvent> m_kTimeLineActionEvents;

        public bool m_bIsRepeaterEnabled;
        public float m_fRepeaterStartingTime;
        public Vector3 m_kRepeaterStartingPosition;
        public bool m_bRepeaterHasExited;
        public float m_fRepeaterFinishTime;
        public Vector3 m_kRepeaterFinishPosition;

        /// <summary>
        /// Set by the first ProcessEvent of any event in this action. The starting position and
        /// rotation are then captured only once per action.
        /// </summary>
        public bool m_bIsStarted; // To control if the target has already stablished related data for events, like starting position or rotation

        public bool m_bMustPlayCameraEvents;
    };

	// Use this for initialization
	void Awake ()

    {
        // The layer index is static, so it is looked up by name only once and shared by every
        // controller.
        if (m_iModelLayer == -1)
        {
            m_iModelLayer = LayerMask.NameToLayer("Models");
        }

        m_fCurrentActionsTime = 0;

        m_strAvatarMagicHouse = string.Empty;
        m_strCreatureElement = string.Empty;

        m_kCurrentTransformEvent = null;
        m_kCurrentAnimationEvent = null;

        m_kTimeLine = new List<AETimeLineAction>();

        m_kTimeLineInRange = new List<AETimeLineEvent>();
        m_kTimeLineTransformsInRange = new List<AETimeLineEvent>();
        m_kTimeLineAnimsInRange = new List<AETimeLineEvent>();
        m_kTimeLineProjectilesInRange = new List<AETimeLineEvent>();
        m_kTimeLineRepeatersInRange = new List<AETimeLineEvent>();

        m_kTimeLineEventsProcessing = new List<AETimeLineEvent>();

        m_kSecondaryEventsController = new List<AEEventsController>();
	}

    public bool IsDestroyNeeded
    {
        get { return m_bIsDestroyNeeded; }
        set { m_bIsDestroyNeeded = value; }
    }

    public Vector3 CustomLossyScale
    {
        get { return m_kCustomLossyScale; }
        set { m_kCustomLossyScale = value; }
    }

    public void SetActionsDataRelated(ActionsData kActionsData)
    {
        m_kActionsData = kActionsData;
    }

    public void SetElementActionsDataRelated(ActionsData kActionsData, string strCreatureElement)
    {
        m_kElementActionsData = kActionsData;

        // An empty element string keeps the previous value instead of clearing it.
        if (strCreatureElement.Length > 0)
        {
            m_strCreatureElement = strCreatureElement;
        }
    }

    public void SetEventsControllerAsPaused(bool bIsPausedEventsController = true)
    {
        m_bIsPausedEventsController = bIsPausedEventsController;
    }

    public void SetCurrentPausedTime(float fValue)
    {
        m_fCurrentActionsTime = fValue;
    }

    public void SetMagicHouseActionsDataRelated(ActionsData kActionsData, string strAvatarMagicHouse)
    {
        m_kMagicHouseActionsData = kActionsData;

        // An empty magic house string keeps the previous value instead of clearing it.
        if (strAvatarMagicHouse.Length > 0)
        {
            m_strAvatarMagicHouse = strAvatarMagicHouse;
        }
    }

    public void SetGroundShadowLogic(GroundShadowModifier kGroundShadowModifier)
    {
        m_kGroundShadowModifier = kGroundShadowModifier;
    }

    /// <summary>
    /// Checks the element-specific data first, then falls back to the base data. Returns null if
    /// neither has the name or neither is set.
    /// </summary>
    public CharacterAction GetActionByName(string strActionName)
    {
        CharacterAction kAction = null;

        // First check if there is an element value to get the action
        if (m_kElementActionsData != null)
        {
            kAction = m_kElementActionsData.GetActionByName(strActionName);
        }

        // With element checked or not, we have to try the search also in the base actions data due its possible that the last character used another element
        if (kAction == null && m_kActionsData != null)
        {
            kAction = m_kActionsData.GetActionByName(strActionName);
        }

        return kAction;
    }

    /// <summary>
    /// Jumps the clock. When called from a repeater, every processing event except repeaters is
    /// reset and removed, so it restarts on its next due frame. Repeaters stay so they can keep
    /// iterating.
    /// </summary>
    public void ForceCurrentActionsTime(double fTime, bool bComingFromRepeater = false)
    {
        m_fCurrentActionsTime = fTime;

        if (bComingFromRepeater)
        {
            // Next update all the processing events to not active, to reset them
            if (m_kTimeLineEventsProcessing.Count > 0)
            {
                int iIndex = 0;
                bool bEndForeach = false;

                // The index only advances on a kept repeater, because RemoveAt shifts the next
                // item into the current slot. The list is known to be non-empty on entry.
                while (!bEndForeach)
                {
                    if (m_kTimeLineEventsProcessing[iIndex].m_kAEEffect.GetEffectName != "AEEffectRepeater")
                    {
                        m_kTimeLineEventsProcessing[iIndex].m_bActive = false;
                        m_kTimeLineEventsProcessing[iIndex].m_bIsFinished = false;
                        m_kTimeLineEventsProcessing[iIndex].m_bFinishedOnce = false;
                        m_kTimeLineEventsProcessing[iIndex].m_bExecutedOnce = false;
                        m_kTimeLineEventsProcessing[iIndex].m_bHasBeenUpdated = false;
                        m_kTimeLineEventsProcessing[iIndex].m_kAEEffect.ResetEffect();
                        m_kTimeLineEventsProcessing.RemoveAt(iIndex);
                    }
                    else
                    {
                        iIndex++;
                    }

                    if (iIndex >= m_kTimeLineEventsProcessing.Count)
                    {
                        bEndForeach = true;
                    }
                }
            }

            // Remove old range events
            m_kTimeLineInRange.Clear();
            m_kTimeLineTransformsInRange.Clear();
            m_kTimeLineAnimsInRange.Clear();
            m_kTimeLineProjectilesInRange.Clear();
        }
    }

    /// <summary>
    /// Trims history only when more than 20 actions are queued, removing the oldest 10. Example: 21
    /// actions become 11 before the new one is appended.
    /// </summary>
    void RemoveOldActions()
    {
        if (m_kTimeLine.Count > (c_iTimeLineOldEventsToEraseInterval * 2))
        {
            m_kTimeLine.RemoveRange(0, c_iTimeLineOldEventsToEraseInterval);
        }
    }

    /// <summary>
    /// fTimeScale must be non-zero, since its inverse scales the duration. A forced starting time
    /// of exactly 0 is treated as "not forced" and uses the current clock.
    /// </summary>
    public AETimeLineAction AddAction(CharacterAction kAction, List<GameObject> kTargets, string strJSONParams, bool bIsCritical, float fTimeScale = 1.0f, double fForcedStartingTime = 0.0f, int iForcedIndex = -1)
    {
        // Guards calls that arrive after this component or its object has been destroyed.
        if (this == null || transform == null || transform.gameObject == null)
        {
            return null;
        }

        float fTimeScaleInv = 1.0f / fTimeScale;
                
        AETimeLineAction kTimeLineAction = new AETimeLineAction();
        kTimeLineAction.m_kAssignedCharacterAction = kAction;
        kTimeLineAction.m_kAffectedGO = transform.gameObject;
        kTimeLineAction.m_kTargets = kTargets;

        // Select the first GO target as the default first target
        if (kTargets.Count > 0)
        {
            kTimeLineAction.m_kTarget = kTimeLineAction.m_kTargets[0];
        }
        else
        {
            kTimeLineAction.m_kTarget = null;
        }

        kTimeLineAction.m_strJSONParams = strJSONParams;
        kTimeLineAction.m_kStartingPosition = transform.position;
        kTimeLineAction.m_kStartingRotation = transform.rotation;

        if (fForcedStartingTime != 0.0f)
        {
            kTimeLineAction.m_fStartingTime = fForcedStartingTime;
        }
        else
        {
            kTimeLineAction.m_fStartingTime = m_fCurrentActionsTime;
        }

        // Neutral length in ms divided by the time scale. Example: 1200 ms at scale 2 gives 600
        // ms.
        kTimeLineAction.m_fDurationTime = (float)kAction.m_iNeutralActionTimeMS * fTimeScaleInv;

        kTimeLineAction.PrepareTimeLineEvents(kAction, this, fTimeScale);

        // Check if it has to be inserted in a specific place or just at the end of the timeline
        if (iForcedIndex != -1)
        {
            m_kTimeLine.Insert(iForcedIndex, kTimeLineAction);

            // Move the rest of the other actions in the timeline a lot in time so they are not played, since this one has been inserted in the middle of others
            for (int i = iForcedIndex + 1; i < m_kTimeLine.Count; i++)
            {
                m_kTimeLine[i].m_fStartingTime += 10000.0f;
            }
        }
        else
        {
            // Old actions are trimmed only on append; an insert at a forced index keeps them.
            RemoveOldActions();
            m_kTimeLine.Add(kTimeLineAction);
        }

        // Check if the camera events must be processed due it's a GDC initialised scene or its a important action
        bool bEnableCameraEvents = false;
        if (GDCManager.s_pInstance != null && GDCManager.SharedInstance.IsInitialised())
        {
            bEnableCameraEvents = true;
        }

        // An initialised GDC scene always enables camera events. Otherwise a critical action keeps
        // them only when the first target is not a non-enemy Creature or Avatar.
        if (bIsCritical || bEnableCameraEvents)
        {
            kTimeLineAction.m_bMustPlayCameraEvents = true;

            // When the action is critical, for let the game play it we have to invert the flag if the target has not enemy status
            if (!bEnableCameraEvents && kTargets.Count > 0)
            {
                Creature kCreature = kTargets[0].GetComponentInChildren<Creature>();

                if (kCreature != null)
                {
                    if (!kCreature.IsEnemy)
                    {
                        kTimeLineAction.m_bMustPlayCameraEvents = false;
                    }
                }

                // Also do it for avatar character
                Avatar kAvatar = kTargets[0].GetComponentInChildren<Avatar>();

                if (kAvatar != null)
                {
                    if (!kAvatar.IsEnemy)
                    {
                        kTimeLineAction.m_bMustPlayCameraEvents = false;
                    }
                }
            }
        }
        else
        {
            kTimeLineAction.m_bMustPlayCameraEvents = false;
        }

        return kTimeLineAction;
    }

    /// <summary>
    /// Each secondary action gets its own controller component on this GameObject. That controller
    /// has its own clock, starting from this controller's current time. Update destroys it once
    /// nothing is playing on it.
    /// </summary>
    public AETimeLineAction AddSecondaryAction(CharacterAction kAction, List<GameObject> kTargets, string strJSONParams, bool bIsCritical, float fTimeScale = 1.0f, double fForcedStartingTime = 0.0f, int iForcedIndex = -1)
    {
        // Add another AEController in Secondary mode (will behave a little bit diferent from normal mode) in the same controlled game object
        AEEventsController kSecondaryAEController = gameObject.AddComponent<AEEventsController>();

        // Copy the necessary data from the main AEController        
        kSecondaryAEController.m_kActionsData = m_kActionsData;
        kSecondaryAEController.m_kElementActionsData = m_kElementActionsData;
        kSecondaryAEController.m_kMagicHouseActionsData = m_kMagicHouseActionsData;
        kSecondaryAEController.m_strCreatureElement = m_strCreatureElement;
        kSecondaryAEController.m_strAvatarMagicHouse = m_strAvatarMagicHouse;
        // Secondary controllers get no ground shadow logic.
        kSecondaryAEController.m_kGroundShadowModifier = null;
        kSecondaryAEController.m_fCurrentActionsTime = m_fCurrentActionsTime;
        kSecondaryAEController.m_bIsAEGameEventsController = m_bIsAEGameEventsController;
        kSecondaryAEController.m_bIsSecondaryEventsController = true;

        AEEventsController.AETimeLineAction kActionForReturn = kSecondaryAEController.AddAction(kAction, kTargets, strJSONParams, bIsCritical, fTimeScale, fForcedStartingTime, iForcedIndex);
        
        m_kSecondaryEventsController.Add(kSecondaryAEController);

        return kActionForReturn;
    }

    public AEEventsController.AETimeLineAction GetAction(CharacterAction kAction)
    {
        for (int i = 0; i < m_kTimeLine.Count; i++)
        {
            if (m_kTimeLine[i].m_kAssignedCharacterAction == kAction)
            {
                return m_kTimeLine[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Every timeline entry assigned to this action is refreshed, not just the first match.
    /// </summary>
    public void UpdateAction(CharacterAction kAction)
    {
        for (int i = 0; i < m_kTimeLine.Count; i++)
        {
            if (m_kTimeLine[i].m_kAssignedCharacterAction == kAction)
            {
                // Update action data
                m_kTimeLine[i].m_fDurationTime = (float)kAction.m_iNeutralActionTimeMS * (1.0f / m_kTimeLine[i].m_fTimeScale);

                // Release, recreate  and reprepare the events
                m_kTimeLine[i].PrepareTimeLineEvents(kAction, this, m_kTimeLine[i].m_fTimeScale);
            }
        }
    }

    /// <summary>
    /// Undoes the 10000 ms shift that AddAction applies to later actions after an insert at a
    /// forced index. Out-of-range indexes are ignored.
    /// </summary>
    public void DeleteAction(int iIndex)
    {
        if (iIndex >= 0 && iIndex < m_kTimeLine.Count)
        {
            m_kTimeLine.RemoveAt(iIndex);

            for (int i = iIndex; i < m_kTimeLine.Count; i++)
            {
                m_kTimeLine[i].m_fStartingTime -= 10000.0f;
            }
        }
    }

    public void CleanActions()
    {
        m_kTimeLine.Clear();
    }

    /// <summary>
    /// Returns the first action whose half-open window [start, start + duration) holds the current
    /// time, or null if none does.
    /// </summary>
    public AETimeLineAction GetCurrentPlayingAction()
    {
        for (int i = 0; i < m_kTimeLine.Count; i++)
        {
            if ((m_kTimeLine[i].m_fStartingTime <= m_fCurrentActionsTime) && ((m_kTimeLine[i].m_fStartingTime + m_kTimeLine[i].m_fDurationTime) > m_fCurrentActionsTime))
            {
                return m_kTimeLine[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Fills the list with events whose window overlaps [fRangeMinTime, fRangeMaxTime]. The test is
    /// start &lt;= max and end &gt; min, so equal min and max acts as a point query. Filters are
    /// applied in this order: excluded types, the single wanted type, then the required JSON
    /// member. An empty filter string disables that filter.
    /// </summary>
    public void GetCurrentEventsInRange(ref List<AETimeLineEvent> kEventsInRange, double fRangeMinTime, double fRangeMaxTime, string[] kAvoidEventsOfType = null, string strOnlyEventsOfType = "", string strOnlyIfContainsThisJSONMember = "")
    {
        kEventsInRange.Clear();
        // For every action, check if something has to be played in the time range

        for (int i = 0; i < m_kTimeLine.Count; i++)
        {
            bool bProcessEvent = false;

            // Check if one of the actions events has to be played in the specified range
            if ((m_kTimeLine[i].m_fStartingTime <= fRangeMaxTime) && ((m_kTimeLine[i].m_fStartingTime + m_kTimeLine[i].m_fDurationTime) > fRangeMinTime))
            {
                bProcessEvent = true;
            }

            if (bProcessEvent)
            {
                // Check every event internal data
                for (int j = 0; j < m_kTimeLine[i].m_kTimeLineActionEvents.Count; j++)
                {
                    // Check for events that must be bypassed
                    if (kAvoidEventsOfType != null)
                    {
                        bool bForbidEvent = false;

                        // Check avoidType events
                        for (int k = 0; k < kAvoidEventsOfType.Length; k++)
                        {
                            if (kAvoidEventsOfType[k] == m_kTimeLine[i].m_kTimeLineActionEvents[j].m_kAEEffect.GetEffectName)
                            {
                                bForbidEvent = true;
                                break;
                            }
                        }

                        if (bForbidEvent)
                        {
                            continue;
                        }
                    }

                    // Check only events
                    if (strOnlyEventsOfType.Length > 0)
                    {
                        if (strOnlyEventsOfType != m_kTimeLine[i].m_kTimeLineActionEvents[j].m_kAEEffect.GetEffectName)
                        {
                            continue;
                        }
                    }
                    
                    AETimeLineEvent kEvent = m_kTimeLine[i].m_kTimeLineActionEvents[j];

                    // Check if it has to be played in the desired time range and it has not been mutted
                    bool bAddEvent = false;
                    if (kEvent.m_bStretchEnabled && !kEvent.m_bMuted && kEvent.GetStartingTimeProcessed() <= fRangeMaxTime && (kEvent.GetStartingTimeProcessed() + kEvent.GetDurationTimeProcessed()) > fRangeMinTime)
                    {
                        if (strOnlyIfContainsThisJSONMember.Length > 0)
                        {
                            if (kEvent.m_kAEEffect.GetJSONParams.ContainsKey(strOnlyIfContainsThisJSONMember))
                            {
                                bAddEvent = true;
                            }
                        }
                        else
                        {
                            bAddEvent = true;
                        }
                    }

                    if (bAddEvent)
                    {
                        kEventsInRange.Add(kEvent);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Walks back from the parent action to find the nearest earlier, unmuted event. With kEvent,
    /// only the same effect type counts, excluding kEvent itself. With null, any type counts, and
    /// the parent is the action playing now. Returns null when nothing matches.
    /// </summary>
    public AETimeLineEvent FindTypeEventPreviousToThis(AETimeLineEvent kEvent, string strOnlyIfContainsThisJSONMember = "", bool bSearchOnlyInCurrentAction = false, bool bIfNotFoundSearchFromBegining = false)
    {
        int iMyParentTimeLine = -1;

        // Find first our parent AETimeLineAction
        if (kEvent != null)
        {
            for (int i = 0; i < m_kTimeLine.Count; i++)
            {
                if (m_kTimeLine[i] == kEvent.m_kAssignedTimeLineAction)
                {
                    iMyParentTimeLine = i;
                    break;
                }
            }

            // This overrides the parent found above, so with this flag the backward walk starts at
            // index 0 and only looks inside the first action.
            if (bIfNotFoundSearchFromBegining)
            {
                iMyParentTimeLine = 0;
            }
        }
        else
        {
            // Without an event, the parent is the action playing at the current time
            for (int i = 0; i < m_kTimeLine.Count; i++)
            {
                if ((m_fCurrentActionsTime >= m_kTimeLine[i].m_fStartingTime && m_fCurrentActionsTime < (m_kTimeLine[i].m_fStartingTime + m_kTimeLine[i].m_fDurationTime)))
                {
                    iMyParentTimeLine = i;
                    break;
                }
            }

            // With no playing action and the flag set, the search starts from the newest action.
            if (iMyParentTimeLine == -1 && bIfNotFoundSearchFromBegining)
            {
                iMyParentTimeLine = m_kTimeLine.Count - 1;
            }
        }
        
        if (iMyParentTimeLine != -1)
        {
            for (int i = iMyParentTimeLine; i >= 0; i--)
            {
                // Search for the TransformDest event in all action events
                float fMyStartingTime = 1.0f;

                if (kEvent != null)
                {
                    if (i == iMyParentTimeLine)
                    {
                        fMyStartingTime = kEvent.m_fStartingTime;
                    }
                }
                else
                {
                    if (i == iMyParentTimeLine)
                    {
                        // Converts the clock into a fraction of the parent action. Example: a
                        // clock of 5300 in an action at 5000 lasting 600 gives 0.5. The fraction
                        // is capped at 1.
                        fMyStartingTime = (float)((m_fCurrentActionsTime - m_kTimeLine[i].m_fStartingTime) / m_kTimeLine[i].m_fDurationTime);
                        if (fMyStartingTime > 1.0f)
                        {
                            fMyStartingTime = 1.0f;
                        }
                    }
                }

                // Find event closets to us that is of type searched
                int iFoundEvent = -1;
                // ">=" below means that among events with equal start times, the later one in the
                // list wins. An event at exactly 0 can still be found.
                float fLastClosestTimeToSearchedEvent = 0.0f;

                // Check every event internal data
                for (int j = 0; j < m_kTimeLine[i].m_kTimeLineActionEvents.Count; j++)
                {
                    if (kEvent == null || (m_kTimeLine[i].m_kTimeLineActionEvents[j] != kEvent && m_kTimeLine[i].m_kTimeLineActionEvents[j].m_kAEEffect.GetEffectName == kEvent.m_kAEEffect.GetEffectName))
                    {
                        bool bFoundSomething = false;
                        if (strOnlyIfContainsThisJSONMember.Length > 0)
                        {
                            if (m_kTimeLine[i].m_kTimeLineActionEvents[j].m_kAEEffect.GetJSONParams.ContainsKey(strOnlyIfContainsThisJSONMember))
                            {
                                bFoundSomething = true;
                            }
                        }
                        else
                        {
                            bFoundSomething = true;
                        }

                        if (bFoundSomething && m_kTimeLine[i].m_kTimeLineActionEvents[j].m_bStretchEnabled && !m_kTimeLine[i].m_kTimeLineActionEvents[j].m_bMuted)
                        {
                            if (m_kTimeLine[i].m_kTimeLineActionEvents[j].m_fStartingTime < fMyStartingTime)
                            {
                                // Check if event is closets
                                if (m_kTimeLine[i].m_kTimeLineActionEvents[j].m_fStartingTime >= fLastClosestTimeToSearchedEvent)
                                {
                                    iFoundEvent = j;
                                    fLastClosestTimeToSearchedEvent = m_kTimeLine[i].m_kTimeLineActionEvents[j].m_fStartingTime;
                                }
                            }
                        }
                    }
                }

                if (iFoundEvent != -1)
                {
                    return m_kTimeLine[i].m_kTimeLineActionEvents[iFoundEvent];
                }
                else if (bSearchOnlyInCurrentAction)
                {
                    break;
                }
            }
        }

        return null;
    }

    public bool IsThereEventOfTypeInRangedEvents(string strType)
    {
        // The normal effects are always in the Active Processing list
        for (int i = 0; i < m_kTimeLineEventsProcessing.Count; i++)
        {
            if (m_kTimeLineEventsProcessing[i].m_bStretchEnabled && !m_kTimeLineEventsProcessing[i].m_bMuted && m_kTimeLineEventsProcessing[i].m_kAEEffect.GetEffectName == strType)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Resets and releases every event in progress and forgets the current transform and animation,
    /// so the next Update picks them again from scratch.
    /// </summary>
    public void ClearCurrentEvents()
    {
        m_kCurrentTransformEvent = null;
        m_kCurrentAnimationEvent = null;
        m_kTimeLineInRange.Clear();
        m_kTimeLineTransformsInRange.Clear();
        m_kTimeLineAnimsInRange.Clear();
        m_kTimeLineProjectilesInRange.Clear();
        m_kTimeLineRepeatersInRange.Clear();

        for (int i = 0; i < m_kTimeLineEventsProcessing.Count; i++)
        {
            m_kTimeLineEventsProcessing[i].m_bActive = false;
            m_kTimeLineEventsProcessing[i].m_bIsFinished = false;
            m_kTimeLineEventsProcessing[i].m_bFinishedOnce = false;
            m_kTimeLineEventsProcessing[i].m_bExecutedOnce = false;
            m_kTimeLineEventsProcessing[i].m_bHasBeenUpdated = false;
            m_kTimeLineEventsProcessing[i].m_kAEEffect.ResetEffect();
        }

        m_kTimeLineEventsProcessing.Clear();
    }

    /// <summary>
    /// Activates the event on its first call and runs it. The effect is configured only on its
    /// first execution. Execute-once effects are updated only once, until the end-of-frame sweep or
    /// a reset clears m_bExecutedOnce. m_bHasBeenUpdated marks the event as alive for the sweep in
    /// Update.
    /// </summary>
    public void ProcessEvent(AETimeLineEvent pEvent)
    {
        bool bCheckFinishExecutionOnceEvent = false;

        // First check if event has to be processed forcing it to run if it was not running before
        if (!pEvent.m_bActive)
        {
            if (!pEvent.m_bExecutedOnce)
            {
                bCheckFinishExecutionOnceEvent = true;
            }

            m_kTimeLineEventsProcessing.Add(pEvent);

            if (!pEvent.m_kAssignedTimeLineAction.m_bIsStarted)
            {
                // The first event of an action captures the pose at the moment the action really
                // starts playing, not when it was queued.
                pEvent.m_kAssignedTimeLineAction.m_kStartingPosition = transform.position;
                pEvent.m_kAssignedTimeLineAction.m_kStartingRotation = transform.rotation;
                pEvent.m_kAssignedTimeLineAction.m_bIsStarted = true;
            }

            pEvent.m_bActive = true;
        }


        if ( bCheckFinishExecutionOnceEvent )
        {
            // The code below runs once per activation. An event swept out and re-added later is
            // configured again.
            pEvent.m_kAEEffect.ConfigureInternals();

            // Check if the event is a transform, to check also the transform focus
            if (pEvent.m_kAEEffect.GetEffectName == "AEEffectTransform")
            {
                // Find the parent TransformDest
                AETimeLineEvent kTransformDest = FindTypeEventPreviousToThis(pEvent, "TransformDest", true);

                // No need of creating entities, we can inform the transform of the parent event in the same timeline
                pEvent.m_kAEEffect.SetEventRelatedToThis(kTransformDest);

                // Only one transform drives the object at a time, so the previous one is reset
                // before it is replaced.
                if (m_kCurrentTransformEvent != null)
                {
                    // Release previous effect if exists
                    m_kCurrentTransformEvent.m_kAEEffect.ResetEffect();
                }

                m_kCurrentTransformEvent = pEvent;
            }
            else if (pEvent.m_kAEEffect.GetEffectName == "AEEffectParticle2D")
            {
                // Particles and projectiles copy the model's layer. They are treated as popup when
                // the model is not on the "Models" layer.
                Transform kModelTransform = gameObject.transform.Find("Model");
                if (kModelTransform != null)
                {
                    ((AEEffectParticle2D)pEvent.m_kAEEffect).IsPopupModel = !(kModelTransform.gameObject.layer == m_iModelLayer);
                    ((AEEffectParticle2D)pEvent.m_kAEEffect).Layer = LayerMask.LayerToName(kModelTransform.gameObject.layer);
                }
            }
            else if (pEvent.m_kAEEffect.GetEffectName == "AEEffectProjectile")
            {
                Transform kModelTransform = gameObject.transform.Find("Model");
                if (kModelTransform != null)
                {
                    ((AEEffectProjectile)pEvent.m_kAEEffect).IsPopupModel = !(kModelTransform.gameObject.layer == m_iModelLayer);
                    ((AEEffectProjectile)pEvent.m_kAEEffect).Layer = LayerMask.LayerToName(kModelTransform.gameObject.layer);
                }
            }
            // Same for animations
            else if (pEvent.m_kAEEffect.GetEffectName == "AEEffectAnimation")
            {
                // In the actions editor, unless this is the game events controller, the animation
                // search is limited to the current action.
                AETimeLineEvent kAnimSelected = FindTypeEventPreviousToThis(pEvent, "AnimSelected", (AEEditorManager.IsInActionsEditor() && !m_bIsAEGameEventsController), false);
                
                // No need of creating entities, we can inform the transform of the parent event in the same timeline
                pEvent.m_kAEEffect.SetEventRelatedToThis(kAnimSelected);

                // Only one animation drives the model at a time, so the previous one is reset
                // before it is replaced.
                if (m_kCurrentAnimationEvent != null)
                {
                    // Release previous effect if exists
                    m_kCurrentAnimationEvent.m_kAEEffect.ResetEffect();
                }

                m_kCurrentAnimationEvent = pEvent;

            }
        }


        // Execute event
        if (pEvent.m_bActive)
        {
            if (!pEvent.m_kAEEffect.IsExecuteOnce || ((pEvent.m_kAEEffect.IsExecuteOnce && !pEvent.m_bExecutedOnce)))
            {
                pEvent.m_kAEEffect.UpdateEvent(pEvent.m_kAssignedTimeLineAction.m_kTarget);
            }
        }

        if (bCheckFinishExecutionOnceEvent)
        {
            pEvent.m_bExecutedOnce = true;
        }
        pEvent.m_bHasBeenUpdated = true;
    }

	// Update is called once per frame
	public void Update () 
    {
        // The clock is in milliseconds, matching action start and duration values.
        m_fCurrentActionsTime += Time.deltaTime * 1000.0f;

        // Calculate thru here our parent custom scale
        if (transform.parent != null)
        {
            // Kept as the parent's world scale so effects can use it when this object has its own
            // rotated child.
            CustomLossyScale = transform.parent.transform.lossyScale;
        }

        // Paused mode, used by the actions editor, only collects the animation at the paused time.
        // The clock still advances, so the editor sets it each frame through SetCurrentPausedTime.
        if (m_bIsPausedEventsController)
        {
            // Get current events to play
            GetCurrentEventsInRange(ref m_kTimeLineAnimsInRange, m_fCurrentActionsTime, m_fCurrentActionsTime, null, "AEEffectAnimation", "AnimSelected");
        }
        else
        {
            // Get current events to play
            // First, General events (except the special ones with their own managers)
            GetCurrentEventsInRange(ref m_kTimeLineInRange, m_fCurrentActionsTime - Time.deltaTime * 1000.0f, m_fCurrentActionsTime, c_kAvoidSpecialTypeEvents);


            // Secondary controllers never drive transforms or animations, so they cannot fight the
            // main controller over the model.
            if (!m_bIsSecondaryEventsController)
            {
                // Next, Transforms
                GetCurrentEventsInRange(ref m_kTimeLineTransformsInRange, m_fCurrentActionsTime - Time.deltaTime * 1000.0f, m_fCurrentActionsTime, null, "AEEffectTransform");

                // Next, Animations
                GetCurrentEventsInRange(ref m_kTimeLineAnimsInRange, m_fCurrentActionsTime, m_fCurrentActionsTime, null, "AEEffectAnimation", "AnimSelected");
            }

            // Next, Projectiles
            GetCurrentEventsInRange(ref m_kTimeLineProjectilesInRange, m_fCurrentActionsTime, m_fCurrentActionsTime, null, "AEEffectProjectile", "ProjectileSelected");


            // Finally, Repeaters
            GetCurrentEventsInRange(ref m_kTimeLineRepeatersInRange, m_fCurrentActionsTime, m_fCurrentActionsTime, null, "AEEffectRepeater");
        }

        // Go to play each event type (read here that the last transform and the last animation have priority, and also they must be always played at the end to be sure that overwrite any other similar to them)
        if (!m_bIsPausedEventsController)
        {
            // First repeaters go first, because they can contain events that probably need be processed in the same update call
            if (m_kTimeLineRepeatersInRange.Count > 0)
            {
                for (int i = 0; i < m_kTimeLineRepeatersInRange.Count; i++)
                {
                    ProcessEvent(m_kTimeLineRepeatersInRange[i]);
                }
            }

            // The normal events goes here
            for (int i = 0; i < m_kTimeLineInRange.Count; i++)
            {
                ProcessEvent(m_kTimeLineInRange[i]);
            }
        }

        if (!m_bIsSecondaryEventsController)
        {
            // Animations and transforms must be played outside the repeaters to avoid problems with the repeaters also
            if (!m_bIsPausedEventsController)
            {
                // Only the last transform in range is played, so the latest one overrides earlier
                // overlapping ones.
                if (m_kTimeLineTransformsInRange.Count > 0)
                {
                    ProcessEvent(m_kTimeLineTransformsInRange[m_kTimeLineTransformsInRange.Count - 1]);
                }
                else
                {
                    // With no transform in range, the most recent earlier TransformDest is kept
                    // alive so the object holds its target between transform events.
                    if (m_kCurrentTransformEvent != null)
                    {
                        // Try to search if the current transform has changed
                        AETimeLineEvent kTransformDest = FindTypeEventPreviousToThis(null, "TransformDest", true);

                        if (kTransformDest != null)
                        {
                            m_kCurrentTransformEvent = kTransformDest;
                        }
                        else
                        {
                            // Transform was not found in the current action,
                            if (!AEEditorManager.IsInActionsEditor() || m_bIsAEGameEventsController)
                            {
                                // Search again the transform focus in the current action
                                kTransformDest = FindTypeEventPreviousToThis(null, "TransformDest", true, false);
                            }

                            m_kCurrentTransformEvent = kTransformDest;
                        }
                    }
                    else
                    {
                        AETimeLineEvent kTransformDest = null;

                        if (!AEEditorManager.IsInActionsEditor() || m_bIsAEGameEventsController)
                        {
                            // Search the transform focus in the current action
                            kTransformDest = FindTypeEventPreviousToThis(null, "TransformDest", true, false);
                            m_kCurrentTransformEvent = kTransformDest;
                        }
                        else
                        {
                            // Otherwise, search only at the actual edited action
                            kTransformDest = FindTypeEventPreviousToThis(null, "TransformDest", true);
                            m_kCurrentTransformEvent = kTransformDest;
                        }               
                    }

                    // The event is processed only if it was not already updated this frame, so it
                    // runs at most once per frame.
                    if (m_kCurrentTransformEvent != null && !m_kCurrentTransformEvent.m_bHasBeenUpdated)
                    {
                        ProcessEvent(m_kCurrentTransformEvent);
                    }
                }
            }

            if (m_kTimeLineAnimsInRange.Count > 0)
            {
                // Only the last animation in range is played, which mirrors the transform rule
                // above.
                ProcessEvent(m_kTimeLineAnimsInRange[m_kTimeLineAnimsInRange.Count - 1]);
            }
            else
            {
                if (m_kCurrentAnimationEvent != null)
                {
                    // Try to search if the current animation has changed
                    AETimeLineEvent kAnimSelected = FindTypeEventPreviousToThis(null, "AnimSelected");

                    if (kAnimSelected != null)
                    {
                        m_kCurrentAnimationEvent = kAnimSelected;
                    }
                    else
                    {
                        // Animation was not found in the current action,
                        if (!AEEditorManager.IsInActionsEditor() || m_bIsAEGameEventsController)
                        {
                            // If we are playing some again, we want that enter the first animation available since this action, to not read the next action target right now
                            kAnimSelected = FindTypeEventPreviousToThis(null, "AnimSelected", false, true);
                        }

                        m_kCurrentAnimationEvent = kAnimSelected;
                    }
                }
                else
                {
                    AETimeLineEvent kAnimSelected = null;

                    if (!AEEditorManager.IsInActionsEditor() || m_bIsAEGameEventsController)
                    {
                        // If we are playing some again, we want that enter the first animation available since this action, to not read the next action target right now
                        kAnimSelected = FindTypeEventPreviousToThis(null, "AnimSelected", false, true);
                        m_kCurrentAnimationEvent = kAnimSelected;
                    }
                    else
                    {
                        // Otherwise, search only at the actual edited action
                        kAnimSelected = FindTypeEventPreviousToThis(null, "AnimSelected", true);
                        m_kCurrentAnimationEvent = kAnimSelected;
                    }
                }

                // The event is processed only if it was not already updated this frame, so it runs
                // at most once per frame.
                if (m_kCurrentAnimationEvent != null && !m_kCurrentAnimationEvent.m_bHasBeenUpdated)
                {
                    ProcessEvent(m_kCurrentAnimationEvent);
                }
            }
        }
        int i2 = 0;

        if (!m_bIsPausedEventsController)
        {
            if (m_kTimeLineProjectilesInRange.Count > 0)
            {
                for (int i = 0; i < m_kTimeLineProjectilesInRange.Count; i++)
                {
                    ProcessEvent(m_kTimeLineProjectilesInRange[i]);
                }
            }

            // Then repeaters
            i2 = 0;
            // A repeater that was not updated this frame has left its window. It either advances
            // to its next target and stays, or is reset and dropped. Repeaters that were updated
            // have their flag cleared for next frame's check.
            while (i2 < m_kTimeLineEventsProcessing.Count)
            {
                if (m_kTimeLineEventsProcessing[i2].m_kAEEffect.GetEffectName == "AEEffectRepeater")
                {
                    // Check if this event has been updated
                    if (!m_kTimeLineEventsProcessing[i2].m_bHasBeenUpdated)
                    {
                        // When a repeater has not been updated on a loop, is signal that it must go to the next target, then we have to play again all the event effects of this timeline
                        bool bRemoveRepeaterEvent = true;
                        AEEffectRepeater kEffectRepeater = ((AEEffectRepeater)m_kTimeLineEventsProcessing[i2].m_kAEEffect);
                        if (kEffectRepeater.GoToNextTarget())
                        {
                            bRemoveRepeaterEvent = false;
                        }
                        else
                        {
                            kEffectRepeater.ResetEffect();
                        }

                        if (bRemoveRepeaterEvent)
                        {
                            m_kTimeLineEventsProcessing[i2].m_bExecutedOnce = false;
                            m_kTimeLineEventsProcessing[i2].m_bActive = false;
                            m_kTimeLineEventsProcessing.RemoveAt(i2);
                        }
                        else
                        {
                            i2++;
                        }
                    }
                    else
                    {
                        m_kTimeLineEventsProcessing[i2].m_bHasBeenUpdated = false;
                        i2++;
                    }
                }
                else
                {
                    i2++;
                }
            }
        }


        // Then normal events
        i2 = 0;
        // This is the sweep step. Any non-repeater event not updated this frame is deactivated and
        // removed. The others have their flag cleared so next frame can test them again. This runs
        // in paused mode too.
        while (i2 < m_kTimeLineEventsProcessing.Count)
        {
            if (m_kTimeLineEventsProcessing[i2].m_kAEEffect.GetEffectName != "AEEffectRepeater")
            {
                if (!m_kTimeLineEventsProcessing[i2].m_bHasBeenUpdated)
                {
                    // Remove the events to not be updated because of its not time to play them already
                    m_kTimeLineEventsProcessing[i2].m_bExecutedOnce = false;
                    m_kTimeLineEventsProcessing[i2].m_bActive = false;

                    // Some effects need to be reseted, like projectiles, cameras, trails, scenes or 2d particles
                    if (m_kTimeLineEventsProcessing[i2].m_kAEEffect.GetEffectName == "AEEffectProjectile" ||
                        m_kTimeLineEventsProcessing[i2].m_kAEEffect.GetEffectName == "AEEffectCamera" ||
                        m_kTimeLineEventsProcessing[i2].m_kAEEffect.GetEffectName == "AEEffectParticle2D" ||
                        m_kTimeLineEventsProcessing[i2].m_kAEEffect.GetEffectName == "AEEffectTrail" ||
                        m_kTimeLineEventsProcessing[i2].m_kAEEffect.GetEffectName == "AEEffectScene")
                    {
                        m_kTimeLineEventsProcessing[i2].m_kAEEffect.ResetEffect();
                    }

                    m_kTimeLineEventsProcessing.RemoveAt(i2);
                }
                else
                {
                    m_kTimeLineEventsProcessing[i2].m_bHasBeenUpdated = false;
                    i2++;
                }
            }
            else
            {
                i2++;
            }
        }

        // Update our secondary AE actions
        if (!m_bIsPausedEventsController)
        {
            if ( m_kSecondaryEventsController != null )
            {
                int iIndex = 0;
                // After a removal the scan restarts from 0.
                while (m_kSecondaryEventsController.Count > 0 && iIndex < m_kSecondaryEventsController.Count)
                {
                    if (m_kSecondaryEventsController[iIndex].IsDestroyNeeded)
                    {
                        Destroy(m_kSecondaryEventsController[iIndex]);
                        m_kSecondaryEventsController.RemoveAt(iIndex);
                        iIndex = 0;
                    }
                    else
                    {
                        iIndex++;
                    }
                }
            }

            // Update needed flags
            if (m_kSecondaryEventsController != null)
            {
                // A secondary controller with nothing playing is only flagged here. It is
                // destroyed on the next frame by the loop above.
                for (int i = 0; m_kSecondaryEventsController.Count > 0 && i < m_kSecondaryEventsController.Count; i++)
                {
                    if (m_kSecondaryEventsController[i].GetCurrentPlayingAction() == null)
                    {
                        m_kSecondaryEventsController[i].IsDestroyNeeded = true;
                    }
                }
            }
        }
	}

    /// <summary>
    /// Auto-destruct particles are enabled and unparented, so they can finish on their own after
    /// this object goes away.
    /// </summary>
    public void destroy()
    {
        CFX_AutoDestructShuriken[] cfxArray = this.transform.GetComponentsInChildren<CFX_AutoDestructShuriken>(true);
        foreach (CFX_AutoDestructShuriken cfx in cfxArray)
        {
            cfx.enabled = true;
            cfx.gameObject.transform.parent = null;
        }
    }

    private static int m_iModelLayer = -1;
    /// <summary>
    /// These effect types are collected by their own queries in Update. The general query skips
    /// them so they are not processed twice.
    /// </summary>
    private readonly string[] c_kAvoidSpecialTypeEvents = { "AEEffectTransform", "AEEffectAnimation", "AEEffectProjectile", "AEEffectRepeater" };
    private AETimeLineEvent m_kCurrentTransformEvent; // Stores the last used transform event
    private AETimeLineEvent m_kCurrentAnimationEvent; // Stores the last used animation event
    public List<AETimeLineAction> m_kTimeLine;
    private readonly int c_iTimeLineOldEventsToEraseInterval = 10;

    private Vector3 m_kCustomLossyScale = Vector3.one; // This has to be setted if the game object has a child rotation, to be sure it get scale right keeping position also properly

    public ActionsData m_kActionsData;
    public ActionsData m_kElementActionsData;
    public ActionsData m_kMagicHouseActionsData;
    public string m_strCreatureElement;
    public string m_strAvatarMagicHouse;

    public GroundShadowModifier m_kGroundShadowModifier;

    public double m_fCurrentActionsTime;

    public bool m_bIsAEGameEventsController;
    public bool m_bIsSecondaryEventsController;
    public bool m_bIsPausedEventsController; // Will play only the animation corresponding to the paused time specified (only used at the ActionsEditor to make it a little bit realistic for animations)

    bool m_bIsDestroyNeeded;

    List<AEEventsController> m_kSecondaryEventsController;

    // Time range events in action
    public List<AETimeLineEvent> m_kTimeLineInRange;
    public List<AETimeLineEvent> m_kTimeLineTransformsInRange;
    public List<AETimeLineEvent> m_kTimeLineAnimsInRange;
    public List<AETimeLineEvent> m_kTimeLineProjectilesInRange;
    public List<AETimeLineEvent> m_kTimeLineRepeatersInRange;
    List<AETimeLineEvent> m_kTimeLineEventsProcessing;
}
