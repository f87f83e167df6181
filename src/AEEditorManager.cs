using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SimpleJSON;

/// <summary>
/// Central object of the actions editor scene. It holds what is being edited (model, ActionsData,
/// action, timeline track and event), the two events controllers of the model, the rivals used as
/// targets and the clipboards; it lists and loads the models, shows the menus of the main model
/// selection menu, moves the play-head of the edited action and saves the ActionsData.
/// The game never creates it, so IsInActionsEditor() is false there.
/// </summary>
public class AEEditorManager : MonoBehaviour
{
	/// <summary>
	/// Base name of the ActionsData of every model: [model folder]/ActionsData/CharacterActionsData,
	/// with "_element" (creatures) or "_genre_house" (avatars) for the variants.
	/// </summary>
	public const string c_strActionsDataDataFile = "CharacterActionsData";

	public enum EEditorState
	{
		E_EDITOR_STATE_SELECT_MODEL,
		E_EDITOR_STATE_ACTIONS_LIST,
		E_EDITOR_STATE_EDIT_ACTION,
		E_EDITOR_STATE_EDIT_MODEL,
		E_EDITOR_STATE_EDIT_MODEL_DECORATIONS,
		E_EDITOR_STATE_EDIT_DECORATION,
		E_EDITOR_STATE_SELECT_SCENE
	}

	public enum EEditorPlayState
	{
		E_EDITOR_PLAYSTATE_PLAYING,
		E_EDITOR_PLAYSTATE_PAUSED
	}

	/// <summary>
	/// Told the play-head position (0..1 of the edited action) every frame while playing.
	/// </summary>
	public abstract class TrackTimePositionListener
	{
		public abstract void onTimePositionChange(float fTimePosition);
	}

	/// <summary>
	/// Picking a model in the main menu loads it with the ActionsData stored in the item data.
	/// </summary>
	private class ModelSelectedListener : AEComboPicker.ComboPickerListener
	{
		private AEComboPicker m_kComboPicker;

		public ModelSelectedListener(AEComboPicker kComboPicker)
		{
			m_kComboPicker = kComboPicker;
		}

		public override void onPressedItem(int iItemIdx)
		{
			// Item data is "model prefab path|ActionsData path".
			string[] arrData = m_kComboPicker.GetItemAtIdx(iItemIdx).m_strItemData.Split('|');
			AEEditorManager.SharedInstance.SelectModel(arrData[0], arrData[1]);
		}
	}

	public static AEEditorManager s_pInstance = null;

	public static AEEditorManager SharedInstance
	{
		get
		{
			// Menus of the editor scene may wake before the manager does.
			if (s_pInstance == null)
			{
				s_pInstance = FindObjectOfType<AEEditorManager>();
			}
			return s_pInstance;
		}
	}

	public static EEditorState s_eEditorState = EEditorState.E_EDITOR_STATE_SELECT_MODEL;
	public static EEditorPlayState s_eEditorPlayState = EEditorPlayState.E_EDITOR_PLAYSTATE_PLAYING;

	/// <summary>
	/// Resources folders searched for models (every prefab with its ActionsData folder beside it).
	/// </summary>
	public readonly string[] c_strModelFolders = new string[]
	{
		"Scene/Creatures",
		"Scene/Avatar"
	};

	// Editing context
	public GameObject m_kCurrentlyEditingModel;
	public ActionsData m_kCurrentlyEditingActions;
	public CharacterAction m_kCurrentlyEditingAction;
	public AEEventsController m_kCurrentlyEventsController;			// Timeline of the editor (1st controller)
	public AEEventsController m_kCurrentlyEventsControllerOverlay;	// Game logic player (2nd controller)
	public AETimeLineTrack m_kCurrentlyEditingTimeLine;
	public AETimeLineTrackEvent m_kCurrentlyEditingTimeLineEvent;
	public float m_fActionTrackTimePosition;
	public string m_strCurrentlyEditingModelElement = string.Empty;
	public string m_strCurrentlyEditingModelMagicHouse = string.Empty;
	public string m_kCurrentlyEditingModelAssetsPath = string.Empty;	// Project relative folder of the model
	public bool m_bAvatarSelected;

