using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MagicHouseManager : IContentManager {
	/// <summary>
	/// Structure class
	/// </summary>
	public class TMagicHouse	{
		private string	mUIImage;		// UI Image
		private string	mName;			// MagicHouse name
		private string	mIcon;			// Name of the icon
		private string	mSku;			// Sku to buy this house
		private Color mRaysColor;		// Color of the rays background for this house
		private Color mChargeColor;		// Color of the bar charge of the power
		private Color mIconColor;		// Color of the icon
		
		private TMagicHouse() {}
		
		/// <summary>
		/// Creates a magic house.
		/// </summary>
		public TMagicHouse(string _sku, string _uiImage, string _name, string _icon, Color _raysColor, Color _chargeColor, Color _iconColor) {
			mUIImage = _uiImage;
			mName = _name;
			mIcon = _icon;
			mSku = _sku;
			mRaysColor = _raysColor;
			mChargeColor = _chargeColor;
			mIconColor = _iconColor;
		}

		//---------------------------------------------------------------//
		// GETTERS AND SETTERS											 //
		//---------------------------------------------------------------//
		public string UIImage {
			get { return mUIImage; }
		}
		
		public string Name {
			get { return mName; }
		}
		
		public string Icon {
			get { return mIcon; }
		}
		
		public string Sku {
			get { return mSku; }
		}
		
		public Color RaysColor {
			get { return mRaysColor; }
		}
		
		public Color ChargeColor {
			get { return mChargeColor; }
		}
		
		public Color IconColor {
			get { return mIconColor; }
		}
	}
	
	private Dictionary<string, TMagicHouse> mMagicHouses;	// All available magic houses

	private static MagicHouseManager sInstance;
	public static MagicHouseManager Instance {
		get {
			if(sInstance == null) {
				// The constructor loads content, so the first Instance access triggers a full read
				// of magic house definitions before registration.
				sInstance = new MagicHouseManager();
				SingletonManager.Instance.addSingleton(sInstance);
			}
			return sInstance;
		}
	}
	
	private MagicHouseManager() {
		this.reloadContent();
	}
	
	public int CountMagicHouses {
		// Reports zero rather than throwing if content was never loaded.
		get { return mMagicHouses != null ? mMagicHouses.Count : 0; }
	}
	
	public static string RemoveMagicHouseNames(string strValue) {
		string result = strValue;
		// Iterates by index over the live dictionary, so each getMagicHouseAt call rebuilds the
		// key list; cost grows with the square of the house count. A house named "Fire" strips
		// every "_Fire_" from the input.
		for(int houseIndex = 0; houseIndex < MagicHouseManager.Instance.mMagicHouses.Count; houseIndex++) {
			TMagicHouse tmpHouse = MagicHouseManager.Instance.getMagicHouseAt(houseIndex);
			string replaceStr = "_" + tmpHouse.Name + "_";
			result = result.Replace(replaceStr, string.Empty);
		}
		return result;
	}
	
	/// <summary>
	/// Replaces the table wholesale, so references to old TMagicHouse objects stay valid but no
	/// longer reflect reloaded data.
	/// </summary>
	public override void reloadContent() {
		mMagicHouses = new Dictionary<string, TMagicHouse>();
		
		Dictionary<string, DefinitionNode> dictMagicHousesData = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_MAGIC_HOUSES);
		if(dictMagicHousesData != null) {
			foreach(KeyValuePair<string, DefinitionNode> houseDataPair in dictMagicHousesData) {
				DefinitionNode node = houseDataPair.Value;
				// Entries missing any of icon, name or one of the three colours are skipped
				// silently; image alone is optional and defaults to an empty string.
				if(node.Has("icon") && node.Has("name") && node.Has("raysColor") && node.Has("chargeColor") && node.Has("iconColor")) {
					string uiImage = string.Empty;
					if(node.Has("image")) {
						uiImage = node.Get("image");
					}
					// The definition key doubles as the sku, and Add throws on a duplicate key.
					mMagicHouses.Add(houseDataPair.Key, new TMagicHouse(houseDataPair.Key, uiImage, node.Get("name"), node.Get("icon"), UIUtils.hexStrtoColor(node.Get("raysColor")), UIUtils.hexStrtoColor(node.Get("chargeColor")), UIUtils.hexStrtoColor(node.Get("iconColor"))));
				}
			}
		}
	}
	
	/// <summary>
	/// Gets the magic house at specified index.
	/// </summary>
	/// <returns>The magic house.</returns>
	/// <param name="_idx">Index.</param>
	public TMagicHouse getMagicHouseAt(int _idx) {
		if (mMagicHouses != null){
			// Index order follows the dictionary's enumeration order, which is not guaranteed to
			// match definition order; callers should not treat an index as a stable identifier
			// across reloads.
			List<string> housesKeys = mMagicHouses.Keys.ToList<string>();
			if(_idx >= 0 && _idx < housesKeys.Count) {
				return mMagicHouses[housesKeys[_idx]];
			}
		}
		return null;
	}

	/// <summary>
	/// Gets the magic house by sku.
	/// </summary>
	/// <returns>The magic house.</returns>
	/// <param name="_sku">Sku of the house</param>
	public TMagicHouse getMagicHouse(string _sku) {
		// Returns null for an unknown sku, including before any content is loaded.
		if (mMagicHouses != null && mMagicHouses.ContainsKey(_sku)) {
			return mMagicHouses[_sku];
		}
		return null;
	}
	
	/// <summary>
	/// Is the magic house name valid?
	/// </summary>
	/// <returns>true if a house has that name</returns>
	/// <param name="_name">Name of the house</param>
	public bool isMagicHouseValid(string _name) {
		if (mMagicHouses != null) {
			foreach(KeyValuePair<string, TMagicHouse> pair in mMagicHouses) {
				// Linear scan by display name, not by sku; names are not checked for uniqueness,
				// so the first match is enough.
				if(pair.Value.Name == _name) {
					return true;
				}
			}
		}
		return false;
	}
}
