/*
 * Loads timed resource-producing city buildings from definition data into four maps keyed by sku,
 * one per currency kind, and serves them through a lazily created singleton. Each
 * TResourcesBuilding stores only a cap, a rate and a start timestamp, and works out its accrued
 * amount, fullness and remaining time from the current clock on every read, so nothing has to tick
 * it. reloadContent rebuilds all four maps from scratch. Static helpers turn building names into
 * enum values and enum values into text ids.
 */
using UnityEngine;
using System.Collections.Generic;

public class CityBuildingManager : IContentManager {
	/// <summary>
	/// E_NONE is what BuildingStrToEnum returns for unknown names; TID has no case for it, so
	/// TID(E_NONE, false) yields just "_TITLE".
	/// </summary>
	public enum eBuildingType {
        training,
        arena,
        gatcha,
        guilds,
        hard,
        menagerie,
        quest,
        residence,
        school,
        soft,
        trading,
		E_NONE
	}
	
    /// <summary>
    /// Created on the first read of Instance.
    /// </summary>
    private static CityBuildingManager sInstance;

    /// <summary>
    /// Keyed by definition sku. These maps are filled by reloadContent, which the constructor runs.
    /// </summary>
    private Dictionary<string, TResourcesBuilding> mHCBuildings;
    private Dictionary<string, TResourcesBuilding> mSCBuildings;
	private Dictionary<string, TResourcesBuilding> mEnergyBuildings;
	private Dictionary<string, TResourcesBuilding> mPVPEnergyBUildings;
    
    /// <summary>
    /// Because the maps are built here, the definitions must already be loaded when Instance is
    /// first read.
    /// </summary>
    private CityBuildingManager() {
        reloadContent();
    }

    // TIDS
	public static string TID(eBuildingType _type, bool _desc) {
		// For example TID(arena, true) yields "TID_CITY_ARENA" and then returns
		// "TID_CITY_ARENA_DESC".
		string tid = string.Empty;
        switch (_type) {
            case eBuildingType.training:    tid = "TID_CITY_ACADEMY_TRAINING";  break;
            case eBuildingType.arena:       tid = "TID_CITY_ARENA";             break;
            case eBuildingType.gatcha:      tid = "TID_CITY_GATCHA";            break;
            case eBuildingType.guilds:      tid = "TID_CITY_GUILDS";            break;
            case eBuildingType.hard:        tid = "TID_CITY_HARD_CURRENCY";     break;
            case eBuildingType.menagerie:   tid = "TID_CITY_MENAGERIE";         break;
            case eBuildingType.quest:       tid = "TID_CITY_QUEST";             break;
            case eBuildingType.residence:   tid = "TID_CITY_RESIDENCE";         break;
            case eBuildingType.school:      tid = "TID_CITY_SCHOOL";            break;
            case eBuildingType.soft:        tid = "TID_CITY_SOFT_CURRENCY";     break;
            case eBuildingType.trading:     tid = "TID_CITY_TRADING_HOUSE";     break;
        }
		if (_desc) return tid + "_DESC";
		return tid + "_TITLE";
	}

    //--------------------------------------------------------------
	public static eBuildingType BuildingStrToEnum(string _building)
	{
		// Exact, case-sensitive comparison, so "Arena" or null both fall through to E_NONE.
		if (_building == "training") return eBuildingType.training;
		if (_building == "arena") return eBuildingType.arena;
		if (_building == "gatcha") return eBuildingType.gatcha;
		if (_building == "guilds") return eBuildingType.guilds;
		if (_building == "hard") return eBuildingType.hard;
		if (_building == "menagerie") return eBuildingType.menagerie;
		if (_building == "quest") return eBuildingType.quest;
		if (_building == "residence") return eBuildingType.residence;
		if (_building == "school") return eBuildingType.school;
		if (_building == "soft") return eBuildingType.soft;
		if (_building == "trading") return eBuildingType.trading;
		return eBuildingType.E_NONE;		
	}
    
    //_________________________________________________________________________________________
    public static CityBuildingManager Instance {
        get {
            if (sInstance == null) {
                sInstance = new CityBuildingManager();
                // Registration happens only once, together with creation.
                SingletonManager.Instance.addSingleton(sInstance);
            }
            return sInstance;
        }
    }

