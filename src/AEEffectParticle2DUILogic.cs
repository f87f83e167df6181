/*
 * Editor panel that binds a 2D particle effect's settings on the timeline event being edited to
 * sliders, toggles and a combo picker, keeping most settings as strings in that event's JSON
 * object. Initialise runs from Awake and again from PrepareAEEffect. It finds the child widgets
 * and wires their handlers once. PrepareAEEffect then writes default strings for missing keys and
 * pushes the stored values into the widgets. Each handler edits the JSON, copies its serialized
 * text into the assigned actions data event and calls SaveActionsData. Update polls the static
 * state of the 3D axis and the skeleton bone selection, writes changes back the same way, and
 * snaps the duration slider back after a rejected resize.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Globalization;


#pragma warning disable 0414

/// <summary>
/// Every handler and PrepareAEEffect need AEEditorManager.SharedInstance to hold a current timeline
/// event, and the bone options also need a current model; the handlers and PrepareAEEffect reach
/// these directly without testing for them.
/// </summary>
public class AEEffectParticle2DUILogic :  IAEEffectUILogic {
	/// <summary>
	/// Started by the duration listener when a resize is rejected; Update restores the slider once
	/// it finishes. Each Initialise call creates a new one, which drops any countdown in progress.
	/// </summary>
	public DeltaTimer m_kResetDurationTimer;
	/// <summary>
	/// Set when a resize is rejected, and cleared either when Update performs the snap-back or when
	/// a later resize succeeds.
	/// </summary>
	public bool m_bNeedToResetDuration;
	
	/// <summary>
	/// The listener objects are kept in fields so they stay referenced for the life of the panel;
	/// only the duration listener holds a back reference, because it must set the reset flag and
	/// start the timer.
	/// </summary>
	private EffectDurationListener m_kEffectDurationListener;
	private ParticleScaleListener m_kParticleScaleListener;
	private ParticleSelectedListener m_kParticleSelectedListener;
	
	private AESliderWithLabelAndIFLogic m_kEffectDurationSlider;
	private AESliderWithLabelAndIFLogic m_kParticleScaleSlider;
	private Toggle m_kOptionModelAround = null;
	private Toggle m_kOptionIgnoreParentRotation = null;
	
	private AEComboPicker m_kParticleSelectedComboPicker = null;
	
	private Toggle m_kOptionBonesAttached = null;
	private Toggle m_kOptionOverlay = null;
	private Toggle m_kOptionShuriken = null;
	private Toggle m_kOptionPermanent = null;
    private Toggle m_kOptionStayOnPlace = null;
	private Toggle m_kOptionFlipX = null;
	private Toggle m_kOptionFlipY = null;
	
	/// <summary>
	/// Last bone name this panel loaded or saved; Update compares it with the static
	/// AEModelSkeleton.s_strCurrentSelectedBone to notice a new pick made in the skeleton view.
	/// </summary>
	private string m_strCurrentSelectedBone;
	
	public readonly string[] c_strParticleFolders = new string[] { "Assets/Resources/Particles/2D/" };
	
	//=========================
	// OPTION EVENTS
	//=========================
	public void onOptionIgnoreParentRotation(bool bSelected)
	{
		if (bSelected)
		{
			// Flags are stored as the strings "true" and "false" rather than as JSON booleans;
			// PrepareAEEffect reads them back with AsBool.
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IgnoreParentRotation"] = "true";
		}
		else
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IgnoreParentRotation"] = "false";
		}

		// Serialize only after the edit: the actions data keeps its own copy of the JSON text, so
		// saving without refreshing it would persist the previous settings. Most handlers in this
		// panel end with this same copy-then-save pair.
		AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
		AEEditorManager.SharedInstance.SaveActionsData (false);
	}
	
	public void onOptionModelAround(bool bSelected)
	{
		if (bSelected)
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAround"] = "true";
		}
		else
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAround"] = "false";
		}

		// Re-activates the axis at its current global position with the model-around argument
		// matching the toggle and bones mode off, passing a zero rotation rather than the stored
		// ParticleRotation.
		AE3DAxis.Set3DAxisActive(true, AE3DAxis.s_kGlobalPosition, bSelected, false, true, Vector3.zero);
	
		AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
		AEEditorManager.SharedInstance.SaveActionsData (false);
	}
	
	public void onOptionBonesAttached(bool bSelected)
	{
		// GetComponentsInChildren also returns a component found on the model object itself, so
		// when the model has its own skeleton it appears both in pSkeleton and in pSkeletons.
		AEModelSkeleton pSkeleton = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEModelSkeleton>();
		AEModelSkeleton[] pSkeletons = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponentsInChildren<AEModelSkeleton>();
		
		// A Unity object converts to false when it is missing or destroyed. With no skeleton
		// anywhere on the model, only the final save below runs, and the JSON is saved unchanged.
		if (pSkeleton || (pSkeletons!=null && pSkeletons.Length>0))
		{
			if (pSkeleton!=null)
			{
				// The panel is passed along with the visibility; Update and OnDestroy act on the
				// skeleton only while its m_kCurrentEffectShowingSkeleton equals this panel.
				pSkeleton.SetVisible(bSelected, this);
			}
			
			if (pSkeletons!=null)
			{
				for (int i=0; i<pSkeletons.Length; ++i)
				{
					pSkeletons[i].SetVisible(bSelected, this);
				}
			}
			
			if (bSelected)
			{
				// Set default selected bone
				if (pSkeleton!=null)
				{
					AEModelSkeleton.s_strCurrentSelectedBone = pSkeleton.GetRootNodeName();
				}
				else if (pSkeletons != null && pSkeletons.Length>0)
				{
					// A skeleton found only on a child is addressed by m_strRelativeSkeletonPath
					// prefixed to its root node name, the same format PrepareAEEffect stores in
					// SelectedBone.
					AEModelSkeleton.s_strCurrentSelectedBone = pSkeletons[0].m_strRelativeSkeletonPath + pSkeletons[0].GetRootNodeName();
				}
				
				AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsBonesAttached"] = "true";
				
				// Bone attachment and model-around exclude each other. The key is forced to false
				// and the toggle locked. Setting isOn runs onOptionModelAround(false) if the
				// toggle was on, and that handler saves and moves the axis itself. The
				// Set3DAxisActive call below comes afterwards, so the axis ends up in bones mode
				// (fourth argument true).
				AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAround"] = "false";
				m_kOptionModelAround.isOn = false;
				m_kOptionModelAround.interactable = false;
				
				AE3DAxis.Set3DAxisActive(true, AE3DAxis.s_kGlobalPosition, false, true, true, Vector3.zero);
			}
			else
			{
				AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsBonesAttached"] = "false";
				m_kOptionModelAround.interactable = true;
				
				// Restores the axis from the stored model-around flag. Selecting bones forced that
				// flag to false, so a select-then-deselect cycle leaves model-around off until the
				// user turns it on again.
				bool bIsModelAround = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAround"].AsBool;
				AE3DAxis.Set3DAxisActive(true, AE3DAxis.s_kGlobalPosition, bIsModelAround, false, true, Vector3.zero);
			}
		}
		
		AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
		AEEditorManager.SharedInstance.SaveActionsData (false);
	}
	
	public void onOptionOverlay(bool bSelected)
	{
		if (bSelected)
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Overlay"] = "true";
		}
		else
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Overlay"] = "false";
		}

		AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
		AEEditorManager.SharedInstance.SaveActionsData (false);
	}
	
	public void onOptionShuriken(bool bSelected)
	{
		if (bSelected)
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Shuriken"] = "true";
			// Shuriken and permanent exclude each other. Permanent is cleared in the JSON first,
			// then its toggle is switched off and locked. If that toggle was on,
			// onOptionPermanent(false) runs and writes the same value and saves once more.
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Permanent"] = "false";
			m_kOptionPermanent.isOn = false;
			m_kOptionPermanent.interactable = false;
		}
		else
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Shuriken"] = "false";
			// Turning Shuriken off only unlocks Permanent; it does not switch it back on.
			m_kOptionPermanent.interactable = true;
		}
		
		AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
		AEEditorManager.SharedInstance.SaveActionsData (false);
	}
	
	public void onOptionFaceToCamera(bool bSelected)
	{
		if (bSelected)
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["FaceToCamera"] = "true";
		}
		else
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["FaceToCamera"] = "false";
		}
		
		AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
		AEEditorManager.SharedInstance.SaveActionsData (false);
	}
	
	public void onOptionFlipX(bool bSelected)
	{
		if (bSelected)
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["FlipX"] = "true";
		}
		else
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["FlipX"] = "false";
		}
		
		AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
		AEEditorManager.SharedInstance.SaveActionsData (false);
	}
	
	public void onOptionFlipY(bool bSelected)
	{
		if (bSelected)
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["FlipY"] = "true";
		}
		else
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["FlipY"] = "false";
		}
		
		AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
		AEEditorManager.SharedInstance.SaveActionsData (false);
	}
	
	public void onOptionPermanent(bool bSelected)
	{
		if (bSelected)
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Permanent"] = "true";
		}
		else
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Permanent"] = "false";
		}
		
		AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
		AEEditorManager.SharedInstance.SaveActionsData (false);
	}
	
	public void onOptionStayOnPlace(bool bSelected)
	{
		if (bSelected)
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["StayOnPlace"] = "true";
		}
		else
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["StayOnPlace"] = "false";
		}
		
		AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
		AEEditorManager.SharedInstance.SaveActionsData (false);
	}
	
	//=========================
	// OTHERS
	//=========================
	public override void PrepareAEEffect()
	{	
		// Initialise wires widgets only where the fields are still null, so this call builds them
		// only if Awake has not. It also replaces the reset timer and clears the reset flag,
		// cancelling any pending snap-back.
		Initialise();
	
		//=========================
		// SET EFFECT DURATION
		//=========================
		m_kEffectDurationSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime);
		
		//=========================
		// SET SCALE
		//=========================
		if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleScale"] == null)
		{
			// SimpleJSON gives a placeholder that compares equal to null for a missing key. Each
			// option below writes a default string first, so the key exists before AsFloat or
			// AsBool reads it and before the final save.
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleScale"] = "1.0";
		}
	
		m_kParticleScaleSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleScale"].AsFloat);
		
		//=========================
		// SET OPTIONS
		//=========================
		
		// MODEL AROUND
		if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAround"] == null)
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAround"] = "false";
		}
		
		bool bIsModelAround = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAround"].AsBool;
		// Assigning isOn runs the toggle's handler only when the value actually changes, so
		// loading an event can itself rewrite keys and save.
		m_kOptionModelAround.isOn = bIsModelAround;

		// OVERLAY
		if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Overlay"] == null)
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Overlay"] = "false";
		}
		
		bool bOverlay = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Overlay"].AsBool;
		m_kOptionOverlay.isOn = bOverlay;
		
		// USE SHURIKEN
		if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Shuriken"] == null)
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Shuriken"] = "false";
		}
		
		bool bShuriken = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Shuriken"].AsBool;
		// If this switches the toggle from off to on, onOptionShuriken runs now and writes
		// Permanent as false. bPermanent read below then comes out false even when the event had
		// stored true.
		m_kOptionShuriken.isOn = bShuriken;
		
		// BONES ATTACHED
		if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsBonesAttached"] == null)
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsBonesAttached"] = "false";
		}
		
		bool bIsBonesAttached = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsBonesAttached"].AsBool;
		// If this turns the toggle on, onOptionBonesAttached runs now. It shows the skeleton,
		// writes IsModelAround as false and locks the model-around toggle.
		m_kOptionBonesAttached.isOn = bIsBonesAttached;
		
		// IGNORE PARENT ROTATION
		if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IgnoreParentRotation"] == null)
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IgnoreParentRotation"] = "false";
		}
		bool bIgnoreParentRotation = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IgnoreParentRotation"].AsBool;
		m_kOptionIgnoreParentRotation.isOn = bIgnoreParentRotation;
		
		// FLIP X
		if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["FlipX"] == null)
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["FlipX"] = "false";
		}
		
		bool bFlipX = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["FlipX"].AsBool;
		m_kOptionFlipX.isOn = bFlipX;
		
		// FLIP Y
		if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["FlipY"] == null)
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["FlipY"] = "false";
		}
		
		bool bFlipY = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["FlipY"].AsBool;
		m_kOptionFlipY.isOn = bFlipY;
		
		// PERMANENT
		if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Permanent"] == null)
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Permanent"] = "false";
		}
		
		bool bPermanent = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Permanent"].AsBool;
		m_kOptionPermanent.isOn = bPermanent;

        // STAY ON PLACE
        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["StayOnPlace"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["StayOnPlace"] = "false";
        }

        bool bStayOnPlace = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["StayOnPlace"].AsBool;
        m_kOptionStayOnPlace.isOn = bStayOnPlace;
		
		// Bones attached: select root bone
		if (bIsBonesAttached)
		{
			AEModelSkeleton pSkeleton = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEModelSkeleton>();
			AEModelSkeleton[] pSkeletons = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponentsInChildren<AEModelSkeleton>();
		
			// SelectedBone is defaulted and pushed into the static selection only when some
			// skeleton exists; otherwise m_strCurrentSelectedBone keeps its previous value.
			if (pSkeleton || (pSkeletons!=null && pSkeletons.Length>0))
			{	
				if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SelectedBone"] == null)
				{
					// Set default selected bone
					if (pSkeleton)
					{
						AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SelectedBone"] = pSkeleton.GetRootNodeName();
					}
					else if (pSkeletons != null && pSkeletons.Length>0)
					{
						AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SelectedBone"] = pSkeletons[0].m_strRelativeSkeletonPath + pSkeletons[0].GetRootNodeName();
					}
				}
				
				// Writing the same string to the static selection keeps Update from treating the
				// loaded bone as a new pick, since both sides now match.
				m_strCurrentSelectedBone = (string) AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SelectedBone"];
				AEModelSkeleton.s_strCurrentSelectedBone = m_strCurrentSelectedBone;
			}
		}
		
		
		//=========================
		// SET PARTICLE
		//=========================
		if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSelected"] == null)
		{
			// ParticleSelected and its separator form a pair: they are defaulted, restored and
			// cleared together.
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSelected"] = string.Empty;
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSelectedSeparator"] = string.Empty;
		}
		// A stored name the picker no longer offers is wiped rather than shown, so the saved event
		// stops naming it; ParticlePath is left as it was.
		if (m_kParticleSelectedComboPicker.GetItemExists((string) AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSelected"]))
		{
			m_kParticleSelectedComboPicker.SetCurrentSelected((string) AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSelected"],
						(string) AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSelectedSeparator"]);
		}
		else
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSelected"] = string.Empty;
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSelectedSeparator"] = string.Empty;
		}
		
		
		// ==================================
		// SET PARTICLE EJECTION AND ROTATION
		// ==================================
		if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleOffset"] == null)
		{
			// Vectors are stored as three comma-separated numbers with three decimals, the format
			// Update writes. The parse below needs at least three fields: fewer throws, and extra
			// ones are ignored.
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleOffset"] = "0.000,0.000,0.000";
		}
		string strVecOffset = (string) AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleOffset"];
		string[] strVecOffsetSplit = strVecOffset.Split(',');
		
		
		if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleRotation"] == null)
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleRotation"] = "0.000,0.000,0.000";
		}
		string strVecRotation = (string) AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleRotation"];
		string[] strVecRotationSplit = strVecRotation.Split(',');
		
		
		//=========================
		// SET 3D AXIS
		//=========================
		AE3DAxis.Set3DAxisActive(true, 
		                         new Vector3(float.Parse(strVecOffsetSplit[0], CultureInfo.InvariantCulture),float.Parse(strVecOffsetSplit[1], CultureInfo.InvariantCulture),float.Parse(strVecOffsetSplit[2], CultureInfo.InvariantCulture)), 
		                         bIsModelAround, bIsBonesAttached, true, 
		                         new Vector3(float.Parse(strVecRotationSplit[0], CultureInfo.InvariantCulture),float.Parse(strVecRotationSplit[1], CultureInfo.InvariantCulture),float.Parse(strVecRotationSplit[2], CultureInfo.InvariantCulture)));
		
		// One save at the end makes sure the defaults written above reach the actions data even
		// when no toggle handler fired during loading.
		AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
		AEEditorManager.SharedInstance.SaveActionsData (false);		
	}
	
	/// <summary>
	/// Each widget is looked up and wired only while its field is null, so repeated calls do not
	/// stack handlers. Paths are relative to this panel's transform; a missing child makes Find
	/// return null and the next line throws.
	/// </summary>
	public void Initialise()
	{
		//=========================
		// CREATE EFFECT DURATION
		//=========================
		if (m_kEffectDurationSlider == null)
		{
			Transform pEffectDurationSlider = transform.Find("Panel/EffectDuration");
			m_kEffectDurationSlider = pEffectDurationSlider.gameObject.GetComponent<AESliderWithLabelAndIFLogic>();
			m_kEffectDurationSlider.SetSliderConfig(0.00625f, 1.0f, 0.05f, false);
			m_kEffectDurationListener = new EffectDurationListener(this);
			m_kEffectDurationSlider.SetListener(m_kEffectDurationListener);
		}
		
		//=========================
		// CREATE PARTICLE SCALE
		//=========================
		if (m_kParticleScaleSlider == null)
		{
			Transform pParticleScaleSlider = transform.Find("Panel/ParticleScale");
			m_kParticleScaleSlider = pParticleScaleSlider.gameObject.GetComponent<AESliderWithLabelAndIFLogic>();
			m_kParticleScaleSlider.SetSliderConfig(0.0f, 5.0f, 1.0f, false);
			// The scale listener needs no reference to the panel, because it writes straight to
			// the current event.
			m_kParticleScaleListener = new ParticleScaleListener();
			m_kParticleScaleSlider.SetListener(m_kParticleScaleListener);
		}
		
		//=========================
		// CREATE OPTIONS
		//=========================
		// IGNORE PARENT ROTATION
		if (m_kOptionIgnoreParentRotation == null)
		{
			Transform pOptionIgnoreParentRotation = transform.Find("Panel/OptionIgnoreParentRotation");
			m_kOptionIgnoreParentRotation = pOptionIgnoreParentRotation.GetComponent<Toggle>();
			// Assigning a fresh ToggleEvent replaces the toggle's whole event, dropping any
			// listeners attached earlier; the same pattern repeats for each toggle below.
			Toggle.ToggleEvent pIgnoreParentRotationOnClickedEvent = new Toggle.ToggleEvent();
			pIgnoreParentRotationOnClickedEvent.AddListener(onOptionIgnoreParentRotation);
			m_kOptionIgnoreParentRotation.onValueChanged = pIgnoreParentRotationOnClickedEvent;
		}
		
		// MODEL AROUND
		if (m_kOptionModelAround == null)
		{
			Transform pOptionModelAround = transform.Find("Panel/OptionModelAround");
			m_kOptionModelAround = pOptionModelAround.GetComponent<Toggle>();
			Toggle.ToggleEvent pModelAroundOnClickedEvent = new Toggle.ToggleEvent();
			pModelAroundOnClickedEvent.AddListener(onOptionModelAround);
			m_kOptionModelAround.onValueChanged = pModelAroundOnClickedEvent;
		}
		
		// BONES ATTACHED
		if (m_kOptionBonesAttached == null)
		{
			Transform pOptionBonesAttached = transform.Find("Panel/OptionBoneAttach");
			m_kOptionBonesAttached = pOptionBonesAttached.GetComponent<Toggle>();
			Toggle.ToggleEvent pBonesAttachedOnClickedEvent = new Toggle.ToggleEvent();
			pBonesAttachedOnClickedEvent.AddListener(onOptionBonesAttached);
			m_kOptionBonesAttached.onValueChanged = pBonesAttachedOnClickedEvent;
		}
		
		// OVERLAY
		if (m_kOptionOverlay == null)
		{
			Transform pOptionOverlay = transform.Find("Panel/OptionOverlay");
			m_kOptionOverlay = pOptionOverlay.GetComponent<Toggle>();
			Toggle.ToggleEvent pOverlayOnClickedEvent = new Toggle.ToggleEvent();
			pOverlayOnClickedEvent.AddListener(onOptionOverlay);
			m_kOptionOverlay.onValueChanged = pOverlayOnClickedEvent;
		}
		
		// SHURIKEN
		if (m_kOptionShuriken == null)
		{
			Transform pOptionShuriken = transform.Find("Panel/OptionShuriken");
			m_kOptionShuriken = pOptionShuriken.GetComponent<Toggle>();
			Toggle.ToggleEvent pShurikenOnClickedEvent = new Toggle.ToggleEvent();
			pShurikenOnClickedEvent.AddListener(onOptionShuriken);
			m_kOptionShuriken.onValueChanged = pShurikenOnClickedEvent;
		}
		
		// FLIP X
		if (m_kOptionFlipX == null)
		{
			Transform pOptionFlipX = transform.Find("Panel/OptionFlipX");
			m_kOptionFlipX = pOptionFlipX.GetComponent<Toggle>();
			Toggle.ToggleEvent pFlipXOnClickedEvent = new Toggle.ToggleEvent();
			pFlipXOnClickedEvent.AddListener(onOptionFlipX);
			m_kOptionFlipX.onValueChanged = pFlipXOnClickedEvent;
		}
		
		// FLIP Y
		if (m_kOptionFlipY == null)
		{
			Transform pOptionFlipY = transform.Find("Panel/OptionFlipY");
			m_kOptionFlipY = pOptionFlipY.GetComponent<Toggle>();
			Toggle.ToggleEvent pFlipYOnClickedEvent = new Toggle.ToggleEvent();
			pFlipYOnClickedEvent.AddListener(onOptionFlipY);
			m_kOptionFlipY.onValueChanged = pFlipYOnClickedEvent;
		}
		
		// PERMANENT
		if (m_kOptionPermanent == null)
		{
			Transform pOptionPermanent = transform.Find("Panel/OptionPermanent");
			m_kOptionPermanent = pOptionPermanent.GetComponent<Toggle>();
			Toggle.ToggleEvent pPermanentOnClickedEvent = new Toggle.ToggleEvent();
			pPermanentOnClickedEvent.AddListener(onOptionPermanent);
			m_kOptionPermanent.onValueChanged = pPermanentOnClickedEvent;
		}
		
		// STAY ON PLACE
		if (m_kOptionStayOnPlace == null)
		{
			Transform pOptionStayOnPlace = transform.Find("Panel/OptionStayOnPlace");
			m_kOptionStayOnPlace = pOptionStayOnPlace.GetComponent<Toggle>();
			Toggle.ToggleEvent pStayOnPlaceOnClickedEvent = new Toggle.ToggleEvent();
			pStayOnPlaceOnClickedEvent.AddListener(onOptionStayOnPlace);
			m_kOptionStayOnPlace.onValueChanged = pStayOnPlaceOnClickedEvent;
		}
		
		//=========================
		// CREATE PARTICLE
		//=========================
		if (m_kParticleSelectedComboPicker == null)
		{
			Transform pParticleSelectedComboPicker = transform.Find("Panel/ParticleComboPicker");
			m_kParticleSelectedComboPicker = pParticleSelectedComboPicker.GetComponent<AEComboPicker>();
			// The listener keeps the picker so it can turn a pressed index back into the item's
			// name, separator and data.
			m_kParticleSelectedListener = new ParticleSelectedListener(m_kParticleSelectedComboPicker);
			
			m_kParticleSelectedComboPicker.Initialise();
			m_kParticleSelectedComboPicker.SetListener(m_kParticleSelectedListener);
		}
		
		// Initialise structures
		m_bNeedToResetDuration = false;
		// Created anew on each call, so a countdown started by a rejected resize is discarded.
		m_kResetDurationTimer = new DeltaTimer(false);
	}
	
	//=========================
	// LISTENERS
	//=========================
	private class EffectDurationListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
	{
		private AEEffectParticle2DUILogic m_pAEEffectUILogic;
		
		public EffectDurationListener(AEEffectParticle2DUILogic pAEEffectUILogic)
		{
			m_pAEEffectUILogic = pAEEffectUILogic;
		}
		
		public override void onChangeValue(float fValue)
		{
			// Returns the duration the timeline accepts for the request. Example: with a current
			// duration of 0.5 and the slider moved to 0.8, a result of 0.6 resizes the event to
			// 0.6 and saves. A result of 0.5 changes nothing and schedules the slider to snap back
			// to 0.5.
			float fCheckedValue = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLine.CheckForEventResizeCollision(fValue);	
			// Only do update if value passes collision checks
			if (fCheckedValue != AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime)
			{
				AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateEventDuration(fCheckedValue);
				
				// A successful resize cancels any snap-back still pending from an earlier
				// rejection.
				m_pAEEffectUILogic.m_bNeedToResetDuration = false;
				// The live event and its actions data copy are updated together so the saved
				// duration matches the timeline.
				AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime = fCheckedValue;
				AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_fDurationTime = fCheckedValue;
				
				AEEditorManager.SharedInstance.SaveActionsData (false);
			}
			else
			{
				m_pAEEffectUILogic.m_bNeedToResetDuration = true;
				// Update restores the slider only after this timer reports finished, so the
				// rejected value stays visible for a moment.
				m_pAEEffectUILogic.m_kResetDurationTimer.Start(1000, false);
			}
		}
	}
	
	private class ParticleScaleListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
	{
		public ParticleScaleListener()
		{
		}
		
		public override void onChangeValue(float fValue)
		{
			// Stores the slider value as a string; PrepareAEEffect reads it back with AsFloat and
			// sets the slider from it.
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleScale"] = string.Empty + fValue;

			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
			AEEditorManager.SharedInstance.SaveActionsData (false);
		}
	}
	
	private class ParticleSelectedListener : AEComboPicker.ComboPickerListener
	{
		private AEComboPicker m_kComboPicker;
		
		// used to check whether a selected particle is from model data for assetbundles
		private int m_iMaxModelParticlesIndex;
		
		public ParticleSelectedListener(AEComboPicker kComboPicker)
		{
			m_kComboPicker = kComboPicker;
			m_iMaxModelParticlesIndex = -1;		// -1 for not set!! (can be 0 if there are no particles in model data for asset bundles)
		}
		
		public void SetMaxModelParticlesIndex(int iIdx)
		{
			m_iMaxModelParticlesIndex = iIdx;
		}
		
		public override void onPressedItem(int iItemIdx)
		{
			AEComboPicker.ComboPickerItem pComboPicked = m_kComboPicker.GetItemAtIdx(iItemIdx);
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSelected"] = pComboPicked.m_strItemName;
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSelectedSeparator"] = pComboPicked.m_strItemSeparator;
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticlePath"] = pComboPicked.m_strItemData;
			
			// Example: with the index set to 3, picks 0 to 2 are marked as coming from the model
			// and pick 3 onward are not. While it stays -1, every pick is marked false.
			if (m_iMaxModelParticlesIndex!=-1 && iItemIdx < m_iMaxModelParticlesIndex)
			{
				AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleFromModel"] = "true";
			}
			else
			{
				AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleFromModel"] = "false";
			}
			
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
			AEEditorManager.SharedInstance.SaveActionsData (false);
			
			// Runs after the save, once all three particle keys and ParticleFromModel hold the new
			// choice.
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateVisuals (true);
		}
	}
	
	//=========================
	// MONOBEHAVIOUR METHODS
	//=========================	
	void Awake()
	{
		// Builds and wires the widgets as soon as the component wakes, so the handlers are in
		// place before PrepareAEEffect loads values.
		Initialise();
	}
	
	void OnDestroy()
	{
		// Checks the raw instance and the model first, so teardown does nothing when either is
		// already gone.
		if ((AEEditorManager.s_pInstance!=null) && (AEEditorManager.SharedInstance.m_kCurrentlyEditingModel!=null))
		{
			AEModelSkeleton pSkeleton = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEModelSkeleton>();
			AEModelSkeleton[] pSkeletons = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponentsInChildren<AEModelSkeleton>();
			
			// Hides only a skeleton whose recorded panel is this one, so closing this panel leaves
			// another panel's skeleton display alone; null is passed as the panel.
			if (pSkeleton && pSkeleton.m_kCurrentEffectShowingSkeleton == this)
			{
				pSkeleton.SetVisible(false, null);
			}
			
			// The first array entry stands for the whole array: if it names this panel, every
			// entry is hidden.
			if (pSkeletons!=null && pSkeletons.Length>0 && pSkeletons[0].m_kCurrentEffectShowingSkeleton == this)
			{
				for (int i=0; i<pSkeletons.Length; ++i)
				{
					pSkeletons[i].SetVisible(false, null);
				}
			}
		}
	}
	
	void Update()
	{
		// Second half of the snap-back: the slider is set back to the stored duration, which the
		// rejected resize left unchanged.
		if (m_bNeedToResetDuration && m_kResetDurationTimer.IsFinished())
		{
			m_kEffectDurationSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime);
			m_bNeedToResetDuration = false;
		}
		
		// Update selected bone
		if( (AEEditorManager.s_pInstance!=null) && (AEEditorManager.SharedInstance.m_kCurrentlyEditingModel!=null) )
		{
			AEModelSkeleton pSkeleton = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEModelSkeleton>();
			AEModelSkeleton[] pSkeletons = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponentsInChildren<AEModelSkeleton>();
			
			// Bone picks are tracked only while this panel owns the skeleton display, using the
			// same ownership test as OnDestroy.
			if ( (pSkeleton && pSkeleton.m_kCurrentEffectShowingSkeleton == this) ||
			     (pSkeletons!=null && pSkeletons.Length>0 && pSkeletons[0].m_kCurrentEffectShowingSkeleton == this)
			   )
			{
				// A string comparison detects a new pick in the skeleton view; it is saved as
				// SelectedBone in the format PrepareAEEffect defaults to.
				if (m_strCurrentSelectedBone!=AEModelSkeleton.s_strCurrentSelectedBone)
				{
					m_strCurrentSelectedBone = AEModelSkeleton.s_strCurrentSelectedBone;
					
					AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SelectedBone"] = m_strCurrentSelectedBone;
					
					AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
					AEEditorManager.SharedInstance.SaveActionsData (false);
				}
			}
		}		
		
		// Check whether 3D axis has moved
		if (AE3DAxis.s_b3DAxisHasChanged)
		{
			// In rotation mode only ParticleRotation is written, otherwise only ParticleOffset.
			// Example: a position of (1.23456, -2, 0) becomes "1.235,-2.000,0.000", which
			// PrepareAEEffect parses back with the invariant culture.
			if (AE3DAxis.s_k3DAxis.m_bRotationMode)
			{
				string strVecRotation = string.Empty;
				strVecRotation = strVecRotation + AE3DAxis.s_kGlobalRotation.x.ToString("F3", CultureInfo.InvariantCulture) + ",";
				strVecRotation = strVecRotation + AE3DAxis.s_kGlobalRotation.y.ToString("F3", CultureInfo.InvariantCulture) + ",";
				strVecRotation = strVecRotation + AE3DAxis.s_kGlobalRotation.z.ToString("F3", CultureInfo.InvariantCulture);
				
				AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleRotation"] = strVecRotation;
			}
			else
			{
				string strVecOffset = string.Empty;
				strVecOffset = strVecOffset + AE3DAxis.s_kGlobalPosition.x.ToString("F3", CultureInfo.InvariantCulture) + ",";
				strVecOffset = strVecOffset + AE3DAxis.s_kGlobalPosition.y.ToString("F3", CultureInfo.InvariantCulture) + ",";
				strVecOffset = strVecOffset + AE3DAxis.s_kGlobalPosition.z.ToString("F3", CultureInfo.InvariantCulture);
			
				AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleOffset"] = strVecOffset;
			}
			
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
			AEEditorManager.SharedInstance.SaveActionsData (false);
			
			// Cleared after the save so each reported axis change is written once; while it stays
			// false, Update writes nothing for the axis.
			AE3DAxis.s_b3DAxisHasChanged = false;
		}
	}
}
