/*
 * Defines list entries for the avatar customizer, one per attribute, each reporting the same eType
 * that the matching customize action uses. A caller runs configure with the entry's value, which
 * stores it and walks the item's own object and its active descendants. Child objects are matched
 * by fixed names to paint a swatch, set a label or cache the object whose image marks selection.
 * setEnabled then swaps that image between a "-selected" and an "-up" resource, so selection can
 * change later without configuring again. clone and translate are left empty in every entry.
 */
using UnityEngine;
using UnityEngine.UI;

// ----------------------------------------------
// Base Class.
public abstract class IScreenAvatarMainCustomizeItem : IScrollBoxItem
{
    // Getter.
    public abstract IScreenAvatarMainCustomizeAction.eType Type { get; }

    // Clone.
    public override void clone(GameObject _go)
    {
    }
}

// ----------------------------------------------
// Eyes Color.
public class ScreenAvatarMainCustomizeItemEyesColor : IScreenAvatarMainCustomizeItem
{
    // Members.
    private Color mEyesColor;

    // Getters.
    public Color EyesColor { get { return mEyesColor; } }
    /// <summary>
    /// Returns E_EYES_COLOR, the same value as the eyes colour action, so items and actions of one
    /// kind can be matched by Type.
    /// </summary>
    public override IScreenAvatarMainCustomizeAction.eType Type { get { return IScreenAvatarMainCustomizeAction.eType.E_EYES_COLOR; } }

    // Configure.
    public void configure(Color _eyesColor)
    {
        // Unlike the other colour items, configure takes no selection flag and caches no frame, so
        // setEnabled must be called separately and searches the children again on every call.
        mEyesColor = _eyesColor;

        // Get all children.
        Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform pTransform in lTransforms)
        {
            // Every child named EyesColorImage is tinted, so several swatches with that name all
            // take the colour; if none exists, only the stored value changes.
            if (pTransform.name == "EyesColorImage")
            {
                // Set color.
                pTransform.GetComponent<Image>().color = _eyesColor;
            }
        }
    }

    // Set enabled: the "Selected" frame shows the selected or up texture, as the other colour items do.
    public void setEnabled(bool _enabled)
    {
        foreach (Transform pTransform in gameObject.GetComponentsInChildren<Transform>())
        {
            // If no child is named Selected nothing changes; if several are, each gets the same
            // texture.
            if (pTransform.name == "Selected")
            {
                pTransform.GetComponent<RawImage>().texture = (Texture)Resources.Load(_enabled ? "UI/Assets/Lists/Avatar Customizer/color-selection-selected" : "UI/Assets/Lists/Avatar Customizer/color-selection-up");
            }
        }
    }

    // Translate
    public override void translate()
    {
    }
}

// ----------------------------------------------
// Genre.
public class ScreenAvatarMainCustomizeItemGenre : IScreenAvatarMainCustomizeItem
{
    // Members.
    private AvatarManager.eGenre mGenre;
    /// <summary>
    /// Cached by configure; stays null until a child named GenreImage is found, and while it is
    /// null setEnabled does nothing.
    /// </summary>
    private GameObject mGOGenreImage = null;

    // Getters.
    public AvatarManager.eGenre Genre { get { return mGenre; } }
    public override IScreenAvatarMainCustomizeAction.eType Type { get { return IScreenAvatarMainCustomizeAction.eType.E_GENRE; } }

    // Configure.
    public void configure(AvatarManager.eGenre _genre, bool _enabled)
    {
        mGenre = _genre;

        // Get all children.
        Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform pTransform in lTransforms)
        {
            if (pTransform.name == "GenreText")
            {
                // Only E_MALE and E_FEMALE set the label; any other genre value leaves the text as
                // it was, while setEnabled would still pick the female images.
                switch (_genre)
                {
                case AvatarManager.eGenre.E_MALE: pTransform.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_MALE"); break;
                case AvatarManager.eGenre.E_FEMALE: pTransform.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_FEMALE"); break;
                }
            }
            else if (pTransform.name == "GenreImage")
            {
                // If several children share this name, the last one visited is kept.
                mGOGenreImage = pTransform.gameObject;
            }
        }

        // Runs after the loop so the image reference is cached before the sprite is chosen.
        setEnabled(_enabled);
    }

    // Set enabled.
    public void setEnabled(bool _enabled)
    {
        if (mGOGenreImage != null)
        {        
            // Image.
            string sGenre = "female";
            // Any genre other than E_MALE maps to "female"; for E_MALE with _enabled true, the
            // sprite loaded is gender-male-selected under the Gender UI folder.
            if (mGenre == AvatarManager.eGenre.E_MALE)
            {
                sGenre = "male";
            }
            if (_enabled)
            {
                mGOGenreImage.GetComponent<Image>().sprite = Resources.Load<Sprite>("Scene/Avatar/Complements/Gender/UI/gender-" + sGenre + "-selected");
            }
            else
            {
                mGOGenreImage.GetComponent<Image>().sprite = Resources.Load<Sprite>("Scene/Avatar/Complements/Gender/UI/gender-" + sGenre + "-up");
            }
        }
    }

    // Translate
    public override void translate()
    {
    }
}

