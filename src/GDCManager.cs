/*
 * Adds keyboard controls on top of the running game: C toggles chroma keying on two scene cameras,
 * K and L play camera actions on a spawned camera rig, and U steps through hiding and restoring UI
 * layers. Update calls CheckInitialise each frame. Its first run attaches motion blur, depth of
 * field, bloom and the two chroma components to the scene camera hierarchy, and reads the list of
 * action names from a text resource. Key handling only starts after that run sets the static
 * initialised flag.
 */
using UnityEngine;
using System.IO;

using System.Collections.Generic;


public class GDCManager : MonoBehaviour {
	
	static public GDCManager s_pInstance = null;
	
	static bool s_bInitialised = false;
	
	private GDCCameraChroma m_kGDCSceneCameraChroma = null;
	private GDCCameraChroma m_kGDCModelsCameraChroma = null;
	
	private CameraMotionBlur m_kCameraMotionBlur = null;
	private Bloom m_kBloom = null;
	private DepthOfFieldScatter m_kDepthOfField = null;
	
	private GameObject	m_kGDCCommonCameras = null;
	
	private List<string> m_kActionsList = null;
	
	/// <summary>
	/// Index into m_kActionsList of the last played action; it starts at -1 so the first K press
	/// advances to index 0.
	/// </summary>
	private int m_iNextCameraAction = -1;

	//UI
	private CreatureSelection mGOCreatureSelection = null;
	private AvatarProgressBar[] mGOAvatarProgressionBars = null;
	private Icons[] mGOIcons = null;
	private CreatureLifeBar[] mGOLifeBars = null;
	/// <summary>
	/// Which UI layers are currently hidden. ui() moves through E_ALL, E_WITHOUT_2D,
	/// E_WITHOUT_EVERYTHING_BUT_LIFE_BARS and E_NONE in that order, then back to E_ALL.
	/// </summary>
	private UIState mState = UIState.E_ALL;
	private enum UIState
	{
		E_ALL = 0,
		E_WITHOUT_2D = 1,
		E_WITHOUT_EVERYTHING_BUT_LIFE_BARS = 2,
		E_NONE
	}
	
	static public GDCManager SharedInstance
	{
	    get
	    {
			// Before initialisation the instance is created through GameContext if missing.
			// Afterwards it is looked up on the GameLoop object on every access, and if that
			// object is not found the previous value is returned.
			if(!s_bInitialised)
			{
			    if(s_pInstance == null)
			    {
					s_pInstance = GameContext.AddMainComponent<GDCManager>();
				}
			}
			else
			{
				GameObject pGDCManagerGameObject = GameObject.Find("GameLoop");
				
				if(pGDCManagerGameObject != null)	
				{
					s_pInstance = pGDCManagerGameObject.GetComponent<GDCManager>();
				}			
			}
	        
	        return s_pInstance;
	    }
	}
	
	public bool IsInitialised()
	{
		return s_bInitialised;
	}
	
	private void CheckInitialise()
	{
		// The flag is set at the end even when the camera hierarchy is missing, so the components
		// are only attempted on the first call.
		if(!s_bInitialised)
		{
			GameObject pGOCameraPerf2 = GameObject.Find("Scene Cameras/Scene Camera/Scene Camera All");
			
			if (pGOCameraPerf2 != null)
			{				
				// Add Motion Blur
				m_kCameraMotionBlur = pGOCameraPerf2.gameObject.AddComponent<CameraMotionBlur>();
				
				// Add Depth Of Field
				m_kDepthOfField = pGOCameraPerf2.gameObject.AddComponent<DepthOfFieldScatter>();		
				
				// Add GDC Camera & Chroma
				Transform pCameraPerf2 = pGOCameraPerf2.transform.Find("Scene Camera Performance 2");
				if (pCameraPerf2 != null)
				{
					// AddComponent runs the chroma component's Awake at once, so it has already
					// found its camera before its type is set here.
					m_kGDCSceneCameraChroma = pCameraPerf2.gameObject.AddComponent<GDCCameraChroma>();
					m_kGDCSceneCameraChroma.SetChromaType(GDCCameraChroma.CameraChromaType.E_CHROMA_TYPE_SCENE);
				}
				
				Transform pCameraModels = pGOCameraPerf2.transform.Find("Scene Camera Models");
				if (pCameraModels != null)
				{
					// Add Bloom
					m_kBloom = pCameraModels.gameObject.AddComponent<Bloom>();				
					
					m_kGDCModelsCameraChroma = pCameraModels.gameObject.AddComponent<GDCCameraChroma>();
					m_kGDCModelsCameraChroma.SetChromaType(GDCCameraChroma.CameraChromaType.E_CHROMA_TYPE_MODELS);
				}
				
				InitializeMotionBlur();
				InitializeDepthOfField();
				InitializeBloom();
			}
						
			// Reads one action name per line until ReadLine returns null at the end of the text,
			// skipping the line UNASSIGNED ACTION.
			m_kActionsList = new List<string>();			
			TextAsset folderContentFile = UnityEngine.Resources.Load("ActionsEditorRes/Text/CharacterActions") as TextAsset;	
			StringReader sr = new StringReader(folderContentFile.text);
			
			if (sr != null)
			{
				bool done = false;
						
				while (!done)
				{
					string strFile = sr.ReadLine();
				
					if (strFile != null)
					{
						if (strFile!="UNASSIGNED ACTION")
						{
							m_kActionsList.Add(strFile);
						}
					}
					else
					{
						done = true;
					}
				}
			}
			s_bInitialised = true;
		}
	}
	
