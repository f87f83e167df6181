/*
 * Runs the model settings menu, where three slider widgets edit the current model's default height
 * and its ground-shadow X and Z scale. Initialise finds the sliders under ModelDataCanvas,
 * configures them and attaches one listener to each. Each listener writes its value into
 * AEEditorManager.SharedInstance.m_kCurrentlyEditingActions, saves it and flags the ground-shadow
 * mesh for an update. DoubleCheckShowing refreshes the model name label and pushes the stored
 * values back into the sliders. The back button swaps this menu's canvases for the model-selection
 * menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AEEditModelMenuLogic : MonoBehaviour
{
	ModelDefaultHeightListener m_kModelDefaultHeightListener;
	ModelGroundShadowXScaleListener m_kModelGroundShadowXListener;
	ModelGroundShadowZScaleListener m_kModelGroundShadowZListener;
		
	/// <summary>
	/// Found and configured in Initialise; they stay null until it runs.
	/// </summary>
	AESliderWithLabelAndIFLogic m_kModelDefaultHeightSlider;
	AESliderWithLabelAndIFLogic m_kModelGroundShadowXScaleSlider;
	AESliderWithLabelAndIFLogic m_kModelGroundShadowZScaleSlider;
	
	//------------------------------------------------------------------------
    public void onPressedBackButton()
    {
		// Lose this menu.
		GameObject goMenu = GameObject.Find("UI/AEEditModelMenu");
		if (goMenu)
		{
			// Both the GUI colliders and the canvas rendering are switched, so the hidden menu
			// stops taking input as well as drawing.
			Canvas[] aCanvases = goMenu.transform.GetComponentsInChildren<Canvas>();
			for (int i = 0; i < aCanvases.Length; ++ i)
			{
				AEEditorManager.SetGUICollidersEnable(aCanvases[i], false);
				aCanvases[i].enabled = false;
			}
		}
		// Get menu.
		goMenu = GameObject.Find("UI/AEMainModelSelectionMenu");
		if (goMenu)
		{
			Canvas[] aCanvases = goMenu.transform.GetComponentsInChildren<Canvas>();
			for (int i = 0; i < aCanvases.Length; ++ i)
			{
				AEEditorManager.SetGUICollidersEnable(aCanvases[i], true);
				aCanvases[i].enabled = true;
			}
		}
		
		AEEditorManager.s_eEditorState = AEEditorManager.EEditorState.E_EDITOR_STATE_SELECT_MODEL;
    }

	//------------------------------------------------------------------------
    public void DoubleCheckShowing()
    {
		// Set for selected.
		Transform trSelectedModel = transform.Find("Canvas/Panel/EditingModelName");
		Text pSelectedName = trSelectedModel.GetComponent<Text>();
		
		// Set name.
		string strSelectString = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.name;
		// Instantiated Unity objects carry a "(Clone)" suffix in their name, which is removed for
		// display.
		strSelectString = strSelectString.Replace("(Clone)", String.Empty);
		
		pSelectedName.text = strSelectString;

		// The slider fields are null until Initialise has run, hence these checks. The values are
		// read from the actions data, so the sliders show the saved settings rather than their
		// last positions.
		if (m_kModelDefaultHeightSlider != null)
		{
			m_kModelDefaultHeightSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_fModelDefaultHeight);
		}

		if (m_kModelGroundShadowXScaleSlider != null)
		{
			m_kModelGroundShadowXScaleSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_fModelShadowXScale);
		}

		if (m_kModelGroundShadowZScaleSlider != null)
		{
			m_kModelGroundShadowZScaleSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_fModelShadowZScale);
		}
    }

	//------------------------------------------------------------------------
	public void Initialise()
	{
		// Each slider is set up only once; later calls skip any slider already found.
		if (m_kModelDefaultHeightSlider == null)
		{
			Transform trModelDefaultHeightSlider = transform.Find("ModelDataCanvas/Panel/DefaultHeight");
			m_kModelDefaultHeightSlider = trModelDefaultHeightSlider.GetComponent<AESliderWithLabelAndIFLogic>();
			
			// The height slider is configured symmetrically with -MAX_CREATURE_HEIGHT,
			// MAX_CREATURE_HEIGHT and 0.0f.
			m_kModelDefaultHeightSlider.SetSliderConfig(-GlobalConstants.MAX_CREATURE_HEIGHT, GlobalConstants.MAX_CREATURE_HEIGHT, 0.0f);
			
			m_kModelDefaultHeightListener = new ModelDefaultHeightListener();
			m_kModelDefaultHeightSlider.SetListener(m_kModelDefaultHeightListener);
		}

		if (m_kModelGroundShadowXScaleSlider == null)
		{
			Transform trModelGroundShadowXScaleSlider = transform.Find("ModelDataCanvas/Panel/GroundShadowScaleX");
			m_kModelGroundShadowXScaleSlider = trModelGroundShadowXScaleSlider.GetComponent<AESliderWithLabelAndIFLogic>();
			
			// Both shadow-scale sliders use identical settings (0.5f, 8.0f, 1.0f), unlike the
			// height slider.
			m_kModelGroundShadowXScaleSlider.SetSliderConfig(0.5f, 8.0f, 1.0f);
			
			m_kModelGroundShadowXListener = new ModelGroundShadowXScaleListener();
			m_kModelGroundShadowXScaleSlider.SetListener(m_kModelGroundShadowXListener);
		}

		if (m_kModelGroundShadowZScaleSlider == null)
		{
			Transform trModelGroundShadowZScaleSlider = transform.Find("ModelDataCanvas/Panel/GroundShadowScaleZ");
			m_kModelGroundShadowZScaleSlider = trModelGroundShadowZScaleSlider.GetComponent<AESliderWithLabelAndIFLogic>();
			
			m_kModelGroundShadowZScaleSlider.SetSliderConfig(0.5f, 8.0f, 1.0f);
			
			m_kModelGroundShadowZListener = new ModelGroundShadowZScaleListener();
			m_kModelGroundShadowZScaleSlider.SetListener(m_kModelGroundShadowZListener);
		}
	}
	
	//------------------------------------------------------------------------
	void Awake()
	{
		Initialise();
	}
	
	//------------------------------------------------------------------------
	void Start()
	{
	}
	
	//------------------------------------------------------------------------
	void Update()
	{
	}

	//------------------------------------------------------------------------
	class ModelDefaultHeightListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener 
	{
		// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public ModelDefaultHeightListener()
		{
		}
		
		// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public override void onChangeValue(float fValue)
		{
			// Changes arriving while there is no actions data being edited are dropped.
			if (AEEditorManager.SharedInstance.m_kCurrentlyEditingActions != null)
			{
				AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_fModelDefaultHeight = fValue;
				// Every slider change is saved immediately.
				AEEditorManager.SharedInstance.SaveActionsData(false);
				
				// Refresh ground shadow mesh.
				if (AEEditorManager.SharedInstance.m_kCurrentlyEditingModel != null)
				{
					AEEventsController kEventsController = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEEventsController>();
					if (kEventsController)
					{
						// Only flags the ground-shadow modifier for a mesh update; nothing is
						// rebuilt inside this callback.
						kEventsController.m_kGroundShadowModifier.SetMeshUpdateNeeded();
					}
				}
			}
		}
	}
	
	//------------------------------------------------------------------------
	class ModelGroundShadowXScaleListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener 
	{
		// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public ModelGroundShadowXScaleListener()
		{
		}
		
		// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public override void onChangeValue(float fValue)
		{
			if (AEEditorManager.SharedInstance.m_kCurrentlyEditingActions != null)
			{
				AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_fModelShadowXScale = fValue;
				AEEditorManager.SharedInstance.SaveActionsData(false);
				
				// Refresh ground shadow mesh.
				if (AEEditorManager.SharedInstance.m_kCurrentlyEditingModel != null)
				{
					AEEventsController kEventsController = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEEventsController>();
					if (kEventsController)
					{
						// Same save-and-flag sequence as the height listener, applied to the X
						// scale.
						kEventsController.m_kGroundShadowModifier.SetMeshUpdateNeeded();
					}
				}
			}
		}
	}
	
	//------------------------------------------------------------------------
	class ModelGroundShadowZScaleListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener 
	{
		// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public ModelGroundShadowZScaleListener()
		{
		}
		
		// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public override void onChangeValue(float fValue)
		{
			if (AEEditorManager.SharedInstance.m_kCurrentlyEditingActions != null)
			{
				AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_fModelShadowZScale = fValue;
				AEEditorManager.SharedInstance.SaveActionsData(false);
				
				// Refresh ground shadow mesh.
				if (AEEditorManager.SharedInstance.m_kCurrentlyEditingModel != null)
				{
					AEEventsController kEventsController = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEEventsController>();
					if (kEventsController)
					{
						// Same save-and-flag sequence as the height listener, applied to the Z
						// scale.
						kEventsController.m_kGroundShadowModifier.SetMeshUpdateNeeded();
					}
				}
			}
		}
	}
	
}
