/*
 * Fills one quest row with a mission's data. configure stores the mission and the click callback,
 * finds the named child objects, loads the icon from Resources and wires the select button, then
 * calls translate. translate writes the translated title and description and shows the mission
 * duration in the button label. It does nothing until configure has set a mission, and it can be
 * called again to refresh the texts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenQuestsQuest : MonoBehaviour
{
	private ManagerQuests.TMission mMission;
	private GameObject mGODesc;
	private GameObject mGOTitle;
	private GameObject mGOButton;
    private Action<string> mCallback;

    /// <summary>
    /// The mission Sku is passed to the callback. A null callback makes the click do nothing.
    /// </summary>
    private void selectThis()
    {
        if (mCallback != null)
            mCallback(mMission.Sku);
    }

    public void configure(ManagerQuests.TMission _mission, Action<string> _callbackWhenClick)
	{
		mMission = _mission;
        mCallback = _callbackWhenClick;

		Transform[] transforms = GetComponentsInChildren<Transform>();
		foreach (Transform t in transforms)
		{
			if (t.name == "TextDesc")
			{
				mGODesc = t.gameObject;
			}
			else if(t.name == "TextTitle")
			{
				mGOTitle = t.gameObject;
			}
			else if (t.name == "QuestIcon")
			{
				// When no resource exists at this path, Resources.Load returns null and the icon
				// is left without a texture.
				t.GetComponent<RawImage>().texture = (Texture)Resources.Load("UI/Assets/Provisional/" + _mission.IconPath);
			}
            else if (t.name == "ButtonSelectQuest")
            {
                // Each configure call adds another listener, so configuring the same row twice
                // fires the callback twice.
                t.GetComponent<Button>().onClick.AddListener( selectThis );
				mGOButton = t.gameObject;
            }
		}

		translate();
	}

	public void translate()
	{
		if (mMission != null)
		{
			if (mGODesc != null)
			{
				mGODesc.GetComponent<Text>().text = TranslationsManager.Instance.get(mMission.Description);
			}

			if (mGOTitle != null)
			{
				mGOTitle.GetComponent<Text>().text = TranslationsManager.Instance.get(mMission.Title);
			}

			if (mGOButton != null)
			{
				Transform[] transforms = mGOButton.GetComponentsInChildren<Transform>();
				foreach (Transform t in transforms)
				{
					if (t.name == "Text")
					{
						// The duration is cast to long, which drops any fractional part before
						// TimeUtils formats it.
						t.GetComponent<Text>().text = TimeUtils.GetHMS((long)mMission.Duration);
					}
				}
			}
		}
	}
}