// ----------------------------------------------
// Hair.
public class ScreenAvatarMainCustomizeItemHair : IScreenAvatarMainCustomizeItem
{
    // Members.
    private string mHairType;
    /// <summary>
    /// Base name of the preview image; setEnabled appends "-selected" or "-up" to pick the
    /// resource.
    /// </summary>
    private string mHairImage;
    private GameObject mGOItem;    

    // Getters.
    public string HairType { get { return mHairType; } }
    /// <summary>
    /// Reports E_HAIR, the kind used by the hair action that carries a hair type string.
    /// </summary>
    public override IScreenAvatarMainCustomizeAction.eType Type { get { return IScreenAvatarMainCustomizeAction.eType.E_HAIR; } }

    // Configure.
    public void configure(string _hairType, string _hairImage, bool _enabled)
    {     
        // The hair type is the key read back through HairType; the image name only decides which
        // texture loads.
        mHairType = _hairType;
        mHairImage = _hairImage;

        // Get all children.
        Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform pTransform in lTransforms)
        {            
            // Store item.
            if (pTransform.name == "HairImage")
            {
                mGOItem = pTransform.gameObject;
                // setEnabled is called inside the loop, so if no child is named HairImage the
                // selection state is never applied; if several are, each is painted and the last
                // stays cached.
                setEnabled(_enabled);
            }
        }
    }

    // Set enabled.
    public void setEnabled(bool _enabled)
    {
        if (mGOItem != null)
        {
            // Set image.
            if (_enabled)
            {
                // Example: with mHairImage "bob", enabled loads
                // Scene/Avatar/Complements/Overhead/UI/bob-selected and disabled loads the bob-up
                // image in the same folder. Resources.Load returns null when no asset exists at
                // that path, and the texture is then set to null.
                mGOItem.GetComponent<RawImage>().texture = (Texture)Resources.Load("Scene/Avatar/Complements/Overhead/UI/" + mHairImage + "-selected");
            }
            else
            {
                mGOItem.GetComponent<RawImage>().texture = (Texture)Resources.Load("Scene/Avatar/Complements/Overhead/UI/" + mHairImage + "-up");
            }
        }
    }

    // Translate
    public override void translate()
    {
    }
}

// ----------------------------------------------
// Hair Color.
public class ScreenAvatarMainCustomizeItemHairColor : IScreenAvatarMainCustomizeItem
{
    // Members.
    private Color mHairColor;
    /// <summary>
    /// Reference to the child named Selected, whose texture marks this swatch as chosen; it is null
    /// until configure finds it.
    /// </summary>
    private GameObject mGOSelectedBG = null;

    // Getters.
    public Color HairColor { get { return mHairColor; } }
    public override IScreenAvatarMainCustomizeAction.eType Type { get { return IScreenAvatarMainCustomizeAction.eType.E_HAIR_COLOR; } }

    // Configure.
    public void configure(Color _hairColor, bool _selected)
    {
        mHairColor = _hairColor;

        // Get all children.
        Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform pTransform in lTransforms)
        {
            // Tints the swatch but does not cache it; only the Selected frame is kept for later
            // selection changes.
            if (pTransform.name == "HairColorImage")
            {
                // Set color.
                pTransform.GetComponent<Image>().color = _hairColor;
            }
            else if (pTransform.name == "Selected")
            {
                mGOSelectedBG = pTransform.gameObject;
            }
        }

        // Applied after the loop, so the Selected frame must be among the active children at
        // configure time for the initial state to show.
        setEnabled(_selected);
    }

    // Set enabled.
    public void setEnabled(bool _enabled)
    {
        if (mGOSelectedBG != null)
        {
            // Set image.
            if (_enabled)
            {
                // The colour items share these two frame textures under UI/Assets/Lists/Avatar
                // Customizer, unlike hair and head, which load per-item images.
                mGOSelectedBG.GetComponent<RawImage>().texture = (Texture)Resources.Load("UI/Assets/Lists/Avatar Customizer/color-selection-selected");
            }
            else
            {
                mGOSelectedBG.GetComponent<RawImage>().texture = (Texture)Resources.Load("UI/Assets/Lists/Avatar Customizer/color-selection-up");
            }
        }
    }
    
    // Translate
    public override void translate()
    {
    }
}

// ----------------------------------------------
// Head.
public class ScreenAvatarMainCustomizeItemHead : IScreenAvatarMainCustomizeItem
{
    // Members.
    private string mHeadType;
    /// <summary>
    /// Base name for images under the Head UI folder, with the same suffix rule as the hair item.
    /// </summary>
    private string mHeadImage;
    private GameObject mGOItem;

    // Getters.
    public string HeadType { get { return mHeadType; } }
    public override IScreenAvatarMainCustomizeAction.eType Type { get { return IScreenAvatarMainCustomizeAction.eType.E_HEAD; } }

