using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills the completed popup by scanning every child transform by name, so the icon, its shadow and
/// the text are all found however deep they sit.
/// </summary>
public class AchievementCompleted : MonoBehaviour
{
	public void configure(IMission.eMissionType _type)
	{
		Transform[] kTs = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform t in kTs)
		{
			if(t.name == "IconShad" || t.name == "Icon")
			{
				// Only E_ACHIEVEMENT shows the medal and achievement text; every other mission type
				// falls through to the missions icon and mission text.
				if( _type == IMission.eMissionType.E_ACHIEVEMENT )
				{
					UIUtils.loadRawImageKeepingHeightAR(t.gameObject, "UI/Assets/Icons/medal");
				}
				else
				{
					UIUtils.loadRawImageKeepingHeightAR(t.gameObject, "UI/Assets/Icons/missions");
				}
			}
			else if (t.name == "Text")
			{
				if( _type == IMission.eMissionType.E_ACHIEVEMENT )
				{
					t.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_ACHIEVEMENT_COMPLETED", string.Empty, string.Empty, string.Empty);
				}
				else
				{
					t.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_MISSION_COMPLETED", string.Empty, string.Empty, string.Empty);
				}
			}
		}
	}
}