	// Preview scene
	public GameObject m_kDefaultPlayerAnchor;		// Where the model stands in the editor scene
	public GameObject m_kScenePlayerAnchor;			// Where the model stands while a background scene is loaded
	public GameObject m_kPlayerAnchor;
	public List<GameObject> m_pRivals = new List<GameObject>();
	public int m_iCurrentRivalIndex;

	// Clipboards
	public List<CharacterAction> m_kActionsClipboard = new List<CharacterAction>();
	public List<DecorationData> m_kDecorationsClipboard = new List<DecorationData>();
	public List<ActionEvent> m_kTrackLineClipboard = new List<ActionEvent>();

	private string m_strCurrentlyEditingActionsDataPath;	// Resources path of the edited ActionsData
	private TrackTimePositionListener m_kTrackTimePositionListener;
	private ModelSelectedListener m_kModelSelectedListener;

	private static readonly MethodInfo s_kMemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

	//------------------------------------------------------------------------
	public static bool IsInActionsEditor()
	{
		return s_pInstance != null;
	}

	/// <summary>
	/// The AE GUI is hovered through 2D colliders (AEGUIMouse), so a hidden canvas must not keep
	/// them.
	/// </summary>
	public static void SetGUICollidersEnable(Canvas kCanvas, bool bEnable)
	{
		Collider2D[] arrColliders = kCanvas.GetComponentsInChildren<Collider2D>(true);
		for (int i = 0; i < arrColliders.Length; ++i)
		{
			arrColliders[i].enabled = bEnable;
		}
	}

	public static string GetGameObjectPath(GameObject kGO)
	{
		return CaletyUtils.GetGameObjectPath(kGO);
	}

	/// <summary>
	/// Deep copy of a serializable data object (actions, events, decorations): strings and engine
	/// objects are shared, every list and nested object is copied.
	/// </summary>
	public static T CloneObject<T>(T kSource)
	{
		return (T)DeepCopy(kSource);
	}

	private static object DeepCopy(object kSource)
	{
		if (kSource == null || kSource is string || kSource is UnityEngine.Object || kSource.GetType().IsValueType)
		{
			return kSource;
		}

		if (kSource is Array)
		{
			Array arrCopy = (Array)((Array)kSource).Clone();
			for (int i = 0; i < arrCopy.Length; ++i)
			{
				arrCopy.SetValue(DeepCopy(arrCopy.GetValue(i)), i);
			}
			return arrCopy;
		}

		object kCopy = s_kMemberwiseClone.Invoke(kSource, null);
		for (Type kType = kSource.GetType(); kType != null; kType = kType.BaseType)
		{
			foreach (FieldInfo kField in kType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!kField.FieldType.IsValueType)
				{
					kField.SetValue(kCopy, DeepCopy(kField.GetValue(kSource)));
				}
			}
		}
		return kCopy;
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// Writes the edited ActionsData where the game loads it from (Resources/[path].asset), as the
	/// values of its serialized fields. With bUpdateTimeLine the editor timeline of the edited
	/// action is rebuilt from the data, so added, moved or removed events play at once.
	/// </summary>
	public void SaveActionsData(bool bUpdateTimeLine = true)
	{
		if (bUpdateTimeLine && m_kCurrentlyEventsController != null && m_kCurrentlyEditingAction != null)
		{
			m_kCurrentlyEventsController.UpdateAction(m_kCurrentlyEditingAction);
		}

		JSONNode kData = FieldsToJSON(m_kCurrentlyEditingActions);
		kData["$type"] = m_kCurrentlyEditingActions.GetType().Name;

		string strFile = Path.Combine(Application.dataPath, "Resources", m_strCurrentlyEditingActionsDataPath + ".asset");
		Directory.CreateDirectory(Path.GetDirectoryName(strFile));
		File.WriteAllText(strFile, kData.ToString());
	}