    // Configure.
    public void configure(string _headType, string _headImage, bool _enabled)
    {     
        mHeadType = _headType;
        mHeadImage = _headImage;

        // Get all children.
        Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform pTransform in lTransforms)
        {            
            // Store item.
            if (pTransform.name == "HeadImage")
            {
                mGOItem = pTransform.gameObject;
                // As with hair, selection is applied only when a HeadImage child is found.
                setEnabled(_enabled);
            }
        }
    }

    // Set enabled.
    public void setEnabled(bool _enabled)
    {
        if (mGOItem != null)
        {
            // Set image.
            if (_enabled)
            {
                // Example: with mHeadImage "round", enabled loads
                // Scene/Avatar/Complements/Head/UI/round-selected.
                mGOItem.GetComponent<RawImage>().texture = (Texture)Resources.Load("Scene/Avatar/Complements/Head/UI/" + mHeadImage + "-selected");
            }
            else
            {
                mGOItem.GetComponent<RawImage>().texture = (Texture)Resources.Load("Scene/Avatar/Complements/Head/UI/" + mHeadImage + "-up");
            }
        }
    }

    // Translate
    public override void translate()
    {
    }
}

// ----------------------------------------------
// Secondary Color.
public class ScreenAvatarMainCustomizeItemSecondaryColor : IScreenAvatarMainCustomizeItem
{
    // Members.
    private Color mSecondaryColor;
    /// <summary>
    /// Same role as the hair colour item's frame reference: null until configure finds a child
    /// named Selected.
    /// </summary>
    private GameObject mGOSelectedBG = null;

    // Getters.
    public Color SecondaryColor { get { return mSecondaryColor; } }
    public override IScreenAvatarMainCustomizeAction.eType Type { get { return IScreenAvatarMainCustomizeAction.eType.E_SECONDARY_COLOR; } }

    // Configure.
    public void configure(Color _secondaryColor, bool _enabled)
    {
        // Stored for the SecondaryColor getter; the swatch child SecondaryColorImage is tinted
        // with the same value below.
        mSecondaryColor = _secondaryColor;

        // Get all children.
        Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform pTransform in lTransforms)
        {
            if (pTransform.name == "SecondaryColorImage")
            {
                // Set color.
                pTransform.GetComponent<Image>().color = _secondaryColor;
            }
            else if (pTransform.name == "Selected")
            {
                mGOSelectedBG = pTransform.gameObject;
            }
        }
        
        setEnabled(_enabled);
    }

    // Set enabled.
    public void setEnabled(bool _enabled)
    {
        if (mGOSelectedBG != null)
        {
            // Set image.
            if (_enabled)
            {
                mGOSelectedBG.GetComponent<RawImage>().texture = (Texture)Resources.Load("UI/Assets/Lists/Avatar Customizer/color-selection-selected");
            }
            else
            {
                mGOSelectedBG.GetComponent<RawImage>().texture = (Texture)Resources.Load("UI/Assets/Lists/Avatar Customizer/color-selection-up");
            }
        }
    }
    
    // Translate
    public override void translate()
    {
    }
}

// ----------------------------------------------
// Skin.
public class ScreenAvatarMainCustomizeItemSkin : IScreenAvatarMainCustomizeItem
{
    // Members.
    private Color mSkinColor;
    /// <summary>
    /// Stored only for the SecondarySkinColor getter; configure paints the swatch with the primary
    /// skin colour alone.
    /// </summary>
    private Color mSecondarySkinColor;
    private GameObject mGOSelectedBG = null;

    // Getters.
    public Color SkinColor { get { return mSkinColor; } }
    public Color SecondarySkinColor { get { return mSecondarySkinColor; } }
    public override IScreenAvatarMainCustomizeAction.eType Type { get { return IScreenAvatarMainCustomizeAction.eType.E_SKIN; } }

    // Configure.
    public void configure(Color _skinColor, Color _secondarySkinColor, bool _enabled)
    {
        mSkinColor = _skinColor;
        mSecondarySkinColor = _secondarySkinColor;

        // Get all children.
        Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();
        // Only the SkinColorImage and Selected children are used; all others are ignored.
        foreach (Transform pTransform in lTransforms)
        {
            if (pTransform.name == "SkinColorImage")
            {
                // Set color.
                pTransform.GetComponent<Image>().color = _skinColor;
            }
            else if (pTransform.name == "Selected")
            {
                mGOSelectedBG = pTransform.gameObject;
            }
        }
        
        setEnabled(_enabled);
    }

    // Set enabled.
    public void setEnabled(bool _enabled)
    {
        // Calls made before configure leave the frame unchanged, as mGOSelectedBG is still null.
        if (mGOSelectedBG != null)
        {
            // Set image.
            if (_enabled)
            {
                mGOSelectedBG.GetComponent<RawImage>().texture = (Texture)Resources.Load("UI/Assets/Lists/Avatar Customizer/color-selection-selected");
            }
            else
            {
                mGOSelectedBG.GetComponent<RawImage>().texture = (Texture)Resources.Load("UI/Assets/Lists/Avatar Customizer/color-selection-up");
            }
        }
    }

    // Translate
    public override void translate()
    {
    }
}
