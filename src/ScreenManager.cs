using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Opens screens by name on a UI layer and keeps them by that name. A screen "X" is the prefab
/// "UI/Screens/ScreenX" (debug screens: "UI/DebugScreens/ScreenX"); its object is named "X", the
/// name UIManager.IAmIn and getTopElementName report. Opening a screen that is already open gives
/// the open one.
/// </summary>
public class ScreenManager
{
	//------------------------------------------------------------------------//
	// MEMBERS																  //
	//------------------------------------------------------------------------//
	private static ScreenManager sInstance = null;

	private Dictionary<string, GameObject> mScreens = new Dictionary<string, GameObject>();

	public static ScreenManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new ScreenManager();
			}
			return sInstance;
		}
	}

	private ScreenManager()
	{
	}

	//------------------------------------------------------------------------//
	// METHODS																  //
	//------------------------------------------------------------------------//
	private GameObject __get(string _name)
	{
		GameObject lGO;
		if (_name != null && mScreens.TryGetValue(_name, out lGO) && lGO != null)
		{
			return lGO;
		}
		return null;
	}

	/// <summary>
	/// Gives the open screen _name, or opens it: instantiates its prefab on _layer, adds its
	/// background, navigation bar and music, configures it with _params and translates it.
	/// Without a prefab it logs the fact and returns null.
	/// </summary>
	public GameObject enqueue(string _name, string _params = "", UIManager.eUILayer _layer = UIManager.eUILayer.E_NORMAL_UI)
	{
		GameObject lGO = __get(_name);
		if (lGO != null)
		{
			return lGO;
		}

		GameObject lPrefab = Resources.Load("UI/Screens/Screen" + _name) as GameObject;
		if (lPrefab == null)
		{
			lPrefab = Resources.Load("UI/DebugScreens/Screen" + _name) as GameObject;
		}
		if (lPrefab == null)
		{
			Debug.TaggedLogError(DebugTags.RESOURCES_TAG, "Screen <color=#ffffff>" + _name + "</color> has no prefab");
			return null;
		}

		lGO = Object.Instantiate(lPrefab) as GameObject;
		lGO.name = _name;
		mScreens[_name] = lGO;
		UIManager.Instance.addElementToLayer(lGO, _layer);

		IScreen lScreen = lGO.GetComponent<IScreen>();
		if (lScreen != null)
		{
			if (lScreen.NeedsToLoadBackground)
			{
				lGO.AddComponent<ScreenBackgroundLoader>().configure(lScreen.BackgroundImage);
			}
			lScreen.loadNavBar();
			lScreen.loadMusic();
			lScreen.configure(_params);
		}

		if (lGO.GetComponent<CommonReplacements>() != null)
		{
			lGO.GetComponent<CommonReplacements>().configure();
			lGO.GetComponent<CommonReplacements>().translate();
		}

		if (lScreen != null)
		{
			lScreen.translate();
		}
		UIUtils.autoTranslate(lGO);

		return lGO;
	}

	public bool exists(string _name)
	{
		return __get(_name) != null;
	}

	/// <summary>
	/// Starts closing screen _name: it plays its disappear FX and then calls close(gameObject).
	/// </summary>
	public void close(string _name)
	{
		GameObject lGO = __get(_name);
		if (lGO != null)
		{
			if (lGO.GetComponent<UIBase>() != null)
			{
				lGO.GetComponent<UIBase>().close();
			}
			else
			{
				close(lGO);
			}
		}
	}

	/// <summary>
	/// Removes the screen at once from its layer and destroys it.
	/// </summary>
	public void close(GameObject _screen)
	{
		if (_screen == null)
			return;

		foreach (KeyValuePair<string, GameObject> pair in mScreens)
		{
			if (pair.Value == _screen)
			{
				mScreens.Remove(pair.Key);
				break;
			}
		}
		UIManager.Instance.removeElementFromLayer(_screen);
		Object.Destroy(_screen);
	}

	/// <summary>
	/// Destroys every open screen at once.
	/// </summary>
	public void closeAll()
	{
		List<GameObject> lScreens = new List<GameObject>(mScreens.Values);
		mScreens.Clear();
		foreach (GameObject lGO in lScreens)
		{
			if (lGO != null)
			{
				UIManager.Instance.removeElementFromLayer(lGO);
				Object.Destroy(lGO);
			}
		}
	}

	public bool isOnTop(string _name)
	{
		GameObject lGO = __get(_name);
		return lGO != null && UIManager.Instance.isScreenOnTop(lGO);
	}

	public bool isOnTop(GameObject _screen)
	{
		return _screen != null && UIManager.Instance.isScreenOnTop(_screen);
	}

	/// <summary>
	/// True when the topmost screen or popup is the screen _name (UIManager.IAmIn).
	/// </summary>
	public bool IAmIn(string _name)
	{
		return UIManager.Instance.IAmIn(_name);
	}
}
