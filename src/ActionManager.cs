using System;
using System.Collections.Generic;

/// <summary>
/// One entry on an action timeline. The constructor defaults apply only when the fields are not
/// supplied by deserialization.
/// </summary>
[Serializable]
public class ActionEvent
{
    public const float c_fAnimationBlendingTimeDefault = 0.25f;

	//MANDATORY (serialize)
	public string m_strAEEffectName; //!< Path to data to initialize for each event
	public int m_iAEEffectTrackIndex; //!< Track in which the event is.
	public float m_fStartingTime; //!< Time in which the event starts execution.
	public float m_fDurationTime; //!< Duration in which the event stops execution.
    public string m_strAEEffectJSONData; //!< If we have data in json (non file) we save all that json in this require field.
    public bool m_bStretchEnabled; //!< Flag to know if this event stretches itself with the total time execution of the action.
    public bool m_bMuted; //!< Flag to know if the event can be played through the ExecuteActionEvent()

    public ActionEvent() {
        m_bStretchEnabled = true;
        m_bMuted = false;
    }
}

[Serializable]
public class CharacterAction : IComparable<CharacterAction>
{
    /// <summary>
    /// Bounds, in milliseconds, for m_iNeutralActionTimeMS. The constructor starts at the minimum
    /// of 50.
    /// </summary>
    public const int c_iNeutralActionTimeMSMin = 50;
    public const int c_iNeutralActionTimeMSMax = 8000;
    public const int c_iNeutralActionTimeBetween = 2000;

    public string m_strActionName; //!< Name of this action. This is the key to a dictionary in the CharacterActionManager with all character actions.
    public string m_strAssignedGameAction; //!< Game action associated to this character action.

    public int m_iNeutralActionTimeMS; //!< The time this action must be executed in ms if there is no more event actions in the pipeline or the next action is DEFAULT_NEUTRAL to avoid entering in the DEFAULT_NEUTRAL Action.
    public float m_fCameraUseProbability; //!< Probability that an action END in a camera pose.
    public List<ActionEvent> m_kActionEvents; //!< Aray with events that will be executed in a row.

    //! @brief Run time constructor normally this is from script.
    //! @param strActionName Name of action.
    public CharacterAction(string strActionName)
    {
        m_strActionName = strActionName;
        m_strAssignedGameAction = string.Empty;
        m_iNeutralActionTimeMS = c_iNeutralActionTimeMSMin;
        m_fCameraUseProbability = 0.0f;

        m_kActionEvents = new List<ActionEvent>();
    }
	/**
	@brief	Insert a new event in the end of action.
	@param	kEvent	Event to add.
	*/
    public void AddTimeLineEvent(ActionEvent kEvent)
    {
        // There is no ordering or duplicate check. Events stay in insertion order, and the same
        // instance can appear twice.
        m_kActionEvents.Add(kEvent);
    }

    public void RemoveTimeLineEvent(ActionEvent kEvent)
    {
        // Matches by reference and removes only the first occurrence. An event that is not present
        // is ignored.
        for (int i = 0; i < m_kActionEvents.Count;++i )
        {
            if (m_kActionEvents[i] == kEvent)
            {
                m_kActionEvents.RemoveAt(i);
                break;
            }
        }
    }

    public int CompareTo(CharacterAction toCompare)
    {
        // Returning 1 makes a null argument sort before this action.
        if (toCompare == null)
        {
            return 1;   
        }
        // String.CompareTo compares by the current culture, so the order of action names can
        // differ between locales.
        return m_strActionName.CompareTo(toCompare.m_strActionName);
    }
}
