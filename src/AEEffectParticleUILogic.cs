/*
 * Editor panel for a particle effect on a timeline event: its slider, toggles and combo picker
 * write the chosen scale, attachment options, particle and offset into the event's JSON data.
 * After every change the JSON is serialized into the assigned actions-data string and
 * SaveActionsData(false) is called. PrepareAEEffect calls Initialise to bind the controls, fills
 * defaults for missing keys and pushes the stored values back into the controls and the 3D axis
 * gizmo. Update polls two static values, AE3DAxis.s_b3DAxisHasChanged and
 * AEModelSkeleton.s_strCurrentSelectedBone, so gizmo drags and bone picks made elsewhere reach the
 * JSON.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Globalization;

public class AEEffectParticleUILogic : IAEEffectUILogic
{
	/// <summary>
	/// Slider listener: stores the scale in the event's JSON as a string, built by concatenating
	/// the float, and PrepareAEEffect reads it back with AsFloat.
	/// </summary>
	class ParticleScaleListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
	{
		public ParticleScaleListener () {}
	
		public override void onChangeValue(float fValue)
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleScale"] = string.Empty + fValue;
			
			// The JSON must be serialized after the key is written, or the saved string would
			// still hold the previous scale.
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
			AEEditorManager.SharedInstance.SaveActionsData(false);
		}
	};
	
	private ParticleScaleListener m_kParticleScaleListener;
	private AESliderWithLabelAndIFLogic m_kParticleScaleSlider;

	public void onOptionIgnoreParentRotation(bool bSelected)
	{
		// Stored as the strings "true"/"false", so that AsBool in PrepareAEEffect reads them back.
		if( bSelected )
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IgnoreParentRotation"] = "true";
		}
		else
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IgnoreParentRotation"] = "false";
		}
		
		AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
		AEEditorManager.SharedInstance.SaveActionsData(false);
	}
	
	public void onOptionModelAround(bool bSelected)
	{
		if( bSelected )
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAround"] = "true";
		}
		else
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAround"] = "false";
		}
		
		// The third argument carries the model-around flag, matching its position in the
		// PrepareAEEffect call, and the gizmo stays at its current global position.
		AE3DAxis.Set3DAxisActive( true, AE3DAxis.s_kGlobalPosition, bSelected, false, true );
		
		AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
		AEEditorManager.SharedInstance.SaveActionsData(false);
	}
	
	private string m_strCurrentSelectedBone;
	
	/// <summary>
	/// Shows or hides the skeleton on the edited model and on its children. Every skeleton gets
	/// this instance as the second SetVisible argument; Update and OnDestroy later compare
	/// m_kCurrentEffectShowingSkeleton against this instance. If the model has no skeleton at all,
	/// no JSON key changes, but the data is still serialized and saved.
	/// </summary>
	public void onOptionBonesAttached(bool bSelected)
	{
		AEModelSkeleton kModelSkeleton = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEModelSkeleton>();
		// Unity's GetComponentsInChildren also returns components on the object itself, so a root
		// skeleton can appear here as well as in kModelSkeleton.
		AEModelSkeleton[] akModelSkeletons = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponentsInChildren<AEModelSkeleton>();
		if( kModelSkeleton != null || (akModelSkeletons != null && akModelSkeletons.Length > 0) )
		{
			if( kModelSkeleton != null )
			{
				kModelSkeleton.SetVisible( bSelected, this );
			}
		
			if( akModelSkeletons != null )
			{
				for( int s=0; s<akModelSkeletons.Length; s++ )
				{
					akModelSkeletons[s].SetVisible( bSelected, this );
				}
			}
		
			if( bSelected )
			{
				// Only the shared static bone is set here, not the JSON key; Update sees it differ
				// from m_strCurrentSelectedBone and writes it as SelectedBone. A root skeleton's
				// bone is named by its root node alone, while a child skeleton's name is prefixed
				// with its relative skeleton path.
				if( kModelSkeleton != null )
				{
					AEModelSkeleton.s_strCurrentSelectedBone = kModelSkeleton.GetRootNodeName();
				}
				else if( akModelSkeletons != null && akModelSkeletons.Length > 0 )
				{
					AEModelSkeleton.s_strCurrentSelectedBone = akModelSkeletons[0].m_strRelativeSkeletonPath + akModelSkeletons[0].GetRootNodeName();
				}
				
				AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsBonesAttached"] = "true";
				// While bones are attached, model-around cannot be changed, and the gizmo is reset
				// with the model-around flag off and the bones flag on.
				m_kOptionModelAround.interactable = false;
				
				AE3DAxis.Set3DAxisActive( true, AE3DAxis.s_kGlobalPosition, false, true, true );
			}
			else
			{
				AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsBonesAttached"] = "false";
				m_kOptionModelAround.interactable = true;
				
				// On detaching, the gizmo gets back the model-around flag that is still stored in
				// the JSON.
				bool bIsModelAround = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAround"].AsBool;
				AE3DAxis.Set3DAxisActive( true, AE3DAxis.s_kGlobalPosition, bIsModelAround, false, true );
			}
		}
			
		AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
		AEEditorManager.SharedInstance.SaveActionsData(false);
	}
	
	private UnityEngine.UI.Toggle m_kOptionModelAround;
	private UnityEngine.UI.Toggle m_kOptionIgnoreParentRotation;
	
	private AEComboPicker m_kParticleSelectedComboPicker;
	
    private UnityEngine.UI.Toggle m_kOptionBonesAttached;

	/// <summary>
	/// Folder that particle assets are listed from; it holds one entry.
	/// </summary>
	public readonly string[] c_strParticleFolders = new string[]
	{
		"Assets/Resources/Particles/3D/"
	};

	/// <summary>
	/// Combo picker listener: copies the picked item's name, separator and data (the particle path)
	/// into the event's JSON. Items whose index is below m_iMaxModelParticlesIndex are flagged as
	/// coming from the model; while the index stays -1, every pick is flagged "false". For example,
	/// with the index set to 3, item 2 gives "true" and item 3 gives "false".
	/// </summary>
	class ParticleSelectedListener : AEComboPicker.ComboPickerListener
	{
		public ParticleSelectedListener (AEComboPicker kComboPicker ) 
		{
			m_kComboPicker = kComboPicker;
			m_iMaxModelParticlesIndex = -1;
		}

		public void SetMaxModelParticlesIndex(int iIdx)
		{
			m_iMaxModelParticlesIndex = iIdx;
		}

		public override void onPressedItem( int iItemIdx )
		{
			AEComboPicker.ComboPickerItem kPickerItem = m_kComboPicker.GetItemAtIdx( iItemIdx );
			
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSelected"] = kPickerItem.m_strItemName;
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSelectedSeparator"] = kPickerItem.m_strItemSeparator;
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticlePath"] = kPickerItem.m_strItemData;

			if( m_iMaxModelParticlesIndex != -1 && iItemIdx < m_iMaxModelParticlesIndex )
			{
				AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleFromModel"] = "true";
			}
			else
			{
				AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleFromModel"] = "false";
			}
			
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
			AEEditorManager.SharedInstance.SaveActionsData(false);

			// Saving comes first, then the event's visuals are redrawn so the new particle
			// appears.
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateVisuals(true);
		}
		
		private AEComboPicker m_kComboPicker;
		private int m_iMaxModelParticlesIndex;
	}
	
	private ParticleSelectedListener m_kParticleSelectedListener;

	/// <summary>
	/// Initialise runs first so the controls exist even if this runs before Awake; its null guards
	/// make the second call do nothing. Missing keys get defaults here, written back into the JSON.
	/// In SimpleJSON a missing key compares equal to null.
	/// </summary>
	public override void PrepareAEEffect()
	{
		Initialise();

		if( AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleScale"] == null )
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleScale"] = "1.0";
		}
		
		m_kParticleScaleSlider.SetCurrentValue( AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleScale"].AsFloat );

		if( AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAround"] == null )
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAround"] = "false";
		}
		
		bool bIsModelAround = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAround"].AsBool;
		// Unity's Toggle raises onValueChanged when isOn actually changes, so restoring a toggle
		// can run its handler, which rewrites the JSON and saves.
		m_kOptionModelAround.isOn = bIsModelAround;
		
		if( AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IgnoreParentRotation"] == null )
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IgnoreParentRotation"] = "false";
		}
		
		bool bIgnoreParentRotation = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IgnoreParentRotation"].AsBool;
		m_kOptionIgnoreParentRotation.isOn = bIgnoreParentRotation;
		
		if( AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsBonesAttached"] == null )
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsBonesAttached"] = "false";
		}
		
		bool bIsBonesAttached = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsBonesAttached"].AsBool;
		// Restoring the bones toggle can run onOptionBonesAttached, which points the static bone
		// at the skeleton root; the block below then overwrites it with the stored SelectedBone.
		// This is why the block must stay after this line.
		m_kOptionBonesAttached.isOn = bIsBonesAttached;
		
		if( bIsBonesAttached )
		{
			AEModelSkeleton kModelSkeleton = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEModelSkeleton>();
			AEModelSkeleton[] akModelSkeletons = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponentsInChildren<AEModelSkeleton>();
			if( kModelSkeleton != null || (akModelSkeletons != null && akModelSkeletons.Length > 0) )
			{
				// If no bone was saved yet, the default follows the same rule as
				// onOptionBonesAttached: the root skeleton's root node, otherwise the first child
				// skeleton's path plus root node.
				if( AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SelectedBone"] == null )
				{
					if( kModelSkeleton != null )
					{	
						AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SelectedBone"] = kModelSkeleton.GetRootNodeName();
					}
					else if( akModelSkeletons != null && akModelSkeletons.Length > 0 )
					{
						AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SelectedBone"] = akModelSkeletons[0].m_strRelativeSkeletonPath + akModelSkeletons[0].GetRootNodeName();
					}
				}
	
				// The field and the static are set to the same value so that Update sees no change
				// and does not save again straight away.
				m_strCurrentSelectedBone = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SelectedBone"];
				AEModelSkeleton.s_strCurrentSelectedBone = m_strCurrentSelectedBone;
			}
		}
		
		// An unset particle, or one no longer offered by the picker, ends up as an empty
		// selection.
		if( AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSelected"] == null )
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSelected"] = string.Empty;
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSeparator"] = string.Empty;
		}
		
		if( m_kParticleSelectedComboPicker.GetItemExists( AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSelected"] ) )
		{
			m_kParticleSelectedComboPicker.SetCurrentSelected( AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSelected"], AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSelectedSeparator"] );
		}
		else
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSelected"] = string.Empty;
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleSeparator"] = string.Empty;
		}
	
		if( AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleOffset"] == null )
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleOffset"] = "0.000,0.000,0.000";
		}
		// The offset is stored as "x,y,z" with three decimals (for example "0.250,-1.000,0.000");
		// it is parsed with the invariant culture, and fewer than three parts will throw.
		string[] strOffset = ((string)AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleOffset"]).Split(new char[] { ',' });
		
		// The gizmo is placed at the stored offset, with the model-around and bones-attached flags
		// as read above.
		AE3DAxis.Set3DAxisActive( true, new Vector3( float.Parse( strOffset[0], CultureInfo.InvariantCulture ), float.Parse( strOffset[1], CultureInfo.InvariantCulture ), float.Parse( strOffset[2], CultureInfo.InvariantCulture ) ), bIsModelAround, bIsBonesAttached, true );
		
		// The defaults filled in above are saved as well, so the stored data has every key from
		// now on.
		AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
		AEEditorManager.SharedInstance.SaveActionsData(false);
	}
	
	/// <summary>
	/// Looks up each control under "Panel/" by path and binds its listener once; each block runs
	/// only while its field is still null. A missing child object makes Find return null and the
	/// following GetComponent throw.
	/// </summary>
	public void Initialise()
	{
		if( m_kParticleScaleSlider == null )
		{
			Transform kParticleScaleSlider = transform.Find("Panel/ParticleScale");
			
			m_kParticleScaleSlider = kParticleScaleSlider.GetComponent<AESliderWithLabelAndIFLogic>();
			// Scale range is 0 to 5 with 1 as the starting value, matching the "1.0" default in
			// PrepareAEEffect.
			m_kParticleScaleSlider.SetSliderConfig( 0.0f, 5.0f, 1.0f, false );
			
			m_kParticleScaleListener = new ParticleScaleListener();
			m_kParticleScaleSlider.SetListener( m_kParticleScaleListener );
		}
		
		if( m_kOptionModelAround == null )
		{
			Transform kModelAroundOption = transform.Find("Panel/OptionModelAround");
			
			m_kOptionModelAround = kModelAroundOption.GetComponent<UnityEngine.UI.Toggle>();
			
			// A fresh ToggleEvent replaces the toggle's whole onValueChanged, so listeners set up
			// in the inspector are dropped and only this handler remains.
			Toggle.ToggleEvent tgEvent_Selected = new Toggle.ToggleEvent();
			tgEvent_Selected.AddListener( onOptionModelAround );
			m_kOptionModelAround.onValueChanged = tgEvent_Selected;
		}
		
		if( m_kOptionIgnoreParentRotation == null )
		{
			Transform kIgnoreParentRotationOption = transform.Find("Panel/OptionIgnoreParentRotation");
			
			m_kOptionIgnoreParentRotation = kIgnoreParentRotationOption.GetComponent<UnityEngine.UI.Toggle>();
			
			Toggle.ToggleEvent tgEvent_Selected = new Toggle.ToggleEvent();
			tgEvent_Selected.AddListener( onOptionIgnoreParentRotation );
			m_kOptionIgnoreParentRotation.onValueChanged = tgEvent_Selected;
		}
		
		if( m_kOptionBonesAttached == null )
		{
			Transform kBoneAttachOption = transform.Find("Panel/OptionBoneAttach");
			
			m_kOptionBonesAttached = kBoneAttachOption.GetComponent<UnityEngine.UI.Toggle>();
			
			Toggle.ToggleEvent tgEvent_Selected = new Toggle.ToggleEvent();
			tgEvent_Selected.AddListener( onOptionBonesAttached );
			m_kOptionBonesAttached.onValueChanged = tgEvent_Selected;
		}
		
		if (m_kParticleSelectedComboPicker == null)
		{
			Transform kParticleSelectedComboPicker = transform.Find( "Panel/ParticleComboPicker" );
			
			m_kParticleSelectedComboPicker = kParticleSelectedComboPicker.GetComponent<AEComboPicker>();
			m_kParticleSelectedListener = new ParticleSelectedListener( m_kParticleSelectedComboPicker );
			// The picker is initialised before its listener is set.
			m_kParticleSelectedComboPicker.Initialise();
			m_kParticleSelectedComboPicker.SetListener(m_kParticleSelectedListener);
		}
	}
	
	void Awake()
	{
		Initialise();
	}
	
	/// <summary>
	/// Hides skeletons only if this instance is the one currently showing them, so another effect
	/// panel's skeleton stays visible. For child skeletons only the first one's owner is checked,
	/// and then all of them are hidden.
	/// </summary>
	void OnDestroy()
	{
		if( AEEditorManager.s_pInstance != null && AEEditorManager.SharedInstance.m_kCurrentlyEditingModel != null )
		{
			AEModelSkeleton kModelSkeleton = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEModelSkeleton>();
			AEModelSkeleton[] akModelSkeletons = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponentsInChildren<AEModelSkeleton>();
			if( kModelSkeleton != null )
			{
				if( kModelSkeleton.m_kCurrentEffectShowingSkeleton == this )
				{
					kModelSkeleton.SetVisible( false, null );
				}
			}
		
			if( akModelSkeletons != null && akModelSkeletons.Length > 0 )
			{
				if( akModelSkeletons[0].m_kCurrentEffectShowingSkeleton == this )
				{
					for( int s=0; s<akModelSkeletons.Length; s++ )
					{
						akModelSkeletons[s].SetVisible( false, null );
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Runs every frame. The bone check applies only while this instance owns the visible skeleton,
	/// and saves only when the shared static bone differs from the last one seen.
	/// </summary>
	void Update()
	{
		if( AEEditorManager.s_pInstance != null && AEEditorManager.SharedInstance.m_kCurrentlyEditingModel != null )
		{
			AEModelSkeleton kModelSkeleton = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEModelSkeleton>();
			AEModelSkeleton[] akModelSkeletons = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponentsInChildren<AEModelSkeleton>();
			if( (kModelSkeleton != null && kModelSkeleton.m_kCurrentEffectShowingSkeleton == this) ||
			    (akModelSkeletons != null && akModelSkeletons.Length > 0 && akModelSkeletons[0].m_kCurrentEffectShowingSkeleton == this) )
			{
				if( m_strCurrentSelectedBone != AEModelSkeleton.s_strCurrentSelectedBone )
				{
					m_strCurrentSelectedBone = AEModelSkeleton.s_strCurrentSelectedBone;
					
					AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SelectedBone"] = m_strCurrentSelectedBone;
				
					AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
					AEEditorManager.SharedInstance.SaveActionsData(false);
				}
			}
		}
		
		// A gizmo change is written as "x,y,z" with three decimals in the invariant culture: a
		// position of (0.25, -1, 0) gives "0.250,-1.000,0.000", the same format PrepareAEEffect
		// parses.
		if( AE3DAxis.s_b3DAxisHasChanged )
		{
			string strOffset = string.Empty;
			strOffset += AE3DAxis.s_kGlobalPosition.x.ToString( "F3", CultureInfo.InvariantCulture ) + ",";
			strOffset += AE3DAxis.s_kGlobalPosition.y.ToString( "F3", CultureInfo.InvariantCulture ) + ",";
			strOffset += AE3DAxis.s_kGlobalPosition.z.ToString( "F3", CultureInfo.InvariantCulture );
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ParticleOffset"] = strOffset;

			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
			AEEditorManager.SharedInstance.SaveActionsData(false);

			// Clearing the shared flag after saving means each gizmo change is saved once.
			AE3DAxis.s_b3DAxisHasChanged = false;
		}
	}
}
