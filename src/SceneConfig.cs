/*
 * Holds the settings for one level and difficulty, looked up by the two SKUs given at construction
 * in either LevelManager or SpecialDungeonManager. Both setUp overloads first call __configWave,
 * which creates the Scenario once and fills allies, swaps, rewards, wave count and the SKU of the
 * current wave. They then build a fresh CurrenciesConfig and CharactersManager. One overload
 * builds enemies from PVP data, while the other reads the current wave's enemies, scene object and
 * kill rewards. incWave and restart change the wave index and then rerun the wave overload.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

/// <summary>
/// Maneja todos los datos de configuración de la escena.
/// </summary>
public class SceneConfig
{
    /// <summary>
    /// Zero-based index into the difficulty's wave list, read by __configWave through getWaveSkuAt.
    /// </summary>
    private int mCurrentWave;
    private int mTotalWaves;
    private int mNumAllies;
    private int mNumSwaps;
    private int mMaxSwaps;
    /// <summary>
    /// RewardsInstant is only assigned for normal levels, so for special dungeons it keeps its
    /// earlier value, which starts empty.
    /// </summary>
    private string mRewards = string.Empty;
    private string mRewardsInstant = string.Empty;
    /// <summary>
    /// Both wave modifiers are reset or overwritten on every setUp and stay 0 when no wave data is
    /// found.
    /// </summary>
    private float mLifeIncrementAfterWaveEnds;
    private float mSpeedDecAfterAttack;
    private CurrenciesConfig mCurrencies;

    private string mDifficultyLevelSku;
    private string mLevelSku;

    private Scenario mScenario;

    public SceneConfig(string _levelSku, string _difficultyLevelSku)
    {
        mLevelSku = _levelSku;
        mDifficultyLevelSku = _difficultyLevelSku;
    }

    #region properties
    public int NumAllies { get { return mNumAllies; } }
    public int NumSwaps { get { return mNumSwaps; } }
    public int MaxSwaps { get { return mMaxSwaps; } }
    public int Wave { get { return mCurrentWave; } }
    public int TotalWaves { get { return mTotalWaves; } }
    /// <summary>
    /// Because the index is zero-based, a level with 3 waves is on its last wave when mCurrentWave
    /// is 2.
    /// </summary>
    public bool IsLastWave { get { return (mCurrentWave + 1) == mTotalWaves; } }
    public float LifeIncrementAfterWaveEnds { get { return mLifeIncrementAfterWaveEnds; } }
    public float SpeedDecrementAfterAttack { get { return mSpeedDecAfterAttack; } }
    public string Rewards { get { return mRewards; } }
    public string RewardsInstant { get { return mRewardsInstant; } }
    public string LevelSku { get { return mLevelSku; } }
    public string DifficultyLevelSku { get { return mDifficultyLevelSku; } }
    public Scenario CurrentScenario { get { return mScenario; } }
    public CurrenciesConfig Currencies { get { return mCurrencies; } }
    #endregion properties

    /// <summary>
    /// Nulling the scenario makes update do nothing and levelLoaded return false, so a second call
    /// does nothing.
    /// </summary>
    public void destroy()
    {
        if (mScenario != null)
        {
            mScenario.destroy();
            mScenario = null;
        }
    }

    public void update()
    {
        if (mScenario != null)
        {
            mScenario.update();
        }
    }

    public bool levelLoaded()
    {
        return mScenario != null && mScenario.levelLoaded();
    }

    /// <summary>
    /// If the SKUs exist in both managers, the normal level wins. If neither manager knows them,
    /// the method returns early and leaves both ref values and all fields untouched.
    /// </summary>
    private void __configWave(ref string _waveSku, ref bool _normalLevel)
    {
        if (LevelManager.Instance.existsLevel(mLevelSku) &&
            LevelManager.Instance.existsDifficultyLevel(mDifficultyLevelSku))
        {
            _normalLevel = true;
        }
        else if (SpecialDungeonManager.Instance.existsLevel(mLevelSku) &&
            SpecialDungeonManager.Instance.existsDifficultyLevel(mDifficultyLevelSku))
        {
            _normalLevel = false;
        }
        else return;

        if (_normalLevel)
        {
            var level = LevelManager.Instance.getLevel(mLevelSku);
            var dLevel = LevelManager.Instance.getDifficultyLevel(mDifficultyLevelSku);
            if (level != null && dLevel != null)
            {
                // Solo se inicializa el scenario porque es su valor inicial,
                // el escenario puede cambiar a lo largo de las oleadas, pero
                // solo se cambia el objeto 3D - path-.
                if (mScenario == null)
                    mScenario = new Scenario(level.Path, level.File, level.Cam);
                // Swaps are reset to the difficulty's value on every call, so each wave starts
                // with the full number of swaps.
                mNumAllies = dLevel.Allies;
                mNumSwaps = mMaxSwaps = dLevel.NumSwaps;
                mRewards = dLevel.Rewards;
                mRewardsInstant = dLevel.RewardsInstant;
                mTotalWaves = dLevel.CountWaves;
                _waveSku = dLevel.getWaveSkuAt(mCurrentWave);
            }
        }
        else
        {
            var level = SpecialDungeonManager.Instance.getLevel(mLevelSku);
            var dLevel = SpecialDungeonManager.Instance.getDifficultyLevel(mDifficultyLevelSku);
            if (level != null && dLevel != null)
            {
                // Solo se inicializa el scenario porque es su valor inicial,
                // el escenario puede cambiar a lo largo de las oleadas, pero
                // solo se cambia el objeto 3D - path-.
                if (mScenario == null)
                    mScenario = new Scenario(level.Path, level.File, level.Cam);
                mNumAllies = dLevel.Allies;
                mNumSwaps = mMaxSwaps = dLevel.NumSwaps;
                mRewards = dLevel.Rewards;
                // This branch does not set mRewardsInstant, unlike the normal level branch.
                mTotalWaves = dLevel.CountWaves;
                _waveSku = dLevel.getWaveSkuAt(mCurrentWave);
            }
        }
    }

    /// <summary>
    /// Overload for PVP and auto battles: any old avatar is destroyed before a new one is built,
    /// and _object is never changed here. With _autoBattle the player's own avatar data and defense
    /// creatures are used. Otherwise the PVP enemy's data is used, when it exists.
    /// </summary>
    public void setUp(Scene _gameScene, ref CharactersManager _enemiesMgr,
                      ref GameObject _object, ref GameObject _goEnemyAvatar,
                      bool _autoBattle)
    {
        if (_goEnemyAvatar != null)
            GameObject.Destroy(_goEnemyAvatar);
        AvatarManager.TAvatarData avatarData = null;
        if (_autoBattle)
        {
            avatarData = AvatarManager.Instance.AvatarData;
        }
        else if (PVPManager.Instance.EnemyInfo != null)
        {
            avatarData = PVPManager.Instance.EnemyInfo.Avatar;
        }
        if (avatarData != null)
        {
            _goEnemyAvatar = GameObject.Instantiate(Resources.Load("Scene/Avatar")) as GameObject;
            // Head and Overhead are stored as strings and parsed with int.Parse, which throws
            // FormatException on non-numeric text.
            Avatar.configure( _gameScene,  _goEnemyAvatar, true, false, avatarData.Genre, AvatarManager.Instance.getVisual(avatarData), int.Parse(avatarData.Head), int.Parse(avatarData.Overhead),
                              avatarData.EyesColor, avatarData.HairColor, avatarData.SkinColor, avatarData.SecondaryColor);
        }
        mCurrencies = new CurrenciesConfig();
        _enemiesMgr = new CharactersManager();
        bool normalLevel = true;
        string waveSKU = string.Empty;
        __configWave(ref waveSKU, ref normalLevel);
        // No wave data is read in this overload, so both modifiers are zeroed and mCurrencies
        // never gets setUp. whenKillAnEnemy then returns without touching its outputs.
        mScenario.CurrentBattlePosition = 0;
        mLifeIncrementAfterWaveEnds = 0.0f;
        mSpeedDecAfterAttack = 0.0f;
        if (_autoBattle)
        {
            // Crear el diccionario de defensores
            var dicDefenders = new Dictionary<string, CreatureData>();
            // SKUs unknown to CreatureManager are skipped. A SKU listed twice makes Dictionary.Add
            // throw ArgumentException.
            foreach (var d in PVPManager.Instance.DefenseCreatures)
            {
                var cdata = CreatureManager.Instance.get(d);
                if (cdata != null)
                    dicDefenders.Add(d, cdata);
            }
            _enemiesMgr.createEnemies(_gameScene, dicDefenders);
        }
        else if (PVPManager.Instance.EnemyInfo != null)
        {
            _enemiesMgr.createEnemies(_gameScene, PVPManager.Instance.EnemyInfo.Enemies);
        }
    }

    /// <summary>
    /// Overload for wave battles: when _enemyAvatar is true, the avatar is rebuilt from the local
    /// player's AvatarManager data. A non-empty _overrideEnemySkus replaces the wave's enemy list.
    /// </summary>
    public void setUp(Scene _gameScene, ref CharactersManager _enemiesMgr,
                      ref GameObject _object, bool _enemyAvatar, ref GameObject _goEnemyAvatar,
                      string _overrideEnemySkus = "")
    {
        if (_enemyAvatar)
        {
            if(_goEnemyAvatar != null)
                GameObject.Destroy(_goEnemyAvatar);

            _goEnemyAvatar = GameObject.Instantiate(Resources.Load("Scene/Avatar")) as GameObject;
            Avatar.configure( _gameScene,  _goEnemyAvatar, true, false,
                              AvatarManager.Instance.Genre,
                              AvatarManager.Instance.getVisual(null),
                              int.Parse(AvatarManager.Instance.Head), int.Parse(AvatarManager.Instance.Overhead),
                              AvatarManager.Instance.EyesColor, AvatarManager.Instance.HairColor,
                              AvatarManager.Instance.SkinColor, AvatarManager.Instance.SecondaryColor);
        }
        mCurrencies = new CurrenciesConfig();
        _enemiesMgr = new CharactersManager();
        // Configurar los valores del escenario, y encontrar el SKU de la ola actual
        bool normalLevel = true;
        string waveSKU = string.Empty;
        __configWave(ref waveSKU, ref normalLevel);

        string enemies = string.Empty;
        int numEnemies = 0;
        // With no wave SKU, no enemies are created, _object is left as it is, and the currencies
        // stay empty.
        if (waveSKU != string.Empty && waveSKU != null)
        {
            // Configurar la ola
            if (normalLevel)
            {
                LevelManager.TWave wave = LevelManager.Instance.getWave(waveSKU);
                if (wave != null)
                {
                    mScenario.CurrentBattlePosition = 0;
                    mLifeIncrementAfterWaveEnds = wave.IncLife;
                    mSpeedDecAfterAttack = wave.DecSpeedAfterAttack;
                    // A wave with an object replaces the previous one and a wave without one
                    // removes it. DestroyImmediate removes the old object at once, before the new
                    // one is loaded in the same frame.
                    if (wave.ObjectSku != string.Empty)
                    {
                        if (_object != null)
                            GameObject.DestroyImmediate(_object);
                        _object = AnimatedObjectLoader.load4Scene(wave.ObjectSku);
                    }
                    else if (_object != null)
                    {
                        GameObject.DestroyImmediate(_object);
                        _object = null;
                    }
                    // Kill rewards come from the wave, so they can change from one wave to the
                    // next.
                    mCurrencies.setUp(wave.ProbToGiveRewardWhenEnemyKilled,
                                      wave.CurrencyPerEnemyKill);
                    enemies = wave.Enemies;
                    numEnemies = wave.NumEnemies;
                }
            }
            else
            {
                SpecialDungeonManager.TWave wave = SpecialDungeonManager.Instance.getWave(waveSKU);
                if (wave != null)
                {
                    mScenario.CurrentBattlePosition = 0;
                    mLifeIncrementAfterWaveEnds = wave.IncLife;
                    mSpeedDecAfterAttack = wave.DecSpeedAfterAttack;
                    if (wave.ObjectSku != string.Empty)
                    {
                        if (_object != null)
                            GameObject.DestroyImmediate(_object);
                        _object = AnimatedObjectLoader.load4Scene(wave.ObjectSku);
                    }
                    else if (_object != null)
                    {
                        GameObject.DestroyImmediate(_object);
                        _object = null;
                    }
                    mCurrencies.setUp(wave.ProbToGiveRewardWhenEnemyKilled,
                                      wave.CurrencyPerEnemyKill);
                    enemies = wave.Enemies;
                    numEnemies = wave.NumEnemies;
                }
            }
            // The count is taken from the number of ';' separated entries, so "a;b;c" gives 3
            // enemies. The override only applies when a wave SKU was found.
            if (_overrideEnemySkus != string.Empty)
            {
                enemies = _overrideEnemySkus;
                numEnemies = _overrideEnemySkus.Split(';').Length;
            }
            _enemiesMgr.createEnemies(_gameScene, numEnemies, enemies);
        }
    }

    /// <summary>
    /// An index outside [0, mTotalWaves) is ignored but the wave is still set up again. With 3
    /// waves, current 2 and _amount 1, the index 3 is rejected and wave 2 reloads. No avatar is
    /// built, and the temporary go is discarded.
    /// </summary>
    public void incWave(Scene _gameScene, ref CharactersManager _enemiesMgr, ref GameObject _object, int _amount)
    {
        int wave = mCurrentWave + _amount;
        if (wave >= 0 && wave < mTotalWaves)
            mCurrentWave = wave;
        GameObject go = null;
        setUp(_gameScene, ref _enemiesMgr, ref _object, false, ref go);
    }

    /// <summary>
    /// The new index is assigned without a range check, unlike incWave.
    /// </summary>
    public void restart(Scene _gameScene, ref CharactersManager _enemiesMgr, ref GameObject _object, int _currentWave = 0)
    {
        mCurrentWave = _currentWave;
        GameObject go = null;
        setUp(_gameScene, ref _enemiesMgr, ref _object, false, ref go, string.Empty);
    }

    /// <summary>
    /// Holds the chance of a reward on each enemy kill and the list of possible amount and currency
    /// pairs. Filled by setUp from a wave, and read by whenKillAnEnemy.
    /// </summary>
    public class CurrenciesConfig
    {
        public class WhenKillEnemy
        {
            private int mAmount;
            /// <summary>
            /// E_COUNT is only kept by instances made through the private parameterless
            /// constructor, since the public one always sets a type.
            /// </summary>
            private Currency.eType mType = Currency.eType.E_COUNT;

            private WhenKillEnemy() { }
            public WhenKillEnemy(int _amount, Currency.eType _type)
            {
                mAmount = _amount;
                mType = _type;
            }

            public int Amount { get { return mAmount; } }
            public Currency.eType Type { get { return mType; } }
        }

        private float mProbabilityWhenKill = 0.0f;
        private List<WhenKillEnemy> mCurrencies;

        public CurrenciesConfig() { }

        /// <summary>
        /// Picks one entry uniformly at random, because the int overload of Random.Range excludes
        /// its upper bound, and copies out its amount, its type and the shared probability. This
        /// method does not roll that probability; the caller decides. With no entries the outputs
        /// are left as they were.
        /// </summary>
        public void whenKillAnEnemy(ref int _amount, ref float _prob, ref Currency.eType _type)
        {
            if (mCurrencies == null) return;
            if (mCurrencies.Count < 1) return;
            int index = UnityEngine.Random.Range(0, mCurrencies.Count);
            _amount = mCurrencies[index].Amount;
            _type = mCurrencies[index].Type;
            _prob = mProbabilityWhenKill;
        }

        /// <summary>
        /// Expects entries like "NAME:5;NAME:2", with the currency name before ':' and the amount
        /// after it. Each call replaces the previous list.
        /// </summary>
        public void setUp(float _probToGiveRewardWhenEnemyKilled, string _currencyPerEnemyKill)
        {
            mCurrencies = new List<WhenKillEnemy>();
            mProbabilityWhenKill = _probToGiveRewardWhenEnemyKilled;
            string[] currencies = _currencyPerEnemyKill.Split(';');
            for (int i = 0; i < currencies.Length; ++i)
            {
                string [] amountXType = currencies[i].Split(':');
                // Only enum values 0 to 10 are compared by name. An entry whose name matches none
                // of them is skipped silently, and a matching entry with a non-numeric amount
                // makes int.Parse throw.
                for (int j = 0; j < 11; ++j)
                {
                    if (Currency.nameEnumToStr((Currency.eType)j) == amountXType[0])
                    {
                        mCurrencies.Add(new WhenKillEnemy(int.Parse(amountXType[1]),(Currency.eType)j));
                        break;
                    }
                }
            }
        }
    }
}
