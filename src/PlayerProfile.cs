using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The player's wallet and filling buildings. Currencies start from the PROFILE defaults and are
/// then set from the universe reply; the buildings are GameObjects carrying a RateCurrency, so the
/// energy one refills by itself every frame. Skill-up prices, slot upgrades and the competitive
/// energy cap come from content.
/// </summary>
public class PlayerProfile : IContentManager {

	/// <summary>
	/// One entry of SLOT_UPGRADES: Amount is the number of creature slots it gives.
	/// </summary>
	public class TSlotUpgrade {
		private int mAmount;

		public TSlotUpgrade(int _amount) {
			mAmount = _amount;
		}

		public int Amount	{ get { return mAmount; } }
	}

	private static PlayerProfile sInstance;

	private Currency[] mCurrencies;

	private GameObject mSCBuilding;
	private GameObject mHCBuilding;
	private GameObject mEnergyBuilding;

	private float mMaxPVPEnergy;
	private int mPriceForSkillUp;
	private int mCreaturesForSkillUp;
	private int mBooksForSkillUp;
	private TSlotUpgrade mSlotUpgrade;

	private PlayerProfile() {
		mCurrencies = new Currency[(int)Currency.eType.E_COUNT];
		for (int i = 0; i < mCurrencies.Length; ++i) {
			mCurrencies[i] = new Currency((Currency.eType)i);
		}
		reloadContent();
		// The defaults are applied once, so a content reload does not undo the universe values.
		DefinitionNode defaults = __firstDefinition(ContentManager.CATEGORY_PROFILE);
		if (defaults != null) {
			for (int i = 0; i < mCurrencies.Length; ++i) {
				mCurrencies[i].assign(defaults.GetAsDouble(Currency.nameEnumToStr((Currency.eType)i), 0d));
			}
		}
		__setUpBuilding(ref mEnergyBuilding, "EnergyBuilding", Currency.eType.E_ENERGY, string.Empty, true);
		__setUpBuilding(ref mSCBuilding, "SCBuilding", Currency.eType.E_SOFT, string.Empty, false);
		__setUpBuilding(ref mHCBuilding, "HCBuilding", Currency.eType.E_HARD, string.Empty, false);
	}

	public static PlayerProfile Instance {
		get {
			if (sInstance == null) {
				sInstance = new PlayerProfile();
				SingletonManager.Instance.addSingleton(sInstance);
			}
			return sInstance;
		}
	}

