using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// What the tests build where the game loads prefabs and scenes (none is written): objects with the children
// the code finds by name, put where Resources.Load or ScreenManager finds them; and the private members reached.
public static partial class GameBoot
{
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	static FieldInfo FieldOf(object o, string name)
	{
		for (Type t = o as Type ?? o.GetType(); ; t = t.BaseType)
			if (t.GetField(name, Any) is FieldInfo f) return f;
	}

	// A field of the object (or a static one of the Type given), whatever its access.
	public static object Field(object o, string name) { return FieldOf(o, name).GetValue(o is Type ? null : o); }
	public static void SetField(object o, string name, object value) { FieldOf(o, name).SetValue(o is Type ? null : o, value); }
	public static object Call(object o, string name, params object[] args) { return (o as Type ?? o.GetType()).GetMethod(name, Any).Invoke(o is Type ? null : o, args); }

	// A child named as the prefab would name it, with the components the code looks up.
	public static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// A root object kept across scene loads, as the UI canvases are.
	public static GameObject Root(string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		Object.DontDestroyOnLoad(go);
		return go;
	}

	// The open screens ScreenManager finds by name (ScreenManager.enqueue gives them before loading a prefab).
	public static Dictionary<string, GameObject> Screens { get { return (Dictionary<string, GameObject>)Field(ScreenManager.Instance, "mScreens"); } }

	// The "Login" blocker screen the flow opens with its first action (ManagerGameFlow.__preAddAction),
	// built as its prefab would be: ScreenLogin with the children it looks up.
	static void OpenLoginScreen()
	{
		if (ScreenManager.Instance.exists("Login"))
			return;
		GameObject go = new GameObject("Login");
		foreach (string child in new[] { "Status", "Background", "BG" })
			Child(go, child, child == "Status" ? new[] { typeof(CanvasGroup), typeof(Text) } : new[] { typeof(CanvasGroup) });
		go.AddComponent<ScreenLogin>().configure();
		Screens["Login"] = go;
	}

	static GameObject sPrefabRoot;
	static readonly Dictionary<string, Object> sPrimed = new Dictionary<string, Object>();
	static Dictionary<string, Object> Cache { get { return (Dictionary<string, Object>)Field(typeof(Resources), "sCache"); } }

	// Puts a built object where Resources.Load finds the prefab of that path, until Unprime. As prefabs are,
	// the objects are kept under an inactive root, out of the running world.
	public static T Prime<T>(string path, T asset) where T : Object
	{
		if (sPrefabRoot == null)
		{
			sPrefabRoot = Root("TestPrefabs");
			sPrefabRoot.SetActive(false);
		}
		if (asset is GameObject) (asset as GameObject).transform.SetParent(sPrefabRoot.transform, false);
		else Object.DontDestroyOnLoad(asset);
		lock (Cache) Cache[path + "|" + typeof(Object).FullName] = sPrimed[path] = asset;
		return asset;
	}

	// Takes every primed object out of Resources.Load's reach.
	public static void Unprime()
	{
		lock (Cache)
			foreach (var primed in sPrimed)
			{
				string key = primed.Key + "|" + typeof(Object).FullName;
				if (Cache.ContainsKey(key) && Cache[key] == primed.Value) Cache.Remove(key);
			}
		sPrimed.Clear();
	}

	static Dictionary<string, Object> sBattlePrefabs;
	static readonly List<GameObject> sArenas = new List<GameObject>();
	static GameObject sMusic;

	static void BattlePrefab(string path, Object asset) { sBattlePrefabs[path] = Prime(path, asset); }

