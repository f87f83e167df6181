/*
 * Handles the Escape key each frame unless a tutorial is running. An open tutorial dialog is
 * skipped first. Otherwise the back action reported by UIManager opens an exit popup, shows a
 * system message or does nothing. The exit popup it opens is kept, so the next Escape closes it
 * instead of queueing a second one. getThis finds the instance through the object name that Awake
 * assigns.
 */
using UnityEngine;

public class ManagerBack : MonoBehaviour
{
	/// <summary>
	/// Non-null while an exit popup is open. Unity's overloaded null check also makes a destroyed
	/// popup compare as null, so the next Escape then opens a new one.
	/// </summary>
	private GameObject mExitPopupGO = null;
	public enum eBackSecondaryAction
	{
		E_NONE,
		E_EXIT_BATTLE,
		E_EXIT_GAME,
		E_PERFORM_AN_ACTION,
		E_NOT_EXECUTED
	};

	void Update()
	{
		
		if(!TutorialManager.Instance.IsAnyTutorialRunning())
		{
			//Cambiado GetKey por GetKeyDown, porque GetKey detecta colpas de un click
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				if (UIManager.Instance.getCanvasFromLayer (UIManager.eUILayer.E_TUTORIAL_UI).GetComponentInChildren<TutorialDialog> () != null) {
					UIManager.Instance.getCanvasFromLayer (UIManager.eUILayer.E_TUTORIAL_UI).GetComponentInChildren<TutorialDialog> ().OnSkip ();
				} else {
					if(mExitPopupGO == null) {
						// E_NONE and E_NOT_EXECUTED open nothing. E_PERFORM_AN_ACTION shows a
						// message without storing it, so the next press does not close that
						// message.
						switch(UIManager.Instance.backAction ()) {
							case eBackSecondaryAction.E_EXIT_BATTLE:
								mExitPopupGO = PopupManager.Instance.enqueue("DialogExit","DialogExit", PopupDialogExit.eMode.E_EXIT_BATTLE.ToString(), UIManager.eUILayer.E_NORMAL_UI);
							break;

							case eBackSecondaryAction.E_EXIT_GAME:
								mExitPopupGO = PopupManager.Instance.enqueue("DialogExit","DialogExit", PopupDialogExit.eMode.E_EXIT_GAME.ToString(),UIManager.eUILayer.E_SYSTEM_MESSAGES_UI);
							break;

							case eBackSecondaryAction.E_PERFORM_AN_ACTION:
							PopupDialogSystemMessage.OpenDialogSystemMessage(PopupDialogSystemMessage.eType.E_PERFORM_AN_ACTION);
							break;
							case eBackSecondaryAction.E_NOT_EXECUTED: // ignore
							break;
						}
					}
					else {
						mExitPopupGO.GetComponent<IPopup>().close();
					}
				}
			}
		}
	}


	//----------------------------------------------------------------------------------------------------------------------
	static ManagerBack mThis;
	//----------------------------------------------------------------------------------------------------------------------
	public static ManagerBack getThis()
	{
		if(mThis == null)
		{
			GameObject singletonObject = GameObject.Find("ManagerBack");
			if(singletonObject != null)
			{
				mThis = singletonObject.GetComponent<ManagerBack>();
			}else
				return null;
		}
		return mThis;
	}
	//----------------------------------------------------------------------------------------------------------------------
	private void Awake()
	{
		gameObject.name = "ManagerBack";
	}
}