	public override void reloadContent() {
		DefinitionNode pvp = __firstDefinition(ContentManager.CATEGORY_PVP_ENERGY);
		mMaxPVPEnergy = pvp != null ? pvp.GetAsFloat("max", 0f) : 0f;

		DefinitionNode skillUp = __firstDefinition(ContentManager.CATEGORY_SKILL_UP_PRICES);
		mPriceForSkillUp = skillUp != null ? skillUp.GetAsInt("sc", 0) : 0;
		mCreaturesForSkillUp = skillUp != null ? skillUp.GetAsInt("creatures", 0) : 0;
		mBooksForSkillUp = skillUp != null ? skillUp.GetAsInt("books", 0) : 0;

		// The current upgrade is the smallest one: slot purchases are not kept anywhere.
		mSlotUpgrade = null;
		List<DefinitionNode> slots = new List<DefinitionNode>();
		DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_SLOT_UPGRADES, ref slots);
		if (slots.Count > 0) {
			DefinitionsManager.SharedInstance.SortByProperty(ref slots, "amount", DefinitionsManager.SortType.NUMERIC);
			mSlotUpgrade = new TSlotUpgrade(slots[0].GetAsInt("amount", 0));
		}
	}

	/// <summary>
	/// First definition of a category in sku order, or null when it is empty or missing.
	/// </summary>
	private static DefinitionNode __firstDefinition(string _category) {
		List<string> skus = DefinitionsManager.SharedInstance.GetSkuList(_category);
		return skus.Count > 0 ? DefinitionsManager.SharedInstance.GetDefinition(_category, skus[0]) : null;
	}

	/// <summary>
	/// Points the building object at the content building _sku (the first one of its category when
	/// empty). Soft and hard buildings exist only when content defines one; the energy building
	/// always exists, and without content its RateCurrency gives the fixed defaults.
	/// </summary>
	private void __setUpBuilding(ref GameObject _go, string _name, Currency.eType _type, string _sku, bool _autoRefill) {
		string category = _type == Currency.eType.E_SOFT ? ContentManager.CATEGORY_SC_BUILDING :
			(_type == Currency.eType.E_HARD ? ContentManager.CATEGORY_HC_BUILDING : ContentManager.CATEGORY_ENERGY_BUILDING);
		if (string.IsNullOrEmpty(_sku)) {
			List<string> skus = DefinitionsManager.SharedInstance.GetSkuList(category);
			_sku = skus.Count > 0 ? skus[0] : string.Empty;
		}
		CityBuildingManager.TResourcesBuilding building = null;
		switch (_type) {
			case Currency.eType.E_SOFT:		if (CityBuildingManager.Instance.existsSCBuilding(_sku)) building = CityBuildingManager.Instance.getSCBuilding(_sku); break;
			case Currency.eType.E_HARD:		if (CityBuildingManager.Instance.existsHCBuilding(_sku)) building = CityBuildingManager.Instance.getHCBuilding(_sku); break;
			default:						if (CityBuildingManager.Instance.existsEnergyBuilding(_sku)) building = CityBuildingManager.Instance.getEnergyBuilding(_sku); break;
		}
		if (building == null && _type != Currency.eType.E_ENERGY) {
			return;
		}
		if (_go == null) {
			_go = new GameObject(_name);
			_go.AddComponent<RateCurrency>();
			Object.DontDestroyOnLoad(_go);
		}
		_go.GetComponent<RateCurrency>().setUp(building, _autoRefill);
	}

	//_________________________________________________________________________________________
	// Currencies. The _sync flag marks a change that belongs to a game action being sent, so the
	// server applies the same change on its side; the local result is the same either way.
	public float getCurrency(Currency.eType _type) {
		return (float)mCurrencies[(int)_type].Amount;
	}

	/// <summary>
	/// Negative amounts are refused and leave the currency as it was.
	/// </summary>
	public bool incCurrency(Currency.eType _type, double _amount, bool _sync = false) {
		return mCurrencies[(int)_type].inc(_amount);
	}

	/// <summary>
	/// Refused, leaving the currency as it was, when it would go below zero.
	/// </summary>
	public bool decCurrency(Currency.eType _type, double _amount, bool _sync = false) {
		return mCurrencies[(int)_type].dec(_amount);
	}

	public bool setCurrency(Currency.eType _type, double _amount, bool _sync = false) {
		return mCurrencies[(int)_type].assign(_amount);
	}

	/// <summary>
	/// Reads profile["currencies"], keyed by Currency.nameEnumToStr ("sc", "hc", "energy", ...).
	/// Currencies the reply leaves out keep their value.
	/// </summary>
	public void setCurrencies(JSONNode _profile) {
		JSONNode currencies = _profile["currencies"];
		if (currencies == null) {
			return;
		}
		for (int i = 0; i < mCurrencies.Length; ++i) {
			JSONNode value = currencies[Currency.nameEnumToStr((Currency.eType)i)];
			if (value != null) {
				mCurrencies[i].assign(value.AsDouble);
			}
		}
	}

	/// <summary>
	/// Reads {"sc": {"sku": s, "timeLeft": ms}, "hc": {...}, "energy": {...}}: the building each
	/// currency fills in and the milliseconds until it is full (energy: until the next refill).
	/// Both fields are optional.
	/// </summary>
	public void setFillingBuildings(JSONNode _buildings) {
		__loadBuilding(_buildings["sc"], ref mSCBuilding, "SCBuilding", Currency.eType.E_SOFT, false);
		__loadBuilding(_buildings["hc"], ref mHCBuilding, "HCBuilding", Currency.eType.E_HARD, false);
		__loadBuilding(_buildings["energy"], ref mEnergyBuilding, "EnergyBuilding", Currency.eType.E_ENERGY, true);
	}

	private void __loadBuilding(JSONNode _data, ref GameObject _go, string _name, Currency.eType _type, bool _autoRefill) {
		if (_data == null) {
			return;
		}
		__setUpBuilding(ref _go, _name, _type, _data["sku"] != null ? _data["sku"].Value : string.Empty, _autoRefill);
		if (_go != null && _data["timeLeft"] != null) {
			_go.GetComponent<RateCurrency>().SecondsLeft = _data["timeLeft"].AsDouble * 0.001;
		}
	}

	public GameObject SCBuilding		{ get { return mSCBuilding; } }
	public GameObject HCBuilding		{ get { return mHCBuilding; } }
	public GameObject EnergyBuilding	{ get { return mEnergyBuilding; } }

	//_________________________________________________________________________________________
	public float MaxPVPEnergy			{ get { return mMaxPVPEnergy; } }
	public int PriceForSkillUp			{ get { return mPriceForSkillUp; } }
	public int CreaturesForSkillUp		{ get { return mCreaturesForSkillUp; } }
	public int BooksForSkillUp			{ get { return mBooksForSkillUp; } }
	public TSlotUpgrade SlotUpgrade		{ get { return mSlotUpgrade; } }

	/// <summary>
	/// The translated title of an avatar level (its TID in AVATAR_PROGRESSION); empty for a level
	/// that does not exist.
	/// </summary>
	public static string getRankTitle(int _level) {
		AvatarManager.TAvatarProgressionNode node = AvatarManager.Instance.getLevel(_level);
		return node != null ? TranslationsManager.Instance.get(node.TID) : string.Empty;
	}
}
