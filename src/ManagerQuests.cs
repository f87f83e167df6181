/*
 * Holds the quest missions read from the definitions and tracks the one mission currently
 * assigned. Awake builds mMissions, keyed by sku, from each definition that has all nine required
 * fields. startMission starts a mission's countdown with three creature skus and makes it the
 * assigned mission. The assigned-mission properties, isOnMission and wasOnMission then answer from
 * that mission's started and ended state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ManagerQuests : IManager
{
    private static ManagerQuests mThis = null;
    private Dictionary<string, TMission> mMissions = null;
    /// <summary>
    /// Initial ticket count, read through CountTickets.
    /// </summary>
    private int mTickets = 2;

    /// <summary>
    /// Sku of the mission last accepted by startMission; string.Empty means no mission is assigned.
    /// </summary>
    private string mAssignedMission = string.Empty;

    public int CountTickets { get { return this.mTickets; } }
    public int CountMissions { get { return this.mMissions != null ? this.mMissions.Count : 0; } }

    //----------------------
    public class TMission
    {
        private int mSoftCurrency;
        private int mEnergy;
        private int mPVPEnergy;
        private int mHardCurrency;
        private int mXPBonus;

        private string mSku;
        private float mDuration;
        /// <summary>
        /// Null until start is called; Started, Ended and RemainingTime all derive from it.
        /// </summary>
        private Crono mCrono = null;
        private string[] mCreatureSkus = null;
        private string mIconPath;
        private string mTitle;
        private string mDescription;

        private TMission()
        {

        }

        public TMission(string _sku, int _softCurrency, int _energy, int _pvpEnergy, int _hardCurrency, int _xpBonus, float _seconds, string _iconPath, string _title, string _description)
        {
            this.mSoftCurrency = _softCurrency;
            this.mEnergy = _energy;
            this.mPVPEnergy = _pvpEnergy;
            this.mHardCurrency = _hardCurrency;
            this.mXPBonus = _xpBonus;
            this.mDuration = _seconds;

            this.mIconPath = _iconPath;
            this.mTitle = _title;
            this.mDescription = _description;

            this.mSku = _sku;
        }

        //-------- public interface
        public bool Started { get { return this.mCrono != null; } }
        public bool Ended { get { return this.mCrono != null && this.mCrono.Finished; } }
        /// <summary>
        /// 0 before start, then TotalTime minus CurrentTime; for example, 3600 and 1000 give 2600.
        /// </summary>
        public float RemainingTime { get { return this.mCrono != null ? this.mCrono.TotalTime - this.mCrono.CurrentTime : 0f; } }
        public float Duration { get { return this.mDuration; } }

        public string IconPath { get { return this.mIconPath; } }
        public string Title { get { return this.mTitle; } }
        public string Description { get { return this.mDescription; } }

        public string Sku { get { return this.mSku; } }
        public int SC { get { return this.mSoftCurrency; } }
        public int HC { get { return this.mHardCurrency; } }
        public int Energy { get { return this.mEnergy; } }
        public int PVPEnergy { get { return this.mPVPEnergy; } }

        /// <summary>
        /// The three-slot array is allocated once and reused on later starts. Each call replaces
        /// the countdown with a new Crono of mDuration.
        /// </summary>
        public void start(string _creature1Sku, string _creature2Sku, string _creature3Sku)
        {
            if (this.mCreatureSkus == null)
            {
                this.mCreatureSkus = new string[3];
            }

            this.mCreatureSkus[0] = _creature1Sku;
            this.mCreatureSkus[1] = _creature2Sku;
            this.mCreatureSkus[2] = _creature3Sku;

            this.mCrono = new Crono(this.mDuration);
        }
        public bool isOnMission(string _creatureSku)
        {
            // True when the sku equals any of the three slots, once the mission has been started.
            return this.mCreatureSkus != null && this.mCreatureSkus.Length == 3 && (this.mCreatureSkus[0] == _creatureSku || this.mCreatureSkus[1] == _creatureSku || this.mCreatureSkus[2] == _creatureSku);
        }
        public string CreatureSkus
        {
            get
            {
                string _res = string.Empty;

                // Joins the three skus with ";", giving "a;b;c"; before start the result is empty.
                if (this.mCreatureSkus != null && this.mCreatureSkus.Length == 3)
                {
                    _res += this.mCreatureSkus[0];
                    _res += ";";
                    _res += this.mCreatureSkus[1];
                    _res += ";";
                    _res += this.mCreatureSkus[2];
                }

                return _res;
            }
        }
    }


    //--------------------------------
    public TMission getMissionAt(int _idx)
    {
        // The index follows the dictionary's key enumeration order, and the key list is rebuilt on
        // every call. A negative or too large index, or no dictionary, gives null.
        if (_idx >= 0 && this.mMissions != null && _idx < this.mMissions.Count)
        {
            List<string> _skus = this.mMissions.Keys.ToList<string>();
            return this.mMissions[_skus[_idx]];
        }
        return null;
    }

    public TMission getMission(string _sku)
    {
        if (this.mMissions != null && this.mMissions.ContainsKey(_sku))
        {
            return this.mMissions[_sku];
        }

        return null;
    }

    public static ManagerQuests getThis()
    {
        if (mThis == null)
        {
            GameObject _quests = GameObject.Find("QuestsManager");
            // The result of Find is not checked, so if no object named "QuestsManager" exists,
            // GetComponent is called on null and throws.
            mThis = _quests.GetComponent<ManagerQuests>();
        }
        return mThis;
    }
    void Awake()
    {
        base.gameObject.name = "QuestsManager";

        this.mMissions = new Dictionary<string, TMission>();

        Dictionary<string, DefinitionNode> _dict = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_QUEST_MISSIONS);
        foreach (KeyValuePair<string, DefinitionNode> _pair in _dict)
        {
            // Definitions without all nine fields are skipped silently.
            if (_pair.Value.Has("sc") && _pair.Value.Has("hc") && _pair.Value.Has("energy") && _pair.Value.Has("pvp_energy") && _pair.Value.Has("xpBonus") && _pair.Value.Has("seconds") && _pair.Value.Has("iconPath") && _pair.Value.Has("title") && _pair.Value.Has("description"))
            {
				// Arguments follow the constructor's order (sc, energy, pvp_energy, hc, xpBonus),
				// not the order of the checks above. The definition key is also the mission sku.
				this.mMissions.Add(_pair.Key, new TMission(_pair.Key, _pair.Value.GetAsInt("sc"), _pair.Value.GetAsInt("energy"), _pair.Value.GetAsInt("pvp_energy"), _pair.Value.GetAsInt("hc"), _pair.Value.GetAsInt("xpBonus"), _pair.Value.GetAsFloat("seconds"), _pair.Value.Get("iconPath"), _pair.Value.Get("title"), _pair.Value.Get("description")));
            }
        }
    }
    //----------------------------

    public void startMission(string _missionSku, string _creature1Sku, string _creature2Sku, string _creature3Sku)
    {
        // An unknown sku is ignored and keeps the current assignment. A known one replaces the
        // assignment, and the mission assigned before keeps its own countdown.
        if (this.mMissions != null && this.mMissions.ContainsKey(_missionSku))
        {
            this.mMissions[_missionSku].start(_creature1Sku, _creature2Sku, _creature3Sku);
            this.mAssignedMission = _missionSku;
        }
    }
    public bool isOnMission(string _creatureSku)
    {
        // True only while the assigned mission has started and not yet ended; wasOnMission below
        // makes the same check for an ended mission.
        if (this.mMissions != null && this.mMissions.ContainsKey(this.mAssignedMission) && this.ExistsAssignedMission && this.AssignedMissionStarted && !this.AssignedMissionEnded)
        {
            return this.mMissions[this.mAssignedMission].isOnMission(_creatureSku);
        }
        return false;
    }
    public bool wasOnMission(string _creatureSku)
    {
        if (this.mMissions != null && this.mMissions.ContainsKey(this.mAssignedMission) && this.ExistsAssignedMission && this.AssignedMissionStarted && this.AssignedMissionEnded)
        {
            return this.mMissions[this.mAssignedMission].isOnMission(_creatureSku);
        }
        return false;
    }

    //----------------------
    public string AssignedMissionSku { get { return this.mAssignedMission; } }
    /// <summary>
    /// Needs a non-empty sku that maps to a non-null mission; the three properties below return
    /// false or 0 when this fails.
    /// </summary>
    public bool ExistsAssignedMission { get { return this.mAssignedMission != string.Empty && this.mMissions != null && this.mMissions.ContainsKey(this.mAssignedMission) && this.mMissions[this.mAssignedMission] != null; } }
    public bool AssignedMissionStarted { get { if (this.ExistsAssignedMission) { TMission mission = this.mMissions[this.mAssignedMission]; return mission.Started; } return false; } }
    public bool AssignedMissionEnded { get { if (this.ExistsAssignedMission) { TMission mission = this.mMissions[this.mAssignedMission]; return mission.Ended; } return false; } }
    public float AssignedMissionRemainingTime { get { if (this.ExistsAssignedMission) { TMission mission = this.mMissions[this.mAssignedMission]; return mission.RemainingTime; } return 0f; } }
}
