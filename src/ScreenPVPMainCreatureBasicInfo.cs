/*
 * Shows a creature's name, star rank, element and class icons with tooltips, and level. Awake
 * caches the children once, by exact name. setCreatureData stores non-null data and calls
 * translate, which redraws every part from the stored data. Calling translate again redraws from
 * the same data, and parts whose child was not found are skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenPVPMainCreatureBasicInfo : MonoBehaviour
{
    private GameObject mGOCreatureName = null;
    private GameObject mGORank = null;
    private GameObject mGOElementIcon = null;
    private GameObject mGOClassIcon = null;
    private GameObject mGOLevelValue = null;
    private GameObject mGOElementTooltipAnchor = null;
    private GameObject mGOClassTooltipAnchor = null;
    /// <summary>
    /// Null until setCreatureData receives non-null data; translate does nothing while it is null.
    /// </summary>
    private CreatureData mData = null;

    //
    // Methods
    //
    private void Awake()
    {
        // Caching GOs
        Transform[] all = GetComponentsInChildren<Transform>();

        foreach (Transform t in all)
        {
            if (t.name == "CreatureName") { mGOCreatureName = t.gameObject; }
            else if (t.name == "Rank") { mGORank = t.gameObject; }
            else if (t.name == "ElementIcon") { mGOElementIcon = t.gameObject; }
            else if (t.name == "ClassIcon") { mGOClassIcon = t.gameObject; }
            else if (t.name == "LevelValue") { mGOLevelValue = t.gameObject; }
            else if (t.name == "ElementTooltipAnchor") { mGOElementTooltipAnchor = t.gameObject; }
            else if (t.name == "ClassTooltipAnchor") { mGOClassTooltipAnchor = t.gameObject; }
        }
    }

    public void setCreatureData(CreatureData _cd)
    {
        // Null input is ignored, so the previously shown creature stays on screen.
        if (_cd != null)
        {
            mData = _cd;

            // Calling translate to update data
            translate();
        }
    }

    public void translate()
    {
        if (mData != null)
        {
            // Name
            if (mGOCreatureName != null)
            {
                mGOCreatureName.GetComponent<Text>().text = TranslationsManager.Instance.get(mData.Name);
            }

            // Rank
            if (mGORank != null)
            {
                // Getting children
                Transform[] children = mGORank.GetComponentsInChildren<Transform>();

                foreach (Transform t in children)
                {
                    // Only children named Star1 to Star5 are touched. Stars up to Rank are shown
                    // and the rest hidden: Rank 3 shows Star1 to Star3 and hides Star4 and Star5.
                    // Rank 5 or more shows all five, and 0 or less hides all. Each star needs a
                    // CanvasGroup.
                    for (int i = 1; i <= 5; i++)
                    {
                        if (t.name == "Star" + i.ToString())
                        {
                            if (i <= mData.Rank)
                            {
                                t.GetComponent<CanvasGroup>().alpha = 1f;
                            }
                            else
                            {
                                t.GetComponent<CanvasGroup>().alpha = 0f;
                            }
                        }
                    }
                }
            }

            // Element, set icon and tooltips
            if (mGOElementIcon != null)
            {
                // The path is built from the element value. Resources.Load returns null when no
                // asset matches, which leaves the image without a texture.
                mGOElementIcon.GetComponent<RawImage>().texture = (Texture)Resources.Load("UI/Assets/Icons/icon-" + mData.Element);

                // The old tooltip is removed before adding, so each translate call replaces it
                // with one for the current element.
                TooltipManager.Instance.remove(mGOElementIcon);
                TooltipManager.Instance.add(mGOElementIcon, mGOElementTooltipAnchor, TooltipManager.eAnchorType.E_CENTER,
                                            TooltipManager.eTooltipType.E_SHORT_DESC, new Vector3(0f, 0f, 0f),
                                            new string[] { CreatureData.getElementName(mData.Element) });
            }

            // Class, set icon and tooltips
            if (mGOClassIcon != null)
            {
                // The class icon follows the same path pattern as the element icon, keyed by the
                // class value.
                mGOClassIcon.GetComponent<RawImage>().texture = (Texture)Resources.Load("UI/Assets/Icons/icon-" + mData.Class);

                TooltipManager.Instance.remove(mGOClassIcon);
                TooltipManager.Instance.add(mGOClassIcon, mGOClassTooltipAnchor, TooltipManager.eAnchorType.E_CENTER,
                                            TooltipManager.eTooltipType.E_SHORT_DESC, new Vector3(0f, 0f, 0f),
                                            new string[] { CreatureData.getClassName(mData.Class) });
            }

            // Level
            if (mGOLevelValue != null)
            {
                // Level is written as a plain number, with no translation.
                mGOLevelValue.GetComponent<Text>().text = mData.Level.ToString();
            }
        }
    }
}
