/*
 * Builds and caches the tutorial's shared UI objects and turns data-driven condition and action
 * names into objects. The dialog, highlight, arrows and diagram are kept in static fields, so
 * every caller gets or replaces the same instances; each is loaded from a Resources prefab path
 * and then instantiated. The highlight and arrow getters start every IUIFXTrigger found on the new
 * object. GetCondition and GetAction compare the name against each class's NAME constant in turn,
 * passing either the raw parameter string or its comma-separated parts. An unknown name is logged
 * under TAG and gives null.
 */
using System;
using UnityEngine;


/// <summary>
/// Builds the tutorial's shared UI objects from Resources prefabs and maps condition and action
/// names from data to their classes.
/// </summary>
public class TutorialFactory
{

    /// <summary>
    /// Tag passed to Debug.TaggedLogError when GetCondition or GetAction finds no class for a name.
    /// </summary>
    private static readonly string TAG = "TutorialFactory";
    /// <summary>
    /// Holds the instantiated dialog, never the prefab asset. Unity's overloaded == makes a
    /// destroyed object compare equal to null, so once the dialog destroys itself this field reads
    /// as null again.
    /// </summary>
    private static GameObject _messageObject;
    /// <summary>
    /// Tracks only the latest highlight instance; TutorialHighlight destroys whatever this points
    /// to before making a new one.
    /// </summary>
    private static GameObject _tutorialHighlight = null;

    /// <summary>
    /// Only the most recent arrows are tracked here, so an earlier instance kept with
    /// destroyPrevious false can no longer be reached through this class.
    /// </summary>
    private static GameObject _tutorialArrows = null;
    /// <summary>
    /// Cached diagram instance that ElementDiagram reuses until Unity destroys it.
    /// </summary>
    private static GameObject _elementDiagram = null;

    public static bool IsMessageObjectCreated
    {
        get
        {
            // A dialog destroyed by its own fade-out also reports false here, because Unity's null
            // comparison treats destroyed objects as null.
            return _messageObject != null;
        }
    }

    /// <summary>
    /// Created on first access and reset with an empty conversation. Reading this property
    /// therefore creates a dialog; use IsMessageObjectCreated to check without creating one.
    /// </summary>
    public static GameObject MessageObject
    {
        get
        {
            // Uses Unity's overloaded null check, so a dialog that destroyed itself after its
            // conversation ended is rebuilt on the next read.
            if (_messageObject == null)
            {
                // Path is relative to a Resources folder and has no file extension.
                string urlPath = "UI/Prefabs/Tutorial/TutorialDialog";
				// For a moment the field holds the prefab asset itself; the next step replaces it
				// with a clone, so the cached reference is never the asset.
				_messageObject = (GameObject) Resources.Load(urlPath);

				_messageObject = GameObject.Instantiate(_messageObject) as GameObject;
                // An empty conversation counts as done at once, so unless a caller resets the
                // dialog with a real conversation before its next Update, it starts its 0.5 s fade
                // and destroys itself. needsVeil is left false, so no veil is requested here.
                _messageObject.GetComponent<TutorialDialog>().reset(null);
            }
            return _messageObject;
        }
    }

    /// <summary>
    /// Every read destroys the previous highlight and makes a new one, so two reads in a row give
    /// two different objects and only the latest one survives.
    /// </summary>
    public static GameObject TutorialHighlight
    {
        get
        {
            if (_tutorialHighlight != null)
            {
                // Unity's Destroy is deferred to the end of the frame, so the old highlight can
                // still be seen during this frame while the new one already exists.
                GameObject.Destroy(_tutorialHighlight);
			}

            _tutorialHighlight = Resources.Load<GameObject>("UI/Prefabs/Tutorial/TutorialPointerCircles");
            // The clone is created with no parent, so placing or parenting it is up to the caller.
            _tutorialHighlight = GameObject.Instantiate(_tutorialHighlight) as GameObject;

            // GetComponentsInChildren includes the root object and, by default, only active
            // children; every effect found is started so the highlight animates as soon as it is
            // returned.
            IUIFXTrigger[] visualFxs = _tutorialHighlight.GetComponentsInChildren<IUIFXTrigger>();
            for (int ii = 0, c = visualFxs.Length; ii < c; ii++)
            {
                visualFxs[ii].execute();
			}
            return _tutorialHighlight;
        }
    }

