/*
 * Draws one effect event as a button on an editor timeline track, and lets the user select it,
 * drag it in time or onto another track of the same effect, and drag its left and right repeat
 * markers. Times are fractions of the events line width, from 0 at its left edge to 1 at its
 * right. SetEventInfo must run after Awake and after the button is parented, because it caches the
 * parent rects and width that OnDrag and UpdateVisuals read. Drags write the new values back into
 * the assigned ActionEvent and save through the editor manager. Update runs the selection pulse,
 * mute key, playhead outline, grid snapping and repeat marker placement.
 */
#region Includes

using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using SimpleJSON;


#endregion

/// <summary>
/// Implements IDragHandler so OnDrag receives pointer drags on the event button and on its RepeatL
/// and RepeatR children.
/// </summary>
public class AETimeLineTrackEvent : MonoBehaviour,  IDragHandler
{
    private Button m_kEventButton;
    public Image m_kEventButtonImage;
    private RectTransform m_EventButtonRectTrans = null;
    private Text m_kEventButtonText;
    private Transform m_kRepeatLButton;
    private RectTransform m_kRepeatLButtonRectTrans;
    private Transform m_kRepeatRButton;
    private RectTransform m_kRepeatRButtonRectTrans;
    private RectTransform m_kEventButtonSecondaryBarRectTrans = null;
    private Outline m_kButtonOutline = null;
    private Vector3 m_kNewPosition;
    private Vector3 m_kNewPositionRepeaters;
    private Vector2 m_kNewSize;
    private RectTransform m_kEventsLineRectTrans;
    private RectTransform m_kTimeLineTrackRectTrans;
    private float m_fEventsLineWidth;
    private bool m_bUpdateVisuals;
    /// <summary>
    /// Reusable buffer that GetTrackEventsInRange fills by ref with the events overlapping a
    /// queried range, so a drag does not allocate a new list each frame.
    /// </summary>
    private List<AETimeLineTrackEvent> m_kEventOps;
    private Color m_kNewColor;

    /// <summary>
    /// Shared by every event on every track: the button of the last selected event, so that a new
    /// selection can make it interactable again.
    /// </summary>
    public static Button s_kPreviousEventButtonSelected = null;

    public ActionEvent m_kAssignedActionsDataEvent;
    
    private AETimeLineTrack m_kTimeLineTrack;

    /// <summary>
    /// Normalized start on the events line, from 0 to 1, kept in sync with the ActionEvent's own
    /// starting time whenever a drag moves the event.
    /// </summary>
    public float m_fStartingTime;

    /// <summary>
    /// Normalized length; the button's pixel width is this value times the events line width.
    /// </summary>
    public float m_fDurationTime;

    public JSONNode m_kEventJSONData;

    private bool m_bTimeOverEvent;

    private bool m_bIsAdjustingToGrid;

    public bool m_bMuted;

    private DeltaTimer m_kSelectedEventTimer;

    /// <summary>
    /// Pairs an action event's data with its button GameObject.
    /// </summary>
    public class CopyableEvent
    {
        public ActionEvent m_kAssignedActionsDataEvent;
        public GameObject m_kEventGO;
    };

    /// <summary>
    /// Selects this event as the one being edited: it deselects the previous button, restores the
    /// old event's full color, points the editor manager at this track and event, shows this
    /// effect's settings and moves the playhead to the event's start.
    /// </summary>
    public void onEventButtonPressed()
    {
        bool bMakeEventSelected = true;

        // Events whose stretch flag is off cannot be selected; clicking them does nothing.
        if (m_kAssignedActionsDataEvent.m_bStretchEnabled == false)
        {
            bMakeEventSelected = false;
        }

        if (bMakeEventSelected == true)
        {
            if (s_kPreviousEventButtonSelected != null && s_kPreviousEventButtonSelected != m_kEventButton)
            {
                s_kPreviousEventButtonSelected.interactable = true;
                s_kPreviousEventButtonSelected = null;
            }

            // Hides the 3D axis gizmo while a timeline event is being edited.
            AE3DAxis.Set3DAxisActive(false, Vector3.zero, true, false, false, Vector3.zero);

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLine = m_kTimeLineTrack;

            if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent != null)
            {
                // Muted events keep their blue color instead of getting the normal full-alpha
                // color back.
                if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_bMuted == false)
                {
                    AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.SetEventColor(1.0f);
                }
            }

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent = this;

