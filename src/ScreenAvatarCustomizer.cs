/*
 * Drives a Unity UI screen where the player edits an avatar's genre, head, hair model and four
 * colours against a live 3D preview. Edits go into temporary values held on the AvatarManager
 * singleton. Each category button rebuilds either the left scroll list (genre, head, hair) or the
 * right one (colours). Clicking a list item goes through changeAvatar, which updates the temp
 * value, the Canvas3DAvatar preview and the item highlights, while a basic/advanced toggle adds or
 * removes an instantiated ColorPicker whose callbacks write the same temp colours. configure must
 * run first: it copies the saved values into the temps, wires the buttons it finds by child name
 * and opens the skin category; __save copies the temps back, and leaving with edits asks whether
 * to save.
 */
using SimpleJSON;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ScreenAvatarCustomizer : IScreen
{
	/// <summary>
	/// Basic shows only the preset colour swatches; advanced adds the free ColorPicker. The field
	/// defaults to E_BASIC, so the screen opens in basic mode.
	/// </summary>
	private enum eColorMode
	{
		E_BASIC,
		E_ADVANCED
	}

	/// <summary>
	/// Names the temporary colour a picker rebuilt by __configureMode will write to.
	/// </summary>
	private enum eColorPickerMode
	{
		E_EYES,
		E_HAIR,
		E_SKIN,
		E_SECONDARY,
		E_NONE
	}

	/// <summary>
	/// Starts at E_NONE and stays E_NONE while a non-colour category is open, which stops
	/// __configureMode from creating a picker there.
	/// </summary>
	private ScreenAvatarCustomizer.eColorPickerMode mColorPickerMode = ScreenAvatarCustomizer.eColorPickerMode.E_NONE;

	/// <summary>
	/// 3D preview, added as a component on the AvatarCenter child during configure. Most methods
	/// dereference it without a check, so configure must have found that child.
	/// </summary>
	private Canvas3DAvatar mCanvas3D;

	/// <summary>
	/// Category button currently enlarged with its arrow shown. __makeButtonBig reassigns it, and
	/// each select method unmarks the previous button through it.
	/// </summary>
	private GameObject mGOSelected;

	/// <summary>
	/// The left list holds genre, head or hair items and the right list holds colour swatches. The
	/// fill methods replace them, and both may be null before the first fill.
	/// </summary>
	private UIScrollList mLeftScrollBox;

	private UIScrollList mRightScrollBox;

	/// <summary>
	/// Translation keys for the left and right panel titles; translate hides a title whose key is
	/// empty.
	/// </summary>
	private string mCurrentLeftTID = string.Empty;

	private string mCurrentRightTID = string.Empty;

	private GameObject mGOSelectedColor;

	private GameObject mGOColorOptionsExpander;

	/// <summary>
	/// Instantiated ColorPicker prefab parented under mGOColorPickerAnchor. It exists only while
	/// advanced mode and a colour list are both active.
	/// </summary>
	private GameObject mGOColorPicker;

	private GameObject mGOColorPickerAnchor;

	private bool mColorPickerUsed;

	/// <summary>
	/// True while a colour category's list is shown. In advanced mode, __configureMode creates a
	/// picker only when this is set.
	/// </summary>
	private bool mPickerColorNeeded;

	/// <summary>
	/// Set by any edit (list click, picker change or randomise). __back reads it to decide whether
	/// to ask before leaving.
	/// </summary>
	private bool mChangesMade;

	/// <summary>
	/// Colour a picker is seeded with when __configureMode recreates it. Fill methods and colour
	/// list clicks update it; picker changes do not.
	/// </summary>
	private Color mLastColor;

	private ScreenAvatarCustomizer.eColorMode mColorMode;

	private GameObject mGOGenreButton;

	private GameObject mGOHeadButton;

	private GameObject mGOHairButton;

	private GameObject mGOSkinButton;

	private GameObject mGOHairColorButton;

	private GameObject mGOEyesColorButton;

	private GameObject mGOSecondaryColorButton;

	private Button mBtnConfirmButton;

	private Button mBtnRandomButton;

	private VisualFXManager mFXs;

	private VisualFXManager mArrowsFXs;

	/// <summary>
	/// Target scales for the 0.2-second linear tweens that shrink the previously selected category
	/// button and enlarge the new one.
	/// </summary>
	private Vector3 SMALL_SCALE = new Vector3(0.75f, 0.75f, 0.75f);

	private Vector3 BIG_SCALE = Vector3.one;

	private GameObject mGOLeftTitle;

	private GameObject mGORightTitle;

	/// <summary>
	/// These temp properties read and write the AvatarManager singleton rather than fields of this
	/// screen, so unsaved edits live there. configure overwrites them from the saved values, and
	/// __save copies them back.
	/// </summary>
	private AvatarManager.eGenre mTempAvatarGenre
	{
		get
		{
			return AvatarManager.Instance.TempGenre;
		}
		set
		{
			AvatarManager.Instance.TempGenre = value;
		}
	}

	private string mTempAvatarHead
	{
		get
		{
			return AvatarManager.Instance.TempHead;
		}
		set
		{
			AvatarManager.Instance.TempHead = value;
		}
	}

	private string mTempAvatarOverhead
	{
		get
		{
			return AvatarManager.Instance.TempOverhead;
		}
		set
		{
			AvatarManager.Instance.TempOverhead = value;
		}
	}

	private Color mTempAvatarSkinColor
	{
		get
		{
			return AvatarManager.Instance.TempSkinColor;
		}
		set
		{
			AvatarManager.Instance.TempSkinColor = value;
		}
	}

	private Color mTempAvatarHairColor
	{
		get
		{
			return AvatarManager.Instance.TempHairColor;
		}
		set
		{
			AvatarManager.Instance.TempHairColor = value;
		}
	}

	private Color mTempAvatarEyesColor
	{
		get
		{
			return AvatarManager.Instance.TempEyesColor;
		}
		set
		{
			AvatarManager.Instance.TempEyesColor = value;
		}
	}

	private Color mTempAvatarSecondaryColor
	{
		get
		{
			return AvatarManager.Instance.TempSecondaryColor;
		}
		set
		{
			AvatarManager.Instance.TempSecondaryColor = value;
		}
	}

	public override string NavBar
	{
		get
		{
			return "ScreenNavigationBarAvatarCustomizer";
		}
	}

	public override INavBar.eItem[] RightNavBarComponents
	{
		get
		{
			return new INavBar.eItem[]
			{
				INavBar.eItem.E_CURRENCY_HARD,
				INavBar.eItem.E_CURRENCY_SOFT
			};
		}
	}

	public override INavBar.eItem[] LeftNavBarComponents
	{
		get
		{
			return new INavBar.eItem[]
			{
				INavBar.eItem.E_BACK_BUTTON
			};
		}
	}

	/// <summary>
	/// Back goes through __back so that unsaved changes can trigger the save prompt.
	/// </summary>
	public override Action BackCallback
	{
		get
		{
			return new Action(this.__back);
		}
	}

	/// <summary>
	/// Loaded when each scroll list is either absent or loaded, and the preview exists and is
	/// loaded. A missing preview always means not loaded.
	/// </summary>
	public override bool IsFullyLoaded
	{
		get
		{
			return ((this.mLeftScrollBox == null || this.mLeftScrollBox.Loaded) && (this.mRightScrollBox == null || this.mRightScrollBox.Loaded)) && (this.mCanvas3D != null && this.mCanvas3D.Loaded);
		}
	}

	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{
		get
		{
			return ManagerBack.eBackSecondaryAction.E_NONE;
		}
	}

	/// <summary>
	/// Randomises genre, skin, hair and eyes colours, hair model and head; the secondary colour is
	/// left as it is. Genre is drawn first because the hair and head pools are counted and indexed
	/// per genre.
	/// </summary>
	private void __random()
	{
		// Integer Range excludes the maximum, so index is 0..99, which holds 50 even values. An
		// even draw picks male and an odd one female, an even split.
		int index = UnityEngine.Random.Range(0, 100);
		if (index % 2 == 0)
		{
			this.mTempAvatarGenre = AvatarManager.eGenre.E_MALE;
		}
		else
		{
			this.mTempAvatarGenre = AvatarManager.eGenre.E_FEMALE;
		}
		// Each colour index runs from 0 up to the preset count, exclusive, so every preset is a
		// possible result.
		index = UnityEngine.Random.Range(0, AvatarConfigurations.Instance.CountSkinColors);
		this.mTempAvatarSkinColor = AvatarConfigurations.Instance.getSkinColorAt(index);
		index = UnityEngine.Random.Range(0, AvatarConfigurations.Instance.CountHairColors);
		this.mTempAvatarHairColor = AvatarConfigurations.Instance.getHairColorAt(index);
		index = UnityEngine.Random.Range(0, AvatarConfigurations.Instance.CountEyesColors);
		this.mTempAvatarEyesColor = AvatarConfigurations.Instance.getEyesColorAt(index);
		// Hair and head come from the pool of the genre just drawn. The stored value is the
		// entry's Model string.
		index = UnityEngine.Random.Range(0, AvatarConfigurations.Instance.countHairsForGenre(this.mTempAvatarGenre));
		this.mTempAvatarOverhead = AvatarConfigurations.Instance.getHairAt(this.mTempAvatarGenre, index).Model;
		index = UnityEngine.Random.Range(0, AvatarConfigurations.Instance.countHeadsForGenre(this.mTempAvatarGenre));
		this.mTempAvatarHead = AvatarConfigurations.Instance.getHeadAt(this.mTempAvatarGenre, index).Model;
		// Rebuilds the list being shown so its content and highlights match the new values. The
		// first item of the left list, or failing that the right list, tells which category is
		// open, and only the types in the switch are refilled.
		GameObject firstItem = null;
		if (this.mLeftScrollBox != null)
		{
			firstItem = this.mLeftScrollBox.getAt(0);
		}
		if (firstItem == null && this.mRightScrollBox != null)
		{
			firstItem = this.mRightScrollBox.getAt(0);
		}
		if (firstItem != null)
		{
			IScreenAvatarMainCustomizeItem firstItemInfo = firstItem.GetComponent<IScreenAvatarMainCustomizeItem>();
			switch (firstItemInfo.Type)
			{
			case IScreenAvatarMainCustomizeAction.eType.E_SKIN:
				this.__fillSkinContent();
				break;
			case IScreenAvatarMainCustomizeAction.eType.E_HAIR_COLOR:
				this.__fillHairColorContent();
				break;
			case IScreenAvatarMainCustomizeAction.eType.E_HEAD:
				this.__fillHeadContent();
				break;
			case IScreenAvatarMainCustomizeAction.eType.E_HAIR:
				this.__fillHairContent();
				break;
			case IScreenAvatarMainCustomizeAction.eType.E_GENRE:
				this.__fillGenreContent();
				break;
			case IScreenAvatarMainCustomizeAction.eType.E_SECONDARY_COLOR:
				this.__fillSecondaryColorContent();
				break;
			}
		}
		// Rebuilds the preview with the new values and resets it to a full-body front view.
		this.mCanvas3D.configureScene(this.mTempAvatarGenre, this.mTempAvatarHead, this.mTempAvatarOverhead, this.mTempAvatarSkinColor, this.mTempAvatarHairColor, this.mTempAvatarEyesColor, this.mTempAvatarSecondaryColor, 1);
		this.mCanvas3D.front();
		this.mCanvas3D.showPart(AnimatorManager.ePartToShow.E_ALL, 0f);
		this.mCanvas3D.initPos(0f);
		this.mChangesMade = true;
	}

	/// <summary>
	/// Saves the temp values to the avatar, then changes to the avatar state with __backDone as the
	/// callback that closes this screen.
	/// </summary>
	private void __confirm()
	{
		__save();
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_AVATAR, new Action(this.__backDone), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
	}

	/// <summary>
	/// The "yes" action of the prompt opened by __back. It does the same save and state change as
	/// __confirm.
	/// </summary>
	private void __saveAndBack()
	{
		__save();
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_AVATAR, new Action(this.__backDone), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
	}

	/// <summary>
	/// The "no" action of the save prompt. It leaves the screen and its edits as they are.
	/// </summary>
	private void __nothing()
	{
	}

	/// <summary>
	/// With no edits it leaves at once without saving. Otherwise it asks whether to save: yes saves
	/// and leaves, no does nothing.
	/// </summary>
	private void __back()
	{
		if (!this.mChangesMade)
		{
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_AVATAR, new Action(this.__backDone), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
		}
		else
		{
			ManagerGameFlow.getThis().openConfirmPopup(new Action(this.__saveAndBack), new Action(this.__nothing), "TID_SAVE_AVATAR_CHANGES_QUESTION");
		}
	}

	private void __backDone()
	{
		this.close();
	}

	/// <summary>
	/// Click handler for items in both lists. It reads the item's Type, then the matching item
	/// component, stores the value in a temp property, refreshes the preview, sets mChangesMade and
	/// re-marks the list so only the matching item is enabled. Nothing happens before the preview
	/// exists.
	/// </summary>
	private void changeAvatar(GameObject _go)
	{
		if (this.mCanvas3D != null)
		{
			if (_go.GetComponent<IScreenAvatarMainCustomizeItem>().Type == IScreenAvatarMainCustomizeAction.eType.E_GENRE)
			{
				// Changing genre also resets head and hair to model "1", whatever was chosen
				// before.
				this.mTempAvatarGenre = _go.GetComponent<ScreenAvatarMainCustomizeItemGenre>().Genre;
				this.mTempAvatarHead = (this.mTempAvatarOverhead = "1");
				this.mCanvas3D.configureScene(this.mTempAvatarGenre, this.mTempAvatarHead, this.mTempAvatarOverhead, this.mTempAvatarSkinColor, this.mTempAvatarHairColor, this.mTempAvatarEyesColor, this.mTempAvatarSecondaryColor, 1);
				this.mCanvas3D.front();
				this.mCanvas3D.showPart(AnimatorManager.ePartToShow.E_ALL, 0f);
				this.mCanvas3D.initPos(0f);
				this.mChangesMade = true;
				if (this.mLeftScrollBox != null)
				{
					for (int i = 0; i < this.mLeftScrollBox.Count; i++)
					{
						GameObject item = this.mLeftScrollBox.getAt(i);
						if (item != null)
						{
							// Item i is enabled when i equals the genre's enum value, so the genre
							// list has to be in eGenre order.
							item.GetComponent<ScreenAvatarMainCustomizeItemGenre>().setEnabled(i == (int)this.mTempAvatarGenre);
						}
					}
				}
				// Swaps the genre, skin and hair colour button icons to the new genre's set.
				this.__reloadIcons();
			}
			else if (_go.GetComponent<IScreenAvatarMainCustomizeItem>().Type == IScreenAvatarMainCustomizeAction.eType.E_HAIR)
			{
				this.mTempAvatarOverhead = _go.GetComponent<ScreenAvatarMainCustomizeItemHair>().HairType;
				this.mCanvas3D.configureScene(this.mTempAvatarGenre, this.mTempAvatarHead, this.mTempAvatarOverhead, this.mTempAvatarSkinColor, this.mTempAvatarHairColor, this.mTempAvatarEyesColor, this.mTempAvatarSecondaryColor, 1);
				// Hair edits show a close, 45-degree back view with the top-priority parts; head
				// edits below use the front view.
				this.mCanvas3D.back45();
				this.mCanvas3D.showPart(AnimatorManager.ePartToShow.E_TOP_PRIORITY, 0f);
				this.mCanvas3D.near(0f);
				this.mChangesMade = true;
				if (this.mLeftScrollBox != null)
				{
					for (int j = 0; j < this.mLeftScrollBox.Count; j++)
					{
						GameObject item = this.mLeftScrollBox.getAt(j);
						if (item != null)
						{
							// Item j stands for model j+1, so the item whose 1-based position as a
							// string equals the chosen model is enabled. For example, overhead "3"
							// enables the item at index 2.
							item.GetComponent<ScreenAvatarMainCustomizeItemHair>().setEnabled((j + 1).ToString() == this.mTempAvatarOverhead);
						}
					}
				}
			}
			else if (_go.GetComponent<IScreenAvatarMainCustomizeItem>().Type == IScreenAvatarMainCustomizeAction.eType.E_HEAD)
			{
				this.mTempAvatarHead = _go.GetComponent<ScreenAvatarMainCustomizeItemHead>().HeadType;
				this.mCanvas3D.configureScene(this.mTempAvatarGenre, this.mTempAvatarHead, this.mTempAvatarOverhead, this.mTempAvatarSkinColor, this.mTempAvatarHairColor, this.mTempAvatarEyesColor, this.mTempAvatarSecondaryColor, 1);
				this.mCanvas3D.front();
				this.mCanvas3D.showPart(AnimatorManager.ePartToShow.E_TOP_PRIORITY, 0f);
				this.mCanvas3D.near(0f);
				this.mChangesMade = true;
				if (this.mLeftScrollBox != null)
				{
					for (int k = 0; k < this.mLeftScrollBox.Count; k++)
					{
						GameObject item = this.mLeftScrollBox.getAt(k);
						if (item != null)
						{
							item.GetComponent<ScreenAvatarMainCustomizeItemHead>().setEnabled((k + 1).ToString() == this.mTempAvatarHead);
						}
					}
				}
			}
			else if (_go.GetComponent<IScreenAvatarMainCustomizeItem>().Type == IScreenAvatarMainCustomizeAction.eType.E_SKIN)
			{
				// Skin swatches expose their value as SecondarySkinColor, which becomes the temp
				// skin colour.
				this.mTempAvatarSkinColor = _go.GetComponent<ScreenAvatarMainCustomizeItemSkin>().SecondarySkinColor;
				this.mLastColor = this.mTempAvatarSkinColor;
				// With a picker open, the colour goes to the picker instead of straight to the
				// preview; without one, the preview is coloured directly. mLastColor keeps the
				// pick so a later picker starts from it.
				if (this.mGOColorPicker != null)
				{
					this.mGOColorPicker.GetComponent<ColorPicker>().setColor(this.mTempAvatarSkinColor);
				}
				else
				{
					this.mCanvas3D.setSkinColor(this.mTempAvatarSkinColor);
				}
				this.mChangesMade = true;
				if (this.mRightScrollBox != null)
				{
					for (int l = 0; l < this.mRightScrollBox.Count; l++)
					{
						GameObject item = this.mRightScrollBox.getAt(l);
						if (item != null)
						{
							ScreenAvatarMainCustomizeItemSkin skinItem = item.GetComponent<ScreenAvatarMainCustomizeItemSkin>();
							// Swatches are matched by Color equality, so only a swatch equal to
							// the new value stays enabled. A colour set from the picker may match
							// none.
							skinItem.setEnabled(skinItem.SecondarySkinColor == this.mTempAvatarSkinColor);
						}
					}
				}
			}
			else if (_go.GetComponent<IScreenAvatarMainCustomizeItem>().Type == IScreenAvatarMainCustomizeAction.eType.E_HAIR_COLOR)
			{
				// Same flow as skin, for hair colour.
				this.mTempAvatarHairColor = _go.GetComponent<ScreenAvatarMainCustomizeItemHairColor>().HairColor;
				this.mLastColor = this.mTempAvatarHairColor;
				if (this.mGOColorPicker != null)
				{
					this.mGOColorPicker.GetComponent<ColorPicker>().setColor(this.mTempAvatarHairColor);
				}
				else
				{
					this.mCanvas3D.setHairColor(this.mTempAvatarHairColor);
				}
				this.mChangesMade = true;
				if (this.mRightScrollBox != null)
				{
					for (int m = 0; m < this.mRightScrollBox.Count; m++)
					{
						GameObject item = this.mRightScrollBox.getAt(m);
						if (item != null)
						{
							ScreenAvatarMainCustomizeItemHairColor hairColorItem = item.GetComponent<ScreenAvatarMainCustomizeItemHairColor>();
							hairColorItem.setEnabled(hairColorItem.HairColor == this.mTempAvatarHairColor);
						}
					}
				}
			}
			else if (_go.GetComponent<IScreenAvatarMainCustomizeItem>().Type == IScreenAvatarMainCustomizeAction.eType.E_EYES_COLOR)
			{
				// Same flow as skin, for eyes colour.
				this.mTempAvatarEyesColor = _go.GetComponent<ScreenAvatarMainCustomizeItemEyesColor>().EyesColor;
				this.mLastColor = this.mTempAvatarEyesColor;
				if (this.mGOColorPicker != null)
				{
					this.mGOColorPicker.GetComponent<ColorPicker>().setColor(this.mTempAvatarEyesColor);
				}
				else
				{
					this.mCanvas3D.setEyesColor(this.mTempAvatarEyesColor);
				}
				this.mChangesMade = true;
				if (this.mRightScrollBox != null)
				{
					for (int n = 0; n < this.mRightScrollBox.Count; n++)
					{
						GameObject item = this.mRightScrollBox.getAt(n);
						if (item != null)
						{
							ScreenAvatarMainCustomizeItemEyesColor eyesColorItem = item.GetComponent<ScreenAvatarMainCustomizeItemEyesColor>();
							eyesColorItem.setEnabled(eyesColorItem.EyesColor == this.mTempAvatarEyesColor);
						}
					}
				}
			}
			else if (_go.GetComponent<IScreenAvatarMainCustomizeItem>().Type == IScreenAvatarMainCustomizeAction.eType.E_SECONDARY_COLOR)
			{
				// Same flow as skin, for the secondary colour.
				this.mTempAvatarSecondaryColor = _go.GetComponent<ScreenAvatarMainCustomizeItemSecondaryColor>().SecondaryColor;
				this.mLastColor = this.mTempAvatarSecondaryColor;
				if (this.mGOColorPicker != null)
				{
					this.mGOColorPicker.GetComponent<ColorPicker>().setColor(this.mTempAvatarSecondaryColor);
				}
				else
				{
					this.mCanvas3D.setSecondaryColor(this.mTempAvatarSecondaryColor);
				}
				this.mChangesMade = true;
				if (this.mRightScrollBox != null)
				{
					for (int i = 0; i < this.mRightScrollBox.Count; i++)
					{
						GameObject item = this.mRightScrollBox.getAt(i);
						if (item != null)
						{
							ScreenAvatarMainCustomizeItemSecondaryColor secondaryColorItem = item.GetComponent<ScreenAvatarMainCustomizeItemSecondaryColor>();
							secondaryColorItem.setEnabled(secondaryColorItem.SecondaryColor == this.mTempAvatarSecondaryColor);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Picker callback for skin. It writes the temp value and colours the preview directly, without
	/// touching the list highlights or mLastColor.
	/// </summary>
	private void skinColorChanged(Color _skinColor)
	{
		this.mColorPickerUsed = true;
		this.mTempAvatarSkinColor = _skinColor;
		this.mCanvas3D.setSkinColor(_skinColor);
		this.mChangesMade = true;
	}

	/// <summary>
	/// Same pattern as skinColorChanged for hair; eyes and secondary follow below. __configureMode
	/// chooses which of these the picker calls from mColorPickerMode.
	/// </summary>
	private void hairColorChanged(Color _hairColor)
	{
		this.mColorPickerUsed = true;
		this.mTempAvatarHairColor = _hairColor;
		this.mCanvas3D.setHairColor(_hairColor);
		this.mChangesMade = true;
	}

	private void eyesColorChanged(Color _eyesColor)
	{
		this.mColorPickerUsed = true;
		this.mTempAvatarEyesColor = _eyesColor;
		this.mCanvas3D.setEyesColor(_eyesColor);
		this.mChangesMade = true;
	}

	private void secondaryColorChanged(Color _secondaryColor)
	{
		this.mColorPickerUsed = true;
		this.mTempAvatarSecondaryColor = _secondaryColor;
		this.mCanvas3D.setSecondaryColor(_secondaryColor);
		this.mChangesMade = true;
	}

	/// <summary>
	/// Shrinks from BIG_SCALE to SMALL_SCALE over 0.2 s and leaves mGOSelected unchanged.
	/// </summary>
	private void __makeButtonSmall(GameObject _button)
	{
		this.mFXs.addScale(_button, 0.2f, 0f, IEaseFunction.eType.E_LINEAL, false, false, this.BIG_SCALE, this.SMALL_SCALE, ICrono.eType.E_FIXED);
	}

	/// <summary>
	/// Records the button as selected before growing it. The select methods rely on this when they
	/// mark mGOSelected right after.
	/// </summary>
	private void __makeButtonBig(GameObject _button)
	{
		this.mGOSelected = _button;
		this.mFXs.addScale(_button, 0.2f, 0f, IEaseFunction.eType.E_LINEAL, false, false, this.SMALL_SCALE, this.BIG_SCALE, ICrono.eType.E_FIXED);
	}

	/// <summary>
	/// Empties both lists and destroys any selection marker and picker, so every fill starts with
	/// no picker. The list fields themselves stay assigned. DestroyImmediate removes the picker
	/// before a new one can be instantiated in the same frame.
	/// </summary>
	private void __clean()
	{
		if (this.mRightScrollBox != null)
		{
			this.mRightScrollBox.clean();
		}
		if (this.mLeftScrollBox != null)
		{
			this.mLeftScrollBox.clean();
		}
		if (this.mGOSelectedColor != null)
		{
			UnityEngine.Object.DestroyImmediate(this.mGOSelectedColor);
			this.mGOSelectedColor = null;
		}
		if (this.mGOColorPicker != null)
		{
			UnityEngine.Object.DestroyImmediate(this.mGOColorPicker);
			this.mGOColorPicker = null;
		}
	}

	/// <summary>
	/// The fill methods share one shape: clean, build a vertical UIScrollList under this screen
	/// with a category filter and a limiter name, route item clicks to changeAvatar, and set
	/// mPickerColorNeeded. Genre, head and hair go in the left list and clear the flag.
	/// </summary>
	private void __fillGenreContent()
	{
		this.__clean();
		UIScrollListFilterClass[] filters = new UIScrollListFilterClass[]
		{
			UIScrollListFilterClass.idAvatarGenre(false)
		};
		this.mLeftScrollBox = new UIScrollList(ScrollBox.eScrollType.E_VERTICAL, base.gameObject, true, false, false, string.Empty, "LeftScroll", filters);
		this.mLeftScrollBox.setCallbackClickElement(new Action<GameObject>(this.changeAvatar));
		this.mPickerColorNeeded = false;
	}

	private void __fillHeadContent()
	{
		this.__clean();
		// The head and hair filters take the temp genre, so these lists must be rebuilt after a
		// genre change.
		UIScrollListFilterClass[] filters = new UIScrollListFilterClass[]
		{
			UIScrollListFilterClass.idAvatarHead(this.mTempAvatarGenre)
		};
		this.mLeftScrollBox = new UIScrollList(ScrollBox.eScrollType.E_VERTICAL, base.gameObject, true, false, false, string.Empty, "LeftScroll", filters);
		this.mLeftScrollBox.setCallbackClickElement(new Action<GameObject>(this.changeAvatar));
		this.mPickerColorNeeded = false;
	}

	private void __fillHairContent()
	{
		this.__clean();
		UIScrollListFilterClass[] filters = new UIScrollListFilterClass[]
		{
			UIScrollListFilterClass.idAvatarHair(this.mTempAvatarGenre)
		};
		this.mLeftScrollBox = new UIScrollList(ScrollBox.eScrollType.E_VERTICAL, base.gameObject, true, false, false, string.Empty, "LeftScroll", filters);
		this.mLeftScrollBox.setCallbackClickElement(new Action<GameObject>(this.changeAvatar));
		this.mPickerColorNeeded = false;
	}

	/// <summary>
	/// The right list is bounded by a different named limiter in basic mode than in advanced mode.
	/// </summary>
	private string __getLimiters()
	{
		if (this.mColorMode == ScreenAvatarCustomizer.eColorMode.E_BASIC)
		{
			return "BasicRightScroll";
		}
		return "AdvancedRightScroll";
	}

	/// <summary>
	/// Colour fills build the right list and seed mLastColor, plus a new picker in advanced mode.
	/// The seed is the saved AvatarManager colour, not the temp one.
	/// </summary>
	private void __fillSkinContent()
	{
		this.__clean();
		UIScrollListFilterClass[] filters = new UIScrollListFilterClass[]
		{
			UIScrollListFilterClass.idAvatarSkinColor(false)
		};
		// The limiter name follows the current colour mode, and swatch clicks also go to
		// changeAvatar.
		this.mRightScrollBox = new UIScrollList(ScrollBox.eScrollType.E_VERTICAL, base.gameObject, true, false, false, string.Empty, this.__getLimiters(), filters);
		this.mRightScrollBox.setCallbackClickElement(new Action<GameObject>(this.changeAvatar));
		Color skinColor = AvatarManager.Instance.SkinColor;
		this.mLastColor = skinColor;
		if (this.mColorMode == ScreenAvatarCustomizer.eColorMode.E_ADVANCED)
		{
			// Loads the picker prefab from Resources and parents it to the anchor without keeping
			// its world position. It wires the change callback to skinColorChanged, then scales
			// the picker to 0.8.
			this.mGOColorPicker = (UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Screens & Popups/ColorPicker")) as GameObject);
			this.mGOColorPicker.transform.SetParent(this.mGOColorPickerAnchor.transform, false);
			this.mGOColorPicker.GetComponent<ColorPicker>().configure(skinColor, skinColor, new Action<Color>(this.skinColorChanged));
			this.mGOColorPicker.transform.localScale = Vector3.one * 0.8f;
		}
		else if (this.mGOColorPicker != null)
		{
			UnityEngine.Object.DestroyImmediate(this.mGOColorPicker);
			this.mGOColorPicker = null;
		}
		// Marks this category as able to take a picker, so a later switch to advanced can create
		// one.
		this.mPickerColorNeeded = true;
	}

	/// <summary>
	/// Same as __fillSkinContent for hair colour, seeded from the saved hair colour.
	/// </summary>
	private void __fillHairColorContent()
	{
		this.__clean();
		UIScrollListFilterClass[] filters = new UIScrollListFilterClass[]
		{
			UIScrollListFilterClass.idAvatarHairColor(false)
		};
		this.mRightScrollBox = new UIScrollList(ScrollBox.eScrollType.E_VERTICAL, base.gameObject, true, false, false, string.Empty, this.__getLimiters(), filters);
		this.mRightScrollBox.setCallbackClickElement(new Action<GameObject>(this.changeAvatar));
		Color hairColor = AvatarManager.Instance.HairColor;
		this.mLastColor = hairColor;
		if (this.mColorMode == ScreenAvatarCustomizer.eColorMode.E_ADVANCED)
		{
			this.mGOColorPicker = (UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Screens & Popups/ColorPicker")) as GameObject);
			this.mGOColorPicker.transform.SetParent(this.mGOColorPickerAnchor.transform, false);
			this.mGOColorPicker.GetComponent<ColorPicker>().configure(hairColor, hairColor, new Action<Color>(this.hairColorChanged));
			this.mGOColorPicker.transform.localScale = Vector3.one * 0.8f;
		}
		else if (this.mGOColorPicker != null)
		{
			UnityEngine.Object.DestroyImmediate(this.mGOColorPicker);
			this.mGOColorPicker = null;
		}
		this.mPickerColorNeeded = true;
	}

	/// <summary>
	/// Same as __fillSkinContent for eyes colour, seeded from the saved eyes colour.
	/// </summary>
	private void __fillEyesColorContent()
	{
		this.__clean();
		UIScrollListFilterClass[] filters = new UIScrollListFilterClass[]
		{
			UIScrollListFilterClass.idAvatarEyesColor(false)
		};
		this.mRightScrollBox = new UIScrollList(ScrollBox.eScrollType.E_VERTICAL, base.gameObject, true, false, false, string.Empty, this.__getLimiters(), filters);
		this.mRightScrollBox.setCallbackClickElement(new Action<GameObject>(this.changeAvatar));
		Color eyesColor = AvatarManager.Instance.EyesColor;
		this.mLastColor = eyesColor;
		if (this.mColorMode == ScreenAvatarCustomizer.eColorMode.E_ADVANCED)
		{
			this.mGOColorPicker = (UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Screens & Popups/ColorPicker")) as GameObject);
			this.mGOColorPicker.transform.SetParent(this.mGOColorPickerAnchor.transform, false);
			this.mGOColorPicker.GetComponent<ColorPicker>().configure(eyesColor, eyesColor, new Action<Color>(this.eyesColorChanged));
			this.mGOColorPicker.transform.localScale = Vector3.one * 0.8f;
		}
		else if (this.mGOColorPicker != null)
		{
			UnityEngine.Object.DestroyImmediate(this.mGOColorPicker);
			this.mGOColorPicker = null;
		}
		this.mPickerColorNeeded = true;
	}

	/// <summary>
	/// Same as __fillSkinContent for the secondary colour, seeded from the saved secondary colour.
	/// </summary>
	private void __fillSecondaryColorContent()
	{
		this.__clean();
		UIScrollListFilterClass[] filters = new UIScrollListFilterClass[]
		{
			UIScrollListFilterClass.idAvatarSecondaryColor(false)
		};
		this.mRightScrollBox = new UIScrollList(ScrollBox.eScrollType.E_VERTICAL, base.gameObject, true, false, false, string.Empty, this.__getLimiters(), filters);
		this.mRightScrollBox.setCallbackClickElement(new Action<GameObject>(this.changeAvatar));
		Color secondaryColor = AvatarManager.Instance.SecondaryColor;
		this.mLastColor = secondaryColor;
		if (this.mColorMode == ScreenAvatarCustomizer.eColorMode.E_ADVANCED)
		{
			this.mGOColorPicker = (UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Screens & Popups/ColorPicker")) as GameObject);
			this.mGOColorPicker.transform.SetParent(this.mGOColorPickerAnchor.transform, false);
			this.mGOColorPicker.GetComponent<ColorPicker>().configure(secondaryColor, secondaryColor, new Action<Color>(this.secondaryColorChanged));
			this.mGOColorPicker.transform.localScale = Vector3.one * 0.8f;
		}
		else if (this.mGOColorPicker != null)
		{
			UnityEngine.Object.DestroyImmediate(this.mGOColorPicker);
			this.mGOColorPicker = null;
		}
		this.mPickerColorNeeded = true;
	}

	/// <summary>
	/// Sets the genre, skin and hair colour button icons to the male or female textures. Any genre
	/// other than E_FEMALE gets the male icons.
	/// </summary>
	private void __reloadIcons()
	{
		if (this.mGOGenreButton != null)
		{
			this.mGOGenreButton.transform.Find("Icon").GetComponent<RawImage>().texture = (Resources.Load("UI/Assets/Buttons/Icons Avatar Customize/btn-customize-icon-gender-" + ((this.mTempAvatarGenre != AvatarManager.eGenre.E_FEMALE) ? "male" : "female")) as Texture);
		}
		if (this.mGOSkinButton != null)
		{
			this.mGOSkinButton.transform.Find("Icon").GetComponent<RawImage>().texture = (Resources.Load("UI/Assets/Buttons/Icons Avatar Customize/btn-customize-icon-" + ((this.mTempAvatarGenre != AvatarManager.eGenre.E_FEMALE) ? "male" : "female") + "-skincolor") as Texture);
		}
		if (this.mGOHairColorButton != null)
		{
			this.mGOHairColorButton.transform.Find("Icon").GetComponent<RawImage>().texture = (Resources.Load("UI/Assets/Buttons/Icons Avatar Customize/btn-customize-icon-" + ((this.mTempAvatarGenre != AvatarManager.eGenre.E_FEMALE) ? "male" : "female") + "-haircolor") as Texture);
		}
	}

	/// <summary>
	/// A button shows as selected through its Arrow child's alpha: 1 visible, 0 hidden.
	/// </summary>
	private void __markSelectedButton(GameObject _goSelected)
	{
		_goSelected.transform.Find("Arrow").GetComponent<CanvasGroup>().alpha = 1f;
	}

	private void __markUnselectedButton(GameObject _goUnselected)
	{
		_goUnselected.transform.Find("Arrow").GetComponent<CanvasGroup>().alpha = 0f;
	}

	/// <summary>
	/// Every select method follows one order: pose the preview for the category, hide the old
	/// button's arrow and shrink it, enlarge the new button and show its arrow, refill the list,
	/// then set the picker mode, toggle visibility and title keys, and retranslate. Selecting genre
	/// also repaints all four temp colours on the preview.
	/// </summary>
	private void selectGenre()
	{
		this.mColorPickerUsed = false;
		this.mCanvas3D.AutoRotationBlocked = true;
		this.mCanvas3D.front();
		this.mCanvas3D.showPart(AnimatorManager.ePartToShow.E_ALL, 0.2f);
		this.mCanvas3D.initPos(0.2f);
		this.mCanvas3D.setEyesColor(this.mTempAvatarEyesColor);
		this.mCanvas3D.setSkinColor(this.mTempAvatarSkinColor);
		this.mCanvas3D.setHairColor(this.mTempAvatarHairColor);
		this.mCanvas3D.setSecondaryColor(this.mTempAvatarSecondaryColor);
		// Unmarking and shrinking must read mGOSelected before __makeButtonBig overwrites it with
		// the new button.
		this.__markUnselectedButton(this.mGOSelected);
		this.__makeButtonSmall(this.mGOSelected);
		this.__makeButtonBig(this.mGOGenreButton);
		this.__markSelectedButton(this.mGOSelected);
		this.__fillGenreContent();
		this.mColorPickerMode = ScreenAvatarCustomizer.eColorPickerMode.E_NONE;
		// Non-colour categories hide the basic/advanced toggle and make it unclickable.
		this.mGOColorOptionsExpander.GetComponent<CanvasGroup>().alpha = 0f;
		this.mGOColorOptionsExpander.GetComponent<CanvasGroup>().interactable = false;
		this.mCurrentRightTID = string.Empty;
		this.mCurrentLeftTID = "TID_GENRE";
		this.translate();
	}

	private void selectHead()
	{
		this.mColorPickerUsed = false;
		this.mCanvas3D.AutoRotationBlocked = true;
		this.mCanvas3D.front();
		this.mCanvas3D.showPart(AnimatorManager.ePartToShow.E_TOP_PRIORITY, 0.2f);
		this.mCanvas3D.near(0.2f);
		this.__markUnselectedButton(this.mGOSelected);
		this.__makeButtonSmall(this.mGOSelected);
		this.__makeButtonBig(this.mGOHeadButton);
		this.__markSelectedButton(this.mGOSelected);
		this.__fillHeadContent();
		this.mColorPickerMode = ScreenAvatarCustomizer.eColorPickerMode.E_NONE;
		this.mGOColorOptionsExpander.GetComponent<CanvasGroup>().alpha = 0f;
		this.mGOColorOptionsExpander.GetComponent<CanvasGroup>().interactable = false;
		this.mCurrentRightTID = string.Empty;
		this.mCurrentLeftTID = "TID_HEAD";
		this.translate();
	}

	private void selectHair()
	{
		this.mColorPickerUsed = false;
		this.mCanvas3D.AutoRotationBlocked = true;
		this.mCanvas3D.back45();
		this.mCanvas3D.showPart(AnimatorManager.ePartToShow.E_TOP_PRIORITY, 0.2f);
		this.mCanvas3D.near(0.2f);
		this.__markUnselectedButton(this.mGOSelected);
		this.__makeButtonSmall(this.mGOSelected);
		this.__makeButtonBig(this.mGOHairButton);
		this.__markSelectedButton(this.mGOSelected);
		this.__fillHairContent();
		this.mColorPickerMode = ScreenAvatarCustomizer.eColorPickerMode.E_NONE;
		this.mGOColorOptionsExpander.GetComponent<CanvasGroup>().alpha = 0f;
		this.mGOColorOptionsExpander.GetComponent<CanvasGroup>().interactable = false;
		this.mCurrentRightTID = string.Empty;
		this.mCurrentLeftTID = "TID_HAIR";
		this.translate();
	}

	private void selectSkin()
	{
		this.mColorPickerUsed = false;
		this.mCanvas3D.AutoRotationBlocked = true;
		this.mCanvas3D.front();
		this.mCanvas3D.showPart(AnimatorManager.ePartToShow.E_ALL, 0.2f);
		this.mCanvas3D.initPos(0.2f);
		this.__markUnselectedButton(this.mGOSelected);
		this.__makeButtonSmall(this.mGOSelected);
		this.__makeButtonBig(this.mGOSkinButton);
		this.__markSelectedButton(this.mGOSelected);
		// Colour categories always open in basic mode. If advanced is on, __switchColorMode turns
		// it off and destroys the picker before the list is filled.
		if (this.mColorMode == ScreenAvatarCustomizer.eColorMode.E_ADVANCED)
		{
			this.__switchColorMode();
		}
		this.__fillSkinContent();
		this.mColorPickerMode = ScreenAvatarCustomizer.eColorPickerMode.E_SKIN;
		// Colour categories show the toggle and make it clickable.
		this.mGOColorOptionsExpander.GetComponent<CanvasGroup>().alpha = 1f;
		this.mGOColorOptionsExpander.GetComponent<CanvasGroup>().interactable = true;
		this.mCurrentRightTID = "TID_SKIN_COLOR";
		this.mCurrentLeftTID = string.Empty;
		this.translate();
	}

	private void selectHairColor()
	{
		this.mColorPickerUsed = false;
		this.mCanvas3D.AutoRotationBlocked = true;
		this.mCanvas3D.back45();
		this.mCanvas3D.showPart(AnimatorManager.ePartToShow.E_TOP_PRIORITY, 0.2f);
		this.mCanvas3D.near(0.2f);
		this.__markUnselectedButton(this.mGOSelected);
		this.__makeButtonSmall(this.mGOSelected);
		this.__makeButtonBig(this.mGOHairColorButton);
		this.__markSelectedButton(this.mGOSelected);
		if (this.mColorMode == ScreenAvatarCustomizer.eColorMode.E_ADVANCED)
		{
			this.__switchColorMode();
		}
		this.__fillHairColorContent();
		this.mColorPickerMode = ScreenAvatarCustomizer.eColorPickerMode.E_HAIR;
		this.mGOColorOptionsExpander.GetComponent<CanvasGroup>().alpha = 1f;
		this.mGOColorOptionsExpander.GetComponent<CanvasGroup>().interactable = true;
		this.mCurrentRightTID = "TID_HAIR_COLOR";
		this.mCurrentLeftTID = string.Empty;
		this.translate();
	}

	private void selectEyesColor()
	{
		this.mColorPickerUsed = false;
		this.mCanvas3D.AutoRotationBlocked = true;
		this.mCanvas3D.front();
		this.mCanvas3D.showPart(AnimatorManager.ePartToShow.E_TOP_PRIORITY, 0.2f);
		this.mCanvas3D.near(0.2f);
		this.__markUnselectedButton(this.mGOSelected);
		this.__makeButtonSmall(this.mGOSelected);
		this.__makeButtonBig(this.mGOEyesColorButton);
		this.__markSelectedButton(this.mGOSelected);
		if (this.mColorMode == ScreenAvatarCustomizer.eColorMode.E_ADVANCED)
		{
			this.__switchColorMode();
		}
		this.__fillEyesColorContent();
		this.mColorPickerMode = ScreenAvatarCustomizer.eColorPickerMode.E_EYES;
		this.mGOColorOptionsExpander.GetComponent<CanvasGroup>().alpha = 1f;
		this.mGOColorOptionsExpander.GetComponent<CanvasGroup>().interactable = true;
		this.mCurrentRightTID = "TID_EYES_COLOR";
		this.mCurrentLeftTID = string.Empty;
		this.translate();
	}

	private void selectSecondaryColor()
	{
		this.mColorPickerUsed = false;
		this.mCanvas3D.AutoRotationBlocked = true;
		this.mCanvas3D.front();
		this.mCanvas3D.showPart(AnimatorManager.ePartToShow.E_ALL, 0.2f);
		this.mCanvas3D.initPos(0.2f);
		this.__markUnselectedButton(this.mGOSelected);
		this.__makeButtonSmall(this.mGOSelected);
		this.__makeButtonBig(this.mGOSecondaryColorButton);
		this.__markSelectedButton(this.mGOSelected);
		if (this.mColorMode == ScreenAvatarCustomizer.eColorMode.E_ADVANCED)
		{
			this.__switchColorMode();
		}
		this.__fillSecondaryColorContent();
		this.mColorPickerMode = ScreenAvatarCustomizer.eColorPickerMode.E_SECONDARY;
		this.mGOColorOptionsExpander.GetComponent<CanvasGroup>().alpha = 1f;
		this.mGOColorOptionsExpander.GetComponent<CanvasGroup>().interactable = true;
		this.mCurrentRightTID = "TID_SECONDARY_COLOR";
		this.mCurrentLeftTID = string.Empty;
		this.translate();
	}

	/// <summary>
	/// Applies mColorMode to the toggle and the picker. The toggle's IconPositive child shows in
	/// basic mode and IconNegative in advanced. Basic destroys any picker. Advanced creates one
	/// only when none exists, a colour list is shown and a picker mode is set. It ends with
	/// translate so the toggle text flips.
	/// </summary>
	private void __configureMode()
	{
		if (this.mGOColorOptionsExpander != null)
		{
			Transform[] children = this.mGOColorOptionsExpander.GetComponentsInChildren<Transform>();
			foreach (Transform child in children)
			{
				if (child.name == "IconPositive")
				{
					if (this.mColorMode == ScreenAvatarCustomizer.eColorMode.E_BASIC)
					{
						child.GetComponent<CanvasGroup>().alpha = 1f;
					}
					else
					{
						child.GetComponent<CanvasGroup>().alpha = 0f;
					}
				}
				else if (child.name == "IconNegative")
				{
					if (this.mColorMode != ScreenAvatarCustomizer.eColorMode.E_BASIC)
					{
						child.GetComponent<CanvasGroup>().alpha = 1f;
					}
					else
					{
						child.GetComponent<CanvasGroup>().alpha = 0f;
					}
				}
			}
		}
		switch (this.mColorMode)
		{
		case ScreenAvatarCustomizer.eColorMode.E_BASIC:
			if (this.mGOColorPicker != null)
			{
				UnityEngine.Object.DestroyImmediate(this.mGOColorPicker);
				this.mGOColorPicker = null;
			}
			break;
		case ScreenAvatarCustomizer.eColorMode.E_ADVANCED:
			// Both mPickerColorNeeded and a picker mode other than E_NONE are required. On the
			// genre, head and hair screens the toggle itself is hidden and not interactable.
			if (this.mGOColorPicker == null && this.mPickerColorNeeded)
			{
				if (this.mColorPickerMode != ScreenAvatarCustomizer.eColorPickerMode.E_NONE)
				{
					this.mGOColorPicker = (UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Screens & Popups/ColorPicker")) as GameObject);
					this.mGOColorPicker.transform.SetParent(this.mGOColorPickerAnchor.transform, false);
					// The new picker starts from mLastColor, which is the last list pick or the
					// value seeded by the fill. It writes back through the callback of the open
					// channel.
					switch (this.mColorPickerMode)
					{
					case ScreenAvatarCustomizer.eColorPickerMode.E_EYES:
                        this.mGOColorPicker.GetComponent<ColorPicker>().configure(this.mLastColor, this.mLastColor, new Action<Color>(this.eyesColorChanged));
						break;
					case ScreenAvatarCustomizer.eColorPickerMode.E_HAIR:
						this.mGOColorPicker.GetComponent<ColorPicker>().configure(this.mLastColor, this.mLastColor, new Action<Color>(this.hairColorChanged));
						break;
					case ScreenAvatarCustomizer.eColorPickerMode.E_SKIN:
						this.mGOColorPicker.GetComponent<ColorPicker>().configure(this.mLastColor, this.mLastColor, new Action<Color>(this.skinColorChanged));
						break;
					case ScreenAvatarCustomizer.eColorPickerMode.E_SECONDARY:
						this.mGOColorPicker.GetComponent<ColorPicker>().configure(this.mLastColor, this.mLastColor, new Action<Color>(this.secondaryColorChanged));
						break;
					}
					this.mGOColorPicker.transform.localScale = Vector3.one * 0.8f;
				}
			}
			break;
		}
		this.translate();
	}

	/// <summary>
	/// Flips the mode; leaving advanced also clears mColorPickerUsed. The toggle button is bound to
	/// this method, and the colour select methods call it to drop back to basic.
	/// </summary>
	private void __switchColorMode()
	{
		if (this.mColorMode == ScreenAvatarCustomizer.eColorMode.E_ADVANCED)
		{
			this.mColorMode = ScreenAvatarCustomizer.eColorMode.E_BASIC;
			this.mColorPickerUsed = false;
		}
		else
		{
			this.mColorMode = ScreenAvatarCustomizer.eColorMode.E_ADVANCED;
		}
		this.__configureMode();
	}

	/// <summary>
	/// Writes all seven temp values to the saved avatar fields, then calls addActionProfileAvatar
	/// on the game flow manager.
	/// </summary>
	private void __save()
	{
		AvatarManager.Instance.Genre = this.mTempAvatarGenre;
		AvatarManager.Instance.Head = this.mTempAvatarHead;
		AvatarManager.Instance.Overhead = this.mTempAvatarOverhead;
		AvatarManager.Instance.SkinColor = this.mTempAvatarSkinColor;
		AvatarManager.Instance.HairColor = this.mTempAvatarHairColor;
		AvatarManager.Instance.EyesColor = this.mTempAvatarEyesColor;
		AvatarManager.Instance.SecondaryColor = this.mTempAvatarSecondaryColor;
		ManagerGameFlow.getThis().addActionProfileAvatar();
	}

	/// <summary>
	/// Creates the effect managers and copies the saved avatar into the temp values. It then walks
	/// every descendant Transform and binds by exact name, ignoring children with other names.
	/// Finally it sets icons and mode, uses the close-cross back button and opens the skin
	/// category.
	/// </summary>
	public override void configure(string _params = "")
	{
		this.mFXs = new VisualFXManager();
		this.mArrowsFXs = new VisualFXManager();
		this.mTempAvatarGenre = AvatarManager.Instance.Genre;
		this.mTempAvatarHead = AvatarManager.Instance.Head;
		this.mTempAvatarOverhead = AvatarManager.Instance.Overhead;
		this.mTempAvatarSkinColor = AvatarManager.Instance.SkinColor;
		this.mTempAvatarHairColor = AvatarManager.Instance.HairColor;
		this.mTempAvatarEyesColor = AvatarManager.Instance.EyesColor;
		this.mTempAvatarSecondaryColor = AvatarManager.Instance.SecondaryColor;
		Transform[] children = this.gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform child in children)
		{
			if (child.name == "AvatarCenter")
			{
				// The preview is added only once, so a repeated configure reuses the existing
				// Canvas3DAvatar. It is built from the saved values, which equal the temps just
				// copied.
				if (this.mCanvas3D == null)
				{
					this.mCanvas3D = child.gameObject.AddComponent<Canvas3DAvatar>();
					this.mCanvas3D.configureScene(AvatarManager.Instance.Genre, AvatarManager.Instance.Head, AvatarManager.Instance.Overhead, AvatarManager.Instance.SkinColor, AvatarManager.Instance.HairColor, AvatarManager.Instance.EyesColor, AvatarManager.Instance.SecondaryColor, 1);
				}
			}
			else if (child.name == "GenreButton")
			{
				child.gameObject.GetComponent<Button>().onClick.AddListener(new UnityAction(this.selectGenre));
				this.mGOGenreButton = child.gameObject;
				// Genre starts as the selected button, so selectSkin at the end has a previous
				// button to unmark and shrink.
				this.mGOSelected = this.mGOGenreButton;
				// Each arrow bobs by 6 units on a looping sine ease. The left-side buttons move
				// toward negative x and the right-side colour buttons toward positive x.
				this.mArrowsFXs.addMovementOffset(this.mGOGenreButton.transform.Find("Arrow").gameObject, 1f, 0f, IEaseFunction.eType.E_ABS_SIN_2_PI, true, true, new Vector3(-6f, 0f, 0f), ICrono.eType.E_FIXED);
			}
			else if (child.name == "HeadButton")
			{
				child.gameObject.GetComponent<Button>().onClick.AddListener(new UnityAction(this.selectHead));
				this.mGOHeadButton = child.gameObject;
				this.mArrowsFXs.addMovementOffset(this.mGOHeadButton.transform.Find("Arrow").gameObject, 1f, 0f, IEaseFunction.eType.E_ABS_SIN_2_PI, true, true, new Vector3(-6f, 0f, 0f), ICrono.eType.E_FIXED);
			}
			else if (child.name == "HairButton")
			{
				child.gameObject.GetComponent<Button>().onClick.AddListener(new UnityAction(this.selectHair));
				this.mGOHairButton = child.gameObject;
				this.mArrowsFXs.addMovementOffset(this.mGOHairButton.transform.Find("Arrow").gameObject, 1f, 0f, IEaseFunction.eType.E_ABS_SIN_2_PI, true, true, new Vector3(-6f, 0f, 0f), ICrono.eType.E_FIXED);
			}
			else if (child.name == "SkinButton")
			{
				child.gameObject.GetComponent<Button>().onClick.AddListener(new UnityAction(this.selectSkin));
				this.mGOSkinButton = child.gameObject;
				this.mArrowsFXs.addMovementOffset(this.mGOSkinButton.transform.Find("Arrow").gameObject, 1f, 0f, IEaseFunction.eType.E_ABS_SIN_2_PI, true, true, new Vector3(6f, 0f, 0f), ICrono.eType.E_FIXED);
			}
			else if (child.name == "HairColorButton")
			{
				child.gameObject.GetComponent<Button>().onClick.AddListener(new UnityAction(this.selectHairColor));
				this.mGOHairColorButton = child.gameObject;
				this.mArrowsFXs.addMovementOffset(this.mGOHairColorButton.transform.Find("Arrow").gameObject, 1f, 0f, IEaseFunction.eType.E_ABS_SIN_2_PI, true, true, new Vector3(6f, 0f, 0f), ICrono.eType.E_FIXED);
			}
			else if (child.name == "EyesColorButton")
			{
				child.gameObject.GetComponent<Button>().onClick.AddListener(new UnityAction(this.selectEyesColor));
				this.mGOEyesColorButton = child.gameObject;
				this.mArrowsFXs.addMovementOffset(this.mGOEyesColorButton.transform.Find("Arrow").gameObject, 1f, 0f, IEaseFunction.eType.E_ABS_SIN_2_PI, true, true, new Vector3(6f, 0f, 0f), ICrono.eType.E_FIXED);
			}
			else if (child.name == "SecondaryColorButton")
			{
				child.gameObject.GetComponent<Button>().onClick.AddListener(new UnityAction(this.selectSecondaryColor));
				this.mGOSecondaryColorButton = child.gameObject;
				this.mArrowsFXs.addMovementOffset(this.mGOSecondaryColorButton.transform.Find("Arrow").gameObject, 1f, 0f, IEaseFunction.eType.E_ABS_SIN_2_PI, true, true, new Vector3(6f, 0f, 0f), ICrono.eType.E_FIXED);
			}
			else if (child.name == "ButtonConfirm")
			{
				this.mBtnConfirmButton = child.gameObject.GetComponent<Button>();
				if (this.mBtnConfirmButton != null)
				{
					this.mBtnConfirmButton.onClick.AddListener(new UnityAction(this.__confirm));
				}
			}
			else if (child.name == "ButtonRandom")
			{
				this.mBtnRandomButton = child.gameObject.GetComponent<Button>();
				if (this.mBtnRandomButton != null)
				{
					this.mBtnRandomButton.onClick.AddListener(new UnityAction(this.__random));
				}
			}
			else if (child.name == "ColorOptionsExpander")
			{
				this.mGOColorOptionsExpander = child.gameObject;
				// Removing first stops a repeated configure from adding the handler twice.
				// Delegates for the same method and target compare equal.
				this.mGOColorOptionsExpander.GetComponent<Button>().onClick.RemoveListener(new UnityAction(this.__switchColorMode));
				this.mGOColorOptionsExpander.GetComponent<Button>().onClick.AddListener(new UnityAction(this.__switchColorMode));
				// The toggle stays hidden and inert until a colour category is selected.
				this.mGOColorOptionsExpander.GetComponent<CanvasGroup>().alpha = 0f;
				this.mGOColorOptionsExpander.GetComponent<CanvasGroup>().interactable = false;
			}
			else if (child.name == "ColorPickerAnchor")
			{
				this.mGOColorPickerAnchor = child.gameObject;
			}
			else if (child.name == "LeftPanelContent")
			{
				// Each panel's title is its ListTitle child, and translate fills both.
				this.mGOLeftTitle = child.Find("ListTitle").gameObject;
			}
			else if (child.name == "RightPanelContent")
			{
				this.mGORightTitle = child.Find("ListTitle").gameObject;
			}
		}
		// With the default basic mode and no colour list yet shown, __configureMode only sets the
		// toggle icons and text.
		this.__reloadIcons();
		this.__configureMode();
		this.__setBackButtonMode(IBackButton.eType.E_CLOSE_CROSS);
		// Opens on the skin colour list, which also moves the selection off the genre button.
		this.selectSkin();
	}

	/// <summary>
	/// Undoes edits on the preview only: it rebuilds the preview from the saved avatar and lets it
	/// auto-rotate again. The temp values keep the edits.
	/// </summary>
	public void cancel()
	{
		if (this.mCanvas3D != null)
		{
			this.mCanvas3D.configureScene(AvatarManager.Instance.Genre, AvatarManager.Instance.Head, AvatarManager.Instance.Overhead, AvatarManager.Instance.SkinColor, AvatarManager.Instance.HairColor, AvatarManager.Instance.EyesColor, AvatarManager.Instance.SecondaryColor, 1);
			this.mCanvas3D.AutoRotationBlocked = false;
		}
	}

	public override void update()
	{
		if (this.mCanvas3D != null)
		{
			// The confirm and randomise buttons stay disabled until the preview reports Loaded.
			if (this.mBtnConfirmButton != null)
			{
				this.mBtnConfirmButton.interactable = this.mCanvas3D.Loaded;
			}
			if (this.mBtnRandomButton != null)
			{
				this.mBtnRandomButton.interactable = this.mCanvas3D.Loaded;
			}
		}
		if (this.mFXs != null)
		{
			this.mFXs.update();
		}
		if (this.mArrowsFXs != null)
		{
			this.mArrowsFXs.update();
		}
		// Calls configure on the preview every frame once it has a Base and is Initialized.
		if (this.mCanvas3D != null && this.mCanvas3D.Base != null && this.mCanvas3D.Initialized)
		{
			this.mCanvas3D.configure();
		}
	}

	/// <summary>
	/// Refreshes all localised text. The toggle label names the mode it switches to:
	/// TID_ADVANCED_OPTIONS in basic mode and TID_BASIC_OPTIONS in advanced.
	/// </summary>
	public override void translate()
	{
		if (this.mGOColorOptionsExpander != null)
		{
			Transform[] children = this.mGOColorOptionsExpander.GetComponentsInChildren<Transform>();
			foreach (Transform child in children)
			{
				if (child.name == "Text")
				{
					if (this.mColorMode == ScreenAvatarCustomizer.eColorMode.E_BASIC)
					{
						child.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_ADVANCED_OPTIONS", string.Empty, string.Empty, string.Empty);
					}
					else
					{
						child.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_BASIC_OPTIONS", string.Empty, string.Empty, string.Empty);
					}
				}
			}
		}
		// A panel title is filled and shown only when its key is set. The select methods set one
		// side and clear the other.
		if (this.mGOLeftTitle != null)
		{
			if (this.mCurrentLeftTID != string.Empty)
			{
				this.mGOLeftTitle.GetComponent<Text>().text = TranslationsManager.Instance.get(this.mCurrentLeftTID, string.Empty, string.Empty, string.Empty);
				this.mGOLeftTitle.GetComponent<CanvasGroup>().alpha = 1f;
			}
			else
			{
				this.mGOLeftTitle.GetComponent<CanvasGroup>().alpha = 0f;
			}
		}
		if (this.mGORightTitle != null)
		{
			if (this.mCurrentRightTID != string.Empty)
			{
				this.mGORightTitle.GetComponent<Text>().text = TranslationsManager.Instance.get(this.mCurrentRightTID, string.Empty, string.Empty, string.Empty);
				this.mGORightTitle.GetComponent<CanvasGroup>().alpha = 1f;
			}
			else
			{
				this.mGORightTitle.GetComponent<CanvasGroup>().alpha = 0f;
			}
		}
		// The screen title shows the saved avatar name.
		this.__setTitleTID(AvatarManager.Instance.Name);
	}
}
