/*
 * Fills a creature info panel from the creature record found by SKU. It walks the active
 * descendant transforms once and matches each by object name to set the name, level, XP bar, rank
 * stars and the element and class icons. During that walk it caches the label, icons and tooltip
 * anchors in fields, so the tooltip registration afterwards and any later translate call can reach
 * them. translate changes nothing until setUp has stored both a record and the element-and-class
 * label.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreatureBasicInfo : MonoBehaviour
{
    GameObject mGOElementAndRole;
    /// <summary>
    /// Record fetched in setUp. It stays null when the lookup returns null; then no child is
    /// touched and translate does nothing.
    /// </summary>
    CreatureData mData;
    GameObject mGOElementTooltipAnchor;
    GameObject mGOClassTooltipAnchor;
    GameObject mGOElementIcon;
    GameObject mGOClassIcon;

    /// <summary>
    /// With _xpVisible false, the XP value, bar, background and level label are hidden by setting
    /// their CanvasGroup alpha to zero, not by deactivating them. In that case each of those
    /// children needs a CanvasGroup.
    /// </summary>
    public void setUp(string _sku, bool _xpVisible = true)
    {
        mData = CreatureManager.Instance.get(_sku);
        if (mData != null)
        {
            float xp = mData.XP;
            float maxXp = mData.MaxXP;
            // Unity's GetComponentsInChildren includes this object's own transform and, by
            // default, skips inactive children, so inactive parts of the panel are not updated.
            Transform[] children = this.gameObject.GetComponentsInChildren<Transform>();
            foreach (Transform child in children)
            {
                if (child.name == "CreatureName")
                {
                    child.GetComponent<Text>().text = mData.Name;
                }
                else if (child.name == "ElementClassText")
                {
                    mGOElementAndRole = child.gameObject;
                }
                else if (child.name == "XPValue")
                {
                    if (_xpVisible)
                    {
                        // A MaxXP of zero shows only the current XP, such as "350" rather than
                        // "350 / 0". The int casts truncate, so 12.7 shows as 12.
                        if (maxXp == 0)
                        {
                            child.GetComponent<Text>().text = ((int)xp).ToString();
                        }
                        else
                        {
                            child.GetComponent<Text>().text = ((int)xp).ToString() + " / " + ((int)maxXp).ToString();
                        }
                    }
                    else child.GetComponent<CanvasGroup>().alpha = 0.0f;
                }
                else if (child.name == "XPForeground")
                {
                    if (_xpVisible)
                    {
                        if (maxXp == 0)
                        {
                            child.GetComponent<Image>().fillAmount = 1.0f;
                        }
                        else
                        {
                            // Fill is XP divided by MaxXP, so 250 of 1000 fills a quarter of the
                            // bar. The zero branch above shows a full bar instead of dividing by
                            // zero.
                            child.GetComponent<Image>().fillAmount = xp / maxXp;
                        }
                    }
                    else child.GetComponent<CanvasGroup>().alpha = 0.0f;
                }
                else if (child.name == "XPBackground")
                {
                    if (!_xpVisible)
                    {
                        child.GetComponent<CanvasGroup>().alpha = 0.0f;
                    }
                }
                else if (child.name == "ElementIcon")
                {
                    // The icon path is a fixed prefix plus the element value. The Texture cast
                    // expects the load to return a texture, and SetNativeSize then resizes the
                    // image to match it.
                    child.GetComponent<RawImage>().texture = (Texture)Resources.Load("UI/Assets/Icons/icon-" + mData.Element);
                    child.GetComponent<RawImage>().SetNativeSize();
                    mGOElementIcon = child.gameObject;
                }
                else if (child.name == "ClassIcon")
                {
                    child.GetComponent<RawImage>().texture = (Texture)Resources.Load("UI/Assets/Icons/icon-" + mData.Class);
                    child.GetComponent<RawImage>().SetNativeSize();
                    mGOClassIcon = child.gameObject;
                }
                else if (child.name == "Level")
                {
                    if (!_xpVisible)
                    {
                        child.GetComponent<CanvasGroup>().alpha = 0.0f;
                    }
                }
                else if (child.name == "LevelValue")
                {
                    // A creature that can no longer level gets a translated suffix in parentheses
                    // after its level number.
                    if (mData.CanLevelUp)
                    {
                        child.GetComponent<Text>().text = mData.Level.ToString();
                    }
                    else
                    {
                        child.GetComponent<Text>().text = mData.Level.ToString() + " (" + TranslationsManager.Instance.get("TID_MAX") + ")";
                    }
                }
                else if (child.name == "ClassTooltipAnchor")
                {
                    mGOClassTooltipAnchor = child.gameObject;
                }
                else if (child.name == "ElementTooltipAnchor")
                {
                    mGOElementTooltipAnchor = child.gameObject;
                }
                else
                {
                    // Any other child is checked against the names Star1 to Star5. Star i shows
                    // when Rank is at least i, so Rank 3 shows Star1 to Star3 and hides Star4 and
                    // Star5.
                    for (int i = 1; i <= 5; i++)
                    {
                        if (child.name == "Star" + i.ToString())
                        {
                            if (mData.Rank < i)
                            {
                                child.gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;
                            }
                            else
                            {
                                child.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;
                            }
                        }
                    }
                }
            }

            // The icon's existing tooltip is removed before a new one is added, so a repeated
            // setUp registers it again with the current record's element name. The anchor is null
            // if no ElementTooltipAnchor child was found.
            if (mGOElementIcon != null)
            {
                TooltipManager.Instance.remove(mGOElementIcon);
                TooltipManager.Instance.add(mGOElementIcon, mGOElementTooltipAnchor, TooltipManager.eAnchorType.E_CENTER, TooltipManager.eTooltipType.E_SHORT_DESC, new Vector3(0, 0, 0), new string[] { CreatureData.getElementName(mData.Element) });
            }
            if (mGOClassIcon != null)
            {
                TooltipManager.Instance.remove(mGOClassIcon);
                TooltipManager.Instance.add(mGOClassIcon, mGOClassTooltipAnchor, TooltipManager.eAnchorType.E_CENTER, TooltipManager.eTooltipType.E_SHORT_DESC, new Vector3(0, 0, 0), new string[] { CreatureData.getClassName(mData.Class) });
            }
        }

        // Runs even when the record was null; translate checks for that itself.
        translate();
    }

    /// <summary>
    /// Rebuilds the label as the element name and the class name joined by a space. It does nothing
    /// until setUp has found both the record and the ElementClassText child.
    /// </summary>
    public void translate()
    {
        if (mData != null && mGOElementAndRole != null)
        {
            mGOElementAndRole.GetComponent<Text>().text = CreatureData.getElementName(mData.Element) + " " + CreatureData.getClassName(mData.Class);
        }
    }
}
