/*
 * Builds and drives the UI attached to a creature or avatar. The creature config creates a life
 * bar, counter arrows, icons, a damage anchor, critical text and ingredient feedback text under
 * children found by name; the avatar config builds only a progress bar. When a UI screen exists, a
 * boss life bar goes on that screen, and boss arrows and damage use separate Boss children. After
 * config, callers push state through the setters, and update refreshes shield and icons when its
 * dirty flag is set. Update aligns floating texts and destroys faded damage numbers, and OnDestroy
 * releases the life bar, arrows and icons.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreatureCanvas : MonoBehaviour
{
    /// <summary>
    /// Null until config finds a Life bar child, and it stays null for a boss when no UI screen
    /// with ScreenUI exists; nearly every member checks it first.
    /// </summary>
    private CreatureLifeBar mGOLifeBar;
    private GameObject mGOBossArrowAnchor;
    private AvatarProgressBar mGOAvatarProgressBar;
    private GameObject mGOCounterArrows;

    private GameObject mGODamagePointsAnchor;
    private GameObject mGOCriticalPrefab;

    private GameObject mGOIngredientFeedbackAnchor;
    private GameObject mGOIngredientFeedbackPrefab;

    /// <summary>
    /// Holds the spawned damage numbers; Update destroys each one and removes it once its
    /// CanvasGroup alpha reaches zero.
    /// </summary>
    private List<GameObject> mDamagePointsList = new List<GameObject>();

    private bool mIsBoss;

    private InGameIcons mIconsManager = null;

    public bool LifeBarNeedsUpdates { get { return mGOLifeBar != null ? mGOLifeBar.Updating : false; } }
    public float Life { get { return mGOLifeBar != null ? mGOLifeBar.Current : 0.0f; } }
    public float TotalLife { get { return mGOLifeBar != null ? mGOLifeBar.TotalLife : 0.0f; } }
    /// <summary>
    /// These two read their fields without a null check, so they need a config that created the
    /// life bar or arrows.
    /// </summary>
    public GameObject LifebarPrefab { get { return mGOLifeBar.gameObject; } }
    public GameObject ArrowPrefab { get { return mGOCounterArrows.gameObject; } }

    public bool LifeBarVisible
    {
        set
        {
            // Hides by alpha only, so the bar keeps its values while invisible; the bar's root
            // needs a CanvasGroup.
            if (mGOLifeBar != null) { mGOLifeBar.gameObject.GetComponent<CanvasGroup>().alpha = value ? 1f : 0f; }
        }
    }

    public bool ProgressBarVisible
    {
        set
        {
            if (mGOAvatarProgressBar != null) { mGOAvatarProgressBar.gameObject.GetComponent<CanvasGroup>().alpha = value ? 1f : 0f; }
        }
    }

    public float Progress
    {
        set
        {
            // AvatarProgressBar scales this by 0.334, so a value of 1 gives fillAmount 0.334.
            if (mGOAvatarProgressBar != null) { mGOAvatarProgressBar.Fill = value; }
        }
    }

    public float Speed
    {
        set
        {
            if (mGOLifeBar != null) { mGOLifeBar.Speed = value; }
        }
    }

    /// <summary>
    /// Creature overload. The child list is captured once, before anything is instantiated, so new
    /// prefab children are never scanned; the life bar is created only on the first successful
    /// call, while its setUp and the child scan rerun on every call.
    /// </summary>
    public void config(Transform _transformParent, float _newY, float _lifeBarSizeMultiplier, float _totalLife, int _level, Color _color, bool _isBoss, bool _isSD)
    {

        mIsBoss = _isBoss;

        // worldPositionStays false keeps local values, so _newY is measured in the parent's space.
        gameObject.transform.SetParent(_transformParent, false);
        gameObject.transform.localPosition = new Vector3(0, _newY, 0);

        Transform[] children = gameObject.GetComponentsInChildren<Transform>();

        if (mGOLifeBar == null)
        {
            foreach (Transform child in children)
            {
                if (child.name == "Life bar")
                {
                    if (_isBoss == false)
                    {
                        GameObject lifeBar = (GameObject)Instantiate(UnityEngine.Resources.Load("UI/Prefabs/InGame/CreatureLifeBar"));
                        lifeBar.transform.SetParent(child.transform, false);
                        mGOLifeBar = lifeBar.GetComponent<CreatureLifeBar>();
                    }
                    else
                    {
                        // A boss bar is created only if the UI screen exists and carries ScreenUI;
                        // otherwise mGOLifeBar stays null and the whole setup block below is
                        // skipped.
                        if (ScreenManager.Instance.exists("UI"))
                        {
                            GameObject screen = ScreenManager.Instance.enqueue("UI", "", UIManager.eUILayer.E_NORMAL_UI);
                            ScreenUI uiInGame = screen.GetComponent<ScreenUI>();

                            if (uiInGame)
                            {
                                GameObject lifeBar = (GameObject)Instantiate(Resources.Load("UI/Prefabs/InGame/BossLifeBar"));

                                lifeBar.transform.SetParent(uiInGame.gameObject.transform, false);
                                // The bar joins another canvas, so rotation, anchored position and
                                // scale are reset to place it at the screen anchor whatever the
                                // prefab holds.
                                lifeBar.transform.localRotation = Quaternion.identity;

                                lifeBar.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                                lifeBar.transform.localScale = Vector3.one;

                                mGOLifeBar = lifeBar.GetComponent<CreatureLifeBar>();

                                if (_isSD)
                                {
                                    uiInGame.configureBossSpellsAnchors(lifeBar);
                                }
                            }
                        }

                    }

                }
            }
        }

        if (mGOLifeBar != null)
        {
            mGOLifeBar.setUp(_lifeBarSizeMultiplier, _totalLife, _level, _color);

            foreach (Transform child in children)
            {
                // Arrows are created once; the Counter arrows child is then moved under the life
                // bar with its world position kept, since SetParent defaults to true, and its
                // scale is reset.
                if (child.name == "Counter arrows" && _isBoss == false)
                {
                    if (mGOCounterArrows == null)
                    {
                        mGOCounterArrows = (GameObject)Instantiate(Resources.Load("UI/Prefabs/InGame/CounterArrows"));
                        mGOCounterArrows.transform.SetParent(child.transform, false);

                        child.transform.SetParent(mGOLifeBar.gameObject.transform);
                        child.transform.localScale = Vector3.one;
                    }
                }
                else if (child.name == "Icons")
                {
                    if (mIconsManager == null)
                    { mIconsManager = new InGameIcons(); }
                    // The manager is made once but set up on each call; bosses anchor icons to the
                    // bar's IconsAnchor, other creatures to the bar root.
                    mIconsManager.setUp(_isBoss ? mGOLifeBar.IconsAnchor.transform : mGOLifeBar.gameObject.transform, _isBoss);
                }
                else if (child.name == "Damage" && _isBoss == false)
                {
                    // Unlike the arrows, the anchor and critical text are made on every pass that
                    // reaches this child, with no check for an existing object.
                    mGODamagePointsAnchor = new GameObject("Anchor");
                    // Parented keeping world position; for non-bosses, Update then copies the life
                    // bar's transform onto it every frame.
                    mGODamagePointsAnchor.transform.SetParent(child.transform.transform);

                    mGOCriticalPrefab = (GameObject)Instantiate(Resources.Load("UI/Prefabs/InGame/CriticalDamage"));
                    mGOCriticalPrefab.transform.SetParent(child.transform.transform);
                }
                else if (child.name == "Feedback")
                {
                    mGOIngredientFeedbackAnchor = child.gameObject;

                    mGOIngredientFeedbackPrefab = (GameObject)Instantiate(Resources.Load("UI/Prefabs/InGame/CreatureIngredientFeedback"));
                    mGOIngredientFeedbackPrefab.transform.SetParent(mGOIngredientFeedbackAnchor.transform);
                }
                else if (child.name == "Counter arrows Boss" && _isBoss == true)
                {
                    if (mGOCounterArrows == null)
                    {
                        mGOCounterArrows = (GameObject)Instantiate(Resources.Load("UI/Prefabs/InGame/CounterArrows"));
                        mGOCounterArrows.transform.SetParent(child.transform, false);

                        // Boss arrows are zeroed locally but get identity world rotation, not
                        // local rotation.
                        mGOCounterArrows.transform.localPosition = Vector3.zero;
                        mGOCounterArrows.transform.localScale = Vector3.one;
                        mGOCounterArrows.transform.rotation = Quaternion.identity;
                    }
                }
                else if (child.name == "Damage Boss" && _isBoss == true)
                {

                    mGODamagePointsAnchor = new GameObject("Anchor");
                    mGODamagePointsAnchor.transform.SetParent(child.transform.transform);
                    // Boss anchors are zeroed here because Update does not make them follow the
                    // life bar.
                    mGODamagePointsAnchor.transform.localPosition = Vector3.zero;
                    mGODamagePointsAnchor.transform.localScale = Vector3.one;
                    mGODamagePointsAnchor.transform.localRotation = Quaternion.identity;

                    mGOCriticalPrefab = (GameObject)Instantiate(Resources.Load("UI/Prefabs/InGame/CriticalDamage"));
                    mGOCriticalPrefab.transform.SetParent(child.transform.transform);
                    mGOCriticalPrefab.transform.localPosition = Vector3.zero;
                    mGOCriticalPrefab.transform.localScale = Vector3.one;
                    mGOCriticalPrefab.transform.localRotation = Quaternion.identity;
                }
            }
        }

        UIManager.Instance.add2DElementToLayer(gameObject, _transformParent.gameObject, _newY, UIManager.eUICanvas.E_NORMAL_CANVAS);

        // Scale tracks the aspect ratio: 1920 by 1080 gives 1.778 × 0.5625 = 1.0, 2340 by 1080
        // gives about 1.22, and portrait 1080 by 1920 about 0.32.
        gameObject.transform.localScale = Vector3.one * ((float)Screen.width / (float)Screen.height) * 0.5625f;
    }

    /// <summary>
    /// Avatar overload: builds only a progress bar under a Progress child, creates it once and
    /// reuses it on later calls, and leaves it hidden.
    /// </summary>
    public void config(Transform _transformParent)
    {

        gameObject.transform.SetParent(_transformParent, false);
        gameObject.transform.localPosition = new Vector3(0, 0, 0);

        Transform[] children = gameObject.GetComponentsInChildren<Transform>();

        if (mGOAvatarProgressBar == null)
        {
            foreach (Transform child in children)
            {
                if (child.name == "Progress")
                {
                    GameObject avatarProgressBar = (GameObject)Instantiate(Resources.Load("UI/Prefabs/InGame/AvatarProgresssBar"));
                    avatarProgressBar.transform.SetParent(child.transform, false);
                    mGOAvatarProgressBar = avatarProgressBar.GetComponent<AvatarProgressBar>();
                }
            }
        }

        if (mGOAvatarProgressBar != null)
        {
            // Runs on each call so that Fill has its Foreground target before any Progress write.
            mGOAvatarProgressBar.setUp();
            ProgressBarVisible = false;
        }

        UIManager.Instance.add2DElementToLayer(gameObject, _transformParent.gameObject, 0, UIManager.eUICanvas.E_NORMAL_CANVAS);

        gameObject.transform.localScale = Vector3.one * ((float)Screen.width / (float)Screen.height) * 0.5625f;
    }


    /// <summary>
    /// A boss life bar sits under the UI screen rather than under this object, so it is destroyed
    /// explicitly; otherwise it would outlive the creature.
    /// </summary>
    void OnDestroy()
    {
        if (mGOLifeBar != null)
        {
            Destroy(mGOLifeBar.gameObject);
        }

        if (mGOCounterArrows != null)
        {
            Destroy(mGOCounterArrows);
        }

        if (mIconsManager != null)
        {
            mIconsManager.destroy();
        }

        UIManager.Instance.remove2DElementFromLayer(gameObject, UIManager.eUICanvas.E_NORMAL_CANVAS);
    }

    void Update()
    {

        if (mGOLifeBar != null)
        {
            // The non-boss damage anchor and critical text follow the life bar each frame; boss
            // ones keep the local placement from config.
            if (mGODamagePointsAnchor != null && mIsBoss == false)
            {
                mGODamagePointsAnchor.transform.position = mGOLifeBar.gameObject.transform.position;
                mGODamagePointsAnchor.transform.localScale = mGOLifeBar.gameObject.transform.localScale;
                mGODamagePointsAnchor.transform.rotation = mGOLifeBar.gameObject.transform.rotation;
            }

            if (mGOCriticalPrefab != null && mIsBoss == false)
            {
                mGOCriticalPrefab.transform.position = mGOLifeBar.gameObject.transform.position;
                mGOCriticalPrefab.transform.localScale = mGOLifeBar.gameObject.transform.localScale;
                mGOCriticalPrefab.transform.rotation = mGOLifeBar.gameObject.transform.rotation;
            }

            // Feedback text follows its anchor, but only while a life bar exists.
            if (mGOIngredientFeedbackPrefab != null)
            {
                mGOIngredientFeedbackPrefab.transform.position = mGOIngredientFeedbackAnchor.transform.position;
                mGOIngredientFeedbackPrefab.transform.localScale = mGOIngredientFeedbackAnchor.transform.localScale;
                mGOIngredientFeedbackPrefab.transform.rotation = mGOIngredientFeedbackAnchor.transform.rotation;
            }
        }


        // Walks backwards so RemoveAt does not shift entries still to be visited; each damage
        // object needs a CanvasGroup on itself or a child, and an alpha of exactly zero marks it
        // done.
        for (int i = mDamagePointsList.Count - 1; i >= 0; --i)
        {
            GameObject _go = mDamagePointsList[i];
            if (_go.GetComponentInChildren<CanvasGroup>().alpha == 0.0)
            {
                mDamagePointsList.RemoveAt(i);
                Destroy(_go);
            }
        }
    }

    /// <summary>
    /// Shield and icons refresh only while _dirty is true, and this clears it through the ref, so
    /// the caller must set it again after ingredients change; the UI manager update runs on every
    /// call.
    /// </summary>
    public void update(List<ISpellIngredient> _activeIngredients, ref bool _dirty)
    {
        if (_dirty)
        {
            if (mIconsManager != null)
            {
                mIconsManager.configure(_activeIngredients, mGOLifeBar);
            }

            if (mGOLifeBar != null)
            {
                // Each E_SHIELD ingredient applies its percentage, so the last one wins when there
                // are several; a null list or one with no shield sets the shield to 0.
                bool show = false;
                if (_activeIngredients != null)
                {
                    foreach (ISpellIngredient ingredient in _activeIngredients)
                    {
                        if (ingredient.Type == ISpellIngredient.eType.E_SHIELD)
                        {
                            // Any ingredient reporting E_SHIELD must be a
                            // SpellIngredientBuffPositiveShield, or this cast throws
                            // InvalidCastException.
                            SpellIngredientBuffPositiveShield shieldIngredient = (SpellIngredientBuffPositiveShield)ingredient;
                            mGOLifeBar.GetComponent<CreatureLifeBar>().setShield(shieldIngredient.AmountPercentage);

                            show = true;
                        }
                    }
                }
                if (!show)
                {
                    mGOLifeBar.GetComponent<CreatureLifeBar>().setShield(0.0f);
                }
            }
            _dirty = false;
        }

        UIManager.Instance.update2DElement(gameObject, 1);

    }

    public void addLife(float _life)
    {
        if (mGOLifeBar != null)
        {
            mGOLifeBar.addLife(_life);
        }
    }

    public void setLife(float _life)
    {
        if (mGOLifeBar != null)
        {
            mGOLifeBar.setLife(_life);
        }
    }

    public void SetShield(float _shield, float _maxShield)
    {
        if (mGOLifeBar != null)
        {
            // Passes a ratio: a shield of 30 out of 120 gives 0.25; a _maxShield of 0 gives
            // infinity or NaN rather than an exception.
            mGOLifeBar.setShield(_shield / _maxShield);
        }
    }

    public void showCounterArrow(CreatureCounterArrows.eCounterType _type)
    {
        if (mGOCounterArrows != null)
        {
            mGOCounterArrows.GetComponent<CreatureCounterArrows>().Type = _type;
        }
    }

    public void disableCounterArrow()
    {
        if (mGOCounterArrows != null)
        {
            mGOCounterArrows.GetComponent<CreatureCounterArrows>().Type = CreatureCounterArrows.eCounterType.E_NONE;
        }
    }

    public void generateDamagePoints(float fDamagePoints, bool _critical)
    {
        // Needs the damage anchor from config, which for bosses requires a Damage Boss child. The
        // int cast truncates toward zero, so -12.7 becomes -12.
        if (mGODamagePointsAnchor != null)
        {
            GameObject preDamagePoints = (GameObject)Instantiate(Resources.Load("UI/Prefabs/InGame/Damage"));

            Vector3 _posOffSet = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0);
            // Picks a random point in a 120 by 120 square centred on the anchor: range values 0.5
            // and -0.25 give (30, -15, 0).
            _posOffSet *= 60;

            preDamagePoints.GetComponent<CreatureDamagePoints>().setUp((int)fDamagePoints, _critical, _posOffSet);

            // worldPositionStays false keeps the localPosition that setUp just assigned, so the
            // offset is relative to the anchor.
            preDamagePoints.transform.SetParent(mGODamagePointsAnchor.transform, false);
            mDamagePointsList.Add(preDamagePoints);

            Canvas.ForceUpdateCanvases();
        }
    }

    public void generateCriticalText(string _text)
    {
        if (mGOCriticalPrefab != null)
        {
            mGOCriticalPrefab.GetComponent<CreatureCriticalDamage>().setUp(_text);
        }
    }

    /// <summary>
    /// Resist text reuses the critical text object, so it replaces any critical text on screen and
    /// shares its animation.
    /// </summary>
    public void generateResistText(string _text)
    {
        if (mGOCriticalPrefab != null)
        {
            mGOCriticalPrefab.GetComponent<CreatureCriticalDamage>().setUp(_text);
        }
    }

    public void generateIngredientFeedbackText(string _text, Color _color)
    {
        if (mGOIngredientFeedbackPrefab != null)
        {
            mGOIngredientFeedbackPrefab.GetComponent<CreatureIngredientFeedback>().setUp(_text, _color);
        }
    }
}