    /// <summary>
    /// With destroyPrevious false, the old arrows stay in the scene but are no longer tracked, so a
    /// later call cannot destroy them. The arrows are parented to go with local coordinates kept,
    /// then raised by yOffset.
    /// </summary>
    public static GameObject TutorialArrowsOn(GameObject go, float yOffset, bool destroyPrevious = true, bool changeToTutorialLayer = true)
    {
        // The Unity null check skips arrows already destroyed elsewhere; with destroyPrevious
        // false, the old arrows are left alone whether or not they still exist.
        if (_tutorialArrows != null && destroyPrevious)
        {
            GameObject.Destroy(_tutorialArrows);
        }

        _tutorialArrows = Resources.Load<GameObject>("UI/Prefabs/Tutorial/TutorialPointerArrowDown");
        _tutorialArrows = GameObject.Instantiate(_tutorialArrows) as GameObject;
        // With worldPositionStays false, the prefab's local position, rotation and scale are kept
        // relative to go instead of its world placement.
        _tutorialArrows.transform.SetParent(go.transform, false);
        // Vector3 is a struct, so the position is copied, changed and assigned back; changing
        // localPosition.y directly would not compile. Example: a prefab at local y 10 with yOffset
        // 40 ends up at local y 50 under go.
        Vector3 v = _tutorialArrows.transform.localPosition;
        v.y += yOffset;
        _tutorialArrows.transform.localPosition = v;

        // When false, the arrows stay only in go's hierarchy and are not added to UIManager's
        // tutorial layer.
        if (changeToTutorialLayer)
        {
            UIManager.Instance.addElementToLayer(_tutorialArrows, UIManager.eUILayer.E_TUTORIAL_UI);
        }

        // Every trigger on the arrows and their active children is started, the same way
        // TutorialHighlight does.
        IUIFXTrigger[] visualFxs = _tutorialArrows.GetComponentsInChildren<IUIFXTrigger>();
        for (int ii = 0, c = visualFxs.Length; ii < c; ii++)
        {
            visualFxs[ii].execute();
        }

        // The returned instance is also the one that the next call with destroyPrevious true will
        // destroy.
        return _tutorialArrows;
    }

    /// <summary>
    /// Created once and cached until the instance is destroyed; Unity's null check then reports it
    /// as missing and a new one is made.
    /// </summary>
    public static GameObject ElementDiagram
    {
        get
        {
            if (_elementDiagram == null)
            {
                // Loaded and cloned in one expression; the clone is not parented or positioned
                // here.
                _elementDiagram = GameObject.Instantiate(Resources.Load<GameObject>("UI/Prefabs/Tutorial/TutorialElementalCounter")) as GameObject;
            }
            return _elementDiagram;
        }
    }

