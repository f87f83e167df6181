/*
 * Gates, prompts and opens the open-beta survey. Eligibility needs a finished main tutorial, the
 * survey not disabled, and a persisted counter still at zero. `tweakSurvey` increments that
 * counter under the same first two conditions, so after one call `canOpenSurvey` stays false until
 * the counter is zero again.
 */
using UnityEngine;

public class SurveyManager {
    public enum eType {
        E_OPEN_BETA
    }

    public SurveyManager() {
    }

    /// <summary>
    /// Every condition must hold, and the counter must be exactly zero; any other type falls
    /// through to false.
    /// </summary>
    public static bool canOpenSurvey(eType _surveyType) {
        switch(_surveyType) {
            case eType.E_OPEN_BETA: {
                if(TutorialManager.Instance.IsMainTutorialComplete() &&
                   !PersistenceManager.Instance.OBSurveyDisabled && PersistenceManager.Instance.CanOpenOBSurvey == 0) {
                   return true;
                }
            }
            break;
        }

        return false;
    }

    /// <summary>
    /// Each qualifying call adds one to the counter, so repeated calls keep it above zero.
    /// </summary>
    public static void tweakSurvey(eType _surveyType) {
        switch(_surveyType) {
            case eType.E_OPEN_BETA: {
                if(TutorialManager.Instance.IsMainTutorialComplete() &&
                   !PersistenceManager.Instance.OBSurveyDisabled) {
                    PersistenceManager.Instance.CanOpenOBSurvey++;
                }
            }
            break;
        }
    }

    public static void openSurveyPopup(eType _type) {
        switch(_type) {
            case eType.E_OPEN_BETA: {
                // Checking `exists` first keeps a second "GoToSurvey" popup from being queued.
                if (!PopupManager.Instance.exists("GoToSurvey"))
                {
                    PopupManager.Instance.enqueue("GoToSurvey",
                                                      "GoToSurvey",
                                                      string.Empty, UIManager.eUILayer.E_NORMAL_UI);
                }
            }
            break;
        }
    }

    public static void launchSurvey(eType _type) {
        switch(_type) {
            case eType.E_OPEN_BETA: {
                // The UID must parse as an int, or `int.Parse` throws. Even UIDs open
                // `SURVEY_OB_1` and odd ones `SURVEY_OB_2`, each with the UID appended; for
                // example, "1234" goes to the first.
                int uid = int.Parse(GameSessionManager.SharedInstance.GetUID());

                if(uid % 2 == 0) {
                    Application.OpenURL(GlobalConstants.SURVEY_OB_1 + GameSessionManager.SharedInstance.GetUID());
                } else {
                    Application.OpenURL(GlobalConstants.SURVEY_OB_2 + GameSessionManager.SharedInstance.GetUID());
                }
            }
            break;
        }
    }
}
