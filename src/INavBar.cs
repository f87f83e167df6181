/*
 * Shared base for screen and popup navigation bars. __configure runs once per instance and finds
 * the title, the left and right anchors, and the avatar name input field and its edit button among
 * the children. setRightNavigationItems and setLeftNavigationItems create prefabs for the
 * requested items and record them in paired lists of objects and item kinds; translate,
 * setBackButtonMode, back and getAnchorPoint search those lists. Right items stack leftward and
 * left items rightward from their anchors, each offset by the summed widths of the items already
 * placed. Subclasses choose through IsScreen whether a back button or a close button is created.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class INavBar : MonoBehaviour
{
    /// <summary>
    /// Item kinds a bar can hold. A kind with no case in __createObject for the requested
    /// touchability produces nothing; only soft, hard, energy and tickets have non-touchable
    /// versions.
    /// </summary>
    public enum eItem
    {
        E_SHOP = 0,
        E_CURRENCY_SOFT,
        E_CURRENCY_HARD,
        E_CURRENCY_BUDDY_POINTS,
        E_CURRENCY_ENERGY,
        E_CURRENCY_TICKETS,
        E_CURRENCY_PVP_ENERGY,
        E_HOME,
        E_BACK_BUTTON,
        E_CLOSE_BUTTON
    }

    private GameObject mGORightItemsAnchor;
    private GameObject mGOLeftItemsAnchor;
    private GameObject mGOTitle;
    private GameObject mGOInputField;
    /// <summary>
    /// The object lists match mRightObjects and mLeftObjects index for index, and getAnchorPoint
    /// relies on that pairing.
    /// </summary>
    private List<GameObject> mGORightObjects;
    private List<GameObject> mGOLeftObjects;
    private List<eItem> mRightObjects;
    private List<eItem> mLeftObjects;
    /// <summary>
    /// Makes __configure search the children and create the lists only once. The lists stay null
    /// until then, and the null checks elsewhere cover calls that come earlier.
    /// </summary>
    private bool mInitialized = false;
    /// <summary>
    /// Used by the highlight methods. Set only when a soft or hard currency item is added on the
    /// right.
    /// </summary>
    private GameObject mGOSoftCurrency;
    private GameObject mGOHardCurrency;

    /// <summary>
    /// True for screens, false for popups. __createObject uses it to choose a back button or a
    /// close button.
    /// </summary>
    protected abstract bool IsScreen { get; }

    private string mTitleTID = string.Empty;
    /// <summary>
    /// Captured once in __configure. __endEditing compares the edited name against it.
    /// </summary>
    private string mPreviousName = string.Empty;

    /// <summary>
    /// Swaps the title for the input field: shows the field and makes it accept input, hides the
    /// title by zeroing its alpha, then fills the field with the current avatar name and focuses it
    /// so typing starts at once. The title needs a CanvasGroup for this.
    /// </summary>
    private void __editAvatarName()
    {
        if (mGOInputField != null && mGOTitle != null)
        {
            CanvasGroup inputFieldCanvasGroup = mGOInputField.GetComponent<CanvasGroup>();
            InputField inputField = mGOInputField.GetComponent<InputField>();
            CanvasGroup titleCanvasGroup = mGOTitle.GetComponent<CanvasGroup>();
            if (inputFieldCanvasGroup != null && inputField != null)
            {
                inputFieldCanvasGroup.alpha = 1.0f;
                inputFieldCanvasGroup.interactable = true;
                inputFieldCanvasGroup.blocksRaycasts = true;
                titleCanvasGroup.alpha = 0;
                titleCanvasGroup.interactable = true;
                titleCanvasGroup.blocksRaycasts = true;

                inputField.text = AvatarManager.Instance.Name;
                inputField.Select();
                inputField.ActivateInputField();
            }
        }
    }

    /// <summary>
    /// Runs when editing ends. A name of at least two characters that differs from mPreviousName is
    /// passed to the game flow, so "Al" goes through and "A" does not. In every case the field is
    /// hidden and the title shown again.
    /// </summary>
    private void __endEditing(string _text)
    {
        if (mGOInputField != null && mGOTitle != null)
        {
            if (_text.Length >= 2 && _text != mPreviousName)
            {
                ManagerGameFlow.getThis().addActionProfileName(_text);
            }

            CanvasGroup inputFieldCanvasGroup = mGOInputField.GetComponent<CanvasGroup>();
            InputField inputField = mGOInputField.GetComponent<InputField>();
            CanvasGroup titleCanvasGroup = mGOTitle.GetComponent<CanvasGroup>();
            if (inputFieldCanvasGroup != null && inputField != null)
            {
                inputFieldCanvasGroup.alpha = 0;
                inputFieldCanvasGroup.interactable = false;
                inputFieldCanvasGroup.blocksRaycasts = false;
                titleCanvasGroup.alpha = 1.0f;
                titleCanvasGroup.interactable = false;
                titleCanvasGroup.blocksRaycasts = false;
            }
        }
    }

    /// <summary>
    /// Lets through only ASCII letters and digits. Any other character, such as a space or 'é',
    /// maps to '\0', which InputField drops instead of inserting.
    /// </summary>
    private char __myValidate(char __charToValidate)
    {
        if (__charToValidate >= 'a' && __charToValidate <= 'z')
        {
            return __charToValidate;
        }
        else if (__charToValidate >= 'A' && __charToValidate <= 'Z')
        {
            return __charToValidate;
        }
        else if (__charToValidate >= '0' && __charToValidate <= '9')
        {
            return __charToValidate;
        }

        return '\0';
    }

    protected void __configure()
    {
        if (!mInitialized)
        {
            mPreviousName = AvatarManager.Instance.Name;
            mGORightObjects = new List<GameObject>();
            mGOLeftObjects = new List<GameObject>();
            mRightObjects = new List<eItem>();
            mLeftObjects = new List<eItem>();
            // Children are matched by object name. If two share a name, the one found last in
            // traversal order is kept.
            Transform[] children = this.gameObject.GetComponentsInChildren<Transform>();
            foreach (Transform child in children)
            {
                if (child.name == "RightItems")
                {
                    mGORightItemsAnchor = child.gameObject;
                }
                else if (child.name == "Title")
                {
                    mGOTitle = child.gameObject;
                }
                else if (child.name == "LeftItems")
                {
                    mGOLeftItemsAnchor = child.gameObject;
                }
                else if (child.name == "AvatarNameEditButton")
                {
                    child.GetComponent<Button>().onClick.RemoveListener(__editAvatarName);
                    child.GetComponent<Button>().onClick.AddListener(__editAvatarName);
                }
                else if (child.name == "InputField")
                {
                    mGOInputField = child.gameObject;
                    child.gameObject.GetComponent<InputField>().text = AvatarManager.Instance.Name;
                    // These handlers are attached only here, and the mInitialized guard limits
                    // this block to one run per instance.
                    child.gameObject.GetComponent<InputField>().onEndEdit.AddListener(__endEditing);
                    child.gameObject.GetComponent<InputField>().onValidateInput += delegate (string input, int charIndex, char addedChar)
                    {
                        return __myValidate(addedChar);
                    };
                    child.gameObject.GetComponent<InputField>().characterLimit = GlobalConstants.INPUT_FIELD_CHARACTER_LIMIT_AVATAR_NAME;
                }
            }

            mInitialized = true;
        }
    }

    /// <summary>
    /// Sums the widths of the right items placed so far, skipping null entries. The result becomes
    /// the next item's leftward offset.
    /// </summary>
    protected float __calculateRightOffset()
    {
        float offset = 0.0f;
        if (mGORightObjects != null)
        {
            foreach (GameObject go in mGORightObjects)
            {
                if (go != null)
                {
                    offset += go.GetComponent<RectTransform>().rect.width;
                }
            }
        }
        return offset;
    }

    /// <summary>
    /// Same sum for the left items, used as the next item's rightward offset.
    /// </summary>
    protected float __calculateLeftOffset()
    {
        float offset = 0.0f;
        if (mGOLeftObjects != null)
        {
            foreach (GameObject go in mGOLeftObjects)
            {
                if (go != null)
                {
                    offset += go.GetComponent<RectTransform>().rect.width;
                }
            }
        }
        return offset;
    }

    /// <summary>
    /// Configures first so the title object is known before translating.
    /// </summary>
    public void setTitleTID(string _tid)
    {
        __configure();
        mTitleTID = _tid;
        translate();
    }

    /// <summary>
    /// The title is translated only when a non-empty TID has been set. Each item on either side
    /// that has an IBackButton component is also asked to translate itself.
    /// </summary>
    public void translate()
    {
        if (mTitleTID != string.Empty && mTitleTID != null && mGOTitle != null)
        {
            mGOTitle.GetComponent<Text>().text = TranslationsManager.Instance.get(mTitleTID);
        }

        if (mGORightObjects != null)
        {
            foreach (GameObject go in mGORightObjects)
            {
                if (go != null && go.GetComponent<IBackButton>() != null)
                {
                    go.GetComponent<IBackButton>().translate();
                }
            }
        }

        if (mGOLeftObjects != null)
        {
            foreach (GameObject go in mGOLeftObjects)
            {
                if (go != null && go.GetComponent<IBackButton>() != null)
                {
                    go.GetComponent<IBackButton>().translate();
                }
            }
        }
    }

    /// <summary>
    /// Only the first item with an IBackButton is changed, searching the right side before the
    /// left. With back buttons on both sides, only the right one is updated.
    /// </summary>
    public void setBackButtonMode(IBackButton.eType _type)
    {
        if (mGORightObjects != null)
        {
            foreach (GameObject go in mGORightObjects)
            {
                if (go != null && go.GetComponent<IBackButton>() != null)
                {
                    go.GetComponent<IBackButton>().setMode(_type);
                    return;
                }
            }
        }

        if (mGOLeftObjects != null)
        {
            foreach (GameObject go in mGOLeftObjects)
            {
                if (go != null && go.GetComponent<IBackButton>() != null)
                {
                    go.GetComponent<IBackButton>().setMode(_type);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Searches in the same order as setBackButtonMode and triggers back on the first IBackButton
    /// found.
    /// </summary>
    public void back()
    {
        if (mGORightObjects != null)
        {
            foreach (GameObject go in mGORightObjects)
            {
                if (go != null && go.GetComponent<IBackButton>() != null)
                {
                    go.GetComponent<IBackButton>().back();
                    return;
                }
            }
        }

        if (mGOLeftObjects != null)
        {
            foreach (GameObject go in mGOLeftObjects)
            {
                if (go != null && go.GetComponent<IBackButton>() != null)
                {
                    go.GetComponent<IBackButton>().back();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Returns a new instance of the item's prefab. It returns null for a back button on a popup, a
    /// close button on a screen, and, when not touchable, for shop, buddy points, PVP energy, home,
    /// back and close.
    /// </summary>
    private GameObject __createObject(eItem _item, bool _isTouchable = true)
    {
        if (_isTouchable)
        {
            switch (_item)
            {
                case eItem.E_SHOP:
                    return GameObject.Instantiate((GameObject)Resources.Load(Currency.get2DShopAsset()));
                case eItem.E_CURRENCY_SOFT:
                    return GameObject.Instantiate((GameObject)Resources.Load(Currency.get2DAsset(Currency.eType.E_SOFT)));
                case eItem.E_CURRENCY_HARD:
                    return GameObject.Instantiate((GameObject)Resources.Load(Currency.get2DAsset(Currency.eType.E_HARD)));
                case eItem.E_CURRENCY_ENERGY:
                    return GameObject.Instantiate((GameObject)Resources.Load(Currency.get2DAsset(Currency.eType.E_ENERGY)));
                case eItem.E_CURRENCY_PVP_ENERGY:
                    return GameObject.Instantiate((GameObject)Resources.Load(Currency.get2DAsset(Currency.eType.E_PVP_ENERGY)));
                case eItem.E_CURRENCY_BUDDY_POINTS:
                    return GameObject.Instantiate((GameObject)Resources.Load(Currency.get2DAsset(Currency.eType.E_BUDDY_POINTS)));
                case eItem.E_CURRENCY_TICKETS:
                    return GameObject.Instantiate((GameObject)Resources.Load(Currency.get2DAsset(Currency.eType.E_TICKETS)));
                case eItem.E_HOME:
                    return GameObject.Instantiate((GameObject)Resources.Load("UI/Prefabs/Currencies/Home"));
                case eItem.E_BACK_BUTTON:
                    return IsScreen ? GameObject.Instantiate((GameObject)Resources.Load("UI/Prefabs/Navigation/ButtonsBackClose/BackButton")) : null;
                case eItem.E_CLOSE_BUTTON:
                    return IsScreen ? null : GameObject.Instantiate((GameObject)Resources.Load("UI/Prefabs/Navigation/ButtonsBackClose/ButtonClosePopup"));
            }
        }
        else
        {
            switch (_item)
            {
                case eItem.E_CURRENCY_SOFT:
                    return GameObject.Instantiate((GameObject)Resources.Load(Currency.get2DAssetNoTouchable(Currency.eType.E_SOFT)));
                case eItem.E_CURRENCY_HARD:
                    return GameObject.Instantiate((GameObject)Resources.Load(Currency.get2DAssetNoTouchable(Currency.eType.E_HARD)));
                case eItem.E_CURRENCY_ENERGY:
                    return GameObject.Instantiate((GameObject)Resources.Load(Currency.get2DAssetNoTouchable(Currency.eType.E_ENERGY)));
                case eItem.E_CURRENCY_TICKETS:
                    return GameObject.Instantiate((GameObject)Resources.Load(Currency.get2DAssetNoTouchable(Currency.eType.E_TICKETS)));
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the world position of the first item of that kind, right side before left, or
    /// Vector3.zero if there is none. Kind and object are read from the paired lists at the same
    /// index.
    /// </summary>
    public Vector3 getAnchorPoint(eItem _type)
    {
        if (mRightObjects != null && mGORightObjects != null)
        {
            for (int i = 0; i < mRightObjects.Count; i++)
            {
                if (mRightObjects[i] == _type)
                {
                    return mGORightObjects[i].transform.position;
                }
            }
        }

        if (mLeftObjects != null && mGOLeftObjects != null)
        {
            for (int i = 0; i < mLeftObjects.Count; i++)
            {
                if (mLeftObjects[i] == _type)
                {
                    return mGOLeftObjects[i].transform.position;
                }
            }
        }

        return Vector3.zero;
    }

    /// <summary>
    /// New items are added after any already on the right, so a second call extends the bar rather
    /// than replacing it.
    /// </summary>
    public void setRightNavigationItems(eItem[] _rightItems, bool _isTouchable = true)
    {
        __configure();
        if (mRightObjects != null && mGORightObjects != null && mGORightItemsAnchor != null && _rightItems != null)
        {
            foreach (eItem eItem in _rightItems)
            {
                GameObject go = __createObject(eItem, _isTouchable);
                if (go != null)
                {
                    // A touchable item sits at minus the width already placed. A non-touchable
                    // item recomputes the offset after adding itself, so its own width is
                    // included. With 100 already placed and a new item 80 wide, a touchable item
                    // lands at x = -100 and a non-touchable one at x = -180.
                    float offset = __calculateRightOffset();

                    if (!_isTouchable)
                    {
                        mGORightObjects.Add(go);
                        mRightObjects.Add(eItem);
                        offset = __calculateRightOffset();
                    }
                    else
                    {
                        mGORightObjects.Add(go);
                        mRightObjects.Add(eItem);
                    }
                    // Passing false keeps the prefab's local position, rotation and scale values
                    // under the anchor instead of preserving its world placement.
                    go.transform.SetParent(mGORightItemsAnchor.transform, false);
                    go.transform.localPosition = new Vector3(-offset, 0.0f, 0.0f);
                    if (eItem == eItem.E_CURRENCY_SOFT)
                    {
                        mGOSoftCurrency = go;
                    }
                    else if (eItem == eItem.E_CURRENCY_HARD)
                    {
                        mGOHardCurrency = go;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Left items are always created touchable and placed at positive offsets, so items 60 and 90
    /// wide put the third item at x = 150.
    /// </summary>
    public void setLeftNavigationItems(eItem[] _leftItems)
    {
        __configure();
        if (mLeftObjects != null && mGOLeftObjects != null && mGOLeftItemsAnchor != null && _leftItems != null)
        {
            foreach (eItem eItem in _leftItems)
            {
                GameObject go = __createObject(eItem, true);
                if (go != null)
                {
                    float offset = __calculateLeftOffset();
                    go.transform.SetParent(mGOLeftItemsAnchor.transform, false);
                    go.transform.localPosition = new Vector3(offset, 0.0f, 0.0f);
                    mGOLeftObjects.Add(go);
                    mLeftObjects.Add(eItem);

                    // A back button added on the left is given the left anchor as its
                    // currentParent.
                    if (eItem == eItem.E_BACK_BUTTON)
                    {
                        IBackButton iBackButton = go.GetComponent<IBackButton>();
                        if (iBackButton != null)
                        {
                            iBackButton.currentParent = mGOLeftItemsAnchor.transform;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the soft currency's highlight coroutine on this component. mGOSoftCurrency is set only
    /// after setRightNavigationItems has added a soft currency item.
    /// </summary>
    public void hightlightSoftCurrency(float _time, float _delay, float _timeBetweenFades)
    {
        if (mGORightObjects != null)
        {
            StartCoroutine(mGOSoftCurrency.GetComponent<CurrencySoft>().highlightValue(_time, _delay, _timeBetweenFades));
        }
    }

    /// <summary>
    /// Same as the soft version, using the hard currency item added on the right.
    /// </summary>
    public void hightlightHardCurrency(float _time, float _delay, float _timeBetweenFades)
    {
        if (mGORightObjects != null)
        {
            StartCoroutine(mGOHardCurrency.GetComponent<CurrencyHard>().highlightValue(_time, _delay, _timeBetweenFades));
        }
    }
}