	private static JSONNode FieldsToJSON(object kObject)
	{
		JSONClass kNode = new JSONClass();
		foreach (FieldInfo kField in kObject.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (!kField.IsDefined(typeof(NonSerializedAttribute), false))
			{
				JSONNode kValue = ValueToJSON(kField.GetValue(kObject), kField.FieldType);
				if (!ReferenceEquals(kValue, null))
				{
					kNode.Add(kField.Name, kValue);
				}
			}
		}
		return kNode;
	}

	private static JSONNode ValueToJSON(object kValue, Type kType)
	{
		if (kType == typeof(string))
		{
			return new JSONData((string)kValue ?? string.Empty);
		}
		if (kType == typeof(bool))
		{
			return new JSONData((bool)kValue);
		}
		if (kType == typeof(float))
		{
			return new JSONData((float)kValue);
		}
		if (kType == typeof(double))
		{
			return new JSONData((double)kValue);
		}
		if (kType == typeof(int) || kType.IsEnum)
		{
			return new JSONData(Convert.ToInt32(kValue));
		}
		if (typeof(IList).IsAssignableFrom(kType))
		{
			Type kItemType = kType.IsArray ? kType.GetElementType() : kType.GetGenericArguments()[0];
			JSONArray kArray = new JSONArray();
			if (kValue != null)
			{
				foreach (object kItem in (IList)kValue)
				{
					kArray.Add(ValueToJSON(kItem, kItemType));
				}
			}
			return kArray;
		}
		if (kValue == null || kValue is UnityEngine.Object)
		{
			return null;
		}
		return FieldsToJSON(kValue);
	}

