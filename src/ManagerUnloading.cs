/*
 * Runs a delayed game-state change behind a loading screen. unload opens the "ScenarioUnloader"
 * screen if it is not already present, records the target state and parameters, and starts a
 * three-second Crono. Update polls that timer, and once it finishes it calls changeState, closes
 * the screen and returns to idle.
 */
using UnityEngine;

public class ManagerUnloading : MonoBehaviour
{
	private readonly float SECONDS_TO_UNLOAD = 3f;

	#region Singleton
	private enum eInternalState
	{
		E_IDLE,
		E_TO
	}

	// Internal state
	private eInternalState mInternalState;
	private string mParameters;
	private Crono mCrono;

	private static ManagerUnloading mThis;
	
	public static ManagerUnloading getThis()
	{
		if (mThis==null)
		{
			// The lookup depends on the object's name, which Awake sets, so this returns null
			// until such an object exists.
			GameObject ob = GameObject.Find("UnloadingManager");
			if (ob!=null)
			{
				mThis=ob.GetComponent<ManagerUnloading>();
			}
			else
				return null;
		}
		return mThis;
	}
	#endregion

	ManagerGameFlow.eGameState mToGameState;

	public void unload(ManagerGameFlow.eGameState _toState, string _params = "")
	{
		// Calls made while an unload is pending are ignored, so the first target state wins.
		if (mInternalState == eInternalState.E_IDLE)
		{
			if (!ScreenManager.Instance.exists("ScenarioUnloader"))
			{
				ScreenManager.Instance.enqueue("ScenarioUnloader", string.Empty, UIManager.eUILayer.E_NORMAL_UI);

			}

			mParameters = _params;

			mInternalState = eInternalState.E_TO;
			mToGameState = _toState;

			mCrono = new Crono(SECONDS_TO_UNLOAD);

		}
	}

	void Update()
	{
		if (mCrono != null && mInternalState != eInternalState.E_IDLE && mCrono.Finished)
		{
			mCrono = null;
			ManagerGameFlow.getThis().changeState(mToGameState, null, mParameters);
			ScreenManager.Instance.close("ScenarioUnloader");
			mParameters = string.Empty;
			mInternalState = eInternalState.E_IDLE;
		}
	}
	void Awake()
	{
		name = "UnloadingManager";
	}
}
