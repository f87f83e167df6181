/*
 * Gives a Button and the graphics under it three looks (normal, pressed and disabled) and swaps
 * between them at runtime. When the object has a Button, Awake adds an EventTrigger that sends
 * PointerDown to OnMouseDown and PointerUp to OnMouseUp. It then builds per-component tables:
 * RawImage textures and Image sprites get a brightened copy and an alpha-reduced copy, and Text
 * components get three alpha values. Sprites are first resampled to 340x120 through ThreadedScale
 * and ColorLerpUnclamped. Press applies slot 1 and release applies slot 0, while Update polls
 * Button.interactable and calls OnEnabledChanged to apply slot 2 or slot 0.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Components are collected with GetComponentsInChildren in Awake, which returns this object's own
/// graphics as well as those of its children.
/// </summary>
public class ButtonModifier : MonoBehaviour
{
    /// <summary>
    /// Each array holds three states in a fixed order: index 0 normal, 1 pressed, 2 disabled.
    /// Entries of any other length are skipped by every state change.
    /// </summary>
    Dictionary<RawImage, Texture2D[]> mRawImages;
    /// <summary>
    /// Uses the same three-slot layout for Image sprites, but every slot, including normal, is a
    /// new sprite built in Awake rather than the sprite the Image started with.
    /// </summary>
    Dictionary<Image, Sprite[]> mSprites;
    /// <summary>
    /// Holds alpha values only, so a state change writes just the alpha channel and keeps each
    /// text's current RGB.
    /// </summary>
    Dictionary<Text, float[]> mTexts;

    /// <summary>
    /// Gates both building the RawImage and Image tables in Awake and applying them in every state
    /// change; if it is turned on after Awake, the tables stay null and the null checks skip them.
    /// </summary>
    [SerializeField]
    private bool Images;

    /// <summary>
    /// Added to each pixel's RGB for the pressed variant, so 0.2 in each channel raises a red of
    /// 0.5 to 0.7; the alpha of this colour is not used.
    /// </summary>
    [SerializeField]
    private Color ColorAddedWhenPressed;
    /// <summary>
    /// Subtracted from each pixel's alpha for the disabled variant, so 0.5 turns an alpha of 1 into
    /// 0.5.
    /// </summary>
    [SerializeField]
    private float AlphaSubstractedWhenDisabled;

    /// <summary>
    /// Gates the Text alpha table in the same way that Images gates the image tables.
    /// </summary>
    [SerializeField]
    private bool Texts;
    /// <summary>
    /// An absolute alpha rather than an offset: 0.6 sets a pressed text's alpha to 0.6 whatever it
    /// was before.
    /// </summary>
    [SerializeField]
    private float AlphaWhenPressed;
    [SerializeField]
    private float AlphaWhenDisabled;

    /// <summary>
    /// Holds the last interactable value seen by Update. Starting at true means a button that
    /// begins interactable triggers no change on the first frame, while one that begins
    /// non-interactable switches to the disabled look on its first Update.
    /// </summary>
    private bool mEnabled = true;
    /// <summary>
    /// Set only at the end of Awake and only when a Button exists; until then Update does nothing.
    /// </summary>
    private bool mInitialized = false;
    /// <summary>
    /// Scratch colour reused by the text loops: Text.color returns a struct copy, so the alpha is
    /// changed on this copy and the whole colour is written back.
    /// </summary>
    private Color mTempColor = Color.white;

    /// <summary>
    /// Wired to PointerDown in Awake; switches every tracked child to its pressed state (index 1).
    /// </summary>
    public void OnMouseDown(BaseEventData eventData)
    {
        if (Images)
        {
            if (mRawImages != null)
            {
                foreach (KeyValuePair<RawImage, Texture2D[]> pair in mRawImages)
                {
                    // pair.Key != null uses Unity's overloaded equality, so a component destroyed
                    // since Awake is skipped instead of being dereferenced.
                    if (pair.Key != null && pair.Key.GetComponent<RawImage>() != null)
                    {
                        if (pair.Value.Length == 3)
                        {
                            // Slot 1 is the brightened copy made in Awake.
                            pair.Key.GetComponent<RawImage>().texture = pair.Value[1];
                        }

                    }
                }
            }

            if (mSprites != null)
            {
                foreach (KeyValuePair<Image, Sprite[]> pair in mSprites)
                {
                    if (pair.Key != null && pair.Key.GetComponent<Image>() != null)
                    {
                        if (pair.Value.Length == 3)
                        {
                            pair.Key.GetComponent<Image>().sprite = pair.Value[1];
                        }

                    }
                }
            }
        }
        // Runs independently of Images; the pressed alpha replaces the text's current alpha
        // outright.
        if (Texts && mTexts!= null)
        {
            foreach (KeyValuePair<Text, float[]> pair in mTexts)
            {
                if (pair.Key != null && pair.Key.GetComponent<Text>() != null)
                {
                    if (pair.Value.Length == 3)
                    {
                        mTempColor = pair.Key.GetComponent<Text>().color;
                        mTempColor.a = pair.Value[1];
                        pair.Key.GetComponent<Text>().color = mTempColor;
                    }

                }
            }
        }
    }

    /// <summary>
    /// Wired to PointerUp; puts every child back to normal (index 0) even if the button went
    /// non-interactable meanwhile.
    /// </summary>
    public void OnMouseUp(BaseEventData eventData)
    {
        if (Images)
        {
            if (mRawImages != null)
            {
                foreach (KeyValuePair<RawImage, Texture2D[]> pair in mRawImages)
                {
                    if (pair.Key != null && pair.Key.GetComponent<RawImage>() != null)
                    {
                        if (pair.Value.Length == 3)
                        {
                            // Slot 0 is the texture the RawImage had in Awake, so release restores
                            // the original asset.
                            pair.Key.GetComponent<RawImage>().texture = pair.Value[0];
                        }
                    }
                }
            }

            if (mSprites != null)
            {
                foreach (KeyValuePair<Image, Sprite[]> pair in mSprites)
                {
                    if (pair.Key != null && pair.Key.GetComponent<Image>() != null)
                    {
                        if (pair.Value.Length == 3)
                        {
                            // For sprites, slot 0 is the resampled 340x120 copy, not the sprite
                            // the Image held before Awake.
                            pair.Key.GetComponent<Image>().sprite = pair.Value[0];
                        }

                    }
                }
            }
        }
        if(Texts && mTexts!= null)
        {
            foreach (KeyValuePair<Text, float[]> pair in mTexts)
            {
                if (pair.Key != null && pair.Key.GetComponent<Text>() != null)
                {
                    if (pair.Value.Length == 3)
                    {
                        mTempColor = pair.Key.GetComponent<Text>().color;
                        mTempColor.a = pair.Value[0];
                        pair.Key.GetComponent<Text>().color = mTempColor;
                    }

                }
            }
        }
    }

    /// <summary>
    /// Non-interactable shows index 2, interactable shows index 0.
    /// </summary>
    public void OnEnabledChanged()
    {
        // Reads mEnabled, which must already hold the new interactable value; Update assigns it
        // before calling this method.
        if (!mEnabled)
        {
            if (Images)
            {
                if (mRawImages != null)
                {
                    foreach (KeyValuePair<RawImage, Texture2D[]> pair in mRawImages)
                    {
                        if (pair.Key != null && pair.Key.GetComponent<RawImage>() != null)
                        {
                            if (pair.Value.Length == 3)
                            {
                                // Slot 2 holds the copy whose alpha was lowered by
                                // AlphaSubstractedWhenDisabled.
                                pair.Key.GetComponent<RawImage>().texture = pair.Value[2];
                            }

                        }
                    }
                }

                if (mSprites != null)
                {
                    foreach (KeyValuePair<Image, Sprite[]> pair in mSprites)
                    {
                        if (pair.Key != null && pair.Key.GetComponent<Image>() != null)
                        {
                            if (pair.Value.Length == 3)
                            {
                                pair.Key.GetComponent<Image>().sprite = pair.Value[2];
                            }
                        }
                    }
                }
            }
            if (Texts && mTexts != null)
            {
                foreach (KeyValuePair<Text, float[]> pair in mTexts)
                {
                    if (pair.Key != null && pair.Key.GetComponent<Text>() != null)
                    {
                        if (pair.Value.Length == 3)
                        {
                            mTempColor = pair.Key.GetComponent<Text>().color;
                            mTempColor.a = pair.Value[2];
                            pair.Key.GetComponent<Text>().color = mTempColor;
                        }

                    }
                }
            }
        }
        else
        {
            // Does the same work as OnMouseUp, so regaining interactability shows the normal look
            // even while the pointer is still held down.
            if (Images)
            {
                if (mRawImages != null)
                {
                    foreach (KeyValuePair<RawImage, Texture2D[]> pair in mRawImages)
                    {
                        if (pair.Key != null && pair.Key.GetComponent<RawImage>() != null)
                        {
                            if (pair.Value.Length == 3)
                            {
                                pair.Key.GetComponent<RawImage>().texture = pair.Value[0];
                            }

                        }
                    }
                }

                if (mSprites != null)
                {
                    foreach (KeyValuePair<Image, Sprite[]> pair in mSprites)
                    {
                        if (pair.Key != null && pair.Key.GetComponent<Image>() != null)
                        {
                            if (pair.Value.Length == 3)
                            {
                                pair.Key.GetComponent<Image>().sprite = pair.Value[0];
                            }
                        }
                    }
                }
            }
            if (Texts && mTexts != null)
            {
                foreach (KeyValuePair<Text, float[]> pair in mTexts)
                {
                    if (pair.Key != null && pair.Key.GetComponent<Text>() != null)
                    {
                        if (pair.Value.Length == 3)
                        {
                            mTempColor = pair.Key.GetComponent<Text>().color;
                            mTempColor.a = pair.Value[0];
                            pair.Key.GetComponent<Text>().color = mTempColor;
                        }

                    }
                }
            }
        }


    }

    /// <summary>
    /// Polls Button.interactable each frame because there is no event for its change; runs only
    /// when Awake found a Button.
    /// </summary>
    void Update()
    {
        if (mInitialized)
        {
            if (GetComponent<Button>().interactable != mEnabled)
            {
                // Assigned before OnEnabledChanged is called, because that method branches on
                // mEnabled.
                mEnabled = GetComponent<Button>().interactable;
                OnEnabledChanged();
            }
        }

    }

    /// <summary>
    /// Bilinear resample of a row-major pixel array. The ratio is (old-1)/new, so with old 100 and
    /// new 340 each target step moves about 0.29 source pixels.
    /// </summary>
    Color[] ThreadedScale(Color[] soruce, int oldWidth, int oldHeight, int newWidth, int newHeight)
    {
        // The output is row-major like the input and holds newWidth*newHeight entries.
        Color[] target = new Color[newWidth * newHeight];

        // oldWidth - 1 is an integer subtraction made before the float division, so old 100 and
        // new 340 give 99/340, about 0.291.
        float x_ratio = 1f / ((float)newWidth / ( oldWidth - 1));
        float y_ratio = 1f / ((float)newHeight / ( oldHeight - 1));
        int oldWidth_var = oldWidth;
        int newWidth_var = newWidth;

        int row = 0;
        int col = 0;
        for (int i = 0; i < newHeight; i++)
        {
            // The source row above the sample point. With old height 40 and new height 120,
            // y_ratio is 39/120 = 0.325, and i = 119 gives 38.675, so row is 38 and the vertical
            // weight is 0.675.
            row = (int)Mathf.Floor(i * y_ratio);
            // yFloor and yCeil are the start offsets of source rows row and row+1 in the flat
            // array.
            int yFloor = row * oldWidth_var;
            int yCeil = (row + 1) * oldWidth_var;

            int targetRow = i * newWidth_var;

            for (int j = 0; j < newWidth_var; j++)
            {
                col = (int)Mathf.Floor(j * x_ratio);
                // The fractional position between columns col and col+1, always in 0 up to but not
                // including 1.
                float xLerp = j * x_ratio - col;
                // Reads col+1 and row+1, so the ratio keeps those reads inside the source for the
                // last row and column.
                target[targetRow + j] = ColorLerpUnclamped(
                    ColorLerpUnclamped(soruce[yFloor + col], soruce[yFloor + col + 1], xLerp),
                    ColorLerpUnclamped(soruce[yCeil + col], soruce[yCeil + col + 1], xLerp),
                    i * y_ratio - row);
            }
        }

        return target;
    }

    /// <summary>
    /// Does not clamp value to 0..1, unlike Color.Lerp.
    /// </summary>
    Color ColorLerpUnclamped(Color c1, Color c2, float value)
    {
        // Interpolates each channel, alpha included; with value 0.25 between 0 and 1, each channel
        // gives 0.25.
        return new Color(c1.r + (c2.r - c1.r) * value,
                         c1.g + (c2.g - c1.g) * value,
                         c1.b + (c2.b - c1.b) * value,
                         c1.a + (c2.a - c1.a) * value);
    }

    // Use this for initialization
    void Awake()
    {

        // Without a Button nothing is set up, and Update, press and release all do nothing.
        if (gameObject.GetComponent<Button>() != null)
        {
            // AddComponent here assumes no EventTrigger is already present; GetComponent below
            // returns the first one found.
            gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerDown;
            entry.callback = new EventTrigger.TriggerEvent();
            UnityEngine.Events.UnityAction<BaseEventData> callback = new UnityEngine.Events.UnityAction<BaseEventData>(OnMouseDown);
            // The PointerDown entry calls OnMouseDown with the event data, which that method does
            // not read.
            entry.callback.AddListener(callback);
            gameObject.GetComponent<EventTrigger>().triggers.Add(entry);
            // A fresh entry object is needed, because changing the first one would alter the
            // PointerDown entry already in the list.
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerUp;
            entry.callback = new EventTrigger.TriggerEvent();
            UnityEngine.Events.UnityAction<BaseEventData> callback1 = new UnityEngine.Events.UnityAction<BaseEventData>(OnMouseUp);
            entry.callback.AddListener(callback1);
            gameObject.GetComponent<EventTrigger>().triggers.Add(entry);

            if (Images)
            {
                mRawImages = new Dictionary<RawImage, Texture2D[]>();
                RawImage[] rawimages = GetComponentsInChildren<RawImage>();
                foreach (RawImage image in rawimages)
                {
                    // A RawImage without a texture gets no entry, so state changes leave it alone.
                    if (image.texture == null)
                    {
                        continue;
                    }

                    // Keeps the original texture as the normal state. The two copies made next
                    // become the pressed and disabled variants.
                    Texture2D tempT = (Texture2D)image.texture;
                    // The copies match the source size and format, and are given mipmaps when the
                    // source had more than one mip level.
                    Texture2D temporalT2D = new Texture2D(image.texture.width, image.texture.height, ((Texture2D)image.texture).format, (((Texture2D)image.texture).mipmapCount > 1));
                    Texture2D temporalT2D1 = new Texture2D(image.texture.width, image.texture.height, ((Texture2D)image.texture).format, (((Texture2D)image.texture).mipmapCount > 1));
                    // Copying raw data needs the source texture to be readable and of the same
                    // format, or the copy fails.
                    temporalT2D.LoadRawTextureData(((Texture2D)image.texture).GetRawTextureData());
                    temporalT2D1.LoadRawTextureData(((Texture2D)image.texture).GetRawTextureData());

                    Color[] colors = temporalT2D.GetPixels();
                    Color[] colors1 = temporalT2D1.GetPixels();

                    int width = image.texture.width;
                    int height = image.texture.height;

                    // j walks columns and k walks rows; j + k*width is the row-major index, so
                    // with width 64 the pixel (3,2) is at 131.
                    for (int j = 0; j < width; j++)
                    {
                        for (int k = 0; k < height; k++)
                        {
                            // Brightens only RGB; alpha is kept.
                            colors[j + k * width] = new Color(colors[j + k * width].r + ColorAddedWhenPressed.r,
                                                            colors[j + k * width].g + ColorAddedWhenPressed.g,
                                                            colors[j + k * width].b + ColorAddedWhenPressed.b,
                                                            colors[j + k * width].a);

                            // Lowers only alpha; values below 0 are not clamped here.
                            colors1[j + k * width] = new Color(colors1[j + k * width].r,
                                                                colors1[j + k * width].g,
                                                                colors1[j + k * width].b,
                                                                colors1[j + k * width].a - AlphaSubstractedWhenDisabled);
                        }
                    }

                    // SetPixels writes the tinted arrays back, and Apply then uploads them so that
                    // the RawImage shows the change.
                    temporalT2D.SetPixels(colors);
                    temporalT2D1.SetPixels(colors1);
                    temporalT2D.Apply();
                    temporalT2D1.Apply();

                    // The order of this array fixes the slot meanings used by the press, release
                    // and enable methods.
                    mRawImages.Add(image, new Texture2D[] { tempT, temporalT2D, temporalT2D1 });
                }

                mSprites = new Dictionary<Image, Sprite[]>();
                // Also returns the Button's own Image when it has a sprite, so the button
                // background is swapped as well.
                Image[] images = GetComponentsInChildren<Image>();
                foreach (Image image in images)
                {
                    if (image.sprite == null)
                    {
                        continue;
                    }

                    // Uses the sprite rect size but copies the whole atlas texture data, so this
                    // matches only when the sprite fills its texture.
                    int originalWidth = (int)image.sprite.rect.width;
                    // These values tell ThreadedScale the source row stride and extent.
                    int originalHeight = (int)image.sprite.rect.height;

                    int width = (int)image.sprite.rect.width;
                    int height = (int)image.sprite.rect.height;

                    // Every generated sprite is fixed at 340x120 whatever the source size.
                    Rect rect = new Rect(0f, 0f, 340f, 120f);
                    // Every generated sprite gets a centre pivot.
                    Vector2 pivot = new Vector2(0.5f, 0.5f);
                    
                    Texture2D tempT = (Texture2D)image.sprite.texture;
                    Texture2D temporalT2D = new Texture2D(width, height, image.sprite.texture.format, (image.sprite.texture.mipmapCount > 1));
                    Texture2D temporalT2D1 = new Texture2D(width, height, image.sprite.texture.format, (image.sprite.texture.mipmapCount > 1));
                    temporalT2D.LoadRawTextureData(image.sprite.texture.GetRawTextureData());
                    temporalT2D1.LoadRawTextureData(image.sprite.texture.GetRawTextureData());

                    Color[] colors = temporalT2D.GetPixels();
                    Color[] colors1 = temporalT2D1.GetPixels();

                    // colors2 becomes normal, colors3 pressed, colors4 disabled, all resampled to
                    // 340x120.
                    Color[] colors2 = ThreadedScale(colors, originalWidth, originalHeight, 340, 120);
                    // colors2 and colors3 are identical resamples; they are kept separate so that
                    // tinting colors3 leaves colors2 untouched for the normal state.
                    Color[] colors3 = ThreadedScale(colors, originalWidth, originalHeight, 340, 120);
                    // Resampled from colors1, which still holds untinted pixels; the alpha is
                    // lowered after scaling.
                    Color[] colors4 = ThreadedScale(colors1, originalWidth, originalHeight, 340, 120);

                    // Tints the resampled 340x120 arrays using their own width and height.
                    width = 340;
                    height = 120;
                    // This is the same tint as for RawImages, applied here over 340 × 120 = 40,800
                    // pixels.
                    for (int j = 0; j < width; j++)
                    {
                        for (int k = 0; k < height; k++)
                        {
                            colors3[j + k * width] = new Color(colors3[j + k * width].r + ColorAddedWhenPressed.r,
                                                            colors3[j + k * width].g + ColorAddedWhenPressed.g,
                                                            colors3[j + k * width].b + ColorAddedWhenPressed.b,
                                                            colors3[j + k * width].a);

                            colors4[j + k * width] = new Color(colors4[j + k * width].r,
                                                                colors4[j + k * width].g,
                                                                colors4[j + k * width].b,
                                                                colors4[j + k * width].a - AlphaSubstractedWhenDisabled);

                        }
                    }

                    // The normal-state texture is created directly at 340x120 with the default
                    // constructor's format and mipmap settings.
                    Texture2D temporalTex2D = new Texture2D(340, 120);

                    // Resize drops the old pixel data; SetPixels refills it with the resampled
                    // arrays just after.
                    temporalT2D.Resize(340, 120);
                    temporalT2D1.Resize(340, 120);

                    // Each array length matches its texture's 340x120 pixel count, which SetPixels
                    // requires.
                    temporalTex2D.SetPixels(colors2);
                    temporalT2D.SetPixels(colors3);
                    temporalT2D1.SetPixels(colors4);
                    temporalTex2D.Apply();
                    temporalT2D.Apply();
                    temporalT2D1.Apply();

                    // Each sprite's rect covers the whole 340x120 texture, so the three sprites
                    // differ only in pixel data.
                    mSprites.Add(image, new Sprite[] {  Sprite.Create(temporalTex2D , rect, pivot),
                                                        Sprite.Create(temporalT2D , rect, pivot),
                                                        Sprite.Create(temporalT2D1 , rect, pivot)});
                }
            }
            if (Texts)
            {
                mTexts = new Dictionary<Text, float[]>();
                // Every Text under this object is tracked, with no skip of the kind the images
                // have.
                Text[] texts = GetComponentsInChildren<Text>();
                foreach (Text text in texts)
                {
                    // The text's current alpha is kept as its normal value; pressed and disabled
                    // alphas come from the inspector.
                    float normalAlpha = text.color.a;
                    float pressedAlpha = AlphaWhenPressed;
                    float disabledAlpha = AlphaWhenDisabled;

                    // Slots 0, 1 and 2 line up with the normal, pressed and disabled indices used
                    // by the image tables.
                    mTexts.Add(text, new float[] { normalAlpha, pressedAlpha, disabledAlpha });
                }
            }


            // Set last so Update starts polling only once all state tables exist.
            mInitialized = true;
        }

    }
}