	//------------------------------------------------------------------------
	/// <summary>
	/// Loads a model for editing with the ActionsData at strActionsDataPath (created if it does not
	/// exist yet). A suffix after the base file name is the creature element, or genre_house for
	/// avatars.
	/// </summary>
	public void SelectModel(string strModelPath, string strActionsDataPath)
	{
		m_bAvatarSelected = strModelPath.StartsWith("Scene/Avatar/");
		string strFileName = Path.GetFileName(strActionsDataPath);
		string strSuffix = strFileName.Length > c_strActionsDataDataFile.Length ? strFileName.Substring(c_strActionsDataDataFile.Length + 1) : string.Empty;
		m_strCurrentlyEditingModelElement = m_bAvatarSelected ? string.Empty : strSuffix;
		m_strCurrentlyEditingModelMagicHouse = m_bAvatarSelected ? strSuffix.Substring(strSuffix.IndexOf('_') + 1) : string.Empty;
		m_kCurrentlyEditingModelAssetsPath = "Assets/Resources/" + strModelPath.Substring(0, strModelPath.LastIndexOf('/'));

		if (m_kCurrentlyEditingModel != null)
		{
			Destroy(m_kCurrentlyEditingModel);
		}
		m_kCurrentlyEditingAction = null;
		m_kCurrentlyEditingTimeLine = null;
		m_kCurrentlyEditingTimeLineEvent = null;

		m_kCurrentlyEditingModel = CharacterHelper.CreateAnimatorManager(strModelPath, true, false, m_strCurrentlyEditingModelElement).Prefab;
		m_kCurrentlyEditingModel.AddComponent<AEModelSkeleton>();

		m_strCurrentlyEditingActionsDataPath = strActionsDataPath;
		m_kCurrentlyEditingActions = Resources.Load(strActionsDataPath) as ActionsData;
		if (m_kCurrentlyEditingActions == null)
		{
			m_kCurrentlyEditingActions = ScriptableObject.CreateInstance<ActionsData>();
			SaveActionsData(false);
		}

		// The first controller (added by CharacterHelper) runs the editor timeline; the second one
		// plays the game actions (ActionsManager.PlayAction with iForcedControllerIdx 1).
		m_kCurrentlyEventsController = m_kCurrentlyEditingModel.GetComponent<AEEventsController>();
		if (m_bAvatarSelected)
		{
			m_kCurrentlyEventsController.SetActionsDataRelated(m_kCurrentlyEditingActions);
			m_kCurrentlyEventsController.SetMagicHouseActionsDataRelated(m_kCurrentlyEditingActions, m_strCurrentlyEditingModelMagicHouse);
		}
		else if (m_strCurrentlyEditingModelElement.Length > 0)
		{
			m_kCurrentlyEventsController.SetElementActionsDataRelated(m_kCurrentlyEditingActions, m_strCurrentlyEditingModelElement);
		}
		else
		{
			m_kCurrentlyEventsController.SetActionsDataRelated(m_kCurrentlyEditingActions);
		}

		m_kCurrentlyEventsControllerOverlay = m_kCurrentlyEditingModel.AddComponent<AEEventsController>();
		m_kCurrentlyEventsControllerOverlay.m_bIsAEGameEventsController = true;
		m_kCurrentlyEventsControllerOverlay.SetActionsDataRelated(m_kCurrentlyEventsController.m_kActionsData);
		m_kCurrentlyEventsControllerOverlay.SetElementActionsDataRelated(m_kCurrentlyEventsController.m_kElementActionsData, m_kCurrentlyEventsController.m_strCreatureElement);
		m_kCurrentlyEventsControllerOverlay.SetMagicHouseActionsDataRelated(m_kCurrentlyEventsController.m_kMagicHouseActionsData, m_kCurrentlyEventsController.m_strAvatarMagicHouse);
		m_kCurrentlyEventsControllerOverlay.SetGroundShadowLogic(m_kCurrentlyEventsController.m_kGroundShadowModifier);
		m_kCurrentlyEventsControllerOverlay.enabled = false;

		AEDecorationsController kDecorationsController = m_kCurrentlyEditingModel.GetComponent<AEDecorationsController>();
		if (kDecorationsController != null)
		{
			kDecorationsController.CreateDecorationsFromActionsData();
		}

		m_kCurrentlyEditingModel.transform.SetParent(m_kPlayerAnchor.transform, false);
		m_kCurrentlyEditingModel.transform.localPosition = Vector3.zero;
		m_kCurrentlyEditingModel.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
	}

	/// <summary>
	/// Buttons of the main model selection menu: 0 actions list, 1 model settings, 2 model
	/// decorations, 3 background scene selector. The first three need a model.
	/// </summary>
	public void onPressedMenuButton(int iIndex)
	{
		if (m_kCurrentlyEditingModel == null && iIndex != 3)
		{
			return;
		}

		ShowMenu("UI/AEMainModelSelectionMenu", false);

		switch (iIndex)
		{
			case 0:
				{
					GameObject kMenu = ShowMenu("UI/AEActionsListMenu", true);
					if (kMenu != null)
					{
						kMenu.GetComponent<AEActionsListMenuLogic>().DoubleCheckShowing(m_strCurrentlyEditingModelElement.Length == 0);
					}
					s_eEditorState = EEditorState.E_EDITOR_STATE_ACTIONS_LIST;
					break;
				}
			case 1:
				{
					GameObject kMenu = ShowMenu("UI/AEEditModelMenu", true);
					if (kMenu != null)
					{
						kMenu.GetComponent<AEEditModelMenuLogic>().DoubleCheckShowing();
					}
					s_eEditorState = EEditorState.E_EDITOR_STATE_EDIT_MODEL;
					break;
				}
			case 2:
				{
					GameObject kMenu = ShowMenu("UI/AEEditModelDecorationsMenu", true);
					if (kMenu != null)
					{
						kMenu.GetComponent<AEEditModelDecorationsMenuLogic>().DoubleCheckShowing();
					}
					s_eEditorState = EEditorState.E_EDITOR_STATE_EDIT_MODEL_DECORATIONS;
					break;
				}
			case 3:
				{
					GameObject kMenu = ShowMenu("UI/AESceneSelectorMenu", true);
					if (kMenu != null)
					{
						kMenu.GetComponent<AESceneSelectorMenuLogic>().DoubleCheckShowing();
					}
					s_eEditorState = EEditorState.E_EDITOR_STATE_SELECT_SCENE;
					break;
				}
		}
	}