    // exists
    public bool existsSCBuilding(string _sku)       { return mSCBuildings       != null ? mSCBuildings.ContainsKey(_sku)        : false; }    
    /// <summary>
    /// The exists methods return false when a map is null, whereas the get methods below index the
    /// map directly.
    /// </summary>
    public bool existsHCBuilding(string _sku)       { return mHCBuildings       != null ? mHCBuildings.ContainsKey(_sku)        : false; }    
	public bool existsEnergyBuilding(string _sku) 	{ return mEnergyBuildings   != null ? mEnergyBuildings.ContainsKey(_sku)    : false; }
	public bool existsPVPEnergyBuilding(string _sku){ return mPVPEnergyBUildings!= null ? mPVPEnergyBUildings.ContainsKey(_sku)  : false; }

    // getTResourcesBuilding
    public TResourcesBuilding getSCBuilding(string _sku)
    {
        // Returns null for an unknown sku rather than throwing. A null sku makes ContainsKey
        // throw.
        if(mSCBuildings.ContainsKey(_sku)) return mSCBuildings[_sku];
        return null;
    }

    public TResourcesBuilding getHCBuilding(string _sku)
    {
        if(mHCBuildings.ContainsKey(_sku)) return mHCBuildings[_sku];
        return null;
    }

	public TResourcesBuilding getEnergyBuilding(string _sku) {
		if (mEnergyBuildings.ContainsKey(_sku))	return mEnergyBuildings[_sku];
		return null;
	}

	public TResourcesBuilding getPVPEnergyBuilding(string _sku) {
		if (mPVPEnergyBUildings.ContainsKey(_sku)) return mPVPEnergyBUildings[_sku];
		return null;
	}

    //_________________________________________________________________________________________
    public class TResourcesBuilding {
        /// <summary>
        /// Cap on the amount a building can hold; CurrentAmount never reports more than this.
        /// </summary>
        private int                 mMax;
        private float               mResourcesPerSecond;

        /// <summary>
        /// Moment accrual is taken to have begun; every derived value measures elapsed time from
        /// here, so moving it is how amounts are reset or adjusted.
        /// </summary>
        private double              mStartTime;

        /// <summary>
        /// Only stored and returned here; nothing in this class reads it when computing amounts.
        /// </summary>
        private bool                mEnabled = true;
		private Currency.eType 		mCurrencyType;

        private TResourcesBuilding() {}
        public TResourcesBuilding(int _max, float _resourcesPerSecond, Currency.eType _currencyType) {
            mMax = _max;
            mResourcesPerSecond = _resourcesPerSecond;
			mCurrencyType = _currencyType;

            // A new building therefore starts empty at construction time.
            startCollecting();
        }

        //_____________________________________________________________________________________
        public int Max {
            get { return mMax; }
        }

        public float ResourcesPerSecond {
            get { return mResourcesPerSecond; }
        }

		public Currency.eType CurrencyType {
			get { return mCurrencyType; }
		}

        //_____________________________________________________________________________________
        public void startCollecting() {
            // Sets the elapsed time to zero, which empties the building.
            this.mStartTime = TimeUtils.NowDouble();
        }

        public void addMax() {
            // Moves the start forward by one full fill time, which removes one cap's worth from
            // the uncapped accrual. With max 100 at rate 2 the shift is 50 s: after 80 s elapsed
            // (160, shown as 100) it leaves 30 s, so 60.
            this.mStartTime = this.mStartTime + mMax / mResourcesPerSecond;
        }

        public bool IsFull {
            // Strictly after the fill time, so at exactly the fill moment this is still false even
            // though CurrentAmount already equals mMax.
            get { return (TimeUtils.NowDouble()) > (mStartTime + mMax / mResourcesPerSecond); }
        }

        public int CurrentAmount {
            get {
                // The cast truncates toward zero, so at rate 0.5 after 7 s this gives 3. It goes
                // negative if the start lies in the future, for example after SecondsLeft is set
                // above MaxSeconds.
                int amount = (int)((TimeUtils.NowDouble() - mStartTime) * mResourcesPerSecond);
                if (amount > mMax) amount = mMax;
                return amount;
            }
        }