    /**
     * @brief from an string and params creates a condition 
     * 
     * @param conditionName string that represents the condition
     * @param conditionParams params of the condition
     **/
    public static TutorialCondition GetCondition(string conditionName, string conditionParams="")
    {
        // Split always returns at least one element, so a parameter string with no comma gives a
        // single part holding the whole string. A null conditionParams throws here, before any
        // name is compared. Example: "A,false" gives parts "A" and "false".
        string[] parts = conditionParams.Split(',');
        
        // string.Equals(string) is ordinal and case-sensitive, so a name that differs only in case
        // falls through to the error branch. A null conditionName throws here.
        if (conditionName.Equals(TutorialConditionIsPopupOpen.NAME))
        {
            return new TutorialConditionIsPopupOpen(conditionParams);
        }
        else if (conditionName.Equals(TutorialConditionIsPopupClosed.NAME))
        {
            return new TutorialConditionIsPopupClosed(conditionParams);
        }
        else if (conditionName.Equals(TutorialConditionIsConversationDialogDestroyed.NAME))
        {
            return new TutorialConditionIsConversationDialogDestroyed();
        }
        else if (conditionName.Equals(TutorialConditionIsConversationDone.NAME))
        {
            return new TutorialConditionIsConversationDone();
        }
        else if (conditionName.Equals(TutorialConditionWaitForSeconds.NAME))
        {
            return new TutorialConditionWaitForSeconds(conditionParams);
        }
        else if (conditionName.Equals(TutorialConditionCurrentScreen.NAME))
        {
            // Parts after the second are ignored; "a,b,c" builds the condition from "a" and "b".
            if (parts.Length > 1)
            {
                return new TutorialConditionCurrentScreen(parts[0], parts[1]);
            }
            else
            {
                // A single parameter defaults the second argument to "true". An empty parameter
                // string still gives one empty part.
                return new TutorialConditionCurrentScreen(parts[0], "true");
            }
        }
        else if (conditionName.Equals(TutorialConditionNotInBattle.NAME))
        {
            return new TutorialConditionNotInBattle();
        }
        else if (conditionName.Equals(TutorialConditionIsBossWave.NAME))
        {
            return new TutorialConditionIsBossWave();
        }
        else if (conditionName.Equals(TutorialConditionIsWaveNumber.NAME))
        {
            return new TutorialConditionIsWaveNumber(conditionParams);
        }
        else if (conditionName.Equals(TutorialConditionIsRegionComplete.NAME))
        {
            return new TutorialConditionIsRegionComplete(conditionParams);
        }
        else if (conditionName.Equals(TutorialConditionIsAvatarProgressionEnabled.NAME))
        {
            return new TutorialConditionIsAvatarProgressionEnabled();
        }
        else if (conditionName.Equals(TutorialConditionIsAvatarInAHouse.NAME))
        {
            return new TutorialConditionIsAvatarInAHouse();
        }
        else if (conditionName.Equals(TutorialConditionCanPlayLevel.NAME))
        {
            // Level conditions always get "0" as their second argument.
            return new TutorialConditionCanPlayLevel(conditionParams, "0");
        }
        else if (conditionName.Equals(TutorialConditionHasEngravedCreatures.NAME))
        {
            return new TutorialConditionHasEngravedCreatures();
        }
        else if (conditionName.Equals(TutorialConditionCreatureCount.NAME))
        {
            return new TutorialConditionCreatureCount(conditionParams);
        }
        else if (conditionName.Equals(TutorialConditionFreeChestAvailable.NAME))
        {
            return new TutorialConditionFreeChestAvailable(conditionParams);
        }
        else if (conditionName.Equals(TutorialConditionTeamCreatureCount.NAME))
        {
            return new TutorialConditionTeamCreatureCount(conditionParams);
        }
        else if (conditionName.Equals(TutorialConditionIsScreenUIVisible.NAME))
        {
            return new TutorialConditionIsScreenUIVisible();
        }

        else if (conditionName.Equals(TutorialConditionIsSpellSelected.NAME))
        {
            return new TutorialConditionIsSpellSelected(conditionParams);
        }
        else if (conditionName.Equals(TutorialConditionIsAvatarSpellSelected.NAME))
        {
            return new TutorialConditionIsAvatarSpellSelected();
        }
        else if (conditionName.Equals(TutorialConditionIsAllyAttacking.NAME))
        {
            return new TutorialConditionIsAllyAttacking();
        }
        else if (conditionName.Equals(TutorialConditionIsAvatarsTurn.NAME))
        {
            return new TutorialConditionIsAvatarsTurn();
        }
        else if (conditionName.Equals(TutorialConditionIsAllysTurn.NAME))
        {
            return new TutorialConditionIsAllysTurn();
        }
        else if (conditionName.Equals(TutorialConditionLotteryIsScratch.NAME))
        {
            return new TutorialConditionLotteryIsScratch();
        }
        else if (conditionName.Equals(TutorialConditionGatchaIsChest.NAME))
        {
            return new TutorialConditionGatchaIsChest();
        }
        else if (conditionName.Equals(TutorialConditionAreRunesFiltered.NAME))
        {
            return new TutorialConditionAreRunesFiltered();
        }
        else if (conditionName.Equals(TutorialConditionIsUngravedRuneSelected.NAME))
        {
            return new TutorialConditionIsUngravedRuneSelected(conditionParams);
        }
        else if (conditionName.Equals(TutorialConditionIsEngravedRuneSelected.NAME))
        {
            return new TutorialConditionIsEngravedRuneSelected(conditionParams);
        }
        else if (conditionName.Equals(TutorialConditionIsRuneLevelingUp.NAME))
        {
            return new TutorialConditionIsRuneLevelingUp(conditionParams);
        }
        else if (conditionName.Equals(TutorialConditionMissionRewardsAvailable.NAME))
        {
            return new TutorialConditionMissionRewardsAvailable(conditionParams);
        }
        else if (conditionName.Equals(TutorialConditionGatchaIsOpening.NAME))
        {
            return new TutorialConditionGatchaIsOpening();
        }
        else if (conditionName.Equals(TutorialConditionIsCurrentRegion.NAME))
        {
            return new TutorialConditionIsCurrentRegion(conditionParams);
        }
        else if (conditionName.Equals(TutorialConditionIsInCurrentHouse.NAME))
        {
            return new TutorialConditionIsInCurrentHouse();
        }
        else if (conditionName.Equals(TutorialConditionAreBuildingsLoaded.NAME))
        {
            return new TutorialConditionAreBuildingsLoaded();
        }
        else if (conditionName.Equals(TutorialConditionIsBuildingNavOpen.NAME))
        {
            return new TutorialConditionIsBuildingNavOpen();
        }
        else
        {
            // The error is only logged; the caller receives null and must handle it.
            Debug.TaggedLogError(TAG, conditionName + " didn't find any condition");
        }
        return null;
    }

