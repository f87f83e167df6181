/*
 * A Unity UI component for one row of an action timeline editor: it shows the event blocks for one
 * effect name and track index and keeps them in step with the action being edited through
 * AEEditorManager.SharedInstance. Awake wires the child buttons, then SetTimeLineTrackInfo gives
 * the row its identity and PrepareTimeLineEvents builds blocks from a CharacterAction. The add,
 * remove and paste handlers change the edited action and save the actions data right away. Update
 * runs every frame, swapping paste button images while Left Control or Left Shift is held and
 * enabling the remove or add button by whether the time cursor sits over a block.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;

public class AETimeLineTrack : MonoBehaviour
{
	/// <summary>
	/// Track times run from 0 to 1, as the clamp to 1.0 in CheckForEventResizeCollision and the
	/// 0.95 cursor limit in Update show.
	/// </summary>
	public const float c_fMinDurationTime = 0.00625f;
	/// <summary>
	/// Length given to new events; Update also uses it as the span that must be free at the cursor
	/// before adding is allowed, e.g. cursor 0.3 checks 0.3 to 0.35.
	/// </summary>
	public const float c_fDefaultDurationTime = 0.05f;

	public string m_strAEEffectName;
	/// <summary>
	/// -1 until SetTimeLineTrackInfo runs; an event belongs to this row only when both its effect
	/// name and this index match.
	/// </summary>
	public int m_iAEEffectTrackIndex;

	private Transform m_kTrackLineEventsLineObject;

	/// <summary>
	/// Blocks in the order they were added; CheckForEventResizeCollision relies on this order when
	/// it takes the first overlapping block.
	/// </summary>
	public List<AETimeLineTrackEvent> m_kTrackLineEvents;

	private AEEditActionMenuLogic m_pMenuLogic;

	//GUI Objects
	private Button m_pAddEffectButton;
	private Image m_pRemoveEffectButtonImage;

	//GUI Generated Objects
	private List<AETimeLineTrackEvent> m_kEventOps;

	public Button m_pCopyTrackButton;
	public Button m_pPasteTrackButton;
	public Button m_pPasteAllTrackButton;
	public Button m_pPasteAllCreatureTrackButton;

	/// <summary>
	/// Whether Left Control (paste all) or Left Shift (paste all creature) is held as seen by
	/// Update, so each image swap happens once per press; the paste-all handlers reset both.
	/// </summary>
	private bool m_bPasteAllLeftControlPressed;
	private bool m_bPasteAllCreatureLeftControlPressed;

	/// <summary>
	/// Shared by every track row: the track index last copied, -1 until a copy; paste-all images
	/// only show on rows whose index matches.
	/// </summary>
	private static int s_iAEEffectPasteAllCreatureTrackIndex = -1;
	private static int s_iAEEffectPasteAllTrackIndex = -1;

	public void ChangeAEEffectUI(ActionEvent kEvent)
	{
		m_pMenuLogic.ChangeAEEffectUI(kEvent);
	}

	/// <summary>
	/// Call after Awake, since it writes to the label found there. Example: "AEEffectRepeater" with
	/// index 2 shows "Repeater (2)"; with index 0 it shows "Repeater".
	/// </summary>
	public void SetTimeLineTrackInfo(AEEditActionMenuLogic pMenuLogic, string strAEEffectName, int iAEEffectTrackIndex)
	{
		m_pMenuLogic = pMenuLogic;
		m_strAEEffectName = strAEEffectName;
		m_iAEEffectTrackIndex = iAEEffectTrackIndex;

		string strEffectName = m_strAEEffectName;
		if(m_iAEEffectTrackIndex > 0)
		{
			strEffectName = strEffectName + " (" + m_iAEEffectTrackIndex + ")";
		}
		
		Text pEffectNameText = transform.Find("Panel/EffectName").GetComponent<Text>();
		pEffectNameText.text = strEffectName.Replace("AEEffect", string.Empty);
	}

	/// <summary>
	/// Passes true for bAvoidSelection so loading does not select blocks. Existing blocks are kept,
	/// so call Clean first or matching events get a second block.
	/// </summary>
	public void PrepareTimeLineEvents(CharacterAction pAction)
	{
		for(int i = 0; i < pAction.m_kActionEvents.Count; i++)
		{
			if(m_strAEEffectName == pAction.m_kActionEvents[i].m_strAEEffectName && m_iAEEffectTrackIndex == pAction.m_kActionEvents[i].m_iAEEffectTrackIndex)
			{
				AddTrackEvent(pAction.m_kActionEvents[i], true);
			}
		}
	}

	/// <summary>
	/// Releases the blocks only; unlike the remove and paste handlers it leaves the action data
	/// untouched.
	/// </summary>
	public void Clean()
	{
		while(m_kTrackLineEvents.Count > 0)
		{
			m_kTrackLineEvents[0].Release();
			m_kTrackLineEvents.RemoveAt(0);
		}
	}

	/// <summary>
	/// The new event starts at the current cursor with the default length and an empty JSON object,
	/// is shown, added to the edited action, then saved. Update keeps this button non-interactable
	/// when that span is taken.
	/// </summary>
	public void onAddEffectButtonPressed()
	{
		//Create event in actions data and save it
		ActionEvent kEvent = new ActionEvent();
		kEvent.m_strAEEffectName = m_strAEEffectName;
		kEvent.m_iAEEffectTrackIndex = m_iAEEffectTrackIndex;
		kEvent.m_fStartingTime = AEEditorManager.SharedInstance.m_fActionTrackTimePosition;
		kEvent.m_fDurationTime = AETimeLineTrack.c_fDefaultDurationTime;
		kEvent.m_strAEEffectJSONData = "{}";

		//Add event to track
		AddTrackEvent(kEvent);

		AEEditorManager.SharedInstance.m_kCurrentlyEditingAction.AddTimeLineEvent(kEvent);

		AEEditorManager.SharedInstance.SaveActionsData();
	}

	/// <summary>
	/// Resets both paste image states, then replaces the shared clipboard with objects made by
	/// AEEditorManager.CloneObject from this row's events, and records this row's index for both
	/// paste-all modes.
	/// </summary>
	public void onCopyTrackButtonPressed()
	{
		ChangePasteAllState(false);
		ChangePasteAllCreatureState(false);

		AEEditorManager.SharedInstance.m_kTrackLineClipboard.Clear();

		for(int i = 0; i < m_kTrackLineEvents.Count; i++)
		{
			ActionEvent kEvent = AEEditorManager.CloneObject<ActionEvent>(m_kTrackLineEvents[i].m_kAssignedActionsDataEvent);

			AEEditorManager.SharedInstance.m_kTrackLineClipboard.Add(kEvent);
		}

		m_pMenuLogic.UpdateTrackLineCopyPasteIcons(m_strAEEffectName);

		s_iAEEffectPasteAllTrackIndex = m_iAEEffectTrackIndex;
		s_iAEEffectPasteAllCreatureTrackIndex = m_iAEEffectTrackIndex;

	}
    
	/// <summary>
	/// First removes every current event from the action, saving after each and closing the effect
	/// UI if the selected block is among them, then adds a clone of each clipboard event.
	/// </summary>
	public void onPasteTrackButtonPressed()
	{
		//Clean actual events
		while(m_kTrackLineEvents.Count > 0)
		{
			ActionEvent kEvent = m_kTrackLineEvents[0].GetAssignedActionsDataEvent();

			AEEditorManager.SharedInstance.m_kCurrentlyEditingAction.RemoveTimeLineEvent(kEvent);
			AEEditorManager.SharedInstance.SaveActionsData ();

			//Close effect UI is desirable
			if(m_kTrackLineEvents[0] == AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent)
			{
				ChangeAEEffectUI(null);
			}

			m_kTrackLineEvents[0].Release();
			m_kTrackLineEvents.RemoveAt(0);
		}
		// The old blocks are gone, so nothing lies under the cursor; Update sets this again next
		// frame.
		m_pRemoveEffectButtonImage.enabled = false;

		//Load from clip board
		for(int i = 0; i < AEEditorManager.SharedInstance.m_kTrackLineClipboard.Count; i++)
		{
			//Create event in actions data and save it
			ActionEvent kEvent = AEEditorManager.CloneObject<ActionEvent>(AEEditorManager.SharedInstance.m_kTrackLineClipboard[i]);
			// Only the index is rewritten so the event lands on this row; the effect name stays as
			// it was cloned from the clipboard.
			kEvent.m_iAEEffectTrackIndex = m_iAEEffectTrackIndex;

			AddTrackEvent(kEvent);

			AEEditorManager.SharedInstance.m_kCurrentlyEditingAction.AddTimeLineEvent(kEvent);

			AEEditorManager.SharedInstance.SaveActionsData();
		}
	}

	public void ProcessCharacterDataFiles(ref List<string> kCharacterDataFiles, string strObjectFolder, bool bIgnoreCurrentPath = true)
	{

	}
    
	/// <summary>
	/// Both paste-all handlers only restore the normal paste image and clear the two key flags.
	/// </summary>
	public void onPasteAllTrackButtonPressed()
	{
		ChangePasteAllState(false);
		m_bPasteAllLeftControlPressed = false;
		m_bPasteAllCreatureLeftControlPressed = false;
	}

	public void onPasteAllCreatureTrackButtonPressed()
	{
		ChangePasteAllCreatureState(false);
		m_bPasteAllLeftControlPressed = false;
		m_bPasteAllCreatureLeftControlPressed = false;
	}
    
	/// <summary>
	/// Removes only the first block under the cursor. The break is needed because RemoveAt shifts
	/// later items down, so the loop index would skip one.
	/// </summary>
	public void onRemoveEffectButtonPressed()
	{
		for(int i = 0; i < m_kTrackLineEvents.Count; i++)
		{
			if(m_kTrackLineEvents[i].IsTimeOverEvent())
			{
				ActionEvent kEvent = m_kTrackLineEvents[i].GetAssignedActionsDataEvent();

				AEEditorManager.SharedInstance.m_kCurrentlyEditingAction.RemoveTimeLineEvent(kEvent);
				AEEditorManager.SharedInstance.SaveActionsData ();

				//Close effect UI is desirable
				if(m_kTrackLineEvents[i] == AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent)
				{
					ChangeAEEffectUI(null);
				}

				m_kTrackLineEvents[i].Release();
				m_kTrackLineEvents.RemoveAt(i);
				break;
			}
		}

		m_pRemoveEffectButtonImage.enabled = false;
	}

	/// <summary>
	/// Repeater tracks use their own prefab. The block is parented with worldPositionStays false
	/// and reset to local zero, bound to this track, given the event's times and JSON, and its
	/// muted flag is copied from the event.
	/// </summary>
	public void AddTrackEvent(ActionEvent kEvent, bool bAvoidSelection = false)
	{
		string strResPath = "ActionsEditorRes/Prefab/TimeLine/TimeLineEvent";

		if(m_strAEEffectName == "AEEffectRepeater")
		{
			strResPath = "ActionsEditorRes/Prefab/TimeLine/TimeLineRepeatEvent";
		}

		GameObject pTrackLineEvent = Instantiate(Resources.Load(strResPath) as GameObject);

		if(pTrackLineEvent != null)
		{
			AETimeLineTrackEvent pTrackLineEventScript = pTrackLineEvent.transform.GetComponent<AETimeLineTrackEvent>();

			pTrackLineEvent.transform.SetParent(m_kTrackLineEventsLineObject, false);
			pTrackLineEvent.transform.localPosition = Vector3.zero;

			pTrackLineEventScript.SetTimeLineTrack(this);

			pTrackLineEventScript.SetEventInfo(kEvent, kEvent.m_fStartingTime, kEvent.m_fDurationTime, kEvent.m_strAEEffectJSONData, bAvoidSelection);
			pTrackLineEventScript.m_bMuted = kEvent.m_bMuted;
			
			m_kTrackLineEvents.Add(pTrackLineEventScript);
		}
	}

	/// <summary>
	/// Builds a block like AddTrackEvent but never adds it to m_kTrackLineEvents, always avoids
	/// selection, does not copy the muted flag and makes its Button non-interactable; the caller
	/// owns the returned object.
	/// </summary>
	public GameObject AddCopyableTrackEvent(ActionEvent kEvent)
	{
		string strResPath = "ActionsEditorRes/Prefab/TimeLine/TimeLineEvent";
		if(m_strAEEffectName == "AEEffectRepeater")
		{
			strResPath = "ActionsEditorRes/Prefab/TimeLine/TimeLineRepeatEvent";
		}
		
		GameObject pTrackLineEvent = Instantiate(Resources.Load(strResPath) as GameObject);
		if(pTrackLineEvent != null)
		{
			AETimeLineTrackEvent pTrackLineEventScript = pTrackLineEvent.transform.GetComponent<AETimeLineTrackEvent>();

			pTrackLineEvent.transform.SetParent(m_kTrackLineEventsLineObject, false);
			pTrackLineEvent.transform.localPosition = Vector3.zero;

			pTrackLineEventScript.SetTimeLineTrack(this);

			pTrackLineEventScript.SetEventInfo(kEvent, kEvent.m_fStartingTime, kEvent.m_fDurationTime, kEvent.m_strAEEffectJSONData, true);

			Button pButton = pTrackLineEvent.transform.GetComponent<Button> ();
			pButton.interactable = false;
		}

		return pTrackLineEvent;
	}

	/// <summary>
	/// Clears the output first, so a shared list such as m_kEventOps can be reused; kAvoidEvent is
	/// skipped so an event being edited is not reported as overlapping itself.
	/// </summary>
	public void GetTrackEventsInRange(float fRangeStartingTime, float fDurationTime, ref List<AETimeLineTrackEvent> kEventsOutput, AETimeLineTrackEvent kAvoidEvent = null)
	{
		kEventsOutput.Clear ();

		for(int i = 0; i < m_kTrackLineEvents.Count; i++)
		{
			if(m_kTrackLineEvents[i] != kAvoidEvent && m_kTrackLineEvents[i].IsRangeTimeOverEvent(fRangeStartingTime, fDurationTime))
			{
				kEventsOutput.Add(m_kTrackLineEvents[i]);
			}
		}
	}

	/// <summary>
	/// Returns the length the selected event may take. Example: start 0.4, asking 0.3: if a block
	/// at 0.5 overlaps, it returns 0.1; with none, 0.4 + 0.3 is under 1 so it returns 0.3; from
	/// start 0.8 it returns 0.2. With several overlaps it uses the first in list order.
	/// </summary>
	public float CheckForEventResizeCollision(float fNewEventDuration)
	{
		GetTrackEventsInRange (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fStartingTime, fNewEventDuration, ref m_kEventOps, AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent);
		if(m_kEventOps.Count > 0)
		{
			return (m_kEventOps [0].m_fStartingTime - AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fStartingTime);
		}
		else if(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fStartingTime + fNewEventDuration > 1.0f)
		{
			return 1.0f - AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fStartingTime;
		}
		else
		{
			return fNewEventDuration;
		}
	}

	/// <summary>
	/// When pressed on the row whose index was last copied, the normal paste image is hidden and
	/// the paste-all image shown, each only if its button is interactable; otherwise the normal
	/// image shows and the paste-all image hides.
	/// </summary>
	private void ChangePasteAllState(bool bPressed)
	{
		if(m_pPasteTrackButton != null)
		{
			Image pPasteButtonImage = m_pPasteTrackButton.transform.GetComponent<Image>();
			if(pPasteButtonImage != null)
			{
				if(bPressed && m_pPasteTrackButton.interactable && s_iAEEffectPasteAllTrackIndex == m_iAEEffectTrackIndex)
				{
					pPasteButtonImage.enabled = false;
				}
				else
				{
					pPasteButtonImage.enabled = true;
				}
			}
		}

		if(m_pPasteAllTrackButton != null)
		{
			Image pPasteAllButtonImage = m_pPasteAllTrackButton.transform.GetComponent<Image>();
			if(pPasteAllButtonImage != null)
			{
				if(bPressed && m_pPasteAllTrackButton.interactable && s_iAEEffectPasteAllTrackIndex == m_iAEEffectTrackIndex)
				{
					pPasteAllButtonImage.enabled = true;
				}
				else
				{
					pPasteAllButtonImage.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Same swap as ChangePasteAllState, for the creature paste-all button and its own copied
	/// index.
	/// </summary>
	private void ChangePasteAllCreatureState(bool bPressed)
	{
		if(m_pPasteTrackButton != null)
		{
			Image pPasteButtonImage = m_pPasteTrackButton.transform.GetComponent<Image>();
			if(pPasteButtonImage != null)
			{
				if(bPressed && m_pPasteTrackButton.interactable && s_iAEEffectPasteAllCreatureTrackIndex == m_iAEEffectTrackIndex)
				{
					pPasteButtonImage.enabled = false;
				}
				else
				{
					pPasteButtonImage.enabled = true;
				}
			}
		}

		if(m_pPasteAllCreatureTrackButton != null)
		{
			Image pPasteAllCreatureButtonImage = m_pPasteAllCreatureTrackButton.transform.GetComponent<Image>();
			if(pPasteAllCreatureButtonImage != null)
			{
				if(bPressed && m_pPasteAllCreatureTrackButton.interactable && s_iAEEffectPasteAllCreatureTrackIndex == m_iAEEffectTrackIndex)
				{
					pPasteAllCreatureButtonImage.enabled = true;
				}
				else
				{
					pPasteAllCreatureButtonImage.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Each onClick is replaced by a new event holding one listener, so listeners set in the prefab
	/// are dropped. AddEffectButton, RemoveEffectButton and Events must exist under Panel; the copy
	/// and paste buttons are optional and stay null when absent.
	/// </summary>
	void Awake()
	{
		m_strAEEffectName = string.Empty;
		m_iAEEffectTrackIndex = -1;
		m_kTrackLineEvents = new List<AETimeLineTrackEvent>();
		m_kEventOps = new List<AETimeLineTrackEvent>();

		m_pAddEffectButton = transform.Find("Panel/AddEffectButton").GetComponent<Button>();
		Button.ButtonClickedEvent pOnAddEffectButtonPressed = new Button.ButtonClickedEvent();
		pOnAddEffectButtonPressed.AddListener (onAddEffectButtonPressed);
		m_pAddEffectButton.onClick = pOnAddEffectButtonPressed;

		if(transform.Find("Panel/CopyButton") != null)
		{
			m_pCopyTrackButton = transform.Find("Panel/CopyButton").GetComponent<Button>();
			Button.ButtonClickedEvent pOnCopyTrackButtonPressed = new Button.ButtonClickedEvent();
			pOnCopyTrackButtonPressed.AddListener (onCopyTrackButtonPressed);
			m_pCopyTrackButton.onClick = pOnCopyTrackButtonPressed;
		}

		if(transform.Find("Panel/PasteButton") != null)
		{
			m_pPasteTrackButton = transform.Find("Panel/PasteButton").GetComponent<Button>();
			Button.ButtonClickedEvent pOnPasteTrackButtonPressed = new Button.ButtonClickedEvent();
			pOnPasteTrackButtonPressed.AddListener (onPasteTrackButtonPressed);
			m_pPasteTrackButton.onClick = pOnPasteTrackButtonPressed;
		}

		if(transform.Find("Panel/PasteAllButton") != null)
		{
			m_pPasteAllTrackButton = transform.Find("Panel/PasteAllButton").GetComponent<Button>();
			Button.ButtonClickedEvent pOnPasteAllTrackButtonPressed = new Button.ButtonClickedEvent();
			pOnPasteAllTrackButtonPressed.AddListener (onPasteAllTrackButtonPressed);
			m_pPasteAllTrackButton.onClick = pOnPasteAllTrackButtonPressed;
		}

		if(transform.Find("Panel/PasteAllCreatureButton") != null)
		{
			m_pPasteAllCreatureTrackButton = transform.Find("Panel/PasteAllCreatureButton").GetComponent<Button>();
			Button.ButtonClickedEvent pOnPasteAllCreatureTrackButtonPressed = new Button.ButtonClickedEvent();
			pOnPasteAllCreatureTrackButtonPressed.AddListener (onPasteAllCreatureTrackButtonPressed);
			m_pPasteAllCreatureTrackButton.onClick = pOnPasteAllCreatureTrackButtonPressed;
		}

		Button pRemoveEffectButton = transform.Find("Panel/RemoveEffectButton").GetComponent<Button>();
		Button.ButtonClickedEvent pOnRemoveEffectButtonPressed = new Button.ButtonClickedEvent();
		pOnRemoveEffectButtonPressed.AddListener (onRemoveEffectButtonPressed);
		pRemoveEffectButton.onClick = pOnRemoveEffectButtonPressed;
		m_pRemoveEffectButtonImage = transform.Find("Panel/RemoveEffectButton").GetComponent<Image>();

		m_kTrackLineEventsLineObject = transform.Find("Panel/Events");
	}

	void Start()
	{
	}

	void Update()
	{
		// Left Control drives the paste-all images and Left Shift the creature ones; the flags
		// keep a second down or up event from repeating the swap.
		if(Input.GetKeyDown(KeyCode.LeftControl))
		{
			if(!m_bPasteAllLeftControlPressed)
				ChangePasteAllState(true);
			m_bPasteAllLeftControlPressed = true;
		}
		else if(Input.GetKeyUp(KeyCode.LeftControl))
		{
			if(m_bPasteAllLeftControlPressed)
				ChangePasteAllState(false);
			m_bPasteAllLeftControlPressed = false;
		}

		if(Input.GetKeyDown(KeyCode.LeftShift))
		{
			if(!m_bPasteAllCreatureLeftControlPressed)
				ChangePasteAllCreatureState(true);
			m_bPasteAllCreatureLeftControlPressed = true;
		}
		else if(Input.GetKeyUp(KeyCode.LeftShift))
		{
			if(m_bPasteAllCreatureLeftControlPressed)
				ChangePasteAllCreatureState(false);
			m_bPasteAllCreatureLeftControlPressed = false;
		}

		// If another row has been copied since the paste-all image was shown, hide it and show the
		// normal paste image again.
		if(m_pPasteAllTrackButton != null && m_pPasteAllTrackButton.transform.GetComponent<Image>() != null)
		{
			Image pPasteAllCreatureButtonImage = m_pPasteAllTrackButton.transform.GetComponent<Image>();
			if(pPasteAllCreatureButtonImage.enabled && s_iAEEffectPasteAllTrackIndex!=m_iAEEffectTrackIndex)
			{
				pPasteAllCreatureButtonImage.enabled = false;
				if(m_pPasteTrackButton != null && m_pPasteTrackButton.transform.GetComponent<Image>() != null)
				{
					Image pPasteAllCreatureButtonImagePrev = m_pPasteTrackButton.transform.GetComponent<Image>();
					pPasteAllCreatureButtonImagePrev.enabled = true;
				}
			}
		}

		// Same check for the creature paste-all button against its own copied index.
		if(m_pPasteAllCreatureTrackButton != null && m_pPasteAllCreatureTrackButton.transform.GetComponent<Image>() != null)
		{
			Image pPasteAllCreatureButtonImage = m_pPasteAllCreatureTrackButton.transform.GetComponent<Image>();
			if(pPasteAllCreatureButtonImage.enabled && s_iAEEffectPasteAllCreatureTrackIndex!=m_iAEEffectTrackIndex)
			{
				pPasteAllCreatureButtonImage.enabled = false;
				if(m_pPasteTrackButton != null && m_pPasteTrackButton.transform.GetComponent<Image>() != null)
				{
					Image pPasteAllCreatureButtonImagePrev = m_pPasteTrackButton.transform.GetComponent<Image>();
					pPasteAllCreatureButtonImagePrev.enabled = true;
				}
			}
		}

		// Finds whether the cursor sits over any block; if so only the remove image is shown and
		// the add button keeps its last state.
		bool bIsTimeOverlapping = false;
		for(int i = 0; i < m_kTrackLineEvents.Count; i++)
		{
			if(m_kTrackLineEvents[i].IsTimeOverEvent())
			{
				bIsTimeOverlapping = true;
				break;
			}
		}

		if(bIsTimeOverlapping)
		{
			m_pRemoveEffectButtonImage.enabled = true;
		}
		else
		{
			m_pRemoveEffectButtonImage.enabled = false;

			bool bEnableAddEffect = true;
			
			// 0.95 is 1 minus the default duration, so a new default event always ends by 1.0.
			if(AEEditorManager.SharedInstance.m_fActionTrackTimePosition >= 0.95f)
			{
				bEnableAddEffect = false;
			}
			else
			{
				// Add stays enabled only when no block overlaps the span from the cursor to cursor
				// plus the default duration.
				GetTrackEventsInRange (AEEditorManager.SharedInstance.m_fActionTrackTimePosition, AETimeLineTrack.c_fDefaultDurationTime, ref m_kEventOps);
				if(m_kEventOps.Count > 0)
				{
					bEnableAddEffect = false;
				}
			}

			m_pAddEffectButton.interactable = bEnableAddEffect;
		}
	}
}
