/*
 * Shows a countdown. Awake finds the "Time", "Circle" and "CircularTimerTitle" children and sets
 * the title, and setTime writes the remaining time and fills the circle as it runs out. Dropping
 * below 60 fires a UI trigger once, and returning to 60 or more stops it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenGatchaCircularTimer : MonoBehaviour
{
	private GameObject mGOTime;
	private GameObject mGOCircle;
	private GameObject mGOText;

	private bool mTimerStarted;

	private void Awake()
	{
		Transform[] ts = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform t in ts)
		{
			if(t.name == "Time")
			{
				mGOTime = t.gameObject;
			}
			else if(t.name == "Circle")
			{
				mGOCircle = t.gameObject;
			}
			else if(t.name == "CircularTimerTitle")
			{
				mGOText = t.gameObject;
			}
		}

		translate();
	}

	public void setTime(long _time,long _maxTime)
	{
		if(mGOTime != null)
		{
			//Always TIME
			mGOTime.GetComponent<Text>().text = TimeUtils.GetHMS(_time);
			// The fill is the elapsed share; for example, 30 remaining of 120 gives 0.75.
			mGOCircle.GetComponent<Image>().fillAmount = 1f - ((float)_time / (float)_maxTime);
			// mTimerStarted stops the trigger from firing again on each call while the time stays
			// under 60.
			if (_time < 60 && !mTimerStarted)
			{
				mTimerStarted = true;
				UIUtils.uiTrigger("OnTimerIsLessThan60Sec");
			}
			else if (_time >= 60)
			{
				mTimerStarted = false;
				UIUtils.stopUITrigger("OnTimerIsLessThan60Sec");

			}
		}
	}

	public void translate()
	{
		if(mGOText != null)
		{
			mGOText.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_FREE_IN");
		}
	}

}
