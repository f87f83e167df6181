using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Opens popups by key on a UI layer and keeps them by key, in the order they were opened. The
/// popup prefab "X" is "UI/Popups/PopupX" (debug popups: "UI/DebugPopups/PopupX"); the object is
/// named after its key. Opening a key that is already open gives the open popup.
/// </summary>
public class PopupManager
{
	//------------------------------------------------------------------------//
	// MEMBERS																  //
	//------------------------------------------------------------------------//
	private static PopupManager sInstance = null;

	private List<string> mKeys = new List<string>();
	private Dictionary<string, GameObject> mPopups = new Dictionary<string, GameObject>();

	public static PopupManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new PopupManager();
			}
			return sInstance;
		}
	}

	/// <summary>
	/// True while any popup is open.
	/// </summary>
	public bool PopupsOpen
	{
		get
		{
			foreach (GameObject lGO in mPopups.Values)
			{
				if (lGO != null)
					return true;
			}
			return false;
		}
	}

	private PopupManager()
	{
	}

	//------------------------------------------------------------------------//
	// METHODS																  //
	//------------------------------------------------------------------------//
	private void __remove(string _key)
	{
		mKeys.Remove(_key);
		mPopups.Remove(_key);
	}

	/// <summary>
	/// Gives the open popup _key, or opens the popup _prefab under that key: instantiates it on
	/// _layer, adds its navigation bars, configures it with _params and translates it. Without a
	/// prefab it logs the fact and returns null.
	/// </summary>
	public GameObject enqueue(string _key, string _prefab, string _params = "", UIManager.eUILayer _layer = UIManager.eUILayer.E_NORMAL_UI)
	{
		GameObject lGO = get(_key);
		if (lGO != null)
		{
			return lGO;
		}

		GameObject lPrefab = Resources.Load("UI/Popups/Popup" + _prefab) as GameObject;
		if (lPrefab == null)
		{
			lPrefab = Resources.Load("UI/DebugPopups/Popup" + _prefab) as GameObject;
		}
		if (lPrefab == null)
		{
			Debug.TaggedLogError(DebugTags.RESOURCES_TAG, "Popup <color=#ffffff>" + _prefab + "</color> has no prefab");
			return null;
		}

		lGO = Object.Instantiate(lPrefab) as GameObject;
		lGO.name = _key;
		__remove(_key);
		mKeys.Add(_key);
		mPopups.Add(_key, lGO);
		UIManager.Instance.addElementToLayer(lGO, _layer);

		IPopup lPopup = lGO.GetComponent<IPopup>();
		if (lPopup != null)
		{
			lPopup.loadNavBars();
			lPopup.configure(_params);
		}

		if (lGO.GetComponent<CommonReplacements>() != null)
		{
			lGO.GetComponent<CommonReplacements>().configure();
			lGO.GetComponent<CommonReplacements>().translate();
		}

		if (lPopup != null)
		{
			lPopup.translate();
		}
		UIUtils.autoTranslate(lGO);

		return lGO;
	}

	public bool exists(string _key)
	{
		return get(_key) != null;
	}

	public GameObject get(string _key)
	{
		GameObject lGO;
		if (_key != null && mPopups.TryGetValue(_key, out lGO) && lGO != null)
		{
			return lGO;
		}
		return null;
	}

	/// <summary>
	/// Starts closing popup _key: it plays its disappear FX and then calls close(gameObject).
	/// </summary>
	public void close(string _key)
	{
		GameObject lGO = get(_key);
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
	/// Removes the popup at once from its layer and destroys it.
	/// </summary>
	public void close(GameObject _popup)
	{
		if (_popup == null)
			return;

		foreach (KeyValuePair<string, GameObject> pair in mPopups)
		{
			if (pair.Value == _popup)
			{
				__remove(pair.Key);
				break;
			}
		}
		UIManager.Instance.removeElementFromLayer(_popup);
		Object.Destroy(_popup);
	}

	/// <summary>
	/// Destroys every open popup at once.
	/// </summary>
	public void closeAll()
	{
		List<GameObject> lPopups = new List<GameObject>(mPopups.Values);
		mKeys.Clear();
		mPopups.Clear();
		foreach (GameObject lGO in lPopups)
		{
			if (lGO != null)
			{
				UIManager.Instance.removeElementFromLayer(lGO);
				Object.Destroy(lGO);
			}
		}
	}

	/// <summary>
	/// Closes the popup opened last, unless it says it cannot be closed (IPopup.CanClose).
	/// </summary>
	public void closeUpper()
	{
		update();
		if (mKeys.Count > 0)
		{
			GameObject lGO = mPopups[mKeys[mKeys.Count - 1]];
			IPopup lPopup = lGO.GetComponent<IPopup>();
			if (lPopup == null)
			{
				close(lGO);
			}
			else if (lPopup.CanClose)
			{
				lPopup.close();
			}
		}
	}

	public bool isOnTop(string _key)
	{
		GameObject lGO = get(_key);
		return lGO != null && UIManager.Instance.isPopupOnTop(lGO);
	}

	/// <summary>
	/// Every frame: forgets the popups whose object was destroyed without going through close.
	/// </summary>
	public void update()
	{
		for (int i = mKeys.Count - 1; i >= 0; --i)
		{
			GameObject lGO = mPopups[mKeys[i]];
			if (lGO == null)
			{
				UIManager.Instance.removeElementFromLayer(lGO);
				__remove(mKeys[i]);
			}
		}
	}

	/// <summary>
	/// Adds the tab "UI/Tabs/Tab" + _tabPath to the open popup _popupKey (IPopup.addTab).
	/// </summary>
	public GameObject addTab(string _popupKey, string _placement, string _tabName, string _tabPath, string _params, bool _debug = false)
	{
		GameObject lGO = get(_popupKey);
		if (lGO != null && lGO.GetComponent<IPopup>() != null)
		{
			return lGO.GetComponent<IPopup>().addTab(_placement, _tabName, _tabPath, _params, _debug);
		}
		return null;
	}
}
