/*
 * Runs a batch of automated battles for balancing. StartSimulation loads battle definitions from a
 * resource XML into a nested SimulationTest, registers the allied creatures and disables the Start
 * button. update works as a per-frame state machine: when no battle is running, it takes the next
 * non-allies definition, builds the enemy creatures and a generated difficulty level, and hands
 * them to the scenario loader with fresh simulation data. showResults, called from elsewhere,
 * appends the victory percent and clears mIsBattleRunning so the next battle can begin. When the
 * definitions run out, the results text is finalised, the button is re-enabled and the test object
 * is released.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using static Scene;

public class PopupGamePlaySimBalancing : IPopup
{
    /// <summary>
    /// Holds the parsed definitions and walks their keys in enumeration order, skipping the allies
    /// entry and counting how many battles have started.
    /// </summary>
    class SimulationTest
    {
        #region Members
        /// <summary>
        /// Each battle's SceneSimulationData is created with this iteration count, and update
        /// multiplies by it to turn battle index and iteration into one test number.
        /// </summary>
        public static readonly int NUM_ITERATIONS_PER_TEST = 3;

        public SceneSimulationData mCurrentSimulationData;
        public static readonly string ALLIES_DEFINITION_SKU = "allies";

        /// <summary>
        /// The battle definitions: the allies entry and one entry per battle (creature1Sku to
        /// creature5Sku, useAvatars).
        /// </summary>
        public static readonly string BATTLES_XML = "Content/gameplaySimBalancingDefinitions";

        /// <summary>
        /// Filled by __loadXML and keyed by definition sku. The allies entry is included, so Count
        /// is one more than the number of battles.
        /// </summary>
        public Dictionary<string, DefinitionNode> mBattlesInfo = new Dictionary<string, DefinitionNode>();
        IEnumerator mBattlesInfoIt;
        /// <summary>
        /// Null before the first GetNextTestDefinitionKey call and after the keys run out.
        /// </summary>
        public string mCurrentSimulationSku = string.Empty;

        bool mDone;
        int mCurrentSimulationIndex;

        public string finalText = string.Empty;
        #endregion

        #region Properties
        public bool Done
        {
            get { return mDone; }
        }

        /// <summary>
        /// -1 after ResetInfoEnumerator, then the zero-based index of the battle last returned.
        /// </summary>
        public int Current
        {
            get { return mCurrentSimulationIndex; }
        }

        public int Count
        {
            get { return mBattlesInfo.Count; }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Must run after mBattlesInfo is filled, because changing a Dictionary invalidates any
        /// enumerator already taken over its Keys.
        /// </summary>
        public void ResetInfoEnumerator()
        {
            mCurrentSimulationIndex = -1;
            mBattlesInfoIt = mBattlesInfo.Keys.GetEnumerator();
            mCurrentSimulationSku = null;
            mDone = false;
        }

        /// <summary>
        /// Example with keys enumerated as allies, b1, b2: the first call skips allies and returns
        /// b1 with Current 0, and the second returns b2 with Current 1. The third returns null and
        /// sets Done, while Current stays at 1.
        /// </summary>
        public string GetNextTestDefinitionKey()
        {
            do
            {
                // Cleared on each pass so that an exhausted enumerator leaves null, which ends the
                // loop.
                mCurrentSimulationSku = null;
                if (mBattlesInfoIt.MoveNext())
                {
                    mCurrentSimulationSku = (string)mBattlesInfoIt.Current;

                }
            } while (mCurrentSimulationSku != null && mCurrentSimulationSku.Equals(ALLIES_DEFINITION_SKU));

            if (mCurrentSimulationSku == null)
            {
                mDone = true;
            }
            else
            {
                ++mCurrentSimulationIndex;
            }

            return mCurrentSimulationSku;
        }

        /// <summary>
        /// Collects creature1Sku to creature5Sku from the allies entry in order, leaving out
        /// missing keys. The indexer throws KeyNotFoundException if no allies entry was loaded, so
        /// the null check covers only an entry stored as null.
        /// </summary>
        public List<string> GetAlliesOriginalSkus()
        {
            List<string> result = new List<string>();

            DefinitionNode alliesDefinition = mBattlesInfo[ALLIES_DEFINITION_SKU];
            if (alliesDefinition != null)
            {
                for (int i = 1; i <= 5; ++i)
                {
                    string key = "creature" + i + "Sku";
                    if (alliesDefinition.Has(key))
                    {
                        string creatureSku = alliesDefinition.Get(key);
                        result.Add(creatureSku);
                    }
                }
            }

            return result;
        }
        #endregion
    }

    #region Members

    GameObject  mGOTitle;

    SimulationTest mSimulationTest;

    Text mGOTextResults;
    Button mGOStartButton;

    /// <summary>
    /// True from launching a battle until showResults runs. While it is true, update starts no new
    /// battle.
    /// </summary>
    bool mIsBattleRunning;

    /// <summary>
    /// Set on the update where Done is first seen, and that same update then writes the final text.
    /// </summary>
    bool mAreTestsDone;

    /// <summary>
    /// Set by SetSpellsToMax and shown on SpellsToggle by configure. update applies it to every
    /// enemy creature it creates.
    /// </summary>
    bool mSpellsToMax;
    bool mRunesToMax;

    /// <summary>
    /// Holds the allied skus from the definitions until __loadAllies replaces each one in place
    /// with the sku returned by addCreature. The replaced skus are what the scenario loader
    /// receives.
    /// </summary>
    List<string> mAlliesSkus = new List<string>();
    #endregion

    #region IPopup Implementation

    /// <summary>
    /// Finds controls by child name. The toggles are set from the stored flags rather than read, so
    /// they show values from earlier SetSpellsToMax or SetRunesToMax calls. _params is ignored.
    /// </summary>
    public override void configure(string _params = "")
    {
        Transform[] hTransforms = GetComponentsInChildren<Transform>();
        for (int i = 0; i < hTransforms.Length; ++i)
        {
            if (hTransforms[i].name == "Title")
            {
                mGOTitle = hTransforms[i].gameObject;
            }
            else if (hTransforms[i].name == "TestResultsText")
            {
                mGOTextResults = hTransforms[i].GetComponent<Text>();

            }
            else if (hTransforms[i].name == "SpellsToggle")
            {
                hTransforms[i].GetComponent<Toggle>().isOn = mSpellsToMax;
            }
            else if (hTransforms[i].name == "RunesToggle")
            {
                hTransforms[i].GetComponent<Toggle>().isOn = mRunesToMax;
            }
            else if (hTransforms[i].name == "StartButton")
            {
                mGOStartButton = hTransforms[i].GetComponent<Button>();
            }
        }

        setTitle("Balancing Tool");
    }

    /// <summary>
    /// A new SimulationTest per run drops the previous results text and index. Resources.Load
    /// returns null when the asset is missing, and xml.text then throws.
    /// </summary>
    void __loadXML()
    {
        mSimulationTest = new SimulationTest();
        TextAsset xml = Resources.Load<TextAsset>(SimulationTest.BATTLES_XML);
        DefinitionsManager.SharedInstance.AddDefinitionsToDictionary(xml.text, SimulationTest.BATTLES_XML, ref mSimulationTest.mBattlesInfo);
        mSimulationTest.ResetInfoEnumerator();

        mAreTestsDone = false;
    }

    /// <summary>
    /// Must follow __loadXML. Each addCreature result replaces the definition sku at the same
    /// index.
    /// </summary>
    void __loadAllies()
    {
        mAlliesSkus = mSimulationTest.GetAlliesOriginalSkus();

        for (int i = 0; i < mAlliesSkus.Count; ++i)
        {
            string sku = CreatureManager.Instance.addCreature(mAlliesSkus[i]);
            mAlliesSkus[i] = sku;
        }
    }

    /// <summary>
    /// Appends "sku:percent" plus a carriage return to the running text, then frees update to start
    /// the next battle. It must follow a started battle, because it reads mCurrentSimulationData.
    /// </summary>
    public void showResults()
    {
        float victoryPercent = mSimulationTest.mCurrentSimulationData.getVictoryPercent();

        mSimulationTest.finalText += mSimulationTest.mCurrentSimulationSku + ":" + victoryPercent + "\r";

        mIsBattleRunning = false;
    }

    /// <summary>
    /// Called each frame. It does nothing until StartSimulation has created mSimulationTest.
    /// </summary>
    public override void update()
    {
        if (mSimulationTest != null)
        {
            // When Done is first seen, this branch only sets the flag, and the finishing block
            // below runs in the same call.
            if (mSimulationTest.Done && !mAreTestsDone)
            {
                mAreTestsDone = true;
            }
            else if (!mIsBattleRunning)
            {
                // On the call after the last battle this returns null and sets Done, and the next
                // update acts on that.
                string battleKey = mSimulationTest.GetNextTestDefinitionKey();
                if (!string.IsNullOrEmpty(battleKey))
                {
                    DefinitionNode currentBattle = mSimulationTest.mBattlesInfo[battleKey];

                    // Only the exact lowercase string true turns avatars on; any other value
                    // counts as false.
                    bool useAvatars = "true".Equals(currentBattle.Get("useAvatars"));

                    string configurationString = string.Empty;
                    // Builds "skuA;skuB;…" from up to five entries, each added as a new creature
                    // with its spells set to max or to min according to mSpellsToMax.
                    for (int i = 1; i <= 5; ++i)
                    {
                        if (currentBattle.Has("creature" + i + "Sku"))
                        {
                            string sku = currentBattle.Get("creature" + i + "Sku");
                            string skuc = CreatureManager.Instance.addCreature(sku);
                            CreatureData cdata = CreatureManager.Instance.get(skuc);
                            if (mSpellsToMax)
                            {
                                cdata.setSpellsToMax();
                            }
                            else
                            {
                                cdata.setSpellsToMin();
                            }
                            configurationString += (skuc + ";");
                        }
                    }

                    // Drops the trailing semicolon. With no creature entries, the string stays
                    // empty.
                    if (configurationString.Length > 0)
                    {
                        configurationString = configurationString.Substring(0, configurationString.Length - 1);
                    }

                    // The loader is given the sku returned here for the generated level, not the
                    // definition key.
                    string levelSku = LevelManager.Instance.addFakeDifficultyLevelForSimulation(true, 1000, configurationString);

                    GameObject goScenarioLoader = ScreenManager.Instance.enqueue("ScenarioLoader");
                    // Each battle gets a new data object, and showResults later reads its victory
                    // percent.
                    mSimulationTest.mCurrentSimulationData = new SceneSimulationData(SimulationTest.NUM_ITERATIONS_PER_TEST);
                    // The level sku is fixed, and the allies are the creatures registered in
                    // __loadAllies.
                    goScenarioLoader.GetComponent<ScreenScenarioLoader>().loadScenarioSimulator("level_0001", levelSku, mAlliesSkus, (useAvatars), true, mSimulationTest.mCurrentSimulationData);
                    mIsBattleRunning = true;

                    ScreenUI sui = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>();
                    sui.GameScene.restart();
                }
            }


            // Nulling mSimulationTest stops all further work until StartSimulation runs again.
            if (mAreTestsDone)
            {
                mGOTextResults.text = mSimulationTest.finalText + "All tests performed";
                mGOStartButton.interactable = true;

                mSimulationTest = null;
            }
            else if (mSimulationTest.mCurrentSimulationData != null)
            {
                // Example: with three battles plus allies, Count is 4, so the total is (4 − 1) × 3
                // = 9. On battle index 1 with CurrentIteration 2, the shown number is 2 + 1 + 1 ×
                // 3 = 6.
                int currentTest = mSimulationTest.mCurrentSimulationData.CurrentIteration + 1 + mSimulationTest.Current * SimulationTest.NUM_ITERATIONS_PER_TEST;
                mGOTextResults.text = "Running test " + currentTest + " out of " + ((mSimulationTest.Count - 1) * SimulationTest.NUM_ITERATIONS_PER_TEST);
            }
        }
    }

    public override void setAction(string _text)
    {

    }

    /// <summary>
    /// Needs configure to have found Title.
    /// </summary>
    public override void setTitle(string _title)
    {
        Transform[] hTransforms = mGOTitle.GetComponentsInChildren<Transform>();
        for (int i = 0; i < hTransforms.Length; ++i)
        {
            if (hTransforms[i].name == "Text")
            {
                hTransforms[i].gameObject.GetComponent<Text>().text = _title;
            }
        }
    }

    public override void translate()
    {

    }

    public override void forceClose()
    {
    }

    public override string NavBar
    {
        get { return string.Empty; }
    }

    public override INavBar.eItem[] NavBarComponents
    {
        get { return null; }
    }

    public override System.Action BackCallback
    {
        get { return null; }
    }

    public override bool IsFullyLoaded
    {
        get { return true; }
    }

    public override ManagerBack.eBackSecondaryAction BackSecondaryAction
    {
        get { return ManagerBack.eBackSecondaryAction.E_NONE; }
    }

    #endregion

    /// <summary>
    /// Affects only the creatures built for battles started after this call.
    /// </summary>
    public void SetSpellsToMax(bool max)
    {
        mSpellsToMax = max;
    }

    public void SetRunesToMax(bool max)
    {
        mRunesToMax = max;
    }

    /// <summary>
    /// Order matters: the allies need the loaded definitions, and the button must already have been
    /// found by configure.
    /// </summary>
    public void StartSimulation()
    {
        __loadXML();
        __loadAllies();

        mGOStartButton.interactable = false;
    }
}