	private static GameObject ShowMenu(string strMenu, bool bShow)
	{
		GameObject kMenu = GameObject.Find(strMenu);
		if (kMenu)
		{
			Canvas[] arrCanvas = kMenu.transform.GetComponentsInChildren<Canvas>();
			for (int i = 0; i < arrCanvas.Length; ++i)
			{
				SetGUICollidersEnable(arrCanvas[i], bShow);
				arrCanvas[i].enabled = bShow;
			}
		}
		return kMenu;
	}

	/// <summary>
	/// true: the model goes to the anchor used with a loaded background scene; false: back to the
	/// editor's own stage.
	/// </summary>
	public void ChangePlayerAnchor(bool bSceneAnchor)
	{
		m_kPlayerAnchor = (bSceneAnchor && m_kScenePlayerAnchor != null) ? m_kScenePlayerAnchor : m_kDefaultPlayerAnchor;

		if (m_kCurrentlyEditingModel != null)
		{
			m_kCurrentlyEditingModel.transform.SetParent(m_kPlayerAnchor.transform, false);
			m_kCurrentlyEditingModel.transform.localPosition = Vector3.zero;
			m_kCurrentlyEditingModel.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
		}
	}

	public void SetTrackTimePositionListener(TrackTimePositionListener kListener)
	{
		m_kTrackTimePositionListener = kListener;
	}

	/// <summary>
	/// Adds to the main menu picker every model prefab found in c_strModelFolders, once with its
	/// base ActionsData and once per element (or genre_house) ActionsData beside it.
	/// </summary>
	private void FillModelsList()
	{
		GameObject kMenu = GameObject.Find("UI/AEMainModelSelectionMenu");
		Transform kPicker = kMenu != null ? kMenu.transform.Find("CanvasComboPicker") : null;
		if (kPicker == null)
		{
			return;
		}

		AEComboPicker kComboPicker = kPicker.GetComponent<AEComboPicker>();
		kComboPicker.Initialise();
		m_kModelSelectedListener = new ModelSelectedListener(kComboPicker);
		kComboPicker.SetListener(m_kModelSelectedListener);

		string strResources = Path.Combine(Application.dataPath, "Resources");
		for (int f = 0; f < c_strModelFolders.Length; ++f)
		{
			string strFolder = Path.Combine(strResources, c_strModelFolders[f]);
			if (!Directory.Exists(strFolder))
			{
				continue;
			}

			string[] arrPrefabs = Directory.GetFiles(strFolder, "*.prefab", SearchOption.AllDirectories);
			Array.Sort(arrPrefabs, StringComparer.Ordinal);
			for (int i = 0; i < arrPrefabs.Length; ++i)
			{
				string strModelPath = Path.GetRelativePath(strResources, arrPrefabs[i]).Replace('\\', '/');
				strModelPath = strModelPath.Substring(0, strModelPath.Length - ".prefab".Length);
				string strModelName = Path.GetFileName(strModelPath);
				string strActionsDataFolder = strModelPath.Substring(0, strModelPath.LastIndexOf('/')) + "/ActionsData/";

				kComboPicker.AddItem(strModelName, strModelPath + "|" + strActionsDataFolder + c_strActionsDataDataFile);

				string strActionsDataDir = Path.Combine(strResources, strActionsDataFolder);
				if (Directory.Exists(strActionsDataDir))
				{
					string[] arrVariants = Directory.GetFiles(strActionsDataDir, c_strActionsDataDataFile + "_*.asset");
					Array.Sort(arrVariants, StringComparer.Ordinal);
					for (int v = 0; v < arrVariants.Length; ++v)
					{
						string strVariant = Path.GetFileNameWithoutExtension(arrVariants[v]);
						kComboPicker.AddItem(strModelName + " " + strVariant.Substring(c_strActionsDataDataFile.Length + 1), strModelPath + "|" + strActionsDataFolder + strVariant);
					}
				}
			}
		}
	}

