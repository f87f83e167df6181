/*
 * Defines customization requests, one class per avatar attribute, each holding a single value and
 * naming its kind through Type. Each concrete class hides its parameterless constructor, so the
 * value must be supplied. No setters are declared, so the value cannot change afterwards. A caller
 * can switch on Type and cast to the matching class to read the value, since each eType member is
 * returned by exactly one subclass.
 */
using UnityEngine;

// ----------------------------------------------
// Base Class.
public abstract class IScreenAvatarMainCustomizeAction
{
    // Types.
	public enum eType {
		/// <summary>
		/// Each member pairs with one concrete action class below and with the customize item of
		/// the same kind, whose Type returns the same value.
		/// </summary>
		E_EYES_COLOR,
		E_GENRE,
		E_HAIR,
		E_HAIR_COLOR,
		E_HEAD,
		E_SKIN,
		E_SECONDARY_COLOR
	};

// Getters.
    public abstract eType Type { get; }
}

// ----------------------------------------------
// Eyes Color Type.
public class ScreenAvatarMainCustomizeActionEyesColor : IScreenAvatarMainCustomizeAction
{
    // Members.
    private Color mEyesColor;

    // Constructor.
    private ScreenAvatarMainCustomizeActionEyesColor() {}
    /// <summary>
    /// The eyes colour is stored as passed, alpha included.
    /// </summary>
    public ScreenAvatarMainCustomizeActionEyesColor(Color _color)
    {
        mEyesColor = _color;
    }

    // Getters.
    public override eType Type { get { return eType.E_EYES_COLOR; } }
    public Color EyesColor { get { return mEyesColor; } }
}

// ----------------------------------------------
// Genre Type.
public class ScreenAvatarMainCustomizeActionGenre : IScreenAvatarMainCustomizeAction
{
    // Members.
    private AvatarManager.eGenre mGenre;

    // Constructor.
    private ScreenAvatarMainCustomizeActionGenre() {}
    /// <summary>
    /// Any AvatarManager.eGenre value is stored as passed, without validation.
    /// </summary>
    public ScreenAvatarMainCustomizeActionGenre(AvatarManager.eGenre _genre)
    {
        mGenre = _genre;
    }

    // Getters.
    public override eType Type { get { return eType.E_GENRE; } }
    public AvatarManager.eGenre Genre { get { return mGenre; } }
}

// ----------------------------------------------
// Hair Type.
public class ScreenAvatarMainCustomizeActionHair : IScreenAvatarMainCustomizeAction
{
    // Members.
    private string mHairType;

    // Constructor.
    private ScreenAvatarMainCustomizeActionHair() { }
    /// <summary>
    /// The hair value is a plain string key; nothing checks it here, so null or empty strings are
    /// stored as given.
    /// </summary>
    public ScreenAvatarMainCustomizeActionHair(string _type)
    {
        mHairType = _type;
    }

    // Getters.
    public override eType Type { get { return eType.E_HAIR; } }
    public string HairType { get { return mHairType; } }
}

// ----------------------------------------------
// Hair Color Type.
public class ScreenAvatarMainCustomizeActionHairColor : IScreenAvatarMainCustomizeAction
{
    // Members.
    private Color mHairColor;

    // Constructor.
    private ScreenAvatarMainCustomizeActionHairColor() { }
    public ScreenAvatarMainCustomizeActionHairColor(Color _color)
    {
        mHairColor = _color;
    }

    // Getters.
    public override eType Type { get { return eType.E_HAIR_COLOR; } }
    public Color HairColor { get { return mHairColor; } }
}

// ----------------------------------------------
// Head Type.
public class ScreenAvatarMainCustomizeActionHead : IScreenAvatarMainCustomizeAction
{
    // Members.
    private string mHeadType;
    
    // Constructor.
    private ScreenAvatarMainCustomizeActionHead() { }
    /// <summary>
    /// Like the hair action, the head value is a string key kept unchecked.
    /// </summary>
    public ScreenAvatarMainCustomizeActionHead(string _type)
    {
        mHeadType = _type;
    }
    
    // Getters.
    public override eType Type { get { return eType.E_HEAD; } }
    public string HeadType { get { return mHeadType; } }
}

// ----------------------------------------------
// Secondary Color Type.
public class ScreenAvatarMainCustomizeActionSecondaryColor : IScreenAvatarMainCustomizeAction
{
    // Members.
    private Color mSecondaryColor;

    // Constructor.
    private ScreenAvatarMainCustomizeActionSecondaryColor() { }
    /// <summary>
    /// Holds the colour chosen for the secondary slot; Color is a struct, so later changes to the
    /// caller's variable do not reach this copy.
    /// </summary>
    public ScreenAvatarMainCustomizeActionSecondaryColor(Color _color)
    {
        mSecondaryColor = _color;
    }

    // Getters.
    public override eType Type { get { return eType.E_SECONDARY_COLOR; } }
    public Color SecondaryColor { get { return mSecondaryColor; } }
}

// ----------------------------------------------
// Skin Type.
public class ScreenAvatarMainCustomizeActionSkin : IScreenAvatarMainCustomizeAction
{
    // Members.
    private Color mSkinColor;

    // Constructor.
    private ScreenAvatarMainCustomizeActionSkin() { }
    /// <summary>
    /// Holds only one skin colour, whereas the skin customize item also carries a secondary skin
    /// colour.
    /// </summary>
    public ScreenAvatarMainCustomizeActionSkin(Color _color)
    {
        mSkinColor = _color;
    }

    // Getters.
    public override eType Type { get { return eType.E_SKIN; } }
    public Color SkinColor { get { return mSkinColor; } }
}
