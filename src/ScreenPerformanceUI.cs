/*
 * Shows a progress screen while a performance test runs. configure hides the skip text and caches
 * the dots label. Each update waits until a screen named "UI" exists and enqueues it once. After
 * that, it shows the test progress as a percentage followed by an animated row of dots.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenPerformanceUI : IScreen
{
	private float mTime;
	private Text mDotsText;
    ScreenUI mScreenUI;

    public override string NavBar
    {
        get
        {
            return string.Empty;
        }
    }

    public override INavBar.eItem[] RightNavBarComponents
    {
        get
        {
            return null;
        }
    }

    public override INavBar.eItem[] LeftNavBarComponents
    {
        get
        {
            return null;
        }
    }

    public override Action BackCallback
    {
        get
        {
            return null;
        }
    }

    public override bool IsFullyLoaded
    {
        get
        {
            return true;
        }
    }

    public override ManagerBack.eBackSecondaryAction BackSecondaryAction
    {
        get { return ManagerBack.eBackSecondaryAction.E_NONE; }
    }

    public override void configure(string _params = "")
    {
        // Both child objects are expected to exist, since the lookup results are used without
        // checks.
        gameObject.transform.FindChild("SkipText").gameObject.SetActive(false);
		mDotsText = gameObject.transform.FindChild("DotsText").GetComponent<Text>();
    }

    public override void update()
    {
        // The UI screen is enqueued only once, because mScreenUI stays set afterwards.
        if (mScreenUI == null)
        {
			if (ScreenManager.Instance.exists("UI"))
			{
				mScreenUI = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>();
			}
        }
        else
        {
			mTime += Time.deltaTime;

			// The progress is scaled and truncated, so 0.456 becomes "45%".
			string newText = ((int)(PerformanceTestManager.Instance.GetPerformanceProgress() * 100.0f)) + "%" + "\n";
			// mTime % 4 cycles within [0, 4), and the loop runs while i is below it. For example,
			// 2.3 gives three dots, so the count runs from 0 to 4.
			for (int i = 0; i < mTime % 4.0f; i++)
			{
				newText += ".";
			}

			mDotsText.text = newText;
		}
    }

    public override void translate()
    {
    }
}
