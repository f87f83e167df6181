/*
 * Loads a GameObject asset from Resources asynchronously, instantiates it and hands the instance
 * to a callback; getThis reaches the loader by the name Awake assigns. A new load can start only
 * from E_WAITING_TO_LOAD, so a request made during a load is dropped. startLoading calls destroy
 * first, which resets a loaded status and destroys the old instance only when unloading was
 * requested.
 */
using UnityEngine;
using System.Collections;
using System;

public class GameObjectLazyLoader : MonoBehaviour
{
	private enum eStatus
	{
		E_WAITING_TO_LOAD = 0,
		E_LOADING,
		E_LOADED,
	}

	private GameObject mObject;
	private Action<GameObject> mCallbackWhenLoaded;
	private eStatus mStatus;
	private static GameObjectLazyLoader mThis;
	private bool mUnloadPrevious;
	private string mLastLoaded = string.Empty;

	void Awake()
	{
		gameObject.name = "GameObjectLazyLoader";
	}

	public static GameObjectLazyLoader getThis()
	{
		// Cached after the first lookup; Find depends on the name that Awake assigned.
		if(mThis == null)
		{
			GameObject _obj = GameObject.Find("GameObjectLazyLoader");
			mThis = _obj.GetComponent<GameObjectLazyLoader>();
		}

		return mThis;
	}

	private IEnumerator __load(string _path)
	{
		mStatus = eStatus.E_LOADING;
		ResourceRequest request = Resources.LoadAsync(_path);
		while(!request.isDone)
		{
			yield return 0;
		}

		if(request.asset != null)
		{
			mLastLoaded = _path;
			mStatus = eStatus.E_LOADED;
			mObject = GameObject.Instantiate(request.asset as GameObject);
			// The callback runs only on success; a missing asset returns to the waiting state
			// without calling it.
			mCallbackWhenLoaded(mObject);
		}
		else
		{
			mStatus = eStatus.E_WAITING_TO_LOAD;
			mLastLoaded = string.Empty;
		}
	}

	public void startLoading(string _path, Action<GameObject> _callbackWhenLoaded, bool _unloadPrevious)
	{
		mUnloadPrevious = _unloadPrevious;

		// An instance already loaded from the same path is kept unless _unloadPrevious is set.
		if(mObject == null || mLastLoaded != _path || _unloadPrevious)
		{
			destroy();

			if(mStatus == eStatus.E_WAITING_TO_LOAD)
			{
				mCallbackWhenLoaded = _callbackWhenLoaded;
				StartCoroutine(__load(_path));
			}
		}
	}

	public void destroy()
	{
		if(mStatus == eStatus.E_LOADED)
		{
			ManagerMemory.getThis().dirtyCanvas();

			if(mUnloadPrevious)
				GameObject.Destroy(mObject);
			mStatus = eStatus.E_WAITING_TO_LOAD;
		}
	}

	public bool CanUnload
	{
		get
		{
			return mStatus == eStatus.E_WAITING_TO_LOAD || mStatus == eStatus.E_LOADED;
		}
	}
}