    /**
     * @brief from an string and params creates an action 
     * 
     * @param actionName string that represents the action
     * @param actionParams params of the condition
     **/
    public static TutorialAction GetAction(string actionName, string actionParams)
    {
        // Only the message and level-map-detail branches read parts; every other action receives
        // the raw actionParams string or no argument.
        string[] parts = actionParams.Split(',');
        if (actionName.Equals(TutorialActionSaveGroupInPersistence.NAME))
        {
            return new TutorialActionSaveGroupInPersistence();
        }
        else if (actionName.Equals(TutorialActionMessage.NAME))
        {
            // Three or more parts use the three-argument form and ignore any extra parts; exactly
            // two use the two-argument form.
            if (parts.Length > 2)
            {
                return new TutorialActionMessage(parts[0], parts[1], parts[2]);
            }
            else
            {
                // The params need at least one comma: with none, parts has one element and
                // parts[1] throws IndexOutOfRangeException.
                return new TutorialActionMessage(parts[0], parts[1]);
            }
        }
        else if (actionName.Equals(TutorialActionShowDialog.NAME))
        {
            return new TutorialActionShowDialog();
        }
        else if (actionName.Equals(TutorialActionHideDialog.NAME))
        {
            return new TutorialActionHideDialog();
        }
        else if (actionName.Equals(TutorialActionDialogBlockInput.NAME))
        {
            // bool.Parse throws on anything other than "true" or "false" (case-insensitive,
            // surrounding whitespace allowed).
            return new TutorialActionDialogBlockInput(bool.Parse(actionParams));
        }
        else if (actionName.Equals(TutorialActionDisableUIElement.NAME))
        {
            return new TutorialActionDisableUIElement(actionParams);
        }
        else if (actionName.Equals(TutorialActionEnableUIElement.NAME))
        {
            return new TutorialActionEnableUIElement(actionParams);
        }
        else if (actionName.Equals(TutorialActionLockUIElement.NAME))
        {
            return new TutorialActionLockUIElement(actionParams);
        }
        else if (actionName.Equals(TutorialActionLockUIElementsAll.NAME))
        {
            return new TutorialActionLockUIElementsAll();
        }
        else if (actionName.Equals(TutorialActionUnlockUIElement.NAME))
        {
            return new TutorialActionUnlockUIElement(actionParams);
        }
        else if (actionName.Equals(TutorialActionUnlockUIElementsAll.NAME))
        {
            return new TutorialActionUnlockUIElementsAll();
        }
        else if (actionName.Equals(TutorialActionUnlockCanvas3D.NAME))
        {
            return new TutorialActionUnlockCanvas3D();
        }
        else if (actionName.Equals(TutorialActionShowVeil.NAME))
        {
            return new TutorialActionShowVeil(actionParams);
        }
        else if (actionName.Equals(TutorialActionShowHighlight.NAME))
        {
            return new TutorialActionShowHighlight(actionParams);
        }
        else if (actionName.Equals(TutorialActionShowArrowHighlight.NAME))
        {
            return new TutorialActionShowArrowHighlight(actionParams);
        }
        else if (actionName.Equals(TutorialActionShowHighlightInScene.NAME))
        {
            return new TutorialActionShowHighlightInScene(actionParams);
        }
        else if (actionName.Equals(TutorialActionShowHighlightInBuilding.NAME))
        {
            return new TutorialActionShowHighlightInBuilding(actionParams);
        }
        else if (actionName.Equals(TutorialActionRemoveHighlight.NAME))
        {
            return new TutorialActionRemoveHighlight();
        }
        else if (actionName.Equals(TutorialActionThrowConversation.NAME))
        {
            return new TutorialActionThrowConversation(actionParams);
        }
        else if (actionName.Equals(TutorialActionSetTutorialDungeonsEnabled.NAME))
        {
            return new TutorialActionSetTutorialDungeonsEnabled(actionParams);
        }
        else if (actionName.Equals(TutorialActionLockScrollRects.NAME))
        {
            return new TutorialActionLockScrollRects(actionParams);
        }
        else if (actionName.Equals(TutorialActionUnlockScrollRects.NAME))
        {
            return new TutorialActionUnlockScrollRects(actionParams);
        }
        else if (actionName.Equals(TutorialActionSetCityBuildingCanvas3DScrollEnabled.NAME))
        {
            return new TutorialActionSetCityBuildingCanvas3DScrollEnabled(actionParams);
        }
        else if (actionName.Equals(TutorialActionSetCityBuildingOnlyBuildingEnabled.NAME))
        {
            return new TutorialActionSetCityBuildingOnlyBuildingEnabled(actionParams);
        }
        else if (actionName.Equals(TutorialActionShowHighlightLifeBar.NAME))
        {
            return new TutorialActionShowHighlightLifeBar(actionParams);
        }
        else if (actionName.Equals(TutorialActionShowHighlightReward.NAME))
        {
            return new TutorialActionShowHighlightReward(actionParams);
        }
        else if (actionName.Equals(TutorialActionShowHighlightInArrows.NAME))
        {
            return new TutorialActionShowHighlightInArrows(actionParams);
        }
        else if (actionName.Equals(TutorialActionForceAvatarsTurn.NAME))
        {
            return new TutorialActionForceAvatarsTurn();
        }
        else if (actionName.Equals(TutorialActionForceEnemyCreatureSelection.NAME))
        {
            return new TutorialActionForceEnemyCreatureSelection(actionParams);
        }
        else if (actionName.Equals(TutorialActionShowElementalDiagram.NAME))
        {
            return new TutorialActionShowElementalDiagram(actionParams);
        }
        else if (actionName.Equals(TutorialActionShowHighlightAndUnlockRunes.NAME))
        {
            return new TutorialActionShowHighlightAndUnlockRunes(actionParams);
        }
        else if (actionName.Equals(TutorialActionSetEngravableRuneTab.NAME))
        {
            return new TutorialActionSetEngravableRuneTab();
        }
        else if (actionName.Equals(TutorialActionShowHighlightFirstEngravedRunesAndUnlock.NAME))
        {
            return new TutorialActionShowHighlightFirstEngravedRunesAndUnlock();
        }
        else if (actionName.Equals(TutorialActionSelectFirstEngravedCreature.NAME))
        {
            return new TutorialActionSelectFirstEngravedCreature();
        }
        else if (actionName.Equals(TutorialActionShowHighlightFirstAvailableCreatureAndUnlock.NAME))
        {
            return new TutorialActionShowHighlightFirstAvailableCreatureAndUnlock();
        }
        else if (actionName.Equals(TutorialActionShowHighlightFirstCollectableMission.NAME))
        {
            return new TutorialActionShowHighlightFirstCollectableMission();
        }
        else if (actionName.Equals(TutorialActionShowHighlightAutoIfNeeded.NAME))
        {
            return new TutorialActionShowHighlightAutoIfNeeded(actionParams);
        }
        else if (actionName.Equals(TutorialActionShowHighlightCurrentMagicHouseIfNeeded.NAME))
        {
            return new TutorialActionShowHighlightCurrentMagicHouseIfNeeded();
        }
        else if (actionName.Equals(TutorialActionSelectGatchaItem.NAME))
        {
            return new TutorialActionSelectGatchaItem(actionParams);
        }
        else if (actionName.Equals(TutorialActionUnselectSpell.NAME))
        {
            return new TutorialActionUnselectSpell();
        }
        else if (actionName.Equals(TutorialActionHighlightAndUnlockHighestSpellAvalable.NAME))
        {
            return new TutorialActionHighlightAndUnlockHighestSpellAvalable();
        }
        else if (actionName.Equals(TutorialActionSelectLevelMapDetail.NAME))
        {
            // This branch also needs at least one comma in actionParams, or parts[1] throws; parts
            // after the second are ignored.
            return new TutorialActionSelectLevelMapDetail(parts[0], parts[1]);
        }
        else
        {
            // As with conditions, an unknown action name is logged and the method falls through to
            // return null.
            Debug.TaggedLogError(TAG, actionName + " didn't find any action");
        }
        return null;
    }
}