        public double SecondsLeft {
            get {
                // Time until the fill moment, clamped to 0 once the building is full.
                double diff = (mStartTime + mMax / mResourcesPerSecond) - TimeUtils.NowDouble();
                if (diff < 0) diff = 0;
                return diff;
            }
            set {
                // Places the start so that exactly value seconds remain. With max 100, rate 2 and
                // value 10, start becomes now minus 40 s, so CurrentAmount reads 80.
                this.mStartTime = TimeUtils.NowDouble() - mMax / mResourcesPerSecond + value;
            }
        }

        public double MaxSeconds {
            // The int cap divided by the float rate gives float division, so max 5 at rate 2 is
            // 2.5 s.
            get { return mMax / mResourcesPerSecond; }
        }

        public bool Enabled {
            get { return mEnabled; }
            set {
                mEnabled = value;
            }
        }
    }

    //_________________________________________________________________________________________
    public override void reloadContent() {
        // soft
        mSCBuildings = new Dictionary<string, TResourcesBuilding>();
        // Every reload replaces the maps with new building objects, resetting their timers.
        // Definitions lacking either max or currencyPerSecond are skipped without notice.
        Dictionary<string, DefinitionNode> cityMaster = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_SC_BUILDING);
        foreach(KeyValuePair<string, DefinitionNode> pair in cityMaster) {
            if (pair.Value.Has("max") && pair.Value.Has("currencyPerSecond")) {
                mSCBuildings.Add(pair.Key, new TResourcesBuilding(pair.Value.GetAsInt("max", 0), pair.Value.GetAsFloat("currencyPerSecond", 1), Currency.eType.E_SOFT));
            }
        }

        // hard
        mHCBuildings = new Dictionary<string, TResourcesBuilding>();
        Dictionary<string, DefinitionNode> cityMasterHC = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_HC_BUILDING);
        foreach(KeyValuePair<string, DefinitionNode> pair in cityMasterHC) {
            if (pair.Value.Has("max") && pair.Value.Has("currencyPerSecond")) {
                mHCBuildings.Add(pair.Key, new TResourcesBuilding(pair.Value.GetAsInt("max", 0), pair.Value.GetAsFloat("currencyPerSecond", 1), Currency.eType.E_HARD));
            }
        }

		// Energy
		mEnergyBuildings = new Dictionary<string, TResourcesBuilding>();
		Dictionary<string, DefinitionNode> cityMasterEnergy = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_ENERGY_BUILDING);
		// Energy buildings load only when the category holds exactly one definition. With zero or
		// several, the map stays empty and existsEnergyBuilding is false for every sku.
		if (cityMasterEnergy.Count == 1) {		// Balance it if there is oly 1
			foreach(KeyValuePair<string, DefinitionNode> pair in cityMasterEnergy) {
				if (pair.Value.Has("max") && pair.Value.Has("currencyPerSecond")) {
					mEnergyBuildings.Add(pair.Key, new TResourcesBuilding(pair.Value.GetAsInt("max", 0), pair.Value.GetAsFloat("currencyPerSecond", 1), Currency.eType.E_ENERGY));
				}
			}
		}

		// PVP Energy
		mPVPEnergyBUildings = new Dictionary<string, TResourcesBuilding>();
		Dictionary<string, DefinitionNode> cityMasterPVPEnergy = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_PVP_ENERGY_BUILDING);
		// Same single-definition rule as energy: any other count leaves the PVP energy map empty.
		if (cityMasterPVPEnergy.Count == 1)	{		// Balance it if there is only 1
			foreach(KeyValuePair<string, DefinitionNode> pair in cityMasterPVPEnergy) {
				if (pair.Value.Has("max") && pair.Value.Has("currencyPerSecond")) {
					mPVPEnergyBUildings.Add(pair.Key, new TResourcesBuilding(pair.Value.GetAsInt("max", 0), pair.Value.GetAsFloat("currencyPerSecond", 1), Currency.eType.E_PVP_ENERGY));
				}
			}
		}
    }
}
