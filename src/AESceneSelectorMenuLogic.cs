/*
 * Scene selection menu backed by a combo picker. Start calls Initialise, which lists the .unity
 * files in Assets/Scenes/Game/ as picker items. A pick goes through the nested listener to
 * LoadScene. LoadScene asks for the previous scene to be unloaded and loads the new one
 * additively. On the first load it also builds an animated scene camera from Resources and plays
 * its intro action. The last loaded scene name and the camera are static, so every instance shares
 * them. Update polls until the requested scene is loaded. onPressedBackButton swaps the visible
 * canvases to the model selection menu and sets the editor state.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;
using UnityEditor;

public class AESceneSelectorMenuLogic : MonoBehaviour
{
	public static string m_strLastSceneLoaded = string.Empty;
	public static GameObject s_kSceneCamera;

	/// <summary>
	/// Turns a pick in the combo picker into a LoadScene call, passing the item's name as the scene
	/// file name and the item's data as the second argument.
	/// </summary>
	private class SceneSelectedListener : AEComboPicker.ComboPickerListener
	{
		private AESceneSelectorMenuLogic m_pMenu;
		private AEComboPicker m_kComboPicker;
		
		public SceneSelectedListener (AESceneSelectorMenuLogic pMenu, AEComboPicker kComboPicker)
		{
			m_pMenu = pMenu;
			m_kComboPicker = kComboPicker;
		}

		public override void onPressedItem(int iItemIdx)
		{
			AEComboPicker.ComboPickerItem item = m_kComboPicker.GetItemAtIdx(iItemIdx);
			m_pMenu.LoadScene(item.m_strItemName, item.m_strItemData);
		}
	}

	private SceneSelectedListener m_kSceneSelectedListener;
	
	private AEComboPicker m_kSceneSelectedComboPicker;
	private bool m_bNeedToCheckNewScene;

	public void onPressedBackButton()
	{
		GameObject sceneMenu = GameObject.Find ("UI/AESceneSelectorMenu");
		if (sceneMenu)
		{
			Canvas[] allCanvases = sceneMenu.transform.GetComponentsInChildren <Canvas> ();
			for (int i = 0; i < allCanvases.Length; ++i)
			{
				AEEditorManager.SetGUICollidersEnable (allCanvases [i], false);
				allCanvases[i].enabled = false;
			}
		}
		sceneMenu = GameObject.Find ("UI/AEMainModelSelectionMenu");
		if (sceneMenu)
		{
			Canvas[] allCanvases = sceneMenu.transform.GetComponentsInChildren <Canvas> ();
			for (int i = 0; i < allCanvases.Length; ++i)
			{
				AEEditorManager.SetGUICollidersEnable (allCanvases [i], true); 
				allCanvases[i].enabled = true;
			}
		}
		AEEditorManager.s_eEditorState = AEEditorManager.EEditorState.E_EDITOR_STATE_SELECT_MODEL;
	}

	public void DoubleCheckShowing()
	{

	}

	public void LoadScene(string strSceneFileName, string strSceneMain, bool bAvoidCameraMove = false)
	{
		AEEditorManager.SharedInstance.ChangePlayerAnchor (true);
		
		// An empty name means nothing has been loaded yet. The unload is asynchronous, while the
		// new scene is requested right away.
		if (m_strLastSceneLoaded.Length > 0)
		{
			SceneManager.UnloadSceneAsync(m_strLastSceneLoaded);
		}
		
		SceneManager.LoadScene(strSceneFileName, LoadSceneMode.Additive);
		
		if (strSceneFileName != null && strSceneFileName.Length > 0 && !bAvoidCameraMove)
		{
			string finalName = strSceneFileName;
			string extraStr = string.Empty;
			// Only the first underscore splits the name. Example: "Level_02" gives index 5,
			// extraStr "_02", finalName "Level" and camera "Camera_02". The prefab then loads from
			// "Scene/Backgrounds/Level/Objects/Camera_02/Camera_02". A name without an underscore,
			// such as "Level", falls back to "Camera_01".
			int multiplayerIdx = strSceneFileName.IndexOf("_");
			if (multiplayerIdx != -1)
			{
				extraStr = strSceneFileName.Substring (multiplayerIdx, strSceneFileName.Length - multiplayerIdx);
				finalName = finalName.Replace (extraStr, string.Empty);
			}
			
			string camera = "Camera";
			if (extraStr.Length == 0)
			{
				camera += "_01";
			}
			else
			{
				camera += extraStr;
			}
			
			string pathToGo = "Scene/Backgrounds/" + finalName + "/Objects/" + camera;
			
			// The camera is created only while the static reference is null. After the first scene
			// it is reused, so the camera prefabs of later scenes are never loaded.
			if (s_kSceneCamera == null)
			{
				GameObject go = (GameObject)Resources.Load(pathToGo + "/" + camera);
				ActionsData kActionsData = Resources.Load(pathToGo + "/ActionsData/" + AEEditorManager.c_strActionsDataDataFile) as ActionsData;
				
				if (go != null)
				{
					s_kSceneCamera = AnimatedObject.CreateAnimatedObject(Instantiate(go), kActionsData, "Models");
					
					if (s_kSceneCamera != null)
					{
						CameraManager.s_bForceSaveLastCameraState = true;			
						ActionsManager.SharedInstance.PlayAction(s_kSceneCamera, "ACTION_CAMERA_IN", false, 5.0f);
					}
				}
			}
		}
		
		QualitySettingsManager.SharedInstance.CheckNewScene();
		// Makes Update poll until the scene named in m_strLastSceneLoaded reports that it is valid
		// and loaded.
		m_bNeedToCheckNewScene = true;
		m_strLastSceneLoaded = strSceneFileName;
	}
	
	public void Initialise()
	{
		// The null check on the picker makes repeated calls do nothing, so the items are added
		// only once.
		if (m_kSceneSelectedComboPicker == null)
		{
			Transform comboPicker = this.transform.Find ("CanvasComboPicker");
			m_kSceneSelectedComboPicker = comboPicker.GetComponent<AEComboPicker> ();
			m_kSceneSelectedListener = new SceneSelectedListener (this, m_kSceneSelectedComboPicker);
			m_kSceneSelectedComboPicker.Initialise ();
			m_kSceneSelectedComboPicker.SetListener (m_kSceneSelectedListener);

			// System.IO resolves this relative path against the process working directory. If the
			// folder is absent, the picker stays empty.
			string fileDirectory = "Assets/Scenes/Game/";
			
			if (System.IO.Directory.Exists(fileDirectory))
			{
				string[] files = System.IO.Directory.GetFiles(fileDirectory, "*.unity");
				
				if(files.Length > 0)
				{
					for (int i = 0; i < files.Length; ++i)
					{
						// Example: "Assets/Scenes/Game/Level_02.unity" yields item name "Level_02"
						// and item data "Assets/Scenes/Game/". The Resources prefix does not occur
						// in this directory, so that replace leaves the data as it is.
						string fileClip = files[i];
						fileClip = fileClip.Replace("\\", "/");
						
						string file =  fileClip.Substring(fileDirectory.Length);
						fileClip = fileClip.Replace(file, string.Empty);
						
						file = file.Replace(".unity", string.Empty);
						fileClip = fileClip.Replace("Assets/Resources/", string.Empty);
						
						m_kSceneSelectedComboPicker.AddItem (file, fileClip, false);
					}
				}
			}
		}
	}

	void Awake()
	{

	}
	
	void Start()
	{
		Initialise ();
	}
	
	void Update()
	{
		if (m_bNeedToCheckNewScene && m_strLastSceneLoaded.Length > 0)
		{
			UnityEngine.SceneManagement.Scene newSceneFound = SceneManager.GetSceneByName (m_strLastSceneLoaded);
			if (newSceneFound.IsValid() && newSceneFound.isLoaded)
			{
				m_bNeedToCheckNewScene = false;
			}
		}
	}
}