	private void InitializeMotionBlur()
	{
	}
	
	private void InitializeDepthOfField()
	{
		
	}
	
	private void InitializeBloom()
	{
	}
	
	/// <summary>
	/// Each call advances one step. It first fires the GDCUIOff trigger, then hides creature
	/// selection, progress bars and icons, then hides life bars. Finally it shows everything, fires
	/// GDCUIOn and returns to the start.
	/// </summary>
	public void ui()
	{
		// References are looked up only while null and kept across the hiding steps.
		// FindObjectsOfType does not return inactive objects, so once hidden they could not be
		// found again to be shown.
		if (this.mGOCreatureSelection == null)
		{
			this.mGOCreatureSelection = GameObject.FindObjectOfType(typeof(CreatureSelection)) as CreatureSelection;
		}

		if(this.mGOAvatarProgressionBars == null)
		{
			this.mGOAvatarProgressionBars = GameObject.FindObjectsOfType(typeof(AvatarProgressBar)) as AvatarProgressBar[];
		}
		
		if(this.mGOIcons == null)
		{
			this.mGOIcons = GameObject.FindObjectsOfType(typeof(Icons)) as Icons[];
		}

		if(this.mGOLifeBars == null)
		{
			this.mGOLifeBars = GameObject.FindObjectsOfType(typeof(CreatureLifeBar)) as CreatureLifeBar[];
		}
		
		switch(this.mState)
		{
			case GDCManager.UIState.E_ALL:
			{
				UIUtils.uiTrigger("GDCUIOff");
				this.mState = UIState.E_WITHOUT_2D;
			}
			break;
			
			case GDCManager.UIState.E_WITHOUT_2D:
			{
				if(this.mGOCreatureSelection != null)
				{
					this.mGOCreatureSelection.gameObject.SetActive(false);
				}
				
				if(this.mGOAvatarProgressionBars != null)
				{
					foreach(AvatarProgressBar childBar in this.mGOAvatarProgressionBars)
					{
						if(childBar != null)
						{
							childBar.gameObject.SetActive(false);
						}
					}
				}
				
				if(this.mGOIcons != null)
				{
					foreach(Icons childIcon in this.mGOIcons)
					{
						if(childIcon != null)
						{
							childIcon.gameObject.SetActive(false);
						}
					}
				}
				
				this.mState = UIState.E_WITHOUT_EVERYTHING_BUT_LIFE_BARS;
			}
			break;
			
			case GDCManager.UIState.E_WITHOUT_EVERYTHING_BUT_LIFE_BARS:
			{
				if(this.mGOLifeBars != null)
				{
					foreach(CreatureLifeBar childBar in this.mGOLifeBars)
					{
						if(childBar != null)
						{
							childBar.gameObject.SetActive(false);
						}
					}
				}
				
				this.mState = UIState.E_NONE;
			}
			break;
			
			case GDCManager.UIState.E_NONE:
			{
				if(this.mGOCreatureSelection != null)
				{
					this.mGOCreatureSelection.gameObject.SetActive(true);
				}
				
				if(this.mGOAvatarProgressionBars != null)
				{
					foreach(AvatarProgressBar childBar in this.mGOAvatarProgressionBars)
					{
						if(childBar != null)
						{
							childBar.gameObject.SetActive(true);
						}
					}
				}
				
				if(this.mGOIcons != null)
				{
					foreach(Icons childIcon in this.mGOIcons)
					{
						if(childIcon != null)
						{
							childIcon.gameObject.SetActive(true);
						}
					}
				}
				
				if(this.mGOLifeBars != null)
				{
					foreach(CreatureLifeBar childBar in this.mGOLifeBars)
					{
						if(childBar != null)
						{
							childBar.gameObject.SetActive(true);
						}
					}
				}
				
				UIUtils.uiTrigger("GDCUIOn");

				// Clearing the caches makes the next cycle search again and pick up UI objects
				// created since.
				this.mGOCreatureSelection = null;
				this.mGOAvatarProgressionBars = null;
				this.mGOIcons = null;
				this.mGOLifeBars = null;
				
				this.mState = UIState.E_ALL;
			}
			break;
		}
	}
	
