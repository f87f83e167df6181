/*
 * Loads the avatar customiser's choices from content definitions into per-genre head and hair
 * lists and four colour lists. The constructor fills them when the singleton is first requested,
 * and reloadContent rebuilds them all. Each part goes into the list of the genre its "genre"
 * string maps to, and each colour entry is a pair of model and UI colour. The getters return null
 * or white for an index out of range instead of throwing.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// What the avatar customiser offers: heads and hairs per genre (AVATAR_HEADS, AVATAR_HAIRS: genre
/// "boy"/"girl", model, uiImage) and the skin, hair, eyes and secondary colours (AVATAR_*_COLORS:
/// color and uiColor in hex, uiColor defaulting to color).
/// </summary>
public class AvatarConfigurations : IContentManager
{
	public class TPart
	{
		private string mModel;
		private string mUIImage;

		public TPart(string _model, string _uiImage)
		{
			mModel = _model;
			mUIImage = _uiImage;
		}

		public string Model { get { return mModel; } }
		public string UIImage { get { return mUIImage; } }
	}

	private static AvatarConfigurations sInstance = null;

	private Dictionary<AvatarManager.eGenre, List<TPart>> mHeads;
	private Dictionary<AvatarManager.eGenre, List<TPart>> mHairs;
	private List<Color[]> mSkinColors;
	private List<Color[]> mHairColors;
	private List<Color[]> mEyesColors;
	private List<Color[]> mSecondaryColors;

	/// <summary>
	/// Private so the only way in is Instance, which also hands the object to SingletonManager.
	/// </summary>
	private AvatarConfigurations()
	{
		// Loading here means every list exists before any count or getter can run.
		reloadContent();
	}

	public static AvatarConfigurations Instance
	{
		get
		{
			if(sInstance == null)
			{
				sInstance = new AvatarConfigurations();
				SingletonManager.Instance.addSingleton(sInstance);
			}
			return sInstance;
		}
	}

	public override void reloadContent()
	{
		// Each call builds new collections and replaces the old ones, so earlier indexes may point
		// at other entries after a reload.
		mHeads = __loadParts(ContentManager.CATEGORY_AVATAR_HEADS);
		mHairs = __loadParts(ContentManager.CATEGORY_AVATAR_HAIRS);
		mSkinColors = __loadColors(ContentManager.CATEGORY_AVATAR_SKIN_COLORS);
		mHairColors = __loadColors(ContentManager.CATEGORY_AVATAR_HAIR_COLORS);
		mEyesColors = __loadColors(ContentManager.CATEGORY_AVATAR_EYES_COLORS);
		mSecondaryColors = __loadColors(ContentManager.CATEGORY_AVATAR_SECONDARIES_COLORS);
	}

	private static Dictionary<AvatarManager.eGenre, List<TPart>> __loadParts(string _category)
	{
		Dictionary<AvatarManager.eGenre, List<TPart>> parts = new Dictionary<AvatarManager.eGenre, List<TPart>>();
		// Both genres get a list up front, so a genre with no definitions counts 0 instead of
		// being a missing key.
		parts[AvatarManager.eGenre.E_MALE] = new List<TPart>();
		parts[AvatarManager.eGenre.E_FEMALE] = new List<TPart>();
		Dictionary<string, DefinitionNode> defs = DefinitionsManager.SharedInstance.GetDefinitions(_category);
		if(defs != null)
		{
			foreach(DefinitionNode def in defs.Values)
			{
				// A missing model or uiImage field becomes an empty string. Parts keep the order
				// in which the definitions dictionary gives them.
				parts[AvatarManager.genreStrToEnum(def.GetAsString("genre", string.Empty))].Add(new TPart(def.GetAsString("model", string.Empty), def.GetAsString("uiImage", string.Empty)));
			}
		}
		return parts;
	}

	/// <summary>
	/// Each entry holds the model colour and the swatch colour shown in the UI.
	/// </summary>
	private static List<Color[]> __loadColors(string _category)
	{
		List<Color[]> colors = new List<Color[]>();
		Dictionary<string, DefinitionNode> defs = DefinitionsManager.SharedInstance.GetDefinitions(_category);
		if(defs != null)
		{
			foreach(DefinitionNode def in defs.Values)
			{
				// Without a "color" field both colours come from "ffffff".
				string color = def.GetAsString("color", "ffffff");
				colors.Add(new Color[] { UIUtils.hexStrtoColor(color), UIUtils.hexStrtoColor(def.GetAsString("uiColor", color)) });
			}
		}
		return colors;
	}

	private static Color __getColor(List<Color[]> _colors, int _idx, bool _ui)
	{
		// Slot 0 is the model colour and slot 1 the UI swatch. With 3 entries, index 3 or -1 gives
		// Color.white.
		return (_idx >= 0 && _idx < _colors.Count) ? _colors[_idx][_ui ? 1 : 0] : Color.white;
	}

	/// <summary>
	/// Indexes the dictionary directly, so only the two genres created in __loadParts are valid
	/// keys.
	/// </summary>
	public int countHeadsForGenre(AvatarManager.eGenre _genre) { return mHeads[_genre].Count; }
	public int countHairsForGenre(AvatarManager.eGenre _genre) { return mHairs[_genre].Count; }
	/// <summary>
	/// Out-of-range indexes give null, so callers must check before reading Model or UIImage.
	/// </summary>
	public TPart getHeadAt(AvatarManager.eGenre _genre, int _idx) { return (_idx >= 0 && _idx < mHeads[_genre].Count) ? mHeads[_genre][_idx] : null; }
	public TPart getHairAt(AvatarManager.eGenre _genre, int _idx) { return (_idx >= 0 && _idx < mHairs[_genre].Count) ? mHairs[_genre][_idx] : null; }

	/// <summary>
	/// These counts are the exclusive upper bounds for the matching colour getters.
	/// </summary>
	public int CountSkinColors { get { return mSkinColors.Count; } }
	public int CountHairColors { get { return mHairColors.Count; } }
	public int CountEyesColors { get { return mEyesColors.Count; } }
	public int CountSecondaryColors { get { return mSecondaryColors.Count; } }

	public Color getSkinColorAt(int _idx) { return __getColor(mSkinColors, _idx, false); }
	public Color getHairColorAt(int _idx) { return __getColor(mHairColors, _idx, false); }
	public Color getEyesColorAt(int _idx) { return __getColor(mEyesColors, _idx, false); }
	public Color getSecondaryColorAt(int _idx) { return __getColor(mSecondaryColors, _idx, false); }
	public Color getUISkinColorAt(int _idx) { return __getColor(mSkinColors, _idx, true); }
	public Color getUIHairColorAt(int _idx) { return __getColor(mHairColors, _idx, true); }
	public Color getUIEyesColorAt(int _idx) { return __getColor(mEyesColors, _idx, true); }
	public Color getUISecondaryColorAt(int _idx) { return __getColor(mSecondaryColors, _idx, true); }
}
