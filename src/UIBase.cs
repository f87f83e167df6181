/*
 * Abstract base for Unity UI screens and popups that runs a per-frame lifecycle. A new object
 * first runs its appear effects. Once none of its own appear effects is still updating, it fires
 * child triggers with an empty name and goes idle. close() starts disappear effects, and once they
 * stop, the screen or popup manager closes the object. Update also flags unfinished screens and
 * popups as dirty, and skips frames for covered idle objects. Prefabs requested through
 * __getPrefab are cached per instance by path.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class UIBase : MonoBehaviour
{
	public enum eState
	{
		E_JUST_INSTANTIATED,
		E_APPEARING,
		E_IDLE,
		E_DISAPPEARING
	}

	private IUIFXAppear[]		mAppearFXs;
	private IUIFXDisappear[]	mDisappearFXs;
	/// <summary>
	/// Only Update and close change this; it moves from just instantiated, to appearing, to idle,
	/// to disappearing.
	/// </summary>
	private eState				__mState = eState.E_JUST_INSTANTIATED;

	/// <summary>
	/// A path whose load yields null is also stored, so a missing resource is not loaded again.
	/// </summary>
	private Dictionary<string, GameObject>	mPreloadedObjects		= null;
	protected eState State { get{ return __mState; } }

	/// <summary>
	/// Only the object's own appear effects from __appear count, not child effects; the value is 0
	/// before __appear runs. Effects of 0.3 and 0.5 give 0.5.
	/// </summary>
	public float MaxAppearTime
	{
		get
		{
			float maxTime = 0f;
			if(mAppearFXs != null)
			{
				foreach(IUIFXAppear fx in mAppearFXs)
				{
					maxTime = Mathf.Max(maxTime, fx.FXTime);
				}
			}
			return maxTime;
		}
	}

	/// <summary>
	/// Like MaxAppearTime, this checks only the array filled by __appear, which holds the object's
	/// own components.
	/// </summary>
	public bool HasAppearingFXs
	{
		get
		{
			if(mAppearFXs != null)
			{
				foreach(IUIFXAppear fx in mAppearFXs)
				{
					if(fx.Updating)
						return true;
				}
			}
			return false;
		}
	}

	public bool HasDisappearingFXs
	{
		get
		{
			if(mDisappearFXs != null)
			{
				foreach(IUIFXDisappear fx in mDisappearFXs)
				{
					if(fx.Updating)
						return true;
				}
			}
			return false;
		}
	}

	public bool Loaded
	{
		get { return __mState == eState.E_IDLE; }
	}

	public abstract bool IsFullyLoaded { get; }


	//############################################################
	// Dirty
	//############################################################
	private bool mDirty = true;
	/// <summary>
	/// Starts true, so a screen or popup is only re-flagged in Update after something clears it.
	/// </summary>
	public bool Dirty
	{
		get { return mDirty;}
		set { mDirty = value;}
	}
	//############################################################


	public abstract System.Action BackCallback { get; }
	public abstract ManagerBack.eBackSecondaryAction BackSecondaryAction { get; }
	public abstract void configure(string _params = "");
	public abstract void updateBase();
	public abstract void translate();

	protected GameObject __getPrefab(string _path, bool _log = true)
	{
		if(mPreloadedObjects == null)
			mPreloadedObjects = new Dictionary<string, GameObject>();
		// The ContainsKey guard keeps Add below from throwing on a repeated path.
		if(mPreloadedObjects != null && mPreloadedObjects.ContainsKey(_path))
		{
			return mPreloadedObjects[_path];
		}
		else
		{
			GameObject prefab = (Resources.Load(_path) as GameObject);
			if(_log)
			{
				Debug.TaggedLog(DebugTags.RESOURCES_TAG, "Resource <color=#ffffff>" + _path + "</color> loaded");
			}
			mPreloadedObjects.Add(_path, prefab);
			return prefab;
		}
	}

	/// <summary>
	/// Runs the same per-frame logic on demand, including state changes and updateBase.
	/// </summary>
	public void forceUpdate()
	{
		Update();
	}


	/// <summary>
	/// Scans the parent's children from the last one back and returns the highest index holding an
	/// IScreen or IPopup, or -1 if none does. With children [screen, popup, label], it returns 1.
	/// </summary>
	private int __getLastPopupScreenSibling()
	{
		int count = transform.parent.childCount;
		for(int i = count-1; i >= 0; --i)
		{
			if(transform.parent.GetChild(i).GetComponent<IScreen>() != null
			|| transform.parent.GetChild(i).GetComponent<IPopup>() != null)
			{
				return transform.parent.GetChild(i).transform.GetSiblingIndex();
			}
		}
		return -1;
	}

	void Update()
	{
		if(GetComponent<IScreen>() != null)
		{
			if(!GetComponent<IScreen>().Dirty && !GetComponent<IScreen>().IsFullyLoaded)
			{
				GetComponent<IScreen>().Dirty = true;
				ManagerMemory.getThis().dirtyUI();
			}
		}
		else if(GetComponent<IPopup>() != null)
		{
			if(!GetComponent<IPopup>().Dirty && !GetComponent<IPopup>().IsFullyLoaded)
			{
				GetComponent<IPopup>().Dirty = true;
			}
		}

		// An idle object whose layer is known and not front, and which is not the topmost screen
		// or popup, returns early. It then skips updateBase as well. ScreenUI objects still run,
		// and so do all objects while a Splash screen exists.
		if(__mState == eState.E_IDLE)
		{
			UIManager.eUILayer layer = UIManager.eUILayer.E_NORMAL_UI;
			if(UIManager.Instance.getLayer(gameObject, ref layer)
			&& layer != UIManager.eUILayer.E_FRONT_UI 
			&& transform.GetSiblingIndex() != __getLastPopupScreenSibling()
			&& GetComponent<ScreenUI>() == null
			&& !ScreenManager.Instance.exists("Splash"))
			{
				return;
			}
		}
		
		// ScreenUI objects are frozen entirely while a Settings popup is open.
		if(GetComponent<ScreenUI>() != null && PopupManager.Instance.exists("Settings"))
		{
			return;
		}

		switch(__mState)
		{
		case eState.E_JUST_INSTANTIATED:
		{
			__appear();
			// Effects start this frame, so their Updating flags are first checked on the next
			// frame.
			__mState = eState.E_APPEARING;
		}
		break;

		case eState.E_APPEARING:
		{
			if(!HasAppearingFXs)
			{
				__mState = eState.E_IDLE;

				IUIFXTrigger[] triggers = gameObject.GetComponentsInChildren<IUIFXTrigger>();
				foreach(IUIFXTrigger t in triggers)
				{
					t.execute("");
				}
			}
		}
		break;
			
		case eState.E_IDLE:
		{
			// NOTHING TO DO
		}
		break;
			
		case eState.E_DISAPPEARING:
		{
			// Closing waits until no own disappear effect is updating; both branches then mark UI
			// memory dirty.
			if(!HasDisappearingFXs)
			{
				if(gameObject.GetComponent<IScreen>() != null)
				{
					ScreenManager.Instance.close(gameObject);
					ManagerMemory.getThis().dirtyUI();
				}
				else if(gameObject.GetComponent<IPopup>() != null)
				{
					PopupManager.Instance.close(gameObject);
					ManagerMemory.getThis().dirtyUI();
				}
			}
		}
		break;
		}

		// Reached on every frame that is not returned early, whatever the state.
		updateBase();
		updateTabs();
	}

	public virtual void updateTabs()
	{
	}

	public void trigger(string _trigger)
	{
		IUIFXTrigger[] triggers = gameObject.GetComponentsInChildren<IUIFXTrigger>();
		foreach(IUIFXTrigger t in triggers)
		{
			t.execute(_trigger);
		}
	}

	public void stopTrigger(string _trigger)
	{
		IUIFXTrigger[] triggers = gameObject.GetComponentsInChildren<IUIFXTrigger>();
		foreach(IUIFXTrigger t in triggers)
		{
			t.stop(_trigger);
		}
	}

	/// <summary>
	/// Reports finished only when no child trigger of any name is updating.
	/// </summary>
	protected bool __triggerFinished(string _trigger)
	{
		IUIFXTrigger[] triggers = gameObject.GetComponentsInChildren<IUIFXTrigger>();
		foreach(IUIFXTrigger t in triggers)
		{
			if(t.Updating)
				return false;
		}
		return true;
	}
	
	private void __appear()
	{
		mAppearFXs = gameObject.GetComponents<IUIFXAppear>();
		foreach(IUIFXAppear fx in mAppearFXs)
		{
			fx.execute();
		}

		IUIFXAppear[] childFXs = gameObject.GetComponentsInChildren<IUIFXAppear>();
		foreach(IUIFXAppear fx in childFXs)
		{
			fx.execute();
		}
	}

	private void __disappear()
	{
		mDisappearFXs = gameObject.GetComponents<IUIFXDisappear>();
		foreach(IUIFXDisappear fx in mDisappearFXs)
		{
			fx.execute();
		}

		IUIFXDisappear[] childFXs = gameObject.GetComponentsInChildren<IUIFXDisappear>();
		foreach(IUIFXDisappear fx in childFXs)
		{
			fx.execute();
		}
	}

	public virtual void canvasEnabled(bool _enabled)
	{
	}

	/// <summary>
	/// Running appear effects are stopped first. The disappear step only starts from appearing or
	/// idle, so repeated calls while disappearing change nothing.
	/// </summary>
	public virtual void close()
	{
		// STOP APPEARING FXs IF NECESSARY
		if(HasAppearingFXs)
		{
			foreach(IUIFXAppear fx in mAppearFXs)
			{
				fx.stop();
			}
		}

		if(__mState == eState.E_APPEARING || __mState == eState.E_IDLE)
		{
			__disappear();
			__mState = eState.E_DISAPPEARING;
		}
	}

	public void back()
	{
		if(BackCallback != null)
			BackCallback();
	}
}
