/*
 * Gives a GameObject the AE controller components it lacks and keeps it playing its idle action.
 * Start adds each missing controller and passes actionsData to the events controller, then plays
 * ACTION_IDLE. Update plays idle again whenever looping is on and the events controller reports no
 * current action.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class AnimatedWithAE : MonoBehaviour
{

	public ActionsData actionsData;

	[HideInInspector]
	public bool loopAction = true;

	/// <summary>
	/// Set only when Start adds the events controller itself; if one already exists this stays
	/// null, so Update never restarts idle.
	/// </summary>
	AEEventsController m_kEventsController;

	void Start()
	{
		if (transform.GetComponent<AEEventsController>() == null)
		{
			m_kEventsController = transform.gameObject.AddComponent<AEEventsController>();
			if (m_kEventsController != null)
			{
				m_kEventsController.SetActionsDataRelated(actionsData);
			}
		}

		if (transform.GetComponent<AEParticlesController>() == null)
		{
			transform.gameObject.AddComponent<AEParticlesController>();
		}

		if (transform.GetComponent<AEProjectilesController>() == null)
		{
			transform.gameObject.AddComponent<AEProjectilesController>();
		}

		if (transform.GetComponent<AETrailsController>() == null)
		{
			transform.gameObject.AddComponent<AETrailsController>();
		}

		if (transform.GetComponent<AEDecorationsController>() == null)
		{
			transform.gameObject.AddComponent<AEDecorationsController>();
		}

		if (transform.GetComponent<AESceneEffectsController>() == null)
		{
			transform.gameObject.AddComponent<AESceneEffectsController>();
		}
		
		ActionsManager.SharedInstance.PlayAction(transform.gameObject, "ACTION_IDLE", false, 1.0f, 0.0f, false, false, -1, "{}");
	}
	
	void Update()
	{
		if (m_kEventsController != null)
		{
			// A null current action means the previous one finished, so idle is played again.
			if (loopAction && m_kEventsController.GetCurrentPlayingAction() == null)
			{
				ActionsManager.SharedInstance.PlayAction(transform.gameObject, "ACTION_IDLE", false, 1.0f, 0.0f, false, false, -1, "{}");
			}
		}
	}
}