	// The battle's prefabs (models, anchors, life bars, its screens and loot popup), built once.
	static void BuildBattlePrefabs()
	{
		sBattlePrefabs = new Dictionary<string, Object>();
		List<string> models = new List<string> { "Scene/Avatar/Avatar", "Scene/Avatar/Complements/Head/head_boy_01", "Scene/Avatar/Complements/Head/head_girl_01" };
		foreach (string category in new[] { ContentManager.CATEGORY_CREATURES, ContentManager.CATEGORY_BOSS_CREATURES })
			foreach (DefinitionNode def in DefinitionsManager.SharedInstance.GetDefinitions(category).Values)
				models.Add("Scene/Creatures/" + def.GetAsString("animationPath", ""));
		foreach (string path in models)
		{
			GameObject model = new GameObject(path);
			Child(model, "Model", typeof(BoxCollider));
			BattlePrefab(path, model);
			BattlePrefab(path.Substring(0, path.LastIndexOf('/')) + "/ActionsData/CharacterActionsData", ScriptableObject.CreateInstance<ActionsData>());
		}
		BattlePrefab("Scene/Avatar", new GameObject("Avatar", typeof(Avatar)));
		BattlePrefab("Scene/CameraShake", new GameObject("CameraShake", typeof(CameraShake)));
		for (int n = 1; n <= 5; n++)
			foreach (string kind in new[] { "Ally", "Enemy", "Boss", "Miniboss" })
			{
				GameObject anchor = new GameObject(n + "Anchor" + kind, typeof(SceneAnchors));
				foreach (string name in new[] { "anchor1", "anchor2", "anchor3", "anchor4", "anchor5", "anchorBoss", "avatar", "object" })
					Child(anchor, name);
				BattlePrefab("Scene/Anchors/" + n + "Anchor" + kind, anchor);
			}
		GameObject canvas = new GameObject("CreatureCanvas", typeof(CreatureCanvas));
		Child(canvas, "Life bar");
		BattlePrefab("UI/Prefabs/InGame/CreatureCanvas", canvas);
		foreach (string bar in new[] { "CreatureLifeBar", "BossLifeBar" })
		{
			GameObject lifeBar = new GameObject(bar, typeof(RectTransform), typeof(CanvasGroup), typeof(CreatureLifeBar));
			foreach (string name in new[] { "LifeGreen", "LifeRed" })
				Child(lifeBar, name, typeof(CanvasGroup), typeof(Image));
			BattlePrefab("UI/Prefabs/InGame/" + bar, lifeBar);
		}
		GameObject selection = new GameObject("CreatureSelection", typeof(CreatureSelection));
		foreach (string name in new[] { "Inner", "Outer" })
			Child(selection, name, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
		BattlePrefab("UI/Prefabs/InGame/CreatureSelection", selection);
		GameObject ui = new GameObject("ScreenUI", typeof(ScreenUI));
		Child(ui, "Auto", typeof(CanvasGroup), typeof(Image), typeof(Button), typeof(ScreenUIAuto));
		BattlePrefab("UI/Screens/ScreenUI", ui);
		BattlePrefab("UI/Screens/ScreenScenarioLoader", new GameObject("ScreenScenarioLoader", typeof(ScreenScenarioLoader)));
		BattlePrefab("UI/Screens/ScreenWaveIntro", new GameObject("ScreenWaveIntro", typeof(ScreenWaveIntro)));
		BattlePrefab("UI/Popups/PopupVictoryLoot", new GameObject("PopupVictoryLoot", typeof(PopupVictoryLoot)));
	}

	// The scenario scene's content the battle finds by name: the arena and each wave's camera and team anchors.
	static void Arena(string scene)
	{
		if (!scene.StartsWith("scenario")) return;
		sArenas.Add(new GameObject("Arena"));
		GameObject configuration = Child(sArenas[sArenas.Count - 1], "Configuration");
		for (int i = 1; i <= 3; i++)
		{
			GameObject wave = Child(configuration, "Wave" + i);
			foreach (string name in new[] { "Camera", "Enemies", "Allies" })
				Child(wave, name);
		}
	}

	// What a battle loads besides its data: the battle prefabs primed, the music composer the map screens leave
	// playing (which the battle screen adopts) and, if asked, the arena built at each scenario scene load.
	public static void StartBattleWorld(bool arena)
	{
		if (sBattlePrefabs == null) BuildBattlePrefabs();
		foreach (var prefab in sBattlePrefabs) Prime(prefab.Key, prefab.Value);
		GameAudioComposer music = Root("Music", typeof(GameAudioComposer)).GetComponent<GameAudioComposer>();
		music.mMusicParts = music.mAudioDrones = new GameAudioComposer.MusicPart[0];
		sMusic = music.gameObject;
		if (arena) Player.SceneLoading += Arena;
	}

	// Ends what battles left: their scenes and screens, the loader, popups, hits on their way, primed prefabs,
	// arenas and the music.
	public static void EndBattleWorld()
	{
		Player.SceneLoading -= Arena;
		foreach (ScreenUI ui in Object.FindObjectsOfType<ScreenUI>())
		{
			if (ui.GameScene != null) ui.GameScene.destroy();
			ScreenManager.Instance.close(ui.gameObject);
		}
		ScreenManager.Instance.close("ScenarioLoader");
		PopupManager.Instance.closeAll();
		CharacterHitManager.Instance.reset();
		Unprime();
		foreach (GameObject arena in sArenas) Object.Destroy(arena);
		sArenas.Clear();
		if (sMusic != null) Object.Destroy(sMusic);
	}

	// What the Yes / No buttons of the spend confirmation popup call.
	public static void AnswerSpend(bool yes) { Call(ManagerGameFlow.getThis(), yes ? "__popupSpendCurrencyConfirmationYes" : "__popupSpendCurrencyConfirmationNo"); }
}
