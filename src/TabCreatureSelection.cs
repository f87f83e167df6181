/*
 * Debug tab for choosing the creatures of a gameplay simulation. One horizontal scroll ("Scroll")
 * lists base creatures from CreatureManager, and a second one ("Selected") holds the chosen cards.
 * configure must run first, since it sets the mode, finds the child controls by name, hooks their
 * callbacks and creates both boxes before the first fill. Toggle and search-field callbacks narrow
 * the list through __fill, while addSku and removeSku edit the selected box within the limits set
 * by setMaxAmount and setAsEnemy. Done, Avatars, Enemies and UseAvatar are read afterwards to get
 * the choice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TabCreatureSelection : ITab
{
    private GameObject mGOBox;
    private GameObject mGOBoxSelected;
    private GameObject mGOAir;
    private GameObject mGOEarth;
    private GameObject mGOFire;
    private GameObject mGOWater;
    private GameObject mGOAttacker;
    private GameObject mGODefender;
    private GameObject mGOSupport;
    private GameObject mGOSaboteur;
    private GameObject mGOAvatar;
    private PopupGameplaySim.eMode mMode;
    /// <summary>
    /// All filter flags start true, so the first list built by configure shows every creature whose
    /// element and class are among the four recognized values.
    /// </summary>
    private bool mAir = true;
    private bool mEarth = true;
    private bool mFire = true;
    private bool mWater = true;
    private bool mAttacker = true;
    private bool mDefender = true;
    private bool mSaboteur = true;
    private bool mSupport = true;
    private bool mAsEnemy = true;
    private bool mAvatar = true;
    /// <summary>
    /// Search text. An empty value matches everything, because IndexOf of an empty string returns
    /// 0.
    /// </summary>
    private string mFilter = string.Empty;
    /// <summary>
    /// -1 means no limit set by a caller. setMaxAmount changes it, and addSku then applies it on
    /// top of the per-side caps below.
    /// </summary>
    private int mMaxAmount = -1;
    /// <summary>
    /// Per-side caps on the selected box: 5 when picking enemies and 4 when picking allies, chosen
    /// by mAsEnemy at the moment of each addSku.
    /// </summary>
    private int MAX_FOR_ENEMIES = 5;
    private int MAX_FOR_ALLIES = 4;

    //---------------------------------------------------
    private void air(bool _value)
    {
        // Each filter toggle handler stores its flag, rebuilds the whole list, then writes the
        // value back to its toggle object so the control and the flag agree.
        mAir = _value;
        __fill();
        UIUtils.setToggleValue(mGOAir, _value);
    }
    //---------------------------------------------------
    private void earth(bool _value)
    {
        mEarth = _value;
        __fill();
        UIUtils.setToggleValue(mGOEarth, _value);
    }
    //---------------------------------------------------
    private void fire(bool _value)
    {
        mFire = _value;
        __fill();
        UIUtils.setToggleValue(mGOFire, _value);
    }
    //---------------------------------------------------
    private void water(bool _value)
    {
        mWater = _value;
        __fill();
        UIUtils.setToggleValue(mGOWater, _value);
    }
    //---------------------------------------------------
    private void attacker(bool _value)
    {
        mAttacker = _value;
        __fill();
        UIUtils.setToggleValue(mGOAttacker, _value);
    }
    //---------------------------------------------------
    private void defender(bool _value)
    {
        mDefender = _value;
        __fill();
        UIUtils.setToggleValue(mGODefender, _value);
    }
    //---------------------------------------------------
    private void support(bool _value)
    {
        mSupport = _value;
        __fill();
        UIUtils.setToggleValue(mGOSupport, _value);
    }
    //---------------------------------------------------
    private void saboteur(bool _value)
    {
        mSaboteur = _value;
        __fill();
        UIUtils.setToggleValue(mGOSaboteur, _value);
    }
    //---------------------------------------------------
    private void inputField(string _text)
    {
        // Every edit of the search field rebuilds the list with the new text.
        mFilter = _text;
        __fill();
    }
    //---------------------------------------------------
    private void avatar(bool _value)
    {
        // Unlike the filter toggles, this does not rebuild the list; it only records the choice
        // that UseAvatar returns.
        mAvatar = _value;
        UIUtils.setToggleValue(mGOAvatar, _value);
    }
    //---------------------------------------------------
    public override bool VerticalScroll
    {
        get
        {
            return false;
        }
    }
    //---------------------------------------------------
    public override bool HorizontalScroll
    {
        get
        {
            return false;
        }
    }
    //---------------------------------------------------
    public bool Done
    {
        get
        {
            // Multiple-battle mode needs no picks. In single-battle mode at least one selected
            // card is required, and a missing selected box counts as done.
            if (mMode == PopupGameplaySim.eMode.E_MULTIPLE_BATTLES)
            {
                return true;
            }

            if (mGOBoxSelected != null && mGOBoxSelected.GetComponent<ScrollBox>().Count == 0)
            {
                return false;
            }

            return true;
        }
    }
    //---------------------------------------------------
    public List<string> Avatars
    {
        get
        {
            // Returns null rather than an empty list when the selected box is absent. Children
            // without a TabCreatureSelectionCard are skipped, so the list can be shorter than
            // Count.
            if (mGOBoxSelected != null && mGOBoxSelected.GetComponent<ScrollBox>() != null)
            {
                List<string> result = new List<string>();
                ScrollBox sb = mGOBoxSelected.GetComponent<ScrollBox>();
                for (int i = 0; i < sb.Count; ++i)
                {
                    GameObject go = sb.getAt(i);
                    if (go != null && go.GetComponent<TabCreatureSelectionCard>() != null)
                    {
                        result.Add(go.GetComponent<TabCreatureSelectionCard>().Sku);
                    }
                }

                return result;
            }

            return null;
        }
    }
    //---------------------------------------------------
    public string Enemies
    {
        get
        {
            // Builds "sku:<sku>,level:<level>" entries joined by ";". For example, cards A at
            // level 3 and B at level 5 give "sku:A,level:3;sku:B,level:5". The result is empty
            // when nothing is selected.
            string result = string.Empty;
            if (mGOBoxSelected != null && mGOBoxSelected.GetComponent<ScrollBox>() != null)
            {
                ScrollBox sb = mGOBoxSelected.GetComponent<ScrollBox>();
                for (int i = 0; i < sb.Count; ++i)
                {
                    GameObject go = sb.getAt(i);
                    if (go != null && go.GetComponent<TabCreatureSelectionCard>() != null)
                    {
                        if (result.Length > 0)
                        {
                            result += ";";
                        }
                        result += "sku:" + go.GetComponent<TabCreatureSelectionCard>().Sku;
                        result += ",level:" + go.GetComponent<TabCreatureSelectionCard>().Level;
                    }
                }
            }

            return result;
        }
    }
    //---------------------------------------------------
    public bool UseAvatar
    {
        get
        {
            return mAvatar;
        }
    }
    //---------------------------------------------------
    public override void update()
    {
    }
    //---------------------------------------------------
    public void addSku(string _sku)
    {        
        // Both limits apply. With mMaxAmount 3 in allies mode, a fourth card is refused by
        // mMaxAmount even though MAX_FOR_ALLIES would allow it. With mMaxAmount 10 in enemies
        // mode, the cap of 5 wins.
        if (mMaxAmount == -1 || (mMaxAmount != -1 && mGOBoxSelected.GetComponent<ScrollBox>().Count < mMaxAmount))
        {
            if (mGOBoxSelected != null)
            {
                // Null or empty skus are ignored, and nothing checks for duplicates, so the same
                // sku can be added repeatedly up to the cap.
                if (mGOBoxSelected.GetComponent<ScrollBox>().Count < (mAsEnemy ? MAX_FOR_ENEMIES : MAX_FOR_ALLIES) && _sku != null && _sku != string.Empty)
                {
                    // Looks the sku up among the base creatures. An unknown sku adds nothing, and
                    // only the first match is used; the selected copy is configured with false and
                    // the current mAsEnemy.
                    for (int i = 0; i < CreatureManager.Instance.Count; ++i)
                    {
                        CreatureData cd = CreatureManager.Instance.getBaseCreatureAt(i);
                        if (cd != null && cd.Sku == _sku)
                        {
                            GameObject go = Instantiate(Resources.Load("UI/DebugTabs/TabCreatureSelection Items/TabCreatureSelectionCard") as GameObject);
                            go.GetComponent<TabCreatureSelectionCard>().configure(false, this, cd.Sku, cd.Element, cd.Class, cd.Level.ToString(), cd.FileName, mAsEnemy);
                            mGOBoxSelected.GetComponent<ScrollBox>().add(go, true);
                            break;
                        }
                    }
                }
            }
        }
    }
    //---------------------------------------------------
    public void removeSku(string _sku)
    {
        // Removes only the first card carrying this sku, because the loop stops after one removal.
        // Duplicates of the same sku need one call each.
        if (_sku != null && _sku != string.Empty)
        {
            ScrollBox sb = mGOBoxSelected.GetComponent<ScrollBox>();
            for (int i = 0; i < sb.Count; ++i)
            {
                GameObject go = sb.getAt(i);
                if (go != null && go.GetComponent<TabCreatureSelectionCard>() != null && go.GetComponent<TabCreatureSelectionCard>().Sku == _sku)
                {
                    sb.remove(go);
                    break;
                }
            }
        }
    }
    //---------------------------------------------------
    private void __fill()
    {
        // Rebuilds the browsing list from scratch. A creature must pass the element stage, then
        // the class stage, then the text filter, and each stage resets ok to false before testing.
        mGOBox.GetComponent<ScrollBox>().clear();
        for (int i = 0; i < CreatureManager.Instance.Count; ++i)
        {
            CreatureData cd = CreatureManager.Instance.getBaseCreatureAt(i);

            // Element stage is an exact, case-sensitive match against one of the four enabled
            // names. Any other Element value keeps ok false, so that creature never appears.
            bool ok = false;

            // Element        
            if (mAir && cd.Element == "air")
            {
                ok = true;
            }
            else if (mEarth && cd.Element == "earth")
            {
                ok = true;
            }
            else if (mFire && cd.Element == "fire")
            {
                ok = true;
            }
            else if (mWater && cd.Element == "water")
            {
                ok = true;
            }

            // Class
            if (ok)
            {
                // Class stage works the same way, using the four class names and their toggles.
                ok = false;
                if (mAttacker && cd.Class == "attacker")
                {
                    ok = true;
                }
                else if (mDefender && cd.Class == "defender")
                {
                    ok = true;
                }
                else if (mSaboteur && cd.Class == "saboteur")
                {
                    ok = true;
                }
                else if (mSupport && cd.Class == "support")
                {
                    ok = true;
                }
            }

            // Filter
            if (ok)
            {
                // Sku is matched case-sensitively, while FileName, Class and Element are
                // lowercased first. For example, filter "FIRE" fails the Sku test for a sku
                // containing "fire" but still passes a fire creature through the Element test.
                ok = false;
                if (cd.Sku.IndexOf(mFilter) != -1)
                {
                    ok = true;
                }
                else if (cd.FileName.ToLower().IndexOf(mFilter.ToLower()) != -1)
                {
                    ok = true;
                }
                else if (cd.Class.ToLower().IndexOf(mFilter.ToLower()) != -1)
                {
                    ok = true;
                }
                else if (cd.Element.ToLower().IndexOf(mFilter.ToLower()) != -1)
                {
                    ok = true;
                }
            }

            if (ok)
            {
                // Create the items of the scroll
                GameObject go = Instantiate(Resources.Load("UI/DebugTabs/TabCreatureSelection Items/TabCreatureSelectionCard") as GameObject);
                go.GetComponent<TabCreatureSelectionCard>().configure(true, this, cd.Sku, cd.Element, cd.Class, cd.Level.ToString(), cd.FileName, false);
                mGOBox.GetComponent<ScrollBox>().add(go, true);
            }
        }

        mGOBox.GetComponent<ScrollBox>().resetPosition();
    }
    //---------------------------------------------------
    public void setAsEnemy(bool _asEnemy)
    {
        // Changes only which per-side cap addSku uses and the flag given to cards added
        // afterwards; cards already selected keep the flag they were configured with.
        mAsEnemy = _asEnemy;

        // Change the caption
        Transform[] binders = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform t in binders)
        {
            // The label's object keeps the name "Allies" while its text changes, so this lookup
            // still works on every later call.
            if (t.name == "Allies")
            {
                if (mAsEnemy)
                {
                    t.GetComponent<Text>().text = "Enemies";
                }
                else
                {
                    t.GetComponent<Text>().text = "Allies";
                }
            }
        }
    }
    //---------------------------------------------------
    public void setMaxAmount(int _amount)
    {
        // Pass -1 to remove the limit. Other values take effect on the next addSku and do not trim
        // cards already selected.
        mMaxAmount = _amount;
    }
    //---------------------------------------------------
    public override void configure(string _params = "")
    {
        // configure the mode
        if (_params == PopupGameplaySim.eMode.E_SINGLE_BATTLE.ToString())
        {
            // Only the exact name of E_SINGLE_BATTLE selects single-battle mode; any other text,
            // including the default empty string, selects multiple battles.
            mMode = PopupGameplaySim.eMode.E_SINGLE_BATTLE;
        }
        else
        {
            mMode = PopupGameplaySim.eMode.E_MULTIPLE_BATTLES;
        }

        // Configure the binders
        Transform[] binders = gameObject.GetComponentsInChildren<Transform>();
        // Binds controls by exact transform name, with the tab's own transform included in the
        // search. Each toggle gets its handler, and the search field is wired without keeping a
        // reference to it.
        foreach (Transform t in binders)
        {
            if (t.name == "Air")
            {
                mGOAir = t.gameObject;
                UIUtils.setToggleCallback(t.gameObject, new UnityAction<bool>(air));
            }
            else if (t.name == "Earth")
            {
                mGOEarth = t.gameObject;
                UIUtils.setToggleCallback(t.gameObject, new UnityAction<bool>(earth));
            }
            else if (t.name == "Fire")
            {
                mGOFire = t.gameObject;
                UIUtils.setToggleCallback(t.gameObject, new UnityAction<bool>(fire));
            }
            else if (t.name == "Water")
            {
                mGOWater = t.gameObject;
                UIUtils.setToggleCallback(t.gameObject, new UnityAction<bool>(water));
            }
            else if (t.name == "Attacker")
            {
                mGOAttacker = t.gameObject;
                UIUtils.setToggleCallback(t.gameObject, new UnityAction<bool>(attacker));
            }
            else if (t.name == "Defender")
            {
                mGODefender = t.gameObject;
                UIUtils.setToggleCallback(t.gameObject, new UnityAction<bool>(defender));
            }
            else if (t.name == "Support")
            {
                mGOSupport = t.gameObject;
                UIUtils.setToggleCallback(t.gameObject, new UnityAction<bool>(support));
            }
            else if (t.name == "Saboteur")
            {
                mGOSaboteur = t.gameObject;
                UIUtils.setToggleCallback(t.gameObject, new UnityAction<bool>(saboteur));
            }
            else if (t.name == "InputField")
            {
                UIUtils.setInputFieldCallback(t.gameObject, new UnityAction<string>(inputField));
            }
            else if (t.name == "Avatar")
            {
                mGOAvatar = t.gameObject;
                UIUtils.setToggleCallback(t.gameObject, new UnityAction<bool>(avatar));
            }
        }

        // Configure the box
        mGOBox = ScrollBox.create(false, true, false, gameObject, gameObject, "Scroll", ScrollBox.eScrollType.E_HORIZONTAL, false, 0);
        // Configure the box selected
        mGOBoxSelected = ScrollBox.create(false, true, false, gameObject, gameObject, "Selected", ScrollBox.eScrollType.E_HORIZONTAL, false, 0);

        // The boxes must exist before this first fill, since __fill uses mGOBox directly. With
        // every flag still true, it lists all recognized creatures.
        __fill();
    }
    //---------------------------------------------------
    public override void translate()
    {
    }
}
