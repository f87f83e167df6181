/*
 * Collects gameplay, economy, store and loading metrics and turns them into named analytics events
 * sent through TrackingManager.SharedInstance. A lazily created single instance holds the shared
 * state: a gate flag that the event methods check, battle damage totals, an auto-battle timestamp,
 * loading and session timestamps, store-visit data and a JSON object of persisted counters. Most
 * public static methods follow one path: check the gate, ask TrackingManager for a new event by
 * name, fill its parameters from the arguments and from other game managers, then send it.
 * TrackStartSessionEvent opens the gate, and TrackEndSessionEvent or TrackFirstSessionEnd closes
 * it, so gated events raised outside that window are dropped. Some calls come in pairs that share
 * state, such as startBattle before the wave and dungeon results, and TrackStoreEntry before
 * TrackStoreExit.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SimpleJSON;


/// <summary>
/// A plain class rather than a MonoBehaviour, reached only through Instance; the static Track
/// methods all read and write the state of that one instance.
/// </summary>
public class TrackingStatesManager
{
    #region enums
    /// <summary>
    /// Reported as Source by TrackRuneMapFunnel; stored in mMapSource, which starts as Main until a
    /// caller sets MapSource.
    /// </summary>
    public enum eMapSource
    {
        Dungeon,
        Main
    };

    /// <summary>
    /// Sent as Map_Step by TrackRuneMapFunnel.
    /// </summary>
    public enum eMapStep
    {
        Map,
        Dungeon,
        Special_Map
    };

    /// <summary>
    /// Stored in mDungeonSource, which starts as Map; it is sent as Source in RUNE_DUNGEON_OVER,
    /// and Replay also makes RUNE_WAVE_OVER report Wave_Retry as true.
    /// </summary>
    public enum eDungeonSource
    {
        Replay,
        Dungeon,
        Map
    };

    /// <summary>
    /// Sent as Mission_Action by both TrackMission and TrackAchievement.
    /// </summary>
    public enum eMissionAction
    {
        Completed,
        Reward
    };

    /// <summary>
    /// The names double as keys in mPersistedData and as the names forwarded to ManagerGameFlow.
    /// The constructor seeds only PStore_Visits and Pack_Collection, so SStore_Visits is absent
    /// until setTrackingValues or incPersistedValue writes it.
    /// </summary>
    public enum ePersistedValue
    {
        PStore_Visits,
        SStore_Visits,
        Pack_Collection
    };

    /// <summary>
    /// Sent as Battle_Result by the dungeon-over and wave-over events; SendEndBattleEvents passes
    /// it on.
    /// </summary>
    public enum eBattleResult
    {
        Victory,
        Lost,
        Abandoned
    };

    /// <summary>
    /// Sent as Rune_Action by TrackRuneAction.
    /// </summary>
    public enum eRuneAction
    {
        Install,
        Remove,
        Upgrade,
        Sell,
        Destroy
    };

    /// <summary>
    /// Re_Play is sent as "Re-Play" by TrackLottery, since a hyphen cannot appear in a C#
    /// identifier.
    /// </summary>
    public enum eLotteryAction
    {
        Open,
        Play,
        Re_Play,
        Finish
    };

    /// <summary>
    /// Sent as NEC_Action by TrackNECAction.
    /// </summary>
    public enum eNECAction
    {
        Pop_Up,
        Yes_button,
        No_button
    };

    public enum eCreatureBattleResult
    {
        Win,
        Dead
    };

    /// <summary>
    /// Sent as Monster_Action by TrackRuneMonster and TrackRuneMonsterLevelUp.
    /// </summary>
    public enum eNewCreature
    {
        New_Reward,
        New_Soulstone,
        Level_Up,
        Rank_Up,
        Skill_Up,
        Evolve,
        Discard
    };

    public enum eTeamSelection
    {
        Auto,
        Manual
    };

    /// <summary>
    /// Sent as IAP_Step by TrackIAPFunnel.
    /// </summary>
    public enum eIAPStep
    {
        Started,
        Failure,
        Abandoned,
        Done
    };

    /// <summary>
    /// Sent as Skill_Action; the lower-case names go out exactly as written.
    /// </summary>
    public enum eSkillAction
    {
        add,
        remove
    };

    /// <summary>
    /// Sent as Origin_State and New_State by the enum overload of TrackRuneGameState.
    /// </summary>
    public enum eGameState
    {
        Map,
        Town,
        Battle
    };

    /// <summary>
    /// Sent as Eco_Group by the earn and spend events.
    /// </summary>
    public enum eWhere
    {
        Chests,
        Soulstones,
        Fragments,
        Currencies_Shop,
        Packs,
        Special,
        Level_Up,
        Rank_Up,
        Skill_Up,
        Evolve,
        Mission,
        Achievements,
        Rune_Upgrade,
        Lottery,
        Retry_Battle,
        NEC,
        Dungeon,
        Rune_Ungrave,
        Avatar_Change_House
    };

    /// <summary>
    /// Names are sent as the Currency parameter and as the prefixes in Player_Gains. SC is pinned
    /// to 0 and the rest follow in declaration order, so inserting a member shifts the numeric
    /// value of every later one.
    /// </summary>
    public enum eCurrency
    {
        SC = 0,
        HC,
        PvE_NRG,
        Small_Potion,
        Medium_Potions,
        Big_Potion,
        Book,
        Small_Chest,
        Medium_Chest,
        Large_Chest,
        Small_Soulstone,
        Medium_Soulstone,
        Large_Soulstone,
        Small_Soulstone_Part,
        Medium_Soulstone_Part,
        Large_Soulstone_Part,
        Instant_Tickets,
        Fire_Small,
        Water_Small,
        Air_Small,
        Earth_Small,
        Materia_Small,
        Chimera_Small,
        Anima_Small,
        Fire_Big,
        Water_Big,
        Air_Big,
        Earth_Big,
        Materia_Big,
        Chimera_Big,
        Anima_Big,
    };

    public enum eEcoGroup
    {
        Chests,
        Soulstones,
        Fragments,
        Currencies_Shop,
        Packs,
        Special,
        Level_Up,
        Rank_Up,
        Skill_Up,
        Evolve,
        Dungeon,
        eNone
    }

    /// <summary>
    /// Maps an evolve item SKU to a currency by its element type and size: E_BIG picks the _Big
    /// member and any other size picks the _Small one. Example: an E_FIRE item of size E_BIG gives
    /// Fire_Big, while an E_FIRE item of any other size gives Fire_Small.
    /// </summary>
    public static eCurrency getEvolutionItemCurrencyType(string _sku)
    {
        EvolveItemsManager.TEvolveItem.eType type = EvolveItemsManager.Instance.getTypeBySku(_sku);
        EvolveItemsManager.TEvolveItem.eSize size = EvolveItemsManager.Instance.getSizeBySku(_sku);

        switch(type)
        {
        case EvolveItemsManager.TEvolveItem.eType.E_AIR:
            if(size == EvolveItemsManager.TEvolveItem.eSize.E_BIG)
                return eCurrency.Air_Big;
            else
                return eCurrency.Air_Small;
        case EvolveItemsManager.TEvolveItem.eType.E_ANIMA:
            if(size == EvolveItemsManager.TEvolveItem.eSize.E_BIG)
                return eCurrency.Anima_Big;
            else
                return eCurrency.Anima_Small;
        case EvolveItemsManager.TEvolveItem.eType.E_CHIMERA:
            if(size == EvolveItemsManager.TEvolveItem.eSize.E_BIG)
                return eCurrency.Chimera_Big;
            else
                return eCurrency.Chimera_Small;
        case EvolveItemsManager.TEvolveItem.eType.E_EARTH:
            if(size == EvolveItemsManager.TEvolveItem.eSize.E_BIG)
                return eCurrency.Earth_Big;
            else
                return eCurrency.Earth_Small;
        case EvolveItemsManager.TEvolveItem.eType.E_FIRE:
            if(size == EvolveItemsManager.TEvolveItem.eSize.E_BIG)
                return eCurrency.Fire_Big;
            else
                return eCurrency.Fire_Small;
        case EvolveItemsManager.TEvolveItem.eType.E_MATERIA:
            if(size == EvolveItemsManager.TEvolveItem.eSize.E_BIG)
                return eCurrency.Materia_Big;
            else
                return eCurrency.Materia_Small;
        case EvolveItemsManager.TEvolveItem.eType.E_WATER:
            if(size == EvolveItemsManager.TEvolveItem.eSize.E_BIG)
                return eCurrency.Water_Big;
            else
                return eCurrency.Water_Small;
        }

        // Reached only when the type matched none of the seven cases.
        return eCurrency.Water_Small;
    }

    /// <summary>
    /// Maps a potion size to its currency; a size other than the three listed returns Big_Potion.
    /// </summary>
    public static eCurrency getPotionCurrencyType(PotionsManager.eSize _size)
    {
        switch(_size)
        {
            case PotionsManager.eSize.E_BIG:	return eCurrency.Big_Potion;
            case PotionsManager.eSize.E_MEDIUM:	return eCurrency.Medium_Potions;
            case PotionsManager.eSize.E_SMALL:  return eCurrency.Small_Potion;
        }
        return eCurrency.Big_Potion;
    }

    /// <summary>
    /// Looks the SKU up as a gacha chest and maps its reward size; both an unknown SKU (null chest)
    /// and an unlisted size return Large_Chest.
    /// </summary>
    public static eCurrency getGatchaChestType(string _sku)
    {
        GatchaManager.TItem chest = GatchaManager.Instance.getChest(_sku);

        if(chest != null)
        {
            switch(chest.ChestType)
            {
                case GatchaManager.eRewardSize.E_BIG:		return eCurrency.Large_Chest;
                case GatchaManager.eRewardSize.E_MEDIUM:    return eCurrency.Medium_Chest;
                case GatchaManager.eRewardSize.E_SMALL:     return eCurrency.Small_Chest;
            }
        }

        return eCurrency.Large_Chest;
    }

    /// <summary>
    /// Same mapping for gacha soulstones; an unknown SKU or an unlisted size returns
    /// Large_Soulstone.
    /// </summary>
    public static eCurrency getGatchaStoneType(string _sku)
     {
        GatchaManager.TCreature stone = GatchaManager.Instance.getStone(_sku);

        if(stone != null)
        {
            switch(stone.StoneType)
            {
                case GatchaManager.eRewardSize.E_BIG:       return eCurrency.Large_Soulstone;
                case GatchaManager.eRewardSize.E_MEDIUM:	return eCurrency.Medium_Soulstone;
                case GatchaManager.eRewardSize.E_SMALL:		return eCurrency.Small_Soulstone;
            }
        }

        return eCurrency.Large_Soulstone;
    }
    #endregion

    #region singleton
    /// <summary>
    /// Seeds the two counters that other methods read with int.Parse, so they yield 0 rather than
    /// an empty string before any server data is merged in.
    /// </summary>
    private TrackingStatesManager()
    {
        mPersistedData = new JSONClass();
        mPersistedData[ePersistedValue.PStore_Visits.ToString()] = new JSONData(0);
        mPersistedData[ePersistedValue.Pack_Collection.ToString()] = new JSONData(0);

        // Starts empty; filled between TrackStoreEntry and TrackStoreExit.
        mSkusShownOnShop = new List<string>();
    }

    private static TrackingStatesManager sInstance;

    /// <summary>
    /// Creates the instance on first access, so the seeded counters and the empty SKU list exist
    /// before any tracking call reads them.
    /// </summary>
    public static TrackingStatesManager Instance
    {
        get
        {
            if(sInstance == null)
                sInstance = new TrackingStatesManager();

            return sInstance;
        }
    }
    #endregion

    /// <summary>
    /// Clears the per-battle damage totals that TrackRuneWaveOver reads, and marks auto mode as not
    /// yet enabled by moving its timestamp to double.MaxValue. This must run at the start of each
    /// battle, or the totals keep growing from one battle to the next.
    /// </summary>
    public void startBattle()
    {
        mDamageGet = 0;
        mDamageReceived = 0;
        mDamageHealed  = 0;
        mTimeStampAutoEnabled = double.MaxValue;
    }

    /// <summary>
    /// Adds the absolute value, so a negative amount still adds; e.g. calls with 30 and -12 leave
    /// 42. Totals only grow until startBattle clears them.
    /// </summary>
    public void addDamageGet(float _amount)
    {
        mDamageGet += Mathf.Abs(_amount);
    }

    /// <summary>
    /// Same absolute-value accumulation as addDamageGet, kept in a separate total.
    /// </summary>
    public void addDamageReceived(float _amount)
    {
        mDamageReceived += Mathf.Abs(_amount);
    }

    /// <summary>
    /// Same absolute-value accumulation for healing, cleared by startBattle.
    /// </summary>
    public void addDamageHealed(float _amount)
    {
        mDamageHealed += Mathf.Abs(_amount);
    }

    /// <summary>
    /// The totals are floats; TrackRuneWaveOver truncates them to int when it sends them.
    /// </summary>
    public float DamageGet
    {
        get {return mDamageGet;}
    }

    public float DamageReceived
    {
        get {return mDamageReceived;}
    }

    public float DamageHealed
    {
        get {return mDamageHealed;}
    }

    /// <summary>
    /// Counts auto mode only once it has stayed on for at least 5 units of TimeUtils.NowDouble, so
    /// short toggles are not reported.
    /// </summary>
    public bool AutoBattle
    {
        get
        {
            // After startBattle the stamp is double.MaxValue, so elapsed is a huge negative number
            // and the result is false.
            double elapsed = TimeUtils.NowDouble() - mTimeStampAutoEnabled;

            // Example: switched on at 100, a read at 103 gives 3 and false, and a read at 106
            // gives 6 and true.
            return elapsed >= 5d;
        }

        set
        {
            // The current time is stamped only while the stamp is still in the future, which is
            // the double.MaxValue marker; a second switch-on keeps the earlier stamp, so the
            // 5-unit window does not restart.
            if(value)
            {
                // ON
                // If the time stamp is in the feature, forgive last tracking
                if(mTimeStampAutoEnabled > TimeUtils.NowDouble())
                    mTimeStampAutoEnabled = TimeUtils.NowDouble();
            }
            else
            {
                // OFF
                double elapsed = TimeUtils.NowDouble() - mTimeStampAutoEnabled;

                // Switching off within the first 5 units forgets the activation. Later, the stamp
                // stays, so the getter keeps returning true for the rest of the battle even with
                // auto off. Example: on at 100 and off at 103 resets it; on at 100 and off at 110
                // keeps 100.
                if(elapsed >= 0d && elapsed < 5d)
                    mTimeStampAutoEnabled = double.MaxValue;
            }
        }
    }

    /// <summary>
    /// Set by callers before a battle; read as Source in RUNE_DUNGEON_OVER and used to derive
    /// Wave_Retry in RUNE_WAVE_OVER.
    /// </summary>
    public eDungeonSource DungeonSource
    {
        get { return mDungeonSource; }
        set { mDungeonSource = value; }
    }

    /// <summary>
    /// Read as Source by TrackRuneMapFunnel, so set it before calling that method.
    /// </summary>
    public eMapSource MapSource
    {
        get { return mMapSource; }
        set { mMapSource = value; }
    }

    /// <summary>
    /// Stamps when battle loading began; until this is first called the stored value is
    /// double.MaxValue.
    /// </summary>
    public void startLoadingBattle()
    {
        mLoadingBattleTimeStamp = TimeUtils.NowDouble();
    }

    public double StartLoadingBattleTimeStamp
    {
        get { return mLoadingBattleTimeStamp; }
    }

    /// <summary>
    /// Merges a JSON object string into the persisted counters. Each top-level key in the response
    /// overwrites the same key, keys absent from the response keep their values, and a null or
    /// empty string changes nothing.
    /// </summary>
    public void setTrackingValues(string _response)
    {        
        if(_response != null && _response != string.Empty)
        {
            // The response must be a JSON object, since its keys are read through AsObject.
            JSONNode response = JSONNode.Parse(_response);
        
            ArrayList jsonKeys = response.AsObject.GetKeys();

            for (int i = 0; i < jsonKeys.Count; i++)
            {
                string key = jsonKeys[i].ToString();
                // Values are stored as parsed nodes. The int.Parse calls elsewhere read them
                // through SimpleJSON's string conversion, so each counter must hold integer text.
                mPersistedData[key] = response.AsObject[key];
            }
        }
    }

    /// <summary>
    /// Name of the top UI element when the store was entered; TrackStoreExit sends it as
    /// Store_PrePath.
    /// </summary>
    public string ShopComesFrom
    {
        get { return mShopComesFrom; }
        set { mShopComesFrom = value; }
    }

    /// <summary>
    /// Called by TrackStoreEntry so that each store visit lists only its own SKUs.
    /// </summary>
    public void resetSkusShownOnShop()
    {
        mSkusShownOnShop.Clear();
    }

    /// <summary>
    /// Duplicates are ignored, which keeps each SKU once in first-seen order.
    /// </summary>
    public void addSkuShownOnShop(string _sku)
    {
        if(!mSkusShownOnShop.Contains(_sku))
            mSkusShownOnShop.Add(_sku);
    }

    /// <summary>
    /// Joins the SKUs in insertion order with commas and no trailing separator. Example: adding
    /// "a", "b", "a" yields "a,b", and an empty list yields an empty string.
    /// </summary>
    public string getSkusShownOnShop()
    {
        string skus = string.Empty;

        foreach(string sku in mSkusShownOnShop)
        {
            if(skus.Length > 0)
                skus += ",";

            skus += sku;
        }

        return skus;
    }

    /// <summary>
    /// Set by TrackStoreEntry from TimeUtils.getTimeStamp and subtracted by TrackStoreExit, so both
    /// values must come from that same clock.
    /// </summary>
    public double TimeStampWhenEnterToShop
    {
        get { return mTimeStampWhenEnterToShop; }
        set { mTimeStampWhenEnterToShop = value; }
    }

    /// <summary>
    /// Returns the live field rather than a copy, so changes made through the result alter the
    /// counters this class reads.
    /// </summary>
    public JSONNode getTrackingValues()
    {
        return mPersistedData;
    }
    
    /// <summary>
    /// Set at the E_INITIALIZING loading step; loading events measure Total_Duration from it.
    /// </summary>
    public DateTime LoadingTimeSinceStart
    {
        get { return mLoadingTimeSinceStart; }
        set { mLoadingTimeSinceStart = value; }
    }

    /// <summary>
    /// Moved forward at every loading step, so Step_Duration covers only the latest step.
    /// </summary>
    public DateTime LoadingTimeSinceLastStep
    {
        get { return mLoadingTimeSinceLastStep; }
        set { mLoadingTimeSinceLastStep = value; }
    }

    /// <summary>
    /// Stamped at session start only on a first load; RUNE_FIRST_SESSION_END measures its duration
    /// from it.
    /// </summary>
    public DateTime FirstSessionStarts
    {
        get { return mFirstSessionStarts; }
        set { mFirstSessionStarts = value; }
    }

    /// <summary>
    /// Stamped at each session start; the session-end event adds the time since then to the
    /// server's playtime.
    /// </summary>
    public DateTime SessionStarts
    {
        get { return mSessionStarts; }
        set { mSessionStarts = value; }
    }

    /// <summary>
    /// Adds one to a persisted counter, treating a missing key as 0. It stores the result as a
    /// string node and forwards the new value to ManagerGameFlow under the enum name. Example:
    /// Pack_Collection at 3 becomes "4", and "4" is forwarded.
    /// </summary>
    public void incPersistedValue(ePersistedValue _name)
    {
        if(mPersistedData != null)
        {
            int val = 0;

            // int.Parse throws when the stored value is not integer text.
            if(mPersistedData.ContainsKey(_name.ToString()))
                val = int.Parse(mPersistedData[_name.ToString()]);

            val += 1;

            mPersistedData[_name.ToString()] = new JSONData(val.ToString());

            ManagerGameFlow.getThis().addActionValuesTrackingSet(_name.ToString(), val.ToString());
        }
    }

    /// <summary>
    /// Returns the counter as text through SimpleJSON's string conversion, or an empty string when
    /// there is no data or no such key. Callers that parse the result depend on the key being
    /// present.
    /// </summary>
    private string __getPersistedValue(ePersistedValue _name)
    {
        if(mPersistedData != null && mPersistedData.ContainsKey(_name.ToString()))
        {
            return mPersistedData[_name.ToString()];
        }

        return string.Empty;
    }

    /// <summary>
    /// Opens the tracking gate and sends the session-start event. It acts only while the gate is
    /// closed, so repeated calls before an end-session do nothing.
    /// </summary>
    public static void TrackStartSessionEvent()
    {
        if(!Instance.mCanTrack)
        {
            // The gate opens even if no event object is obtained below, so later gated events
            // still go out.
            Instance.mCanTrack = true;

            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("01_START_SESSION",true);

            if(evt != null)
            {
                evt.SetParameterValue<string>("Game_Language",TranslationsManager.Instance.ISO.ToString());
                // The server's timePlayed is scaled by 0.001 and truncated; a stored 3,600,500
                // becomes 3600.
                evt.SetParameterValue<int>("Global_Playtime", (int)(ServerManager.SharedInstance.GetServerAuthBConfig()["timePlayed"].AsDouble * 0.001));

                // gained currency
                string gained = string.Empty;

                // Builds "SC:n,HC:m" and leaves out a currency with nothing earned: SC 120 with HC
                // 0 gives "SC:120", and both at zero give an empty string. The totals are raised
                // by TrackRuneEcoEarn.
                if(PersistenceManager.Instance.SCEarned > 0)
                    gained = eCurrency.SC.ToString() + ":" + PersistenceManager.Instance.SCEarned.ToString();

                if(PersistenceManager.Instance.HCEarned > 0)
                {
                    if(gained.Length > 0)
                        gained += ",";

                    gained += eCurrency.HC.ToString() + ":" + PersistenceManager.Instance.HCEarned.ToString();
                }

                evt.SetParameterValue<string>("Player_Gains",gained);
                evt.SetParameterValue<int>("XP", (int)AvatarManager.Instance.XP);

                // Both session stamps sit inside the event block, so they are set only when an
                // event object was obtained; FirstSessionStarts is set only on a first load.
                if(PersistenceManager.Instance.FirstLoad)
                {
                    Instance.FirstSessionStarts = DateTime.Now;
                }
                Instance.SessionStarts = DateTime.Now;
                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    /// <summary>
    /// Closes the gate and sends the session-end event, but only while the gate is open and
    /// TrackingManager.s_pInstance exists.
    /// </summary>
    public static void TrackEndSessionEvent()
    {
        if((Instance.mCanTrack) && (TrackingManager.s_pInstance != null))
        {
            // On a first load the first-session-end event goes out first. It also closes the gate,
            // but this method has already passed its check, so its own event is still sent.
            // FirstLoad is then cleared, so the next call skips this branch unless FirstLoad is
            // set again.
            if(PersistenceManager.Instance.FirstLoad)
            {
                TrackFirstSessionEnd();
                PersistenceManager.Instance.FirstLoad = false;
            }


            Instance.mCanTrack = false;

            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("02_END_SESSION",true);

            if(evt != null)
            {
                evt.SetParameterValue<bool>("Game_Completed",LevelManager.Instance.PlayedAllLevels);
                // Adds this session's seconds to the server playtime. Example: a server value of
                // 7,200,000 scales to 7200, and 300 seconds since SessionStarts gives 7500.
                evt.SetParameterValue<int>("Global_Playtime", (int)(ServerManager.SharedInstance.GetServerAuthBConfig()["timePlayed"].AsDouble * 0.001) + (int)((DateTime.Now - Instance.SessionStarts).TotalSeconds));
                evt.SetParameterValue<string>("Last_Map", PersistenceManager.Instance.LastMapPlayed);
                evt.SetParameterValue<string>("Max_Map", LevelManager.Instance.HighestPlayedLevel);
                // Parses the counter seeded by the constructor or raised by incPersistedValue.
                evt.SetParameterValue<int>("Pack_Collection",int.Parse(Instance.__getPersistedValue(ePersistedValue.Pack_Collection)));
                evt.SetParameterValue<int>("Player_Coins",(int)PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY));
                // The server timestamps are scaled by 0.001 before TimeUtils.getTimeStampUtc
                // formats them.
                evt.SetParameterValue<string>("Player_First_Connection", TimeUtils.getTimeStampUtc((ServerManager.SharedInstance.GetServerAuthBConfig()["playerSince"].AsDouble  * 0.001)));
                evt.SetParameterValue<string>("Player_Last_Connection", TimeUtils.getTimeStampUtc((ServerManager.SharedInstance.GetServerAuthBConfig()["lastPlayed"].AsDouble * 0.001)));
                evt.SetParameterValue<int>("XP",(int)AvatarManager.Instance.XP);

                TrackingManager.SharedInstance.SendEvent(evt);
            }                    
        }
    }

    /// <summary>
    /// Sends three purchase events for a shop item: the game's own 03_IAP and two events under
    /// standard purchase names used by external analytics services. Nothing is sent while the gate
    /// is closed or when ShopManager does not know the SKU. Each of the three events is skipped on
    /// its own if its event object cannot be created.
    /// </summary>
    public static void TrackIAP(string _objectSku, string _transactionID)
    {

        if(Instance.mCanTrack)
        {            
            ShopManager.TItem item = ShopManager.Instance.get(_objectSku);
            
            if(item != null)
            {
                TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("03_IAP",true);
                
                if(evt != null)
                {
                    // Pack_Collection rises only when the 03_IAP event object exists, before that
                    // event's parameters are filled. The new count is also forwarded through
                    // incPersistedValue.
                    Instance.incPersistedValue(ePersistedValue.Pack_Collection);

                    evt.SetParameterValue<string>("Last_Map",PersistenceManager.Instance.LastMapPlayed);
                    evt.SetParameterValue<string>("Money_Currency",item.CurrencyCode);
                    evt.SetParameterValue<float>("Money_IAP",item.Price);
                    evt.SetParameterValue<string>("Object_ID",_objectSku);
                    // PStore_Visits is only read here, not increased.
                    evt.SetParameterValue<int>("PStore_Visits",(int)int.Parse(Instance.__getPersistedValue(ePersistedValue.PStore_Visits)));
                    evt.SetParameterValue<string>("Transaction_ID",_transactionID);
                    evt.SetParameterValue<int>("XP",(int)AvatarManager.Instance.XP);

                    TrackingManager.SharedInstance.SendEvent(evt);
                }

                // Standard Facebook in-app purchase event
                evt = TrackingManager.SharedInstance.GetNewTrackingEvent("fb_Purchased", true);
                
                if(evt != null)
                {
                    evt.SetParameterValue<float>("fb_def_logPurchase", item.Price);
                    evt.SetParameterValue<string>("fb_def_currency", item.CurrencyCode);
                    
                    TrackingManager.SharedInstance.SendEvent(evt);
                }

                // Standard Appsflyer in-app purchase event
                evt = TrackingManager.SharedInstance.GetNewTrackingEvent("af_purchase", true);
                
                if(evt != null)
                {
                    evt.SetParameterValue<float>("af_def_logPurchase", item.Price);
                    evt.SetParameterValue<string>("af_def_currency", item.CurrencyCode);
                    // The quantity is always 1, since each call reports a single SKU.
                    evt.SetParameterValue<int>("af_quantity", 1);
                    
                    TrackingManager.SharedInstance.SendEvent(evt);
                }             
            }            
        }
    }

    /// <summary>
    /// Reports a secondary-store purchase paid in soft or hard currency. Items priced in any other
    /// currency, and unknown SKUs, send nothing.
    /// </summary>
    public static void TrackPurchase(string _objectSku)
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("09_SECONDARY_STORE_PURCHASE",true);

            if(evt != null)
            {
                ShopManager.TItem item = ShopManager.Instance.get(_objectSku);

                if(item != null)
                {
                    string curr = string.Empty;

                    if(item.CurrencyType == Currency.eType.E_SOFT)
                        curr = TrackingStatesManager.eCurrency.SC.ToString();
                    else if(item.CurrencyType == Currency.eType.E_HARD)
                        curr = TrackingStatesManager.eCurrency.HC.ToString();
                    else
                        return;

                    evt.SetParameterValue<string>("Currency",curr);
                    evt.SetParameterValue<bool>("Game_Completed",LevelManager.Instance.PlayedAllLevels);
                    evt.SetParameterValue<string>("Item_ID",_objectSku);
                    evt.SetParameterValue<string>("Last_Map",PersistenceManager.Instance.LastMapPlayed);

                    // SStore_Visits is not seeded by the constructor, so it is sent only once a
                    // value exists; an empty result would make int.Parse throw.
                    string sStoreVisits = Instance.__getPersistedValue(ePersistedValue.SStore_Visits);

                    if(sStoreVisits != string.Empty)
                        evt.SetParameterValue<int>("SStore_Visits",(int)int.Parse(sStoreVisits));

                    evt.SetParameterValue<int>("XP",(int)AvatarManager.Instance.XP);

                    TrackingManager.SharedInstance.SendEvent(evt);
                }
            }
        }
    }

    /// <summary>
    /// Starts a primary-store visit by recording the top UI element as the origin, emptying the
    /// shown-SKU list and stamping the entry time, all of which TrackStoreExit reads. These steps
    /// run only when an event object was obtained, so a failed creation leaves the previous visit's
    /// data in place.
    /// </summary>
    public static void TrackStoreEntry()
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("07_PRIMARY_STORE_ENTRY",true);

            if(evt != null)
            {

                // Passing an empty string to getTopElementName matches the call in TrackShopEntry,
                // so both events name the origin screen the same way.
                Instance.ShopComesFrom = UIManager.Instance.getTopElementName(string.Empty);
                Instance.resetSkusShownOnShop();
                Instance.TimeStampWhenEnterToShop = TimeUtils.getTimeStamp();
                evt.SetParameterValue<bool>("Game_Completed",LevelManager.Instance.PlayedAllLevels);
                evt.SetParameterValue<string>("Last_Map",PersistenceManager.Instance.LastMapPlayed);
                evt.SetParameterValue<string>("Max_Map",LevelManager.Instance.HighestPlayedLevel);
                evt.SetParameterValue<int>("PStore_Visits",int.Parse(Instance.__getPersistedValue(ePersistedValue.PStore_Visits)));
                evt.SetParameterValue<int>("XP",(int)AvatarManager.Instance.XP);

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    /// <summary>
    /// Closes the visit opened by TrackStoreEntry. If that method did not run first, the duration,
    /// origin and SKU list refer to an earlier visit.
    /// </summary>
    public static void TrackStoreExit()
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("08_PRIMARY_STORE_EXIT", true);

            if(evt != null)
            {
                evt.SetParameterValue<string>("Last_Map",PersistenceManager.Instance.LastMapPlayed);
                // Lists the SKUs added through addSkuShownOnShop since the matching store entry.
                evt.SetParameterValue<string>("Packs_displayed",Instance.getSkusShownOnShop());
                // Visit time is the truncated difference of two TimeUtils.getTimeStamp values;
                // entry at 1000 and exit at 1042 gives 42.
                evt.SetParameterValue<int>("PStore_Visit_Time",(int)(TimeUtils.getTimeStamp() - Instance.TimeStampWhenEnterToShop));
                evt.SetParameterValue<int>("PStore_Visits",(int)int.Parse(Instance.__getPersistedValue(ePersistedValue.PStore_Visits)));
                evt.SetParameterValue<string>("Store_PrePath",Instance.ShopComesFrom);
                evt.SetParameterValue<int>("XP",(int)AvatarManager.Instance.XP);

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    /// <summary>
    /// Hard currency is labelled "PC" here and soft "SC"; any other currency type returns before
    /// sending.
    /// </summary>
    public static void TrackReward(Currency.eType _currencyType)
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("25_REWARD", true);

            if(evt != null)
            {
                string rewardType = string.Empty;

                switch(_currencyType)
                {
                    case Currency.eType.E_HARD:
                        rewardType = "PC";
                        break;
                    case Currency.eType.E_SOFT:
                        rewardType = "SC";
                        break;
                    default:
                        return;
                }

                evt.SetParameterValue<string>("Last_Map",PersistenceManager.Instance.LastMapPlayed);
                evt.SetParameterValue<string>("Reward_Type",rewardType);
                evt.SetParameterValue<int>("XP",(int)AvatarManager.Instance.XP);

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    /// <summary>
    /// Needs an FPS component on the GameLoop object for Avg_FPS; without it no event is sent.
    /// _loadingTime is multiplied by 1000, whereas the string overload sends its value unchanged;
    /// e.g. 3 becomes 3000.
    /// </summary>
    public static void TrackRuneGameState(eGameState _origin, eGameState _dest, int _loadingTime = 0)
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_GAME_STATE", true);

            if(evt != null)
            {
                FPS fps = GameLoop.getThis().GetComponent<FPS>();

                if(fps != null)
                {
                    evt.SetParameterValue<string>("Origin_State", _origin.ToString());
                    evt.SetParameterValue<string>("New_State", _dest.ToString());
                    evt.SetParameterValue<int>("Avg_FPS", fps.Frames);
                    evt.SetParameterValue<int>("XP",(int)AvatarManager.Instance.XP);
                    evt.SetParameterValue<int>("Loading_Time", _loadingTime * 1000);

                    TrackingManager.SharedInstance.SendEvent(evt);
                }
            }
        }
    }

    /// <summary>
    /// An empty region name is sent as "N/A"; a null one would throw on Length. Source comes from
    /// MapSource, so that must be set first.
    /// </summary>
    public static void TrackRuneMapFunnel(eMapStep _mapStep, string _regionName)
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_MAP_FUNNEL", true);

            if(evt != null)
            {
                evt.SetParameterValue<string>("Map_Step", _mapStep.ToString());

                if(_regionName.Length == 0)
                    _regionName = "N/A";

                evt.SetParameterValue<string>("Region_Name", _regionName);
                evt.SetParameterValue<string>("Source", Instance.MapSource.ToString());

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    /// <summary>
    /// Times the startup loading steps. E_INITIALIZING resets both clocks and reports zero; any
    /// other state reports the time since the previous step and since INIT, then moves the step
    /// clock forward. The clocks advance even while the gate is closed, so durations stay correct
    /// once tracking starts.
    /// </summary>
    public static void TrackRuneLoading(ScreenSplash.eStartState _state)
    {
        DateTime now = DateTime.Now;

        int msForStep = 0;
        int msSinceStart = 0;
        string stepName = string.Empty;

        if(_state == ScreenSplash.eStartState.E_INITIALIZING)
        {
            msForStep = 0;
            msSinceStart = 0;

            Instance.LoadingTimeSinceStart = now;
            Instance.LoadingTimeSinceLastStep = now;
        }
        else
        {
            // Example: INIT at 0 ms, LOGIN at 1800 ms and COUNTRY at 2500 ms give COUNTRY a step
            // of 700 and a total of 2500.
            msForStep = (int)(now - Instance.LoadingTimeSinceLastStep).TotalMilliseconds;
            msSinceStart = (int)(now - Instance.LoadingTimeSinceStart).TotalMilliseconds;

            Instance.LoadingTimeSinceLastStep = now;
        }

        // E_DONE and any state without a case keep an empty step name.
        switch(_state)
        {
        case ScreenSplash.eStartState.E_INITIALIZING:	stepName = "1.INIT"; break;
        case ScreenSplash.eStartState.E_LOGIN:			stepName = "2.LOGIN"; break;
        case ScreenSplash.eStartState.E_COUNTRY:		stepName = "3.COUNTRY"; break;
        case ScreenSplash.eStartState.E_GAME_CENTER:	stepName = "4.GAME_CENTER"; break;
        case ScreenSplash.eStartState.E_UNIVERSE:		stepName = "5.UNIVERSE"; break;
        case ScreenSplash.eStartState.E_TRACKING:		stepName = "6.TRACKING"; break;
        case ScreenSplash.eStartState.E_OTHERS:			stepName = "7.OTHER"; break;
        }

        if(Instance.mCanTrack)
        {
            // E_DONE still moves the step clock above but sends no event.
            if(_state != ScreenSplash.eStartState.E_DONE)
            {
                TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_LOADING",true);

                if(evt != null)
                {
                    // Durations go out here in whole seconds: 2500 ms becomes 2 after scaling and
                    // truncation, and anything under 1000 ms becomes 0.
                    evt.SetParameterValue<int>("Step_Duration", (int)(msForStep * 0.001));
                    evt.SetParameterValue<int>("Total_Duration", (int)(msSinceStart * 0.001));
                    evt.SetParameterValue<string>("Step_Name", stepName);
                    evt.SetParameterValue<bool>("First_Load", PersistenceManager.Instance.FirstLoad);

                    TrackingManager.SharedInstance.SendEvent(evt);
                }
            }
        }
    }

    /// <summary>
    /// Reports the start-button step with the clocks set by the state overload, so E_INITIALIZING
    /// must have run first. Unlike that overload, it sends the durations in milliseconds, unscaled.
    /// </summary>
    public static void TrackRuneLoading()
    {
        DateTime now = DateTime.Now;

        int msForStep = (int)(now - Instance.LoadingTimeSinceLastStep).TotalMilliseconds;
        int msSinceStart = (int)(now - Instance.LoadingTimeSinceStart).TotalMilliseconds;
        string stepName = "8.START_CLICKED";

        // The step clock moves even while the gate is closed, as in the state overload.
        Instance.LoadingTimeSinceLastStep = now;

        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_LOADING",true);

            if(evt != null)
            {
                evt.SetParameterValue<int>("Step_Duration", msForStep);
                evt.SetParameterValue<int>("Total_Duration", msSinceStart);
                evt.SetParameterValue<string>("Step_Name", stepName);
                evt.SetParameterValue<bool>("First_Load", PersistenceManager.Instance.FirstLoad);

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    /// <summary>
    /// Same timing rules as the start-button step, labelled Privacy_Policy, with durations in
    /// milliseconds.
    /// </summary>
    public static void TrackRunePrivacyPolicy()
    {
        DateTime now = DateTime.Now;

        int msForStep = (int)(now - Instance.LoadingTimeSinceLastStep).TotalMilliseconds;
        int msSinceStart = (int)(now - Instance.LoadingTimeSinceStart).TotalMilliseconds;
        string stepName = "Privacy_Policy";

        Instance.LoadingTimeSinceLastStep = now;

        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_LOADING",true);

            if(evt != null)
            {
                evt.SetParameterValue<int>("Step_Duration", msForStep);
                evt.SetParameterValue<int>("Total_Duration", msSinceStart);
                evt.SetParameterValue<string>("Step_Name", stepName);
                evt.SetParameterValue<bool>("First_Load", PersistenceManager.Instance.FirstLoad);

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    /// <summary>
    /// Takes the same parameters as TrackMission and differs only in the event name.
    /// </summary>
    public static void TrackAchievement(eMissionAction _action, string _sku, string _group, int _level)
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_ACHIEVEMENTS", true);

            if(evt != null)
            {
                evt.SetParameterValue<string>("Mission_Action", _action.ToString());
                evt.SetParameterValue<string>("Mission_SKU", _sku);
                evt.SetParameterValue<string>("Mission_Type", _group);
                evt.SetParameterValue<int>("Mission_Level", _level);

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    /// <summary>
    /// Takes the same parameters as TrackAchievement; only the event name differs.
    /// </summary>
    public static void TrackMission(eMissionAction _action, string _sku, string _group, int _level)
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_MISSION", true);

            if(evt != null)
            {
                evt.SetParameterValue<string>("Mission_Action", _action.ToString());
                evt.SetParameterValue<string>("Mission_SKU", _sku);
                evt.SetParameterValue<string>("Mission_Type", _group);
                evt.SetParameterValue<int>("Mission_Level", _level);

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }
    
    /// <summary>
    /// Runs only while the gate is open and this is the first load. It closes the gate and then
    /// sends the first-session summary. Afterwards every gated method does nothing until
    /// TrackStartSessionEvent reopens the gate.
    /// </summary>
    public static void TrackFirstSessionEnd()
    {
        if(!Instance.mCanTrack || !PersistenceManager.Instance.FirstLoad)
            return;

        // Also requires TrackingManager.s_pInstance; if that is null the method returns with the
        // gate still open.
        if((Instance.mCanTrack) && (TrackingManager.s_pInstance != null))
        {
            Instance.mCanTrack = false;

            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_FIRST_SESSION_END",true);

            if(evt != null)
            {
                // Milliseconds since FirstSessionStarts, which TrackStartSessionEvent sets only on
                // a first load.
                evt.SetParameterValue<int>("Session_duration", (int)(DateTime.Now - Instance.FirstSessionStarts).TotalMilliseconds);
                evt.SetParameterValue<bool>("Main_Tuto_Completed", TutorialManager.Instance.IsMainTutorialComplete());
                evt.SetParameterValue<int>("Side_Tuto_Completed", TutorialManager.Instance.GetSideTutorialsCompleted());
                // Counts the missions that can be granted plus those already completed; 2
                // grantable and 5 completed give 7.
                evt.SetParameterValue<int>("Missions_Completed", MissionsManager.Instance.getMissions(IMission.eStatus.E_CAN_BE_GRANTED).Count + MissionsManager.Instance.getMissions(IMission.eStatus.E_COMPLETED).Count);
                evt.SetParameterValue<int>("Total_Waves_Number", LevelManager.Instance.PlayedWaves);
                evt.SetParameterValue<int>("XP",(int)AvatarManager.Instance.XP);

                TrackingManager.SharedInstance.SendEvent(evt);
            }                    
        }
    }

    /// <summary>
    /// Sends the dungeon result, one event per ally and the objective event, in that order. Each
    /// helper checks the gate and its own conditions, so any of them may send nothing.
    /// </summary>
    public static void SendEndBattleEvents(eBattleResult _battleResult)
    {
        if(Instance.mCanTrack)
        {
            __TrackRuneDungeonOver(_battleResult);
            __TrackRuneMonsterUsed();
            __TrackObjectiveStop();
        }
    }

    /// <summary>
    /// Resolves the region, level and difficulty from the current scene's difficulty-level SKU, and
    /// sends the result only when all three resolve. Normal levels are tried first; special
    /// dungeons are tried only when LevelManager does not know the SKU.
    /// </summary>
    private static void __TrackRuneDungeonOver(eBattleResult _battleResult)
    {
        if(Instance.mCanTrack)
        {
            if(ScreenManager.Instance.exists("UI"))
            {
                // The nested null checks mean a missing screen, scene or scene config skips the
                // event without error.
                ScreenUI screen = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>();

                if(screen != null)
                {
                    if(screen.GameScene != null)
                    {
                        if(screen.GameScene.CurrentSceneConfig != null)
                        {
                            string difficultyLevelSku = screen.GameScene.CurrentSceneConfig.DifficultyLevelSku;

                            string regionSku = string.Empty;
                            string levelSku = string.Empty;
                            int levelDifficulty = 0;

                            if(LevelManager.Instance.existsDifficultyLevel(difficultyLevelSku))
                            {
                                Instance.__getRegionSkuLevelSkuAndDifficulty(difficultyLevelSku, ref regionSku, ref levelSku, ref levelDifficulty);
                            }
                            else if(SpecialDungeonManager.Instance.existsDifficultyLevel(difficultyLevelSku))
                            {
                                Instance.__getSDRegionSkuLevelSkuAndDifficulty(difficultyLevelSku, ref regionSku, ref levelSku, ref levelDifficulty);
                            }

                            // A difficulty of 0 marks an SKU that did not resolve, so unknown
                            // levels produce no event.
                            if(regionSku != string.Empty && levelSku != string.Empty && levelDifficulty != 0)
                            {
                                TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_DUNGEON_OVER",true);

                                if(evt != null)
                                {
                                    evt.SetParameterValue<string>("Battle_Result", _battleResult.ToString());
                                    evt.SetParameterValue<int>("Difficulty", levelDifficulty);
                                    evt.SetParameterValue<string>("Region_Name", regionSku);
                                    evt.SetParameterValue<string>("Dungeon_Name", levelSku);
                                    evt.SetParameterValue<string>("Source", Instance.DungeonSource.ToString());
                                    // The team comes from PersistenceManager.LastTeamUsed, so it
                                    // reflects the last team stored there.
                                    evt.SetParameterValue<int>("Team_Selection", PersistenceManager.Instance.LastTeamUsed);

                                    TrackingManager.SharedInstance.SendEvent(evt);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same SKU resolution as the dungeon-over event and adds the wave number, this
    /// battle's damage totals and the auto-mode flag.
    /// </summary>
    public static void TrackRuneWaveOver(eBattleResult _battleResult)
    {
        if(Instance.mCanTrack)
        {
            if(ScreenManager.Instance.exists("UI"))
            {
                ScreenUI screen = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>();

                if(screen != null)
                {
                    if(screen.GameScene != null)
                    {
                        if(screen.GameScene.CurrentSceneConfig != null)
                        {
                            string difficultyLevelSku = screen.GameScene.CurrentSceneConfig.DifficultyLevelSku;

                            string regionSku = string.Empty;
                            string levelSku = string.Empty;
                            int levelDifficulty = 0;

                            if(LevelManager.Instance.existsDifficultyLevel(difficultyLevelSku))
                            {
                                Instance.__getRegionSkuLevelSkuAndDifficulty(difficultyLevelSku, ref regionSku, ref levelSku, ref levelDifficulty);
                            }
                            else if(SpecialDungeonManager.Instance.existsLevel(difficultyLevelSku))
                            {
                                Instance.__getSDRegionSkuLevelSkuAndDifficulty(difficultyLevelSku, ref regionSku, ref levelSku, ref levelDifficulty);
                            }

                            if(regionSku != string.Empty && levelSku != string.Empty && levelDifficulty != 0)
                            {
                                TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_WAVE_OVER",true);

                                if(evt != null)
                                {
                                    evt.SetParameterValue<string>("Battle_Result", _battleResult.ToString());
                                    // True only when DungeonSource is Replay.
                                    evt.SetParameterValue<bool>("Wave_Retry", Instance.DungeonSource == eDungeonSource.Replay);
                                    evt.SetParameterValue<int>("Difficulty", levelDifficulty);
                                    evt.SetParameterValue<string>("Region_Name", regionSku);
                                    evt.SetParameterValue<string>("Dungeon_Name", levelSku);
                                    evt.SetParameterValue<int>("Wave_Number", screen.GameScene.CurrentSceneConfig.Wave);
                                    // The totals accumulate from startBattle, so they cover every
                                    // wave since the battle began, truncated to int.
                                    evt.SetParameterValue<int>("Damage_Get", (int)Instance.DamageGet);
                                    evt.SetParameterValue<int>("Damage_Received", (int)Instance.DamageReceived);
                                    evt.SetParameterValue<int>("Damage_Healed", (int)Instance.DamageHealed);
                                    // Uses the AutoBattle getter, so auto mode counts only after
                                    // it has stayed on for 5 units.
                                    evt.SetParameterValue<bool>("Auto_Mode", Instance.AutoBattle); 

                                    TrackingManager.SharedInstance.SendEvent(evt);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends one event per ally that has a Creature component, with its level, rank, installed
    /// runes, alive state and rounded HP percentage.
    /// </summary>
    private static void __TrackRuneMonsterUsed()
    {
        if(Instance.mCanTrack)
        {
            if(ScreenManager.Instance.exists("UI"))
            {
                ScreenUI screen = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>();

                if(screen != null)
                {
                    if(screen.GameScene != null)
                    {
                        if(screen.GameScene.CurrentSceneConfig != null)
                        {
                            List<GameObject> allies = screen.GameScene.Allies;

                            if(allies != null)
                            {
                                foreach(GameObject go in allies)
                                {
                                    Creature c = go.GetComponent<Creature>();
                                    
                                    if(c != null)
                                    {
                                        TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_MOSTER_USED",true);
                                        
                                        if(evt != null)
                                        {
                                            evt.SetParameterValue<int>("Monster_Level", (int)c.Level);
                                            evt.SetParameterValue<int>("Monster_Stars", (int)c.Rank);

                                            List<CreatureData.TRuneSlot> holes = c.RuneHoles;
                                            string runes = string.Empty;

                                            if(holes != null)
                                            {
                                                foreach(CreatureData.TRuneSlot hole in holes)
                                                {
                                                    // Empty slots and SKUs that RuneManager does not
                                                    // know are skipped. The rest are joined with commas,
                                                    // and "NONE" is sent when none remain.
                                                    if(hole.RuneSku != string.Empty)
                                                    {
                                                        RuneManager.TRune rune = RuneManager.Instance.getRune(hole.RuneSku);

                                                        if(rune != null)
                                                        {
                                                            if(runes.Length > 0)
                                                                runes += ",";

                                                            runes += rune.Sku;
                                                        }
                                                    }
                                                }
                                            }

                                            if(runes.Length > 0)
                                                evt.SetParameterValue<string>("Monsters_Runes", runes);
                                            else
                                                evt.SetParameterValue<string>("Monsters_Runes", "NONE");

                                            evt.SetParameterValue<bool>("Monster_Alive", !c.IsDead);

                                            // Life as a percentage of TotalLife, e.g. 37 of 120 is
                                            // about 30.83.
                                            float lifePerc = ((float)c.Life * 100.0f) / (float)c.TotalLife;

                                            // Rounds the percentage up to the next multiple of 5.
                                            // For 30.83 the integer division gives 6; since 30 is
                                            // below 30.83 it becomes 7, and the result is 35. An
                                            // exact 40 stays 40, and 0 stays 0.
                                            int roundedLifePerc = (int)lifePerc / 5;

                                            if(roundedLifePerc * 5 < lifePerc)
                                                roundedLifePerc++;

                                            roundedLifePerc *= 5;

                                            evt.SetParameterValue<int>("HP", roundedLifePerc);
                                            evt.SetParameterValue<string>("Monster_Name", c.TrackingName);

                                            TrackingManager.SharedInstance.SendEvent(evt);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sent only once all levels have been played; Objective_ID is an empty string and Pad_ID is
    /// fixed at "N/A".
    /// </summary>
    private static void __TrackObjectiveStop()
    {
        if(Instance.mCanTrack && LevelManager.Instance.PlayedAllLevels)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("22_OBJECTIVE_STOP", true);

            if(evt != null)
            {
                evt.SetParameterValue<int>("Global_Playtime", (int)(ServerManager.SharedInstance.GetServerAuthBConfig()["timePlayed"].AsDouble * 0.001));
                evt.SetParameterValue<string>("Last_Map", PersistenceManager.Instance.LastMapPlayed);
                evt.SetParameterValue<string>("Objective_ID", string.Empty);
                evt.SetParameterValue<string>("Pad_ID", "N/A");
                evt.SetParameterValue<int>("XP", (int)AvatarManager.Instance.XP);

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    /// <summary>
    /// Translates the game currency type into the tracking currency. E_PVP_ENERGY is reported as
    /// PvE_NRG, buddy points and energy are ignored, and a type not listed sends nothing.
    /// </summary>
    public static void TrackRuneEcoEarn(Currency.eType _currencyType, eWhere _where, int _amount, int _amountAfter)
    {
        switch(_currencyType)
        {
            case Currency.eType.E_HARD:			TrackRuneEcoEarn(eCurrency.HC, _where, _amount, _amountAfter); break;
            case Currency.eType.E_SOFT:			TrackRuneEcoEarn(eCurrency.SC, _where, _amount, _amountAfter); break;
            case Currency.eType.E_BUDDY_POINTS:	break;
            case Currency.eType.E_ENERGY:		break;
            case Currency.eType.E_PVP_ENERGY:	TrackRuneEcoEarn(eCurrency.PvE_NRG, _where, _amount, _amountAfter); break;
            case Currency.eType.E_TICKETS:		TrackRuneEcoEarn(eCurrency.Instant_Tickets, _where, _amount, _amountAfter); break;
        }
    }

    /// <summary>
    /// Sends an earn event and adds _amount to the player's soft or hard currency earned, which
    /// TrackStartSessionEvent reports as Player_Gains. Those totals grow only while the gate is
    /// open and the event object exists.
    /// </summary>
    public static void TrackRuneEcoEarn(eCurrency _currencyType, eWhere _where, int _amount, int _amountAfter)
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_ECO_EARN",true);

            if(evt != null)
            {
                evt.SetParameterValue<string>("Currency",_currencyType.ToString());
                // The absolute difference of the two arguments, so their order does not change it.
                evt.SetParameterValue<int>("Amount_Delta", Mathf.Abs(_amountAfter - _amount));
                evt.SetParameterValue<int>("Amount_Balance", _amountAfter);
                evt.SetParameterValue<string>("Eco_Group", _where.ToString());
				if(_currencyType == eCurrency.SC)
				{
				    PersistenceManager.Instance.SCEarned += _amount;
				}
				if(_currencyType == eCurrency.HC)
				{
				    PersistenceManager.Instance.HCEarned += _amount;
				}
                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    /// <summary>
    /// Uses the same currency translation as the earn dispatcher, passing the item SKU along.
    /// </summary>
    public static void TrackRuneEcoSpent(Currency.eType _currencyType, eWhere _where, string _sku, int _amount, int _amountAfter)
    {
        switch(_currencyType)
        {
            case Currency.eType.E_HARD:			TrackRuneEcoSpent(eCurrency.HC, _where, _sku, _amount, _amountAfter); break;
            case Currency.eType.E_SOFT:			TrackRuneEcoSpent(eCurrency.SC, _where, _sku, _amount, _amountAfter); break;
            case Currency.eType.E_BUDDY_POINTS:	break;
            case Currency.eType.E_ENERGY:		break;
            case Currency.eType.E_PVP_ENERGY:	TrackRuneEcoSpent(eCurrency.PvE_NRG, _where, _sku, _amount, _amountAfter); break;
            case Currency.eType.E_TICKETS:		TrackRuneEcoSpent(eCurrency.Instant_Tickets, _where, _sku, _amount, _amountAfter); break;
        }
    }

    /// <summary>
    /// Sends a spend event. Amount_Delta is the absolute difference of the two amounts, and
    /// Free_Item tells whether the SKU was a big gacha reward taken while its freebie was
    /// available.
    /// </summary>
    public static void TrackRuneEcoSpent(eCurrency _currencyType, eWhere _where, string _sku, int _amount, int _amountAfter)
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_ECO_SPENT", true);

            if(evt != null)
            {
                evt.SetParameterValue<string>("Currency",_currencyType.ToString());
                evt.SetParameterValue<int>("Amount_Delta", Mathf.Abs(_amount - _amountAfter));
                evt.SetParameterValue<int>("Amount_Balance", _amountAfter);
                evt.SetParameterValue<string>("Eco_Group", _where.ToString());
                evt.SetParameterValue<string>("Item",_sku);

                bool bIsFree = false;

                GatchaManager.TItem chest = GatchaManager.Instance.getChest(_sku);

                // A big chest counts as free while FreebiesManager reports the chest freebie;
                // stones are checked only when the chest test did not match.
                if(chest != null && chest.ChestType == GatchaManager.eRewardSize.E_BIG && FreebiesManager.Instance.isFree(FreebiesManager.eType.E_GATCHA_CHEST))
                    bIsFree = true;

                if(!bIsFree)
                {
                    GatchaManager.TCreature stone = GatchaManager.Instance.getStone(_sku);

                    if(stone != null && stone.StoneType == GatchaManager.eRewardSize.E_BIG && FreebiesManager.Instance.isFree(FreebiesManager.eType.E_GATCHA_STONE))
                        bIsFree = true;
                }

                evt.SetParameterValue<bool>("Free_Item", bIsFree);

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    /// <summary>
    /// Level and stars come from the creature data at call time; an unknown SKU sends nothing.
    /// </summary>
    public static void TrackRuneMonster(string _sku, eNewCreature _fromWhere)
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_MONSTER", true);

            if(evt != null)
            {
                CreatureData c = CreatureManager.Instance.get(_sku);

                if(c != null)
                {
                    evt.SetParameterValue<string>("Monster_Name", c.TrackingName);
                    evt.SetParameterValue<string>("Monster_Action", _fromWhere.ToString());
                    evt.SetParameterValue<int>("Monster_Level", (int)c.Level);
                    evt.SetParameterValue<int>("Monster_Stars", c.Rank);

                    TrackingManager.SharedInstance.SendEvent(evt);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same event name as TrackRuneMonster but takes rank and level from the caller, and
    /// sends the rank as Monster_Rank instead of Monster_Stars.
    /// </summary>
    public static void TrackRuneMonsterLevelUp(string _sku, eNewCreature _fromWhere, int _rank, int _level)
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_MONSTER", true);

            if(evt != null)
            {
                CreatureData c = CreatureManager.Instance.get(_sku);

                if(c != null)
                {
                    evt.SetParameterValue<string>("Monster_Name", c.TrackingName);
                    evt.SetParameterValue<string>("Monster_Action", _fromWhere.ToString());
                    evt.SetParameterValue<int>("Monster_Level", _level);
                    evt.SetParameterValue<int>("Monster_Rank", _rank);

                    TrackingManager.SharedInstance.SendEvent(evt);
                }
            }
        }
    }

    /// <summary>
    /// Variant that takes the frame rate from the caller and sends Loading_Time unscaled, unlike
    /// the enum overload, which multiplies by 1000.
    /// </summary>
    public static void TrackRuneGameState(
        string _originState
        ,string _newState
        ,int _fpsInPreviousState
        ,int _loadingTime)
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_GAME_STATE", true);

            if(evt != null)
            {
                evt.SetParameterValue<string>("Origin_State", _originState);
                evt.SetParameterValue<string>("New_State", _newState);
                evt.SetParameterValue<int>("Avg_FPS", _fpsInPreviousState);
                evt.SetParameterValue<int>("XP",(int)AvatarManager.Instance.XP);
                evt.SetParameterValue<int>("Loading_Time", _loadingTime);

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    /// <summary>
    /// Name and level come from RuneManager; an unknown SKU sends nothing.
    /// </summary>
    public static void TrackRuneAction(string _sku, eRuneAction _action)
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_ACTION", true);

            if(evt != null)
            {
                RuneManager.TRune rune = RuneManager.Instance.getRune(_sku);

                if(rune != null)
                {
                    evt.SetParameterValue<string>("Rune_Name", rune.TrackingName);
                    evt.SetParameterValue<int>("Rune_Level", rune.Level);
                    evt.SetParameterValue<string>("Rune_Action", _action.ToString());

                    TrackingManager.SharedInstance.SendEvent(evt);
                }
            }
        }
    }

    /// <summary>
    /// The action name is sent as-is except for Re_Play, which becomes "Re-Play".
    /// </summary>
    public static void TrackLottery(eLotteryAction _action, bool _isPaid)
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_LOTTERY", true);

            if(evt != null)
            {
                if(_action != eLotteryAction.Re_Play)
                    evt.SetParameterValue<string>("Lottery_Action", _action.ToString());
                else
                    evt.SetParameterValue<string>("Lottery_Action", "Re-Play");

                evt.SetParameterValue<bool>("Lottery_paid", _isPaid);

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    /// <summary>
    /// Passes all four values through unchanged, with no conversion of units.
    /// </summary>
    public static void TrackMainTutoStep(string _stepName, int _secondsSinceTutoStart, int _msForStep, int _clicksBeforeLastStep)
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_MAIN_TUTO_STEP", true);

            if(evt != null)
            {
                evt.SetParameterValue<string>("Tuto_Step", _stepName);
                evt.SetParameterValue<int>("Total_Duration", _secondsSinceTutoStart);
                evt.SetParameterValue<int>("Step_Duration", _msForStep);
                evt.SetParameterValue<int>("Clicks_Counter", _clicksBeforeLastStep);

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    /// <summary>
    /// Same parameters as the main tutorial step; only the event name differs.
    /// </summary>
    public static void TrackSideTutoStep(string _stepName, int _secondsSinceTutoStart, int _msForStep, int _clicksBeforeLastStep)
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_SIDE_TUTO_STEP", true);

            if(evt != null)
            {
                evt.SetParameterValue<string>("Tuto_Step", _stepName);
                evt.SetParameterValue<int>("Total_Duration", _secondsSinceTutoStart);
                evt.SetParameterValue<int>("Step_Duration", _msForStep);
                evt.SetParameterValue<int>("Clicks_Counter", _clicksBeforeLastStep);

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    /// <summary>
    /// Skipped entirely once the main tutorial is complete, and also when
    /// TrackingManager.s_pInstance is null.
    /// </summary>
    public static void TrackMainTutoFailedStep(string _stepName, int _secondsSinceTutoStart, int _msForStep, int _clicksBeforeLastStep)
    {
        if(TutorialManager.Instance.IsMainTutorialComplete())
            return;

        if(Instance.mCanTrack)
        {
            if(TrackingManager.s_pInstance != null)
            {
                TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_MAIN_TUTO_FAILED_STEP", true);

                if(evt != null)
                {
                    evt.SetParameterValue<string>("Tuto_Step", _stepName);
                    evt.SetParameterValue<int>("Total_Duration", _secondsSinceTutoStart);
                    evt.SetParameterValue<int>("Step_Duration", _msForStep);
                    evt.SetParameterValue<int>("Clicks_Counter", _clicksBeforeLastStep);

                    TrackingManager.SharedInstance.SendEvent(evt);
                }
            }
        }
    }

    /// <summary>
    /// Only hard currency, soft currency and PvE energy are reported; any other currency returns
    /// before the gate is checked.
    /// </summary>
    public static void TrackNECAction(eNECAction _action, eCurrency _currencyType, int _amount, string _screen)
    {
        if(_currencyType != eCurrency.HC && _currencyType != TrackingStatesManager.eCurrency.SC && _currencyType != eCurrency.PvE_NRG)
            return;

        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_NEC_POPUP", true);

            if(evt != null)
            {
                evt.SetParameterValue<string>("NEC_Action", _action.ToString());
                evt.SetParameterValue<string>("Currency", _currencyType.ToString());
                evt.SetParameterValue<int>("Amount", _amount);
                evt.SetParameterValue<string>("Screen", _screen);
                

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    /// <summary>
    /// Payer tells whether PersistenceManager holds any successful purchase; the other values are
    /// passed through unchanged.
    /// </summary>
    public static void TrackIAPFunnel(eIAPStep _action, string _moneyCurrency, float _amount, string _sku)
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_IAP_FUNNEL", true);

            if(evt != null)
            {
                evt.SetParameterValue<string>("IAP_Step", _action.ToString());
                evt.SetParameterValue<bool>("Payer", PersistenceManager.Instance.HasSuccessfullPurchases);
                evt.SetParameterValue<string>("Money_Currency", _moneyCurrency);
                evt.SetParameterValue<float>("Money_IAP", _amount);
                evt.SetParameterValue<string>("Object_ID", _sku);
                evt.SetParameterValue<int>("XP", (int)AvatarManager.Instance.XP);

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    public static void TrackShopEntry(string _buttonName)
    {
        if(Instance.mCanTrack)
        {
            // Unity appends "(Clone)" to the names of instantiated objects; removing it reports
            // the same button name whether or not the object was cloned.
            _buttonName = _buttonName.Replace("(Clone)", string.Empty);

            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_SHOP_ENTRY", true);

            if(evt != null)
            {
                // The screen is the top UI element at the moment of the click, read the same way
                // TrackStoreEntry reads it.
                evt.SetParameterValue<string>("Screen_Shop", UIManager.Instance.getTopElementName(string.Empty));
                evt.SetParameterValue<string>("Button", _buttonName);

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    /// <summary>
    /// An empty house SKU is sent as "NONE".
    /// </summary>
    public static void TrackAvatarLevelUp()
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_AVATAR_LVL_UP", true);

            if(evt != null)
            {
                string house = AvatarManager.Instance.HouseSku;

                if(house == string.Empty)
                    house = "NONE";

                evt.SetParameterValue<string>("House", house);
                evt.SetParameterValue<int>("Skills_Points_Balance", (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_SPELL_POINTS));
                evt.SetParameterValue<int>("Lvl", AvatarManager.Instance.Level);

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    /// <summary>
    /// Walks the skill grid column by column, starting at 1,1, and lists each main node as
    /// "sku:obtained"; positions without a main node are skipped. Example: nodes A at 1,1 with 2
    /// obtained and B at 2,1 with none give "A:2,B:0".
    /// </summary>
    public static void TrackAvatarSkill(eSkillAction _skillAction)
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_AVATAR_SKILL", true);

            if(evt != null)
            {
                string skills = string.Empty;

                for(int col = 1; col <= AvatarManager.Instance.MaxCol; col++)
                {
                    for(int row = 1; row <= AvatarManager.Instance.MaxRow; row++)
                    {
                        // Grid positions are addressed by "col,row" strings, such as "2,1".
                        AvatarManager.TSpellMainNode mainNode = AvatarManager.Instance.getMainNodeAtPosition(col + "," + row);

                        if(mainNode != null)
                        {
                            int obtained = AvatarManager.Instance.countObtained(col + "," + row);

                            if(skills.Length > 0)
                                skills += ",";

                            skills += mainNode.Sku + ":" + obtained.ToString();
                        }
                    }
                }

                evt.SetParameterValue<string>("Skill_Name", skills);
                evt.SetParameterValue<int>("Lvl", AvatarManager.Instance.Level);
                evt.SetParameterValue<int>("Skills_Points_Balance", (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_SPELL_POINTS));
                evt.SetParameterValue<string>("Skill_Action", _skillAction.ToString());

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    /// <summary>
    /// Unlike TrackAvatarLevelUp, this sends the house SKU as it is, even when empty.
    /// </summary>
    public static void TrackAvatarSetHouse(bool _isFree)
    {
        if(Instance.mCanTrack)
        {
            TrackingManager.TrackingEvent evt = TrackingManager.SharedInstance.GetNewTrackingEvent("RUNE_AVATAR_HOUSE", true);

            if(evt != null)
            {
                evt.SetParameterValue<string>("House", AvatarManager.Instance.HouseSku);
                evt.SetParameterValue<int>("Lvl", AvatarManager.Instance.Level);
                evt.SetParameterValue<bool>("Free_Change", _isFree);

                TrackingManager.SharedInstance.SendEvent(evt);
            }
        }
    }

    #region private
    /// <summary>
    /// Finds which level of the owning region uses the given difficulty SKU. It scans the region's
    /// levels in order and stops at the first one whose easy, medium or hard SKU matches, giving
    /// difficulty 1, 2 or 3. The outputs are cleared first, so an unknown region leaves empty SKUs
    /// and 0, and a region with no matching level sets only the region SKU; callers treat both
    /// cases as unresolved.
    /// </summary>
    private void __getRegionSkuLevelSkuAndDifficulty(string _difficultyLevelSku, ref string _regionSku, ref string _levelSku, ref int _difficulty)
    {
        _regionSku = string.Empty;
        _levelSku = string.Empty;
        _difficulty = 0;

        LevelManager.TRegion region = LevelManager.Instance.getRegionWithDifficultyLevel(_difficultyLevelSku);

        if(region != null)
        {
            _regionSku = region.Sku;

            int levelsCount = region.CountLevels;

            for(int i=0; i < levelsCount; i++)
            {
                string levelSku = region.getLevelSkuAt(i);

                LevelManager.TLevel level = null;

                // Empty level SKUs in the region are skipped without a lookup.
                if(levelSku != string.Empty)
                    level = LevelManager.Instance.getLevel(levelSku);

                if(level != null)
                {
                    if(level.EasyLevel == _difficultyLevelSku)
                    {
                        _levelSku = level.Sku;
                        _difficulty = 1;
                        break;
                    }
                    else if(level.MediumLevel == _difficultyLevelSku)
                    {
                        _levelSku = level.Sku;
                        _difficulty = 2;
                        break;
                    }
                    else if(level.HardLevel == _difficultyLevelSku)
                    {
                        _levelSku = level.Sku;
                        _difficulty = 3;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Special-dungeon counterpart. Each level here has a single difficulty SKU, so a match always
    /// gives difficulty 1, and no match leaves 0 for callers to reject.
    /// </summary>
    private void __getSDRegionSkuLevelSkuAndDifficulty(string _difficultyLevelSku, ref string _regionSku, ref string _levelSku, ref int _difficulty)
    {
        _regionSku = string.Empty;
        _levelSku = string.Empty;
        _difficulty = 0;
        
        SpecialDungeonManager.TRegion region = SpecialDungeonManager.Instance.getRegionWithDifficultyLevel(_difficultyLevelSku);
        
        if(region != null)
        {
            _regionSku = region.Sku;
            
            int levelsCount = region.CountLevels;
            
            for(int i=0; i < levelsCount; i++)
            {
                string levelSku = region.getLevelSkuAt(i);
                
                SpecialDungeonManager.TLevel level = null;
                
                if(levelSku != string.Empty)
                    level = SpecialDungeonManager.Instance.getLevel(levelSku);
                
                if(level != null)
                {
                    if(level.Level == _difficultyLevelSku)
                    {
                        _levelSku = level.Sku;
                        _difficulty = 1;
                        break;
                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// double.MaxValue until startLoadingBattle stamps it.
    /// </summary>
    private double mLoadingBattleTimeStamp = double.MaxValue;
    private DateTime mLoadingTimeSinceStart;
    private DateTime mLoadingTimeSinceLastStep;
    private DateTime mFirstSessionStarts;
    private DateTime mSessionStarts;
    private float mDamageGet;
    private float mDamageReceived;
    private float mDamageHealed;
    /// <summary>
    /// double.MaxValue after startBattle, meaning auto mode has not been switched on in this
    /// battle.
    /// </summary>
    private double mTimeStampAutoEnabled;
    private eMapSource mMapSource = eMapSource.Main;
    private eDungeonSource mDungeonSource = eDungeonSource.Map;
    /// <summary>
    /// Gate for the event methods: opened by TrackStartSessionEvent and closed by
    /// TrackEndSessionEvent and TrackFirstSessionEnd.
    /// </summary>
    private bool mCanTrack = false;
    /// <summary>
    /// Persisted counters keyed by ePersistedValue names. The values may be numeric or string
    /// nodes, depending on whether the constructor, setTrackingValues or incPersistedValue wrote
    /// them.
    /// </summary>
    private JSONClass mPersistedData;
    private string mShopComesFrom;
    /// <summary>
    /// SKUs shown during the current store visit, each kept once in first-seen order.
    /// </summary>
    private List<string> mSkusShownOnShop;
    private double mTimeStampWhenEnterToShop;
}
