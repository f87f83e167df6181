/*
 * Shows the avatar's magic house and spell: house icon, art and name, a spell icon with a tooltip,
 * the spell-point count, and a button that runs a callback for editing skills. configure looks up
 * the house by AvatarManager.HouseSku and sets each child it finds by name. It also caches the
 * objects translate needs, then registers the tooltip. translate fills the house name and the
 * no-house message, and it only affects objects cached by an earlier configure.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

// ----------------------------------------------
// Right panel.
public class ScreenAvatarMainRightPanel : MonoBehaviour
{
    // Members.
    private GameObject mGOHouse;
    /// <summary>
    /// Set by configure; the button handler calls it only when it is non-null, so a null callback
    /// makes the button do nothing.
    /// </summary>
    private Action mCallbackWhenEditSkill;
    private GameObject mGONOHouseText;
    private GameObject mGOTooltipAnchor;
    private GameObject mGOTooltipObject;

    // Callback for edit skills action.
    private void __gotoAvatarProgression()
    {
        if (mCallbackWhenEditSkill != null)
            mCallbackWhenEditSkill();
    }

    // Get spell text.
    private void __getSpellText(out string _text, out string _title, out string _turns, out List<string> _buffsIcons)
    {
        // Defaults used when no spell exists: empty title and text, turns "-1" and no buff icons.
        _text = _title = string.Empty;
        _turns = "-1";
        _buffsIcons = new List<string>();

        // The spell is looked up by the same HouseSku as the house, and the defaults above remain
        // whenever getSpell returns null.
        AvatarSpell _spell = AvatarManager.Instance.getSpell(AvatarManager.Instance.HouseSku);
        if (_spell != null)
        {
            // Title and text are passed on as TIDs, not translated here; turns is never changed
            // from "-1" in this method.
            _title = _spell.NameTID;
            _text = _spell.DescriptionTID;
            _buffsIcons = _spell.getBuffIcons();
        }
    }

    // Configure
    public void configure(Action _callbackWhenEditSkill)
    {
        // Store callback.
        mCallbackWhenEditSkill = _callbackWhenEditSkill;

        // Grab house.
        MagicHouseManager.TMagicHouse _house = MagicHouseManager.Instance.getMagicHouse(AvatarManager.Instance.HouseSku);
        
        // Cache objects.
        Transform[] lTransforms = GetComponentsInChildren<Transform>();
        foreach (Transform pTransform in lTransforms)
        {            
            // Store items.
            if (pTransform.name == "HouseIcon")
            {
                // Icon.
                if (_house != null)
                {
                    pTransform.gameObject.GetComponent<RawImage>().texture = Resources.Load<Texture>("UI/Assets/Buttons/Icons/"+_house.Icon);
                }
                else
                {
                    // With no house found, icon and art are hidden through their CanvasGroup
                    // rather than cleared.
                    pTransform.gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;
                }
            }
            else if (pTransform.name == "SkillIcon")
            {                
                // Icon.
                AvatarManager.Instance.loadIcon(pTransform.gameObject);

                // Store reference for tool tip.
                mGOTooltipObject = pTransform.gameObject;
            }
            else if (pTransform.name == "HouseArt")
            {
                // Art.
                if (_house != null)
                {
                    pTransform.gameObject.GetComponent<RawImage>().texture = Resources.Load<Texture>("UI/Assets/Avatar and Magic Houses/Magic Houses Art/house-logo-" + _house.Name);
                }
                else
                {
                    pTransform.gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;
                }
            }
            else if (pTransform.name == "ButtonEditSkill")
            {
                // Set interactable.
                pTransform.gameObject.GetComponent<Button>().interactable = AvatarManager.Instance.SkillLevelUnlocked;

                // Add listener for button pressed.
                pTransform.gameObject.GetComponent<Button>().onClick.RemoveListener(__gotoAvatarProgression);
                // Removing first keeps a single listener when configure runs again on the same
                // panel; RemoveListener does nothing if the handler was not added yet.
                pTransform.gameObject.GetComponent<Button>().onClick.AddListener(__gotoAvatarProgression);
            }
            else if (pTransform.name == "HouseName")
            {
                mGOHouse = pTransform.gameObject;
            }
            else if (pTransform.name == "HouseInfo")
            {
                // These two visibility checks test only whether HouseSku is empty, independent of
                // whether the house lookup above succeeded.
                if (AvatarManager.Instance.HouseSku == string.Empty)
                {
                    pTransform.GetComponent<CanvasGroup>().alpha = 0.0f;
                }
                else
                {
                    pTransform.GetComponent<CanvasGroup>().alpha = 1.0f;
                }
            }
            else if (pTransform.name == "NoHouse")
            {
                // NoHouse is the complement of HouseInfo: one is shown at alpha 1 while the other
                // is at 0.
                if (AvatarManager.Instance.HouseSku == string.Empty)
                {
                    pTransform.GetComponent<CanvasGroup>().alpha = 1.0f;
                }
                else
                {
                    pTransform.GetComponent<CanvasGroup>().alpha = 0.0f;
                }
            }
            else if (pTransform.name == "NoHouseText")
            {
                mGONOHouseText = pTransform.gameObject;
            }
            else if (pTransform.name == "Notification")
            {
                // The notification shows only when skills are unlocked and at least one spell
                // point remains; zero points hide it even when skills are unlocked.
                pTransform.GetComponent<CanvasGroup>().alpha = (AvatarManager.Instance.SkillLevelUnlocked && PlayerProfile.Instance.getCurrency(Currency.eType.E_SPELL_POINTS) > 0)?(1.0f):(0.0f);
            }
            else if (pTransform.name == "Amount")
            {
                // The count is shown through ToString, without translation.
                pTransform.GetComponent<Text>().text = PlayerProfile.Instance.getCurrency(Currency.eType.E_SPELL_POINTS).ToString();
            }
            else if (pTransform.name == "TooltipSpellAnchor")
            {
                // May stay null if no child has this name; it is passed to the tooltip as it is.
                mGOTooltipAnchor = pTransform.gameObject;
            }
        }

        // Add tooltip with info.
        if (mGOTooltipObject != null)
        {
            // Grab info.
            string text, title, turns;
            List<string> buffsIcons;
            // The tooltip is registered only when a SkillIcon child was found, and its strings are
            // ordered title, text, turns.
            __getSpellText(out text, out title, out turns, out buffsIcons);

            // Add to tooltip manager.
            TooltipManager.Instance.add(mGOTooltipObject, mGOTooltipAnchor, TooltipManager.eAnchorType.E_CENTER, TooltipManager.eTooltipType.E_TITLE_AND_TEXT_AND_ICONS, TooltipManager.eOffsetType.E_LIST, buffsIcons, new string[] { title, text, turns });
        }
    }

    // Translate.
    public void translate()
    {
        // House
        if (mGOHouse != null)
        {
            // Grab house.
            MagicHouseManager.TMagicHouse _house = MagicHouseManager.Instance.getMagicHouse(AvatarManager.Instance.HouseSku);
            // The house name is shown as stored, untranslated, while the no-house case uses a
            // translation ID.
            if (_house != null)
            {
                mGOHouse.GetComponent<Text>().text = _house.Name;
            }
            else
            {
                mGOHouse.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_NO_HOUSE");
            }
        }
        // No house text.
        if (mGONOHouseText != null)
        {
            // Before skills unlock, the message gives the required level, with SkillLevelToUnlock
            // formatted into the TID_AVATAR_MAIN_REQUIRED_LEVEL string.
            if (AvatarManager.Instance.SkillLevelUnlocked)
            {
                mGONOHouseText.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_NO_HOUSE_DESC");
            }
            else
            {
                mGONOHouseText.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_AVATAR_MAIN_REQUIRED_LEVEL", AvatarManager.Instance.SkillLevelToUnlock.ToString());
            }
        }
    }
}
