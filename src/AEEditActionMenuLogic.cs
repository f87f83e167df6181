/*
 * Runs the action-editing screen: a scrollable timeline of track rows, a playback slider with play
 * and pause buttons, and two setting sliders for
 * AEEditorManager.SharedInstance.m_kCurrentlyEditingAction. Awake wires the sliders and registers
 * for time-position callbacks from the editor manager. Start builds the track rows from a text
 * resource. DoubleCheckShowing then fills the screen for the current action, so it must run after
 * Start, because m_kTimeLineTracks is null until then. Update scrolls the tracks, pauses when the
 * slider is clicked, and clones the selected event on C. onPressedBackButton tears the screen down
 * and returns to the actions list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AEEditActionMenuLogic : MonoBehaviour
{
  Transform m_pTimeLinePanelObject;
  Transform m_pTimeLineTracksObject;
  RectTransform m_pTimeLineTracksRectTrans;
  Scrollbar m_kScrollBar;
  /// <summary>
  /// Sum of the heights of the generated track rows, 36 per row; the repeater track added at the
  /// end of Start is not counted. Update maps the scrollbar's 0..1 value onto this height, so 10
  /// rows give 360 and a value of 0.5 shifts the tracks up by 180.
  /// </summary>
  float m_fTotalScrollBarHeight;

  /// <summary>
  /// Vertical spacing between generated track rows, used both for placing rows and for the scroll
  /// height.
  /// </summary>
  const float c_fTrackHeight = 36;
  public Slider m_kSlider = null;
  Text m_kSliderValueText = null;
  List<AETimeLineTrack> m_kTimeLineTracks;
  public AESliderWithLabelAndIFLogic m_kNeutralActionTimeSlider = null;
  AESliderWithLabelAndIFLogic m_kCameraUseProbabilitySlider = null;

  GameObject m_kCurrentAEEffectCanvas = null;

  /// <summary>
  /// Guards the neutral-time listener. While false, setting that slider from code only stores and
  /// saves the value. It does not rescale the events or rebuild the tracks.
  /// </summary>
  public bool m_bCanStretch;

  NeutralActionTimeListener m_kNeutralActionTimeListener;
  CameraUseProbabilityListener m_kCameraUseProbabilityListener;
  ActionTrackTimePositionListener m_kActionTrackTimePositionListener;

  class NeutralActionTimeListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
  {
    AEEditActionMenuLogic m_kEditActionMenuLogic = null;
    public NeutralActionTimeListener(AEEditActionMenuLogic kMenu)
    {
      m_kEditActionMenuLogic = kMenu;
    }
    public override void onChangeValue(float fValue)
    {
      // The cast truncates to int and the integer division drops the remainder, so values snap
      // down to multiples of 50: 1234.7 becomes 1234, then 24, then 1200.
      float fValueRounded = (int)(fValue) / 50 * 50;
      m_kEditActionMenuLogic.m_kNeutralActionTimeSlider.SetCurrentValue(fValueRounded);
      if (m_kEditActionMenuLogic.m_bCanStretch)
      {
        // Stretching must read the old neutral time, so it has to happen before the assignment
        // below overwrites m_iNeutralActionTimeMS.
        ActionsManager.StretchActionEvents(ref(AEEditorManager.SharedInstance.m_kCurrentlyEditingAction.m_kActionEvents), 
          AEEditorManager.SharedInstance.m_kCurrentlyEditingAction.m_iNeutralActionTimeMS, fValueRounded);
        // The open effect panel shows an event whose timing has just changed, so it is closed.
        m_kEditActionMenuLogic.ChangeAEEffectUI(null);
      }
      AEEditorManager.SharedInstance.m_kCurrentlyEditingAction.m_iNeutralActionTimeMS = (int)fValueRounded;
      AEEditorManager.SharedInstance.SaveActionsData();
      if (m_kEditActionMenuLogic.m_bCanStretch)
      {
        // Each track is cleared and refilled from the stretched event data, so the rows match the
        // new times.
        for(int i = 0; i < m_kEditActionMenuLogic.m_kTimeLineTracks.Count; ++i)
        {
          m_kEditActionMenuLogic.m_kTimeLineTracks[i].Clean();
          m_kEditActionMenuLogic.m_kTimeLineTracks[i].PrepareTimeLineEvents(AEEditorManager.SharedInstance.m_kCurrentlyEditingAction);
        }
      }
    }
  }

  class CameraUseProbabilityListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
  {
    public CameraUseProbabilityListener()
    {
    }
    public override void onChangeValue(float fValue)
    {
      // Stored unrounded and saved at once; unlike the neutral-time listener this one has no
      // stretch guard.
      AEEditorManager.SharedInstance.m_kCurrentlyEditingAction.m_fCameraUseProbability = fValue;
      AEEditorManager.SharedInstance.SaveActionsData();
    }
  }

  public class ActionTrackTimePositionListener : AEEditorManager.TrackTimePositionListener
  {
    AEEditActionMenuLogic m_pMenuLogic;

    public ActionTrackTimePositionListener(AEEditActionMenuLogic pMenuLogic)
    {
      m_pMenuLogic = pMenuLogic;
    }

    /// <summary>
    /// Setting the slider value raises onValueChanged and reaches onSliderValueChange. That handler
    /// only forces the time while paused, so updates during playback just move the handle.
    /// </summary>
    public override void onTimePositionChange(float fTimePosition)
    {
      m_pMenuLogic.m_kSlider.value = fTimePosition;
    }
  };

  /// <summary>
  /// Treats the slider value as a fraction of the action's duration and only seeks while paused.
  /// </summary>
  public void onSliderValueChange(float fValue)
  {
    if (AEEditorManager.s_eEditorPlayState == AEEditorManager.EEditorPlayState.E_EDITOR_PLAYSTATE_PAUSED)
    {
      ForceCurrentTimePosition(fValue);
    }
  }

  public void onPressedBackButton()
  {
    // Switches to playing first, so the toggle buttons and play state are in the playing
    // configuration before the menu is hidden.
    onPressedPlay();

    // Track rows are emptied so the next DoubleCheckShowing starts from clean rows.
    CleanTimeLine();
    if (m_kCurrentAEEffectCanvas != null)
    {
      UnityEngine.Object.Destroy(m_kCurrentAEEffectCanvas);
      m_kCurrentAEEffectCanvas = null;
    }

    // Off GUIs
    GameObject pMenu = GameObject.Find("UI/AEEditActionMenu");
    if (pMenu)
    {
      // Each canvas under the menu gets both its GUI colliders and its rendering turned off, and
      // the list menu below is turned on in the same way.
      Canvas[] arrCanvas = pMenu.transform.GetComponentsInChildren<Canvas>();
      for (int i = 0; i < arrCanvas.Length; ++i)
      {
        AEEditorManager.SetGUICollidersEnable(arrCanvas[i], false);
        arrCanvas[i].enabled = false;
      }
    }

    AEEditorManager.SharedInstance.m_kCurrentlyEditingAction = null;

    // On GUIs
    pMenu = GameObject.Find("UI/AEActionsListMenu");
    if (pMenu)
    {
      Canvas[] arrCanvas = pMenu.transform.GetComponentsInChildren<Canvas>();
      for (int i = 0; i < arrCanvas.Length; ++i)
      {
        AEEditorManager.SetGUICollidersEnable(arrCanvas[i], true);
        arrCanvas[i].enabled = true;
      }

      AEActionsListMenuLogic pListMenu = pMenu.GetComponent<AEActionsListMenuLogic>();
      if (pListMenu != null)
      {
        pListMenu.DoubleCheckShowing(true);
      }
    }

    // Uses the currently edited model, which is still set here; only the edited action has been
    // cleared above.
    AEParticlesController pParticlesController = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.GetComponent<AEParticlesController>();
    if (pParticlesController != null)
    {
      pParticlesController.RemoveAllPermanentParticles();
    }

    // SetVisible false all models
    AEModelSkeleton pSkel = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEModelSkeleton>();
    if(pSkel)
    {
      pSkel.SetVisible(false);
    }


    AE3DAxis.Set3DAxisActive(false, Vector3.zero);
    // Hands the editor back to the actions-list state, which stops Update's edit-mode input
    // handling.
    AEEditorManager.s_eEditorState = AEEditorManager.EEditorState.E_EDITOR_STATE_ACTIONS_LIST;
  }

  /// <summary>
  /// Play and pause buttons are kept mutually exclusive: only the one that changes the state stays
  /// interactable.
  /// </summary>
  public void onPressedPlay()
  {
    Transform pPlayButton = transform.Find("CanvasTimeLine/Panel/PlayButton");
    Button pPlayButtonComp = pPlayButton.GetComponent<Button>();
    pPlayButtonComp.interactable = false;

    Transform pPauseButton = transform.Find("CanvasTimeLine/Panel/PauseButton");
    Button pPauseButtonComp = pPauseButton.GetComponent<Button>();
    pPauseButtonComp.interactable = true;

    AEEditorManager.s_eEditorPlayState = AEEditorManager.EEditorPlayState.E_EDITOR_PLAYSTATE_PLAYING;
  }

  public void onPressedPause()
  {
    Transform pPlayButton = transform.Find("CanvasTimeLine/Panel/PlayButton");
    Button pPlayButtonComp = pPlayButton.GetComponent<Button>();
    pPlayButtonComp.interactable = true;

    Transform pPauseButton = transform.Find("CanvasTimeLine/Panel/PauseButton");
    Button pPauseButtonComp = pPauseButton.GetComponent<Button>();
    pPauseButtonComp.interactable = false;

    AEEditorManager.s_eEditorPlayState = AEEditorManager.EEditorPlayState.E_EDITOR_PLAYSTATE_PAUSED;

    // update Slider position
    m_kSlider.value = AEEditorManager.SharedInstance.m_fActionTrackTimePosition;
  }

  /// <summary>
  /// Converts a 0..1 fraction into an absolute time within the selected action: with a starting
  /// time of 2 and a duration of 4, a fraction of 0.25 gives 2 + 4 * 0.25 = 3.
  /// </summary>
  public static void ForceCurrentTimePosition(float fTimePosition)
  {
    AEEventsController.AETimeLineAction pSelectedAction = AEEditorManager.SharedInstance.m_kCurrentlyEventsController.GetAction(AEEditorManager.SharedInstance.m_kCurrentlyEditingAction);
    AEEditorManager.SharedInstance.m_kCurrentlyEventsController.ForceCurrentActionsTime(pSelectedAction.m_fStartingTime + pSelectedAction.m_fDurationTime * fTimePosition, false);
  }

  /// <summary>
  /// Fills the screen for the action now being edited; the stretch guard is off for the duration so
  /// that loading its values is not treated as a user edit.
  /// </summary>
  public void DoubleCheckShowing()
  {
    // Disable Stretching ( this is to prevent to cal Stretch function when editing the slider from GUI)
    m_bCanStretch = false;

    Transform pEditingActionName = transform.Find("Canvas/Panel/EditingActionName");
    Text pEditingActionNameTxt = pEditingActionName.GetComponent<Text>();
    pEditingActionNameTxt.text = AEEditorManager.SharedInstance.m_kCurrentlyEditingAction.m_strActionName;

    // With m_bCanStretch false, these calls may trigger the listeners, but the events are not
    // rescaled.
    this.m_kNeutralActionTimeSlider.SetCurrentValue((float)(AEEditorManager.SharedInstance.m_kCurrentlyEditingAction.m_iNeutralActionTimeMS));
    this.m_kCameraUseProbabilitySlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingAction.m_fCameraUseProbability);

    // Add Time Line events
    for(int i = 0; i < m_kTimeLineTracks.Count; ++i)
    {
      m_kTimeLineTracks[i].PrepareTimeLineEvents(AEEditorManager.SharedInstance.m_kCurrentlyEditingAction);
    }

    // Forze all time line events to update
    ForceCurrentTimePosition(0);

    // Clears the static selection left from a previous session and makes that button clickable
    // again.
    if(AETimeLineTrackEvent.s_kPreviousEventButtonSelected != null)
    {
      AETimeLineTrackEvent.s_kPreviousEventButtonSelected.interactable = true;
      AETimeLineTrackEvent.s_kPreviousEventButtonSelected = null;
    }

    // Leaves the screen paused and moves the slider to the manager's current time position.
    onPressedPause();

    // Once we finished the DoubleChecking, let's restore the AEActionMenuLogic to update GUI when GUI is modified on this class
    m_bCanStretch = true;
  }

  public void CleanTimeLine()
  {
    for(int i = 0; i < m_kTimeLineTracks.Count; ++i)
    {
      m_kTimeLineTracks[i].Clean();
    }
  }

  /// <summary>
  /// Passing null only removes the current effect panel. Otherwise it loads a prefab named after
  /// the event's effect and shows it under this menu. The event is stored on
  /// m_kCurrentlyEditingTimeLineEvent, which therefore must be set. A missing prefab leaves no
  /// panel open. The prefab must carry an IAEEffectUILogic and a Canvas.
  /// </summary>
  public void ChangeAEEffectUI(ActionEvent kEvent)
  {
    // Remove previous effects
    if(m_kCurrentAEEffectCanvas != null)
    {
      UnityEngine.Object.Destroy(m_kCurrentAEEffectCanvas);
      m_kCurrentAEEffectCanvas = null;
    }

    if(kEvent != null)
    {
      AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent = kEvent;
      GameObject pCanvasToLoad = Resources.Load("ActionsEditorRes/Prefab/AEEffectCanvases/" + kEvent.m_strAEEffectName) as GameObject;
      if(pCanvasToLoad != null)
      {
        m_kCurrentAEEffectCanvas = UnityEngine.Object.Instantiate(pCanvasToLoad);
        if(m_kCurrentAEEffectCanvas != null)
        {
          m_kCurrentAEEffectCanvas.transform.SetParent(this.transform, false);
          IAEEffectUILogic pEffectUILogic = m_kCurrentAEEffectCanvas.transform.GetComponent<IAEEffectUILogic>();
          pEffectUILogic.PrepareAEEffect();
          m_kCurrentAEEffectCanvas.GetComponent<Canvas>().enabled = true;
        }
      }
    }
  }

  /// <summary>
  /// Makes the three paste buttons usable only on tracks whose effect matches strTrackEffectName
  /// and disables them elsewhere. The repeater track is skipped, so its buttons keep their current
  /// state.
  /// </summary>
  public void UpdateTrackLineCopyPasteIcons(string strTrackEffectName)
  {
    for (int i = 0; i < m_kTimeLineTracks.Count; ++i)
    {
      if (m_kTimeLineTracks[i].m_strAEEffectName != "AEEffectRepeater")
      {
        if (m_kTimeLineTracks[i].m_strAEEffectName == strTrackEffectName)
        {
          m_kTimeLineTracks[i].m_pPasteTrackButton.interactable = true;
          m_kTimeLineTracks[i].m_pPasteAllTrackButton.interactable = true;
          m_kTimeLineTracks[i].m_pPasteAllCreatureTrackButton.interactable = true;
        }
        else
        {
          m_kTimeLineTracks[i].m_pPasteTrackButton.interactable = false;
          m_kTimeLineTracks[i].m_pPasteAllTrackButton.interactable = false;
          m_kTimeLineTracks[i].m_pPasteAllCreatureTrackButton.interactable = false;
        }
      }
    }
  }

  void Awake()
  {
    m_bCanStretch = false;

    m_kCurrentAEEffectCanvas = null;

    Transform pSlider = transform.Find("CanvasTimeLine/Panel/Slider");
    m_kSlider = pSlider.GetComponent<Slider>();
    // A fresh SliderEvent replaces the slider's existing one, so only onSliderValueChange is
    // invoked on value changes.
    Slider.SliderEvent kSliderEvent = new Slider.SliderEvent();
    kSliderEvent.AddListener(onSliderValueChange);
    m_kSlider.onValueChanged = kSliderEvent;

    // TimeLine Tracks    
    Transform pScrollbar = transform.Find("CanvasTimeLine/Panel/Scrollbar");
    m_kScrollBar = pScrollbar.GetComponent<Scrollbar>();

    Transform pSliderValueText = transform.Find("CanvasTimeLine/Panel/Slider/Handle Slide Area/Handle/TextValue");
    m_kSliderValueText = pSliderValueText.GetComponent<Text>();

    Transform pNeutralActionTimeSlider = transform.Find("Canvas/Panel/NeutralActionTime");
    m_kNeutralActionTimeSlider = pNeutralActionTimeSlider.GetComponent<AESliderWithLabelAndIFLogic>();
    // The listener below rounds this slider's values to multiples of 50.
    m_kNeutralActionTimeSlider.SetSliderConfig(50, 8000, 50, true);
    m_kNeutralActionTimeListener = new NeutralActionTimeListener(this);
    m_kNeutralActionTimeSlider.SetListener(m_kNeutralActionTimeListener);

    Transform pCameraUseProbabilitySlider = transform.Find("Canvas/Panel/CameraUseProbability");
    m_kCameraUseProbabilitySlider = pCameraUseProbabilitySlider.GetComponent<AESliderWithLabelAndIFLogic>();
    m_kCameraUseProbabilitySlider.SetSliderConfig(0, 1, 0, false);
    m_kCameraUseProbabilityListener = new CameraUseProbabilityListener();
    m_kCameraUseProbabilitySlider.SetListener(m_kCameraUseProbabilityListener);

    m_kActionTrackTimePositionListener = new ActionTrackTimePositionListener(this);
    // Lets the editor manager push playback positions into m_kSlider through the nested listener.
    AEEditorManager.SharedInstance.SetTrackTimePositionListener(m_kActionTrackTimePositionListener);
  }

  void Start()
  {
    m_kTimeLineTracks = new List<AETimeLineTrack>();

    m_fTotalScrollBarHeight = 0;
    m_pTimeLinePanelObject = transform.Find("CanvasTimeLine/Panel");
    m_pTimeLineTracksObject = transform.Find("CanvasTimeLine/Panel/TimeLineTracks");
    m_pTimeLineTracksRectTrans = m_pTimeLineTracksObject.GetComponent<RectTransform>();

    // Each line of the resource is read as "EffectName=Count". Lines that do not split into
    // exactly two parts are skipped, and a count that is not an integer makes int.Parse throw.
    // Each count creates that many rows for the effect, numbered from 0.
    TextAsset pAEEffectsCSV = Resources.Load("ActionsEditorRes/Text/AEEffects") as TextAsset;
    System.IO.StringReader pReader = new System.IO.StringReader(pAEEffectsCSV.text);
    if (pReader != null)
    {
      bool bFinished = false;
      while(!bFinished)
      {
        string strLine = pReader.ReadLine();
        if (strLine != null)
        {
          string[] arrStrings = strLine.Split('=');
          if (arrStrings.Length == 2)
          {
            int iCopies = int.Parse(arrStrings[1]);
            for (int i = 0; i < iCopies; ++i)
            {
              GameObject pTimeLineTrackToCopy = Instantiate(Resources.Load("ActionsEditorRes/Prefab/TimeLine/TimeLineTrack") as GameObject) as GameObject;
              if (pTimeLineTrackToCopy != null)
              {
                AETimeLineTrack pTimeLineTrack = pTimeLineTrackToCopy.transform.GetComponent<AETimeLineTrack>();
                pTimeLineTrack.SetTimeLineTrackInfo(this, arrStrings[0], i);
                pTimeLineTrackToCopy.transform.SetParent(m_pTimeLineTracksObject, false);
                pTimeLineTrackToCopy.transform.localPosition = Vector3.zero;

                RectTransform pTimeLineTrackRect = pTimeLineTrackToCopy.transform.GetComponent<RectTransform>();
                // Rows stack downward by list index: the first sits at y = 60, the second at 24,
                // the third at -12.
                pTimeLineTrackRect.localPosition = new Vector3(-14, 60 - c_fTrackHeight * m_kTimeLineTracks.Count, 0);

                m_fTotalScrollBarHeight += c_fTrackHeight;
                m_kTimeLineTracks.Add(pTimeLineTrack);
              }
            }
          }
        }
        else
        {
          bFinished = true;
        }
      }
    }

    // Add Repeater GO
    Transform pRepeaterTracks = transform.Find("CanvasTimeLine/Panel/RepeatersTrack");
    // The repeater track is an existing object in the panel rather than a generated row; it is
    // appended last and not placed or added to the scroll height.
    if (pRepeaterTracks != null)
    {
      AETimeLineTrack pTimeLineTrack = pRepeaterTracks.transform.GetComponent<AETimeLineTrack>();
      pTimeLineTrack.SetTimeLineTrackInfo(this, "AEEffectRepeater", 0);
      m_kTimeLineTracks.Add(pTimeLineTrack);
    }
  }

  void Update()
  {
    if (m_kScrollBar != null)
    {
      // Moving the whole track container up by value times total height scrolls the rows.
      m_pTimeLineTracksRectTrans.localPosition = new Vector3(0.0f, m_kScrollBar.value * m_fTotalScrollBarHeight, -10);
    }

    if (m_kSliderValueText != null)
    {
      // Shows the slider handle's value with three decimals.
      m_kSliderValueText.text = m_kSlider.value.ToString("F3");
    }

    if (AEEditorManager.s_eEditorState == AEEditorManager.EEditorState.E_EDITOR_STATE_EDIT_ACTION)
    {
      // Mouse-over is detected by checking whether the hovered GUI path string contains this
      // object's path.
      if(AEGUIMouse.s_strCurrentMouseOverGUI.Contains(AEEditorManager.GetGameObjectPath(m_kSlider.transform.gameObject)))
      {
        if (Input.GetMouseButtonDown(0) && AEEditorManager.s_eEditorPlayState == AEEditorManager.EEditorPlayState.E_EDITOR_PLAYSTATE_PLAYING)
        {
          onPressedPause();
        }
      }
      else if(AEGUIMouse.s_strCurrentMouseOverGUI.Contains(AEEditorManager.GetGameObjectPath(m_pTimeLinePanelObject.transform.gameObject)))
      {
        // SCROLLBAR
        if (Input.GetAxis("Mouse ScrollWheel") < 0)
        {
          // Each wheel notch scrolls by one row's share: with 9 generated rows plus the repeater,
          // Count is 10 and the step is 0.1. Scrolling down increases the value, and Scrollbar
          // clamps it to 0..1.
          m_kScrollBar.value += 1.0f / m_kTimeLineTracks.Count;
        }
        if (Input.GetAxis("Mouse ScrollWheel") > 0)
        {
          m_kScrollBar.value -= 1.0f / m_kTimeLineTracks.Count;
        }

        // CREATE EVENT
        if(Input.GetKeyDown(KeyCode.C))
        {
          if(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent != null &&
             AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectName != "AEEffectRepeater")
          {
            const float c_fBeetweenEvents = 0.001f;
            // A copy of the selected event is placed right after it, 0.001 later, and must end
            // before 1. Starting at 0.3 with a duration of 0.2, 0.3 + 0.001 + 0.4 = 0.701 passes,
            // giving a new start of 0.501.
            if(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fStartingTime + c_fBeetweenEvents + AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime * 2 < 1)
            {
              float fStartingTime = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fStartingTime + AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime + c_fBeetweenEvents;
              List<AETimeLineTrackEvent> arrEvents = new List<AETimeLineTrackEvent>();
              AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLine.GetTrackEventsInRange(fStartingTime, AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime, ref arrEvents, null);
              // The clone is made only if no event on the current timeline overlaps its range.
              if(arrEvents.Count == 0)
              {
                // The clone is added both to the timeline rows and to the action data, and the
                // data is then saved.
                ActionEvent kClone = AEEditorManager.CloneObject<ActionEvent>(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent);
                kClone.m_fStartingTime = fStartingTime;
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLine.AddTrackEvent(kClone, false);
                AEEditorManager.SharedInstance.m_kCurrentlyEditingAction.AddTimeLineEvent(kClone);
                AEEditorManager.SharedInstance.SaveActionsData();
              }
            }
          }
        }
      }
    }
  }
}