            m_kTimeLineTrack.ChangeAEEffectUI(m_kAssignedActionsDataEvent);

            s_kPreviousEventButtonSelected = m_kEventButton;

            AEEditActionMenuLogic.ForceCurrentTimePosition(m_fStartingTime);
        }
    }

    /// <summary>
    /// Turns the pointer position into a normalized time and then either moves the whole event
    /// (object name contains Event) or moves one repeat marker; events with stretch disabled cannot
    /// be dragged.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
		if (eventData.selectedObject != null && m_kAssignedActionsDataEvent.m_bStretchEnabled == true)
        {
            bool bIsEventButtonBeingDragged = false;
            if(eventData.selectedObject.name.Contains("Event") == true)
            {
                bIsEventButtonBeingDragged = true;
            }
            
            Canvas pTimeLineCanvas = GameObject.Find("UI/AEEditActionMenu/CanvasTimeLine").transform.GetComponent<Canvas>();

            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle( pTimeLineCanvas.transform as RectTransform, Input.mousePosition, pTimeLineCanvas.worldCamera, out localPoint );

            // Moves the point from canvas space into events line space, then adds half the width
            // so that x is measured from the line's left edge. Example: width 1000 and a point 200
            // right of the line's center gives 700, which is time 0.7.
            localPoint.x -= m_kEventsLineRectTrans.anchoredPosition.x;
            localPoint.x -= m_kTimeLineTrackRectTrans.anchoredPosition.x;
            localPoint.x += m_fEventsLineWidth * 0.5f;
           
            float fLocalPointToTime = localPoint.x / m_fEventsLineWidth;

            if (fLocalPointToTime < 0.0f)
            {
                fLocalPointToTime = 0.0f;
            }

            // Keeps the whole event inside the line when dragging its body: with duration 0.4, any
            // time of 0.6 or more becomes 0.6.
            if(bIsEventButtonBeingDragged == true && fLocalPointToTime >= (1.0f - m_fDurationTime))
            {
                fLocalPointToTime = 1.0f - m_fDurationTime;
            }

            // While Left Shift is held, the time snaps to two decimals, so 0.6372 becomes 0.64.
            if (m_bIsAdjustingToGrid == true && fLocalPointToTime < 1.0f)
            {
                fLocalPointToTime = float.Parse(fLocalPointToTime.ToString("F2"));
            }

            float fTimeDifference = 0.0f;

            if(bIsEventButtonBeingDragged == true)
            {
                // The event body only moves while the mouse is over a GUI object whose name
                // contains Track.
                if(AEGUIMouse.s_strCurrentMouseOverGUI.Contains("Track") == true)
                {
                    AETimeLineTrack pMouseOverGUITrack = m_kTimeLineTrack;
                    AETimeLineTrack pToParentTrack = AEGUIMouse.s_kCurrentMouseOverGUIObject.GetComponentInParent<AETimeLineTrack>();
                    
                    // The event changes track only onto a track showing the same effect type; over
                    // any other track it stays on its own track.
                    if(pToParentTrack != null && pToParentTrack.m_strAEEffectName == m_kAssignedActionsDataEvent.m_strAEEffectName)
                    {
                        pMouseOverGUITrack = pToParentTrack;
                    }

                    pMouseOverGUITrack.GetTrackEventsInRange(fLocalPointToTime, m_fDurationTime, ref m_kEventOps, this);
                    
                    //Check if it's the only event overlaped
                    if (m_kEventOps.Count > 0)                             
                    {
                        bool bHasEnoughSpace = true;

                        float fNewPositionPushed = 0.0f;
                        if (fLocalPointToTime > m_kEventOps[0].m_fStartingTime)
                        {
                            // Example: the other event starts at 0.2 and lasts 0.1, and the
                            // pointer is at 0.25, so this event goes to 0.301. It is refused if
                            // its end would reach 0.95.
                            fNewPositionPushed = m_kEventOps[0].m_fStartingTime + m_kEventOps[0].m_fDurationTime + 0.001f;

                            if (fNewPositionPushed + m_fDurationTime >= 0.95f)
                            {
                                bHasEnoughSpace = false;
                            }
                        }
                        else
                        {
                            // Places the event so that it ends 0.001 before the other event
                            // starts; it is refused if that start would go below 0.
                            fNewPositionPushed = m_kEventOps[0].m_fStartingTime - m_fDurationTime - 0.001f;
                            if (fNewPositionPushed < 0.0f)
                            {
                                bHasEnoughSpace = false;
                            }
                        }


                        if (bHasEnoughSpace == true)
                        {
                            pMouseOverGUITrack.GetTrackEventsInRange(fNewPositionPushed, m_fDurationTime, ref m_kEventOps, this);

                            //Check if the pushed position is free
                            if (m_kEventOps.Count == 0)
                            {
                                fTimeDifference = fNewPositionPushed - m_fStartingTime;
                                m_fStartingTime = fNewPositionPushed;

								if(pMouseOverGUITrack != m_kTimeLineTrack)
								{
									m_kAssignedActionsDataEvent.m_iAEEffectTrackIndex = pMouseOverGUITrack.m_iAEEffectTrackIndex;
									// Reparents the button under the target track's Panel/Events
									// container and moves this component from the old track's
									// event list to the new one, so later overlap checks see it on
									// the right track.
									m_kEventButton.transform.SetParent(pMouseOverGUITrack.transform.Find("Panel/Events"), false);
                                    m_kEventButton.transform.localPosition = Vector3.zero;
                                    m_kTimeLineTrack.m_kTrackLineEvents.Remove(this);
									m_kTimeLineTrack = pMouseOverGUITrack;
									m_kTimeLineTrack.m_kTrackLineEvents.Add(this);
								}
								
								m_kAssignedActionsDataEvent.m_fStartingTime = m_fStartingTime;
								AEEditorManager.SharedInstance.SaveActionsData();
                            }
                        }
                    }
                    else
                    {
                        fTimeDifference = fLocalPointToTime - m_fStartingTime;
                        m_fStartingTime = fLocalPointToTime;

						if(pMouseOverGUITrack != m_kTimeLineTrack)
						{
							m_kAssignedActionsDataEvent.m_iAEEffectTrackIndex = pMouseOverGUITrack.m_iAEEffectTrackIndex;
							m_kEventButton.transform.SetParent(pMouseOverGUITrack.transform.Find("Panel/Events"), false);
                            m_kEventButton.transform.localPosition = Vector3.zero;
                            m_kTimeLineTrack.m_kTrackLineEvents.Remove(this);
							m_kTimeLineTrack = pMouseOverGUITrack;
							m_kTimeLineTrack.m_kTrackLineEvents.Add(this);
						}

                        m_kAssignedActionsDataEvent.m_fStartingTime = m_fStartingTime;
                        AEEditorManager.SharedInstance.SaveActionsData();

                    }

                    // Moving the body shifts both repeat markers by the same time difference, so
                    // they keep their place inside the event.
                    if (eventData.selectedObject.name.Contains("Repeat") == false)
                    {
                        JSONNode jsonData = JSONNode.Parse(m_kAssignedActionsDataEvent.m_strAEEffectJSONData);

                        bool bValueChanged = false;
                        if (jsonData["RepeatLPos"] != null)
                        {
                            // The JSON stores the marker positions as strings, so the shifted
                            // float is turned back into a string.
                            jsonData["RepeatLPos"] = string.Empty + (jsonData["RepeatLPos"].AsFloat + fTimeDifference);
                            bValueChanged = true;
                        }
                        if (jsonData["RepeatRPos"] != null)
                        {
                            jsonData["RepeatRPos"] = string.Empty + (jsonData["RepeatRPos"].AsFloat + fTimeDifference);
                            bValueChanged = true;
                        }

                        if(bValueChanged == true)
                        {

                            m_kAssignedActionsDataEvent.m_strAEEffectJSONData = jsonData.ToString();
                            AEEditorManager.SharedInstance.SaveActionsData();

                            // Forces a redraw because the JSON cache that Update uses for marker
                            // placement is only refreshed inside UpdateVisuals.
                            UpdateVisuals(true);
                        }
                    }

                    UpdateVisuals(true);
                }
            }
            else
            {
                JSONNode jsonData = JSONNode.Parse(m_kAssignedActionsDataEvent.m_strAEEffectJSONData);
                bool bValueChanged = false;

                // Dragging a repeat marker only does something when the other marker's key exists
                // in the effect JSON.
                if (eventData.selectedObject.name.Contains("RepeatL") == true)
                {
                    if (jsonData["RepeatRPos"] != null)
                    {
                        float fRepeatRPos = jsonData["RepeatRPos"].AsFloat;
                        //Left repeat's position can be between the event start and the right repeater
                        if (fLocalPointToTime < m_kAssignedActionsDataEvent.m_fStartingTime)
                        {
                            fLocalPointToTime = m_kAssignedActionsDataEvent.m_fStartingTime;
                        }

                        if (fLocalPointToTime > fRepeatRPos)
                        {
                            fLocalPointToTime = fRepeatRPos;
                        }

                        // Example: the event starts at 0.2 and RepeatRPos is 0.5. A drag to 0.1
                        // stores 0.2, and a drag to 0.7 stores 0.5.
                        jsonData["RepeatLPos"] = string.Empty + (fLocalPointToTime);
                        bValueChanged = true;
                    }
                }
                else if (eventData.selectedObject.name.Contains("RepeatR") == true)
                {
                    if (jsonData["RepeatLPos"] != null)
                    {
                        float fRepeatLPos = jsonData["RepeatLPos"].AsFloat;
                        //Right repeat's position can be between the left repeater and the event end
                        if (fLocalPointToTime > m_kAssignedActionsDataEvent.m_fStartingTime + m_kAssignedActionsDataEvent.m_fDurationTime)
                        {
                            // Stops the right marker at the event's end time, start plus duration.
                            fLocalPointToTime = m_kAssignedActionsDataEvent.m_fStartingTime + m_kAssignedActionsDataEvent.m_fDurationTime;
                        }

                        if (fLocalPointToTime < fRepeatLPos)
                        {
                            fLocalPointToTime = fRepeatLPos;
                        }

                        jsonData["RepeatRPos"] = string.Empty + (fLocalPointToTime);
                        bValueChanged = true;
                    }
                }

                if (bValueChanged == true)
                {
                    m_kAssignedActionsDataEvent.m_strAEEffectJSONData = jsonData.ToString();
                    AEEditorManager.SharedInstance.SaveActionsData();
                    UpdateVisuals(true);
                }

            }
        }
    }

    public ActionEvent GetAssignedActionsDataEvent()
    {
        return m_kAssignedActionsDataEvent;
    }

    public bool IsTimeOverEvent()
    {
        return m_bTimeOverEvent;
    }

    public void UpdateEventDuration(float fValue)
    {
        m_fDurationTime = fValue;
        UpdateVisuals(true);
    }

    /// <summary>
    /// Uses half-open ranges, so touching ends do not count as overlap. Example: this event covers
    /// 0.2 to 0.5, and a query starting at 0.5 with length 0.1 fails 0.5 &gt; 0.5 and returns
    /// false.
    /// </summary>
    public bool IsRangeTimeOverEvent(float fStartingTime, float fDurationTime)
    {
        float fEndTime = fStartingTime + fDurationTime;
        if(m_fStartingTime < fEndTime && m_fStartingTime + m_fDurationTime > fStartingTime)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Destroys the whole button GameObject, not just this component.
    /// </summary>
    public void Release()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Sets up the event after it has been placed in the hierarchy: it stores times and JSON,
    /// caches the events line rect (the parent) and track rect (three levels up), draws the button,
    /// selects it unless asked not to, and saves the data.
    /// </summary>
    public void SetEventInfo(ActionEvent kAssignedActionsDataEvent, float fStartingTime, float fDurationTime, string strJSONData, bool bAvoidSelection)
    {

        m_kAssignedActionsDataEvent = kAssignedActionsDataEvent;
        m_fStartingTime = fStartingTime;
        m_fDurationTime = fDurationTime;
        m_kEventJSONData = JSONNode.Parse(strJSONData);
        m_kAssignedActionsDataEvent.m_strAEEffectJSONData = strJSONData;

        m_kEventsLineRectTrans = transform.parent.GetComponent<RectTransform>();

        m_kTimeLineTrackRectTrans = transform.parent.parent.parent.GetComponent<RectTransform>();

        // The width is read once here; OnDrag and UpdateVisuals use this cached value, so a later
        // resize of the line is not picked up.
        m_fEventsLineWidth = m_kEventsLineRectTrans.sizeDelta.x;

        UpdateVisuals(true);
        if (bAvoidSelection == false)
        {
            onEventButtonPressed();
        }
        else
        {
            UpdateVisuals(true);
        }

        // Writes the normalized times back into the data event so that the saved actions match
        // what is drawn.
        m_kAssignedActionsDataEvent.m_fStartingTime = m_fStartingTime;
        m_kAssignedActionsDataEvent.m_fDurationTime = fDurationTime;
        AEEditorManager.SharedInstance.SaveActionsData();
    }

    public void SetTimeLineTrack(AETimeLineTrack pTrack)
    {
        m_kTimeLineTrack = pTrack;

    }

    /// <summary>
    /// Redraws only when forced or when the m_bUpdateVisuals flag is set, and clears the flag
    /// afterwards.
    /// </summary>
    public void UpdateVisuals(bool bForce = false)
    {
        if(m_bUpdateVisuals == true || bForce == true)
        { 
            // Non-stretchable events are always drawn gray at full alpha, and stretchable muted
            // ones blue.
            if(m_kAssignedActionsDataEvent.m_bStretchEnabled == false)
            {
                SetEventColor(1.0f, true);
            }
            else
            {
                if(m_kAssignedActionsDataEvent.m_bMuted == true)
                {
                    SetEventColor(1.0f, false, true);
                }
            }

            m_kNewSize.x = m_fEventsLineWidth * m_fDurationTime;
            m_EventButtonRectTrans.sizeDelta = m_kNewSize;

            // The button is centered on its pivot, so half its width is added. Example: width
            // 1000, start 0.2 and duration 0.1 give size 100 and x = 200 - 500 + 50 = -250, so its
            // left edge is at -300, which is 0.2 of the way along the line.
            m_kNewPosition.x = (m_fStartingTime * m_fEventsLineWidth) - (m_fEventsLineWidth * 0.5f) + m_EventButtonRectTrans.sizeDelta.x * 0.5f;
            m_EventButtonRectTrans.localPosition = m_kNewPosition;

            if (m_kAssignedActionsDataEvent.m_strAEEffectName == "AEEffectAnimation" )
            {
                JSONNode jsonData = JSONNode.Parse(m_kAssignedActionsDataEvent.m_strAEEffectJSONData);

                 m_kEventButtonSecondaryBarRectTrans.sizeDelta = m_kNewSize;

                if (jsonData["BlendingTime"] != null)
                {
                    // The secondary bar's horizontal scale comes from the BlendingTime value, with
                    // a default of 0.25 when the key is absent.
                    m_kEventButtonSecondaryBarRectTrans.localScale = new Vector3(jsonData["BlendingTime"].AsFloat , 1.0f, 1.0f);
                }
                else
                {
                    m_kEventButtonSecondaryBarRectTrans.localScale = new Vector3(0.25f, 1.0f, 1.0f);
                }

                if (jsonData["AnimSelected"] != null)
                {
                    // Each effect type reads its own JSON key for the label; types not listed here
                    // keep their current text.
                    m_kEventButtonText.text = (string)jsonData["AnimSelected"];
                }
            }
            else if(m_kAssignedActionsDataEvent.m_strAEEffectName == "AEEffectSound")
            {
                JSONNode jsonData = JSONNode.Parse(m_kAssignedActionsDataEvent.m_strAEEffectJSONData);

                if (jsonData["SoundSelected"] != null)
                {
                    m_kEventButtonText.text = (string)jsonData["SoundSelected"];
                }
            }
            else if (m_kAssignedActionsDataEvent.m_strAEEffectName == "AEEffectScene")
            {
                JSONNode jsonData = JSONNode.Parse(m_kAssignedActionsDataEvent.m_strAEEffectJSONData);

                if (jsonData["SceneEffectSelected"] != null)
                {
                    m_kEventButtonText.text = (string)jsonData["SceneEffectSelected"];
                }
            }
            else if (m_kAssignedActionsDataEvent.m_strAEEffectName == "AEEffectParticle")
            {
                JSONNode jsonData = JSONNode.Parse(m_kAssignedActionsDataEvent.m_strAEEffectJSONData);

                if (jsonData["ParticleSelected"] != null)
                {
                    m_kEventButtonText.text = (string)jsonData["ParticleSelected"];
                }
            }
            else if (m_kAssignedActionsDataEvent.m_strAEEffectName == "AEEffectParticle2D")
            {
                JSONNode jsonData = JSONNode.Parse(m_kAssignedActionsDataEvent.m_strAEEffectJSONData);

                if (jsonData["ParticleSelected"] != null)
                {
                    m_kEventButtonText.text = (string)jsonData["ParticleSelected"];
                }
            }
            else if (m_kAssignedActionsDataEvent.m_strAEEffectName == "AEEffectProjectile")
            {
                JSONNode jsonData = JSONNode.Parse(m_kAssignedActionsDataEvent.m_strAEEffectJSONData);

                if (jsonData["ProjectileSelected"] != null)
                {
                    m_kEventButtonText.text = (string)jsonData["ProjectileSelected"];
                }
            }
            else if(m_kAssignedActionsDataEvent.m_strAEEffectName == "AEEffectTrail")
            {
                JSONNode jsonData = JSONNode.Parse(m_kAssignedActionsDataEvent.m_strAEEffectJSONData);

                if (jsonData["TrailSelected"] != null)
                {
                    m_kEventButtonText.text = (string)jsonData["TrailSelected"];
                }
            }
            else if (m_kAssignedActionsDataEvent.m_strAEEffectName == "AEEffectCamera")
            {
                JSONNode jsonData = JSONNode.Parse(m_kAssignedActionsDataEvent.m_strAEEffectJSONData);

                if (jsonData["CameraSelected"] != null)
                {
                    m_kEventButtonText.text = (string)jsonData["CameraSelected"];
                }
            }
            // Refreshes the cached JSON that Update reads to place the repeat markers.
            m_kEventJSONData = JSONNode.Parse(m_kAssignedActionsDataEvent.m_strAEEffectJSONData);
            m_bUpdateVisuals = false;
        }
    }

    /// <summary>
    /// Colors the button and its optional SecondaryBar child: gray when bIsGray is set, blue when
    /// muted, otherwise yellow with a green bar. The intensity becomes the alpha of both colors.
    /// </summary>
    public void SetEventColor(float fColorIntensity, bool bIsGray = false, bool bIsMuted = false) //0(BLACK) - 1 (FULL COLOR)
    {
        //Change event rect color
        Image kEventImage = transform.GetComponent<Image>();
        if (kEventImage != null)
        {
            if (bIsGray == false)
            {
                if(bIsMuted == true)
                {
                    //Blue
                    m_kNewColor.r = 0.5f;
                    m_kNewColor.g = 0.5f; 
                    m_kNewColor.b = 0.9f; 
                }
                else
                {
                    //Light yellow
                    m_kNewColor.r = 0.96f;
                    m_kNewColor.g = 1.0f; 
                    m_kNewColor.b = 0.44f; 
                }
            }
            else
            {
                m_kNewColor.r = 0.9f;
                m_kNewColor.g = 0.9f; 
                m_kNewColor.b = 0.9f; 
            }

            m_kNewColor.a = fColorIntensity;

            kEventImage.color = m_kNewColor;
        }

        //Change its secondary bar rect color (if any)
        Transform kSecondaryBarTransform = transform.Find("SecondaryBar");
        // The bar is looked up again on each call, so buttons without a SecondaryBar child only
        // get the main color.
        if (kSecondaryBarTransform != null)
        {
            Image kSecondaryBarImage = kSecondaryBarTransform.GetComponent<Image>();
            if (kSecondaryBarImage != null)
            {
                if (bIsGray == false)
                {
                    if (bIsMuted == true)
                    {
                        //Dark blue
                        m_kNewColor.r = 0.1f;
                        m_kNewColor.g = 0.1f;
                        m_kNewColor.b = 0.5f;
                    }
                    else
                    {
                        //Green
                        m_kNewColor.r = 0.28f;
                        m_kNewColor.g = 0.73f; 
                        m_kNewColor.b = 0.32f; 
                    }
                }
                else
                {
                    m_kNewColor.r = 0.5f;
                    m_kNewColor.g = 0.5f; 
                    m_kNewColor.b = 0.5f; 
                }

                m_kNewColor.a = fColorIntensity;

                kSecondaryBarImage.color = m_kNewColor;
            }
        }

    }

    /// <summary>
    /// Caches child components and wires the click handler. The button needs Text and SecondaryBar
    /// children, because those lookups are not null-checked.
    /// </summary>
    private void Awake()
    {
        m_kNewColor = new Color();
		m_kTimeLineTrack = null;
        m_kEventOps = new List<AETimeLineTrackEvent>();
        m_kEventButton = transform.GetComponent<Button>();
        m_kEventButtonText = transform.Find("Text").GetComponent<Text>();
        m_kEventButtonSecondaryBarRectTrans = transform.Find("SecondaryBar").GetComponent<RectTransform>();
        m_kButtonOutline = transform.GetComponent<Outline>();
        m_EventButtonRectTrans = transform.GetComponent<RectTransform>();
        m_kNewPosition = new Vector3();
        m_kNewPosition = Vector3.zero;
        m_kNewPositionRepeaters = new Vector3();
        m_kNewPositionRepeaters = Vector3.zero;
        m_kNewSize = new Vector2();
        m_kNewSize = Vector2.zero;

        // The button's height stays fixed at 20; UpdateVisuals changes only the width.
        m_kNewSize.y = 20.0f;

        m_bUpdateVisuals = false;

        // Replaces the button's onClick with a new event whose only listener is
        // onEventButtonPressed, so any listeners set earlier are dropped.
        Button.ButtonClickedEvent kButtonEvent = new Button.ButtonClickedEvent();
        kButtonEvent.AddListener(onEventButtonPressed);

        m_kEventButton.onClick = kButtonEvent;

        m_bTimeOverEvent = false;
        m_bIsAdjustingToGrid = false;

        // The repeat markers are optional children; when missing, Update skips placing them.
        m_kRepeatLButton = transform.Find("RepeatL");
        if (m_kRepeatLButton != null)
        {
            m_kRepeatLButtonRectTrans = m_kRepeatLButton.GetComponent<RectTransform>();
        }

        m_kRepeatRButton = transform.Find("RepeatR");
        if (m_kRepeatRButton != null)
        {
            m_kRepeatRButtonRectTrans = m_kRepeatRButton.GetComponent<RectTransform>();
        }

        m_kSelectedEventTimer = new DeltaTimer(false);
    }

    private void Start()
    {
        
    }

    /// <summary>
    /// Runs each frame for every event; the selection pulse and the M key only affect the event the
    /// editor manager is currently editing.
    /// </summary>
    private void Update()
    {
        UpdateVisuals();

        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent == this)
        {
            if (Input.GetKeyDown(KeyCode.M) == true)
            {
                m_bMuted = !m_bMuted;
                // Writes the toggled mute flag into the data event and saves it, so the change is
                // kept.
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.GetAssignedActionsDataEvent().m_bMuted = m_bMuted;
                AEEditorManager.SharedInstance.SaveActionsData();
            }

            float fColorIntensity = m_kSelectedEventTimer.GetDelta();
            if (m_kAssignedActionsDataEvent.m_bStretchEnabled == true )
            {
                if (m_bMuted == true)
                {
                    SetEventColor(1.0f, false, true);
                }
                else
                {
                    // Pulses the selected event: the alpha is 0.5 plus half the timer delta, so a
                    // delta of 0.4 gives 0.7.
                    SetEventColor(0.5f + (fColorIntensity * 0.5f));
                }
            }
            else
            {
                SetEventColor(1.0f, true);
            }

            if (m_kSelectedEventTimer.IsFinished() == true)
            {
                // Restarts the timer with 500 whenever it reports finished, so the pulse keeps
                // repeating while the event stays selected.
                m_kSelectedEventTimer.Start(500);
            }
        }

        // Outlines the event in red while the playhead is inside its half-open time range, and
        // IsTimeOverEvent reports the same state.
        if (AEEditorManager.SharedInstance.m_fActionTrackTimePosition >= m_fStartingTime && AEEditorManager.SharedInstance.m_fActionTrackTimePosition < (m_fStartingTime + m_fDurationTime))
        {
            m_kButtonOutline.effectColor = Color.red;
            m_bTimeOverEvent = true;
        }
        else
        {
            m_kButtonOutline.effectColor = Color.black;
            m_bTimeOverEvent = false;
        }

        // Grid snapping is on from Left Shift key-down to key-up, and OnDrag reads this flag.
        if (m_bIsAdjustingToGrid == false)
        {
            if (Input.GetKeyDown(KeyCode.LeftShift) == true)
            {
                m_bIsAdjustingToGrid = true;
            }
        }
        else
        {
            if (Input.GetKeyUp(KeyCode.LeftShift) == true)
            {
                m_bIsAdjustingToGrid = false;
            }
        }

        //Update repeaters positions
        if (m_kRepeatLButton != null && m_kEventJSONData != null && m_kEventJSONData["RepeatLPos"] != null)
        {
            float fRepeatLPos = m_kEventJSONData["RepeatLPos"].AsFloat;

            // Turns the marker time into a fraction of the event and then into local x across the
            // button. Example: start 0.2, duration 0.4 and marker 0.3 give 0.25, and with size 400
            // the x is -200 + 100 = -100.
            float fRepeatNormalizedPosition = (fRepeatLPos - m_fStartingTime) / m_fDurationTime;
            m_kNewPositionRepeaters = m_kRepeatLButtonRectTrans.localPosition;
            m_kNewPositionRepeaters.x = -m_EventButtonRectTrans.sizeDelta.x * 0.5f + m_EventButtonRectTrans.sizeDelta.x * fRepeatNormalizedPosition;
            m_kRepeatLButtonRectTrans.localPosition = m_kNewPositionRepeaters;
        }

        if (m_kRepeatRButton != null && m_kEventJSONData != null && m_kEventJSONData["RepeatRPos"] != null)
        {
            float fRepeatRPos = m_kEventJSONData["RepeatRPos"].AsFloat;

            float fRepeatNormalizedPosition = (fRepeatRPos - m_fStartingTime) / m_fDurationTime;
            m_kNewPositionRepeaters = m_kRepeatRButtonRectTrans.localPosition;
            m_kNewPositionRepeaters.x = -m_EventButtonRectTrans.sizeDelta.x * 0.5f + m_EventButtonRectTrans.sizeDelta.x * fRepeatNormalizedPosition;
            m_kRepeatRButtonRectTrans.localPosition = m_kNewPositionRepeaters;
        }
    }
}