	void Awake()
	{
		
	}
	
	void	Update()
	{
		CheckInitialise();
	
		if(s_bInitialised)
		{
			// Both chroma components toggle together, so the scene and model cameras switch on and
			// off in step.
			if (Input.GetKeyDown(KeyCode.C))
			{
				if(m_kGDCSceneCameraChroma != null)
				{
					m_kGDCSceneCameraChroma.ToggleChroma();
				}
				
				if(m_kGDCModelsCameraChroma != null)
				{
					m_kGDCModelsCameraChroma.ToggleChroma();
				}
			}
			
			if (Input.GetKeyDown(KeyCode.K))
			{
				// The camera rig is loaded from resources and wrapped as an animated object on the
				// first K or L press, then kept for later presses. If the prefab fails to load,
				// nothing plays.
				if(m_kGDCCommonCameras == null)
				{
					GameObject pGDCCameraGameObject = (GameObject) UnityEngine.Resources.Load("GDC/Objects/Camera_01/Camera_01");				
					ActionsData pActionsData = UnityEngine.Resources.Load("GDC/Objects/Camera_01/ActionsData/" + AEEditorManager.c_strActionsDataDataFile) as ActionsData;				
					
					if(pGDCCameraGameObject != null)
					{					
						m_kGDCCommonCameras = (GameObject)Object.Instantiate(pGDCCameraGameObject);
						m_kGDCCommonCameras = AnimatedObject.CreateAnimatedObject(m_kGDCCommonCameras, pActionsData, "Models", false);
					}
				}
				
				if(m_kGDCCommonCameras != null)
				{
					if(m_kActionsList != null)
					{
						// Wraps around the list: with three actions, successive presses play
						// indices 0, 1, 2, 0.
						m_iNextCameraAction++;
						m_iNextCameraAction = m_iNextCameraAction % m_kActionsList.Count;
						
						ActionsManager.SharedInstance.PlayAction(m_kGDCCommonCameras, m_kActionsList[m_iNextCameraAction], false, 1f, 0f, false, false, -1, "{}");	
					}
				}
			}
			
			if (Input.GetKeyDown(KeyCode.L))
			{
				if(m_kGDCCommonCameras == null)
				{
					GameObject pGDCCameraGameObject = (GameObject) UnityEngine.Resources.Load("GDC/Objects/Camera_01/Camera_01");				
					ActionsData pActionsData = UnityEngine.Resources.Load("GDC/Objects/Camera_01/ActionsData/" + AEEditorManager.c_strActionsDataDataFile) as ActionsData;				
					
					if(pGDCCameraGameObject != null)
					{					
						m_kGDCCommonCameras = (GameObject)Object.Instantiate(pGDCCameraGameObject);
						m_kGDCCommonCameras = AnimatedObject.CreateAnimatedObject(m_kGDCCommonCameras, pActionsData, "Models", false);
					}
				}
				
				if(m_kGDCCommonCameras != null)
				{
					if(m_kActionsList != null)
					{
						// L restarts the sequence at the first action, so the next K press plays
						// index 1.
						m_iNextCameraAction = 0;						
						ActionsManager.SharedInstance.PlayAction(m_kGDCCommonCameras, m_kActionsList[m_iNextCameraAction], false, 1f, 0f, false, false, -1, "{}");	
					}
				}
			}

			if (Input.GetKeyDown(KeyCode.U))
			{
				this.ui();
			}
		}
	}
}