	//------------------------------------------------------------------------
	void Awake()
	{
		s_pInstance = this;
		s_eEditorState = EEditorState.E_EDITOR_STATE_SELECT_MODEL;

		if (m_kDefaultPlayerAnchor == null)
		{
			m_kDefaultPlayerAnchor = new GameObject("AEPlayerAnchor");
		}
		m_kPlayerAnchor = m_kDefaultPlayerAnchor;

		// Actions target two rivals; plain targets stand in front of the model when the scene
		// does not place any.
		for (int i = m_pRivals.Count; i < 2; ++i)
		{
			GameObject kRival = new GameObject("AERival" + i);
			kRival.transform.position = m_kPlayerAnchor.transform.position + new Vector3(i == 0 ? -1.5f : 1.5f, 0.0f, -6.0f);
			m_pRivals.Add(kRival);
		}
		m_iCurrentRivalIndex = 0;
	}

	void Start()
	{
		FillModelsList();
	}

	/// <summary>
	/// Runs after the events controllers have advanced their clocks. While an action is edited the
	/// play-head follows the timeline controller: playing, it loops over the action and reports
	/// its position; paused, the clock is held where the slider put it.
	/// </summary>
	void LateUpdate()
	{
		// Outside action editing the play-head rests at the start, where an opened action begins.
		if (s_eEditorState != EEditorState.E_EDITOR_STATE_EDIT_ACTION)
		{
			m_fActionTrackTimePosition = 0.0f;
			return;
		}

		if (m_kCurrentlyEditingAction == null || m_kCurrentlyEventsController == null || !m_kCurrentlyEventsController.enabled)
		{
			return;
		}

		AEEventsController.AETimeLineAction kAction = m_kCurrentlyEventsController.GetAction(m_kCurrentlyEditingAction);
		if (kAction == null || kAction.m_fDurationTime <= 0.0f)
		{
			return;
		}

		if (s_eEditorPlayState == EEditorPlayState.E_EDITOR_PLAYSTATE_PAUSED)
		{
			m_kCurrentlyEventsController.ForceCurrentActionsTime(m_kCurrentlyEventsController.m_fCurrentActionsTime - Time.deltaTime * 1000.0f);
		}

		float fPosition = (float)((m_kCurrentlyEventsController.m_fCurrentActionsTime - kAction.m_fStartingTime) / kAction.m_fDurationTime);

		if (s_eEditorPlayState == EEditorPlayState.E_EDITOR_PLAYSTATE_PLAYING)
		{
			if (fPosition >= 1.0f || fPosition < 0.0f)
			{
				// Loop: back to the start pose and time of the action.
				m_kCurrentlyEventsController.ClearCurrentEvents();
				m_kCurrentlyEventsController.ForceCurrentActionsTime(kAction.m_fStartingTime);
				m_kCurrentlyEditingModel.transform.position = kAction.m_kStartingPosition;
				m_kCurrentlyEditingModel.transform.rotation = kAction.m_kStartingRotation;
				fPosition = 0.0f;
			}

			m_fActionTrackTimePosition = fPosition;

			if (m_kTrackTimePositionListener != null)
			{
				m_kTrackTimePositionListener.onTimePositionChange(m_fActionTrackTimePosition);
			}
		}
		else
		{
			m_fActionTrackTimePosition = Mathf.Clamp01(fPosition);
		}
	}

	void OnDestroy()
	{
		if (s_pInstance == this)
		{
			s_pInstance = null;
		}
	}
}
