/*
 * Runs the avatar spell-tree screen, where the player views each magic house's tree, picks or
 * changes a house, buys the next spell node and removes the last one. configure finds child
 * objects by name and wires the three action buttons. It then builds a ButtonGroup whose tab
 * selection calls __setHouse, selects the active house's tab, and calls reload. reload redraws
 * texts and icons and rebuilds three dictionaries from the scene: nodes, the rays between columns,
 * and a click action per node. mTab and mTempMagicHouse hold the house being viewed, which can
 * differ from AvatarManager.Instance.HouseSku. Purchases go through ManagerGameFlow states, often
 * an E_SPEND confirmation, whose callbacks add the game action and then call reload.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

public class ScreenAvatarSkillEdit : IScreen
{
    //-----------------------------------------
    // ATTRIBUTES
    //-----------------------------------------
    private ButtonGroup mButtonGroup;
    /// <summary>
    /// Holds the listener added to each node button so that the next __configNodes can remove it
    /// before adding a new one; without this, every reload would stack another click handler on the
    /// same button.
    /// </summary>
    private Dictionary<UnityEngine.UI.Button, UnityAction> mActionButtons = new Dictionary<UnityEngine.UI.Button, UnityAction>();
    /// <summary>
    /// Node objects keyed by "column,row", both 1-based: "2,3" holds the child named Upgrade02C.
    /// The dictionary is rebuilt from scratch on every reload.
    /// </summary>
    private Dictionary<string, GameObject> mNodes;
    /// <summary>
    /// Outer key is a node in column i and inner key a node in column i+1. The value is the ray
    /// object named like "01A-02B", or null when no child has that name.
    /// </summary>
    private Dictionary<GameObject, Dictionary<GameObject, GameObject>> mConnections;
    /// <summary>
    /// Decides what a click on each node does; rebuilt by __configNodes, and a node with no entry
    /// here ignores clicks.
    /// </summary>
    private Dictionary<GameObject, TAction> mActions;
    /// <summary>
    /// Immutable click record. For E_CHOOSE, Params holds the column's sku list from
    /// getSkusForColumn; for both info kinds, Params is the node's own sku, so it equals Sku.
    /// </summary>
    private class TAction
    {
        /// <summary>
        /// __onClick sends E_CHOOSE to the choose state with Params and Sku joined by a comma; the
        /// two info kinds both open the preview state with Params only.
        /// </summary>
        public enum eAction
        {
            E_CHOOSE,
            E_INFO_LOCKED,
            E_INFO_UNLOCKED,
        }
        private eAction mAction;
        public eAction Action { get { return mAction; } }
        private string mParams;
        public string Params { get { return mParams; } }
        private string mSku;
        public string Sku { get { return mSku; } }
        /// <summary>
        /// The private parameterless constructor leaves the three-argument one as the only way to
        /// build a TAction.
        /// </summary>
        private TAction() { }
        public TAction(eAction _action, string _params, string _sku)
        {
            mAction = _action;
            mParams = _params;
            mSku = _sku;
        }
    }
    /// <summary>
    /// __setHouse shows the change-house button only while a non-active house is viewed, and the
    /// upgrade and remove buttons only while the active house is viewed.
    /// </summary>
    private GameObject mGOButtonChangeHouse;
    private GameObject mGOButtonUpgrade;
    private GameObject mGOButtonRemove;

    private GameObject mGOAvailablePoints;
    private GameObject mGOSpellUpgrades;
    private GameObject mGOConnections;
    private GameObject mGOHouse;
    private GameObject mGOHouseIcon;
    private GameObject mGOHouseSkillIcon;
    private GameObject mGOHouseArt;

    private GameObject mGOButtonAnima;
    private GameObject mGOButtonChimera;
    private GameObject mGOButtonMateria;

    private GameObject mGOActive;
    private GameObject mGOInactive;

    private GameObject mGOTexts;
    private GameObject mGOInfoText;

    /// <summary>
    /// Index of the house tab being viewed; it stays -1 until __setHouse accepts a tab, and while
    /// it is out of range __changeHouse and __changeHouseNoFreeDone do nothing.
    /// </summary>
    private int mTab = -1;
    /// <summary>
    /// Sku of the house being viewed, set by __setHouse. Each comparison with
    /// AvatarManager.Instance.HouseSku decides whether the tree is drawn editable or read-only.
    /// </summary>
    private string mTempMagicHouse;
    public string MagicHouse { get { return mTempMagicHouse; } }
    /// <summary>
    /// Returns the tab button of the player's active house, chosen by the house Name "anima",
    /// "chimera" or "materia". It returns null when the player has no house or the name matches
    /// none of these.
    /// </summary>
    public GameObject MagicHouseButton
    {
        get
        {
            if (AvatarManager.Instance.HouseSku != string.Empty)
            {
                MagicHouseManager.TMagicHouse magicHouse = MagicHouseManager.Instance.getMagicHouse(AvatarManager.Instance.HouseSku);
                if (magicHouse.Name == "anima")
                {
                    return mGOButtonAnima;
                }
                else if (magicHouse.Name == "chimera")
                {
                    return mGOButtonChimera;
                }
                else if (magicHouse.Name == "materia")
                {
                    return mGOButtonMateria;
                }
            }
            return null;
        }
    }

    //-----------------------------------------
    // CALLBACKS

    private void __back()
    {
        // Asks to move to the E_AVATAR state; the screen closes only in the completion callback,
        // once that transition is done.
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_AVATAR, __backDone);
    }

    private void __backDone()
    {
        close();
    }

    /// <summary>
    /// Choosing the first house is free and sets it at once. Later changes go through E_SPEND with
    /// a price string of the form "&lt;hard currency name&gt;:&lt;HCPerHouseChange&gt;", for
    /// example ending in ":50" when the price is 50. In that case the house is set only in
    /// __changeHouseNoFreeDone, after the spend is confirmed.
    /// </summary>
    private void __changeHouse()
    {
        if (mTab >= 0 && mTab < MagicHouseManager.Instance.CountMagicHouses)
        {
            MagicHouseManager.TMagicHouse magicHouse = MagicHouseManager.Instance.getMagicHouseAt(mTab);
            if (magicHouse != null)
            {
                if (AvatarManager.Instance.HouseSku == string.Empty)
                {
                    ManagerGameFlow.getThis().addActionAvatarSetHouse(magicHouse.Sku, __changeHouseDone);
                }
                else
                {
                    ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, __changeHouseNoFreeDone, Currency.nameEnumToStr(Currency.eType.E_HARD) + ":" + AvatarManager.Instance.HCPerHouseChange, "", "", "", "", "");
                }
            }
        }
    }

    /// <summary>
    /// Chooses what the upgrade button does from getHighestPosition, a "column,row" string. With no
    /// position yet, it opens the choose state for node "1,1". If every node at the highest
    /// position is obtained and the next column is 6 or less, it opens the choose state for the
    /// same row in the next column. Otherwise it asks to spend SpellPointPerNode spell points, and
    /// __yesDone buys the node.
    /// </summary>
    private void __buySpell()
    {
        string highestPosition = AvatarManager.Instance.getHighestPosition();
        if (highestPosition == string.Empty)
        {
            // Both dictionary lookups need a child named Upgrade01A and an earlier __configNodes
            // that gave it an action; otherwise the indexers throw KeyNotFoundException.
            GameObject go = mNodes["1,1"];
            ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_AVATAR_PROGRESSION_CHOOSE, null, mActions[go].Params + "," + mActions[go].Sku);
        }
        else
        {
            string[] split = highestPosition.Split(new char[] { ',' });
            // A highest position that does not split into exactly two parts does nothing.
            if (split.Length == 2)
            {
                int col = int.Parse(split[0]);
                col++;
                if (AvatarManager.Instance.obtainedAll(int.Parse(split[0]), int.Parse(split[1])) &&
                    col <= 6)
                {
                    // Example: highest position "2,3" with obtainedAll(2,3) true looks up key
                    // "3,3", the same row one column to the right.
                    GameObject go = mNodes[(int.Parse(split[0]) + 1).ToString() + "," + split[1]];
                    ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_AVATAR_PROGRESSION_CHOOSE, null, mActions[go].Params + "," + mActions[go].Sku);
                }
                else
                {
                    // Reached when the highest node is not fully obtained or the next column would
                    // pass 6; the cost string names spell points and SpellPointPerNode.
                    ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, __yesDone, Currency.nameEnumToStr(Currency.eType.E_SPELL_POINTS) + ":" + AvatarManager.Instance.SpellPointPerNode, "", "", "", "", "");
                }
            }
        }
    }

    /// <summary>
    /// Removal is offered only when column 1 has at least one obtained node. The soft-currency
    /// price is SCPerNodeRemove times countLastNode, for example 100 × 3 = 300, the same product
    /// that reload writes on the button.
    /// </summary>
    private void __removeSpell()
    {
        if (AvatarManager.Instance.countObtained(1) > 0)
        {
            ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, __removeSpellDone, Currency.nameEnumToStr(Currency.eType.E_SOFT) + ":" + (AvatarManager.Instance.SCPerNodeRemove * AvatarManager.Instance.countLastNode()).ToString(), "", "", "", "", "");
        }
    }

    private void __removeSpellDone()
    {
        // Runs after the spend is confirmed; the removal is queued as a game action, and the
        // screen reloads when that action completes.
        ManagerGameFlow.getThis().addActionAvatarRemoveLastSpell(__removeSpellDoneDone);
    }

    private void __removeSpellDoneDone()
    {
        reload();
    }

    /// <summary>
    /// Runs after the spell-point spend is confirmed. It buys the first not-applied sub node of the
    /// main node at the highest position, then reloads. If there is no main node there, or every
    /// sub node is applied, nothing is bought.
    /// </summary>
    private void __yesDone()
    {
        string highestPosition = AvatarManager.Instance.getHighestPosition();
        AvatarManager.TSpellMainNode mainNode = AvatarManager.Instance.getMainNodeAtPosition(highestPosition);
        if (mainNode != null)
        {
            AvatarManager.ISpellNode firstNotApplied = AvatarManager.Instance.getFirstNotApplied(mainNode.Position);
            if (firstNotApplied != null)
            {
                ManagerGameFlow.getThis().addActionAvatarBuySpell(firstNotApplied.Sku, reload);
            }
        }
    }

    /// <summary>
    /// Confirmation callback for a paid house change. The tracking call reports the balance before
    /// as the current hard currency plus HCPerHouseChange and the balance after as the current hard
    /// currency, so it expects the spend to be deducted already when this runs.
    /// </summary>
    private void __changeHouseNoFreeDone()
    {
        if (mTab >= 0 && mTab < MagicHouseManager.Instance.CountMagicHouses)
        {
            MagicHouseManager.TMagicHouse magicHouse = MagicHouseManager.Instance.getMagicHouseAt(mTab);
            if (magicHouse != null)
            {
                TrackingStatesManager.TrackRuneEcoSpent(TrackingStatesManager.eCurrency.HC, TrackingStatesManager.eWhere.Avatar_Change_House, "", (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD) + AvatarManager.Instance.HCPerHouseChange, (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD));

                ManagerGameFlow.getThis().addActionAvatarSetHouse(magicHouse.Sku, __changeHouseDone);
            }
        }
    }

    /// <summary>
    /// Finds the tab whose house is now the player's active house and selects it through
    /// __setHouse, which reloads; reload then runs once more, even when no tab matched.
    /// </summary>
    private void __changeHouseDone()
    {
        for (int i = 0; i < MagicHouseManager.Instance.CountMagicHouses; i++)
        {
            MagicHouseManager.TMagicHouse magicHouse = MagicHouseManager.Instance.getMagicHouseAt(i);
            if (magicHouse != null && magicHouse.Sku == AvatarManager.Instance.HouseSku)
            {
                __setHouse(i);
                break;
            }
        }
        reload();
    }

    /// <summary>
    /// Called as the ButtonGroup callback and from __changeHouseDone. An out-of-range tab is
    /// ignored and leaves mTab unchanged. mTab is stored before the house null check, so it changes
    /// even when no house exists at that index.
    /// </summary>
    private void __setHouse(int _tab, bool _forceUpdate = false)
    {
        if (_tab >= 0 && _tab < MagicHouseManager.Instance.CountMagicHouses)
        {
            mTab = _tab;
            MagicHouseManager.TMagicHouse magicHouse = MagicHouseManager.Instance.getMagicHouseAt(_tab);
            if (magicHouse != null)
            {
                mTempMagicHouse = magicHouse.Sku;
                // The active house is viewed: the info text and Inactive panel are hidden and the
                // Active panel is shown. The change-house button is made invisible,
                // non-interactable and not raycast-blocking so clicks pass through it. Upgrade and
                // remove are shown.
                if (magicHouse.Sku == AvatarManager.Instance.HouseSku)
                {
                    mGOInfoText.GetComponent<CanvasGroup>().alpha = 0.0f;
                    mGOActive.GetComponent<CanvasGroup>().alpha = 1.0f;
                    mGOInactive.GetComponent<CanvasGroup>().alpha = 0.0f;

                    mGOButtonChangeHouse.GetComponent<CanvasGroup>().alpha = 0.0f;
                    mGOButtonChangeHouse.GetComponent<CanvasGroup>().interactable = false;
                    mGOButtonChangeHouse.GetComponent<CanvasGroup>().blocksRaycasts = false;
                    mGOButtonUpgrade.GetComponent<CanvasGroup>().alpha = 1.0f;
                    mGOButtonUpgrade.GetComponent<CanvasGroup>().interactable = true;
                    mGOButtonUpgrade.GetComponent<CanvasGroup>().blocksRaycasts = true;
                    mGOButtonRemove.GetComponent<CanvasGroup>().alpha = 1.0f;
                    mGOButtonRemove.GetComponent<CanvasGroup>().interactable = true;
                    mGOButtonRemove.GetComponent<CanvasGroup>().blocksRaycasts = true;
                }
                else
                {
                    // A non-active house is viewed: each panel and button state is the reverse of
                    // the branch above, so only the change-house button can be used.
                    mGOInfoText.GetComponent<CanvasGroup>().alpha = 1.0f;
                    mGOActive.GetComponent<CanvasGroup>().alpha = 0.0f;
                    mGOInactive.GetComponent<CanvasGroup>().alpha = 1.0f;

                    mGOButtonChangeHouse.GetComponent<CanvasGroup>().alpha = 1.0f;
                    mGOButtonChangeHouse.GetComponent<CanvasGroup>().interactable = true;
                    mGOButtonChangeHouse.GetComponent<CanvasGroup>().blocksRaycasts = true;
                    mGOButtonUpgrade.GetComponent<CanvasGroup>().alpha = 0.0f;
                    mGOButtonUpgrade.GetComponent<CanvasGroup>().interactable = false;
                    mGOButtonUpgrade.GetComponent<CanvasGroup>().blocksRaycasts = false;
                    mGOButtonRemove.GetComponent<CanvasGroup>().alpha = 0.0f;
                    mGOButtonRemove.GetComponent<CanvasGroup>().interactable = false;
                    mGOButtonRemove.GetComponent<CanvasGroup>().blocksRaycasts = false;
                }
                // Reloads so that texts, icons, rays and node actions follow the newly viewed
                // house.
                reload();
            }
        }
    }

    /// <summary>
    /// Target of every node button's listener. Nodes that __configNodes gave no action are ignored.
    /// </summary>
    private void __onClick(GameObject _go)
    {
        if (mActions != null && mActions.ContainsKey(_go))
        {
            if (mActions[_go].Action == TAction.eAction.E_CHOOSE)
            {
                ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_AVATAR_PROGRESSION_CHOOSE, null, mActions[_go].Params + "," + mActions[_go].Sku);
            }
            else
            {
                ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_AVATAR_PROGRESSION_PREVIEW, null, mActions[_go].Params);
            }
        }
    }

    //-----------------------------------------
    // METHODS

    private void __getNodes(int _maxCols, int _maxRows)
    {
        // Scans every descendant of SpellUpgrades and tests its name against each column and row.
        // The name is "Upgrade0" plus the column plus A, B or C for rows 1 to 3: column 1, row 2
        // gives "Upgrade01B". Node names must be unique, because Add throws on a repeated key.
        mNodes = new Dictionary<string, GameObject>();
        // Without a SpellUpgrades object, mNodes stays empty, and the later steps find no nodes.
        if (mGOSpellUpgrades != null)
        {
            Transform[] transforms = mGOSpellUpgrades.GetComponentsInChildren<Transform>();
            foreach (Transform tr in transforms)
            {
                for (int i = 1; i <= _maxCols; i++)
                {
                    for (int j = 1; j <= _maxRows; j++)
                    {
                        string nodeName = "Upgrade0";
                        nodeName += i.ToString();
                        switch (j)
                        {
                            case 1: nodeName += "A"; break;
                            case 2: nodeName += "B"; break;
                            case 3: nodeName += "C"; break;
                        }
                        if (tr.name == nodeName)
                        {
                            mNodes.Add(i.ToString() + "," + j.ToString(), tr.gameObject);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pairs every existing node in column i with every existing node in column i+1 and looks up
    /// the ray named "0{i}{letter}-0{i+1}{letter}". Example: i=1, j=1, k=2 gives "01A-02B". A pair
    /// with no matching child keeps a null value.
    /// </summary>
    private void __getConnections(int _maxCols, int _maxRows)
    {
        if (mNodes != null)
        {
            // The connections map is rebuilt only when mNodes exists.
            mConnections = new Dictionary<GameObject, Dictionary<GameObject, GameObject>>();
            for (int i = 1; i <= _maxCols; i++)
            {
                for (int j = 1; j <= _maxRows; j++)
                {
                    string keyA = i.ToString() + "," + j.ToString();
                    for (int k = 1; k <= _maxRows; k++)
                    {
                        string keyB = (i + 1).ToString() + "," + k.ToString();
                        if (mNodes.ContainsKey(keyA) && mNodes.ContainsKey(keyB))
                        {
                            GameObject nodeA = mNodes[keyA];
                            GameObject nodeB = mNodes[keyB];

                            if (nodeA != null && nodeB != null)
                            {
                                if (!mConnections.ContainsKey(nodeA))
                                {
                                    mConnections.Add(nodeA, new Dictionary<GameObject, GameObject>());
                                }
                                if (!mConnections[nodeA].ContainsKey(nodeB))
                                {
                                    mConnections[nodeA].Add(nodeB, null);
                                }

                                string sufixA = "0" + i.ToString();
                                switch (j)
                                {
                                    case 1: sufixA += "A"; break;
                                    case 2: sufixA += "B"; break;
                                    case 3: sufixA += "C"; break;
                                }
                                string sufixB = "0" + (i + 1).ToString();
                                switch (k)
                                {
                                    case 1: sufixB += "A"; break;
                                    case 2: sufixB += "B"; break;
                                    case 3: sufixB += "C"; break;
                                }
                                string conName = sufixA + "-" + sufixB;

                                // Searches the Connections descendants again for each pair; the
                                // first child with the right name is used.
                                Transform[] transforms = mGOConnections.GetComponentsInChildren<Transform>();
                                foreach (Transform tr in transforms)
                                {
                                    if (tr.name == conName)
                                    {
                                        mConnections[nodeA][nodeB] = tr.gameObject;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Tints every ray with the RaysColor of the viewed house, not the active one, so browsing
        // another house shows its colour.
        MagicHouseManager.TMagicHouse magicHouse = MagicHouseManager.Instance.getMagicHouse(mTempMagicHouse);
        if (magicHouse != null)
        {
            foreach (KeyValuePair<GameObject, Dictionary<GameObject, GameObject>> kv1 in mConnections)
            {
                foreach (KeyValuePair<GameObject, GameObject> kv2 in kv1.Value)
                {
                    AvatarManager.tint(kv2.Value, magicHouse.RaysColor);
                }
            }
        }
    }

    /// <summary>
    /// Works in three passes. First every ray is hidden. Then rays are lit, only when the viewed
    /// house is the active house. Last, each node gets a fresh click listener, a look (glow,
    /// enabled or disabled) and a TAction. mActions is replaced first so that no action from an
    /// earlier house remains.
    /// </summary>
    private void __configNodes(int _maxCols, int _maxRows)
    {
        mActions = new Dictionary<GameObject, TAction>();
        if (mNodes != null && mConnections != null && mActions != null)
        {
            // Set all ray to disabled
            foreach (KeyValuePair<GameObject, Dictionary<GameObject, GameObject>> kv1 in mConnections)
            {
                foreach (KeyValuePair<GameObject, GameObject> kv2 in kv1.Value)
                {
                    kv2.Value.GetComponent<CanvasGroup>().alpha = 0.0f;
                }
            }

            // Turn rays ON for editable spells
            if (mTempMagicHouse == AvatarManager.Instance.HouseSku)
            {
                // Lights the ray from (i,j) to (i+1,k) when all of (i,j) is obtained and (i+1,k)
                // has at least one obtained. Example: obtainedAll(1,2) true and countObtained(2,1)
                // equal to 1 show the ray "01B-02A".
                for (int i = 1; i <= _maxCols; i++)
                {
                    for (int j = 1; j <= _maxRows; j++)
                    {
                        string keyA = i.ToString() + "," + j.ToString();
                        for (int k = 1; k <= _maxRows; k++)
                        {
                            string keyB = (i + 1).ToString() + "," + k.ToString();
                            if (mNodes.ContainsKey(keyA) && mNodes.ContainsKey(keyB))
                            {
                                if (AvatarManager.Instance.obtainedAll(i, j) && AvatarManager.Instance.countObtained(i + 1, k) > 0)
                                {
                                    GameObject nodeA = mNodes[keyA];
                                    GameObject nodeB = mNodes[keyB];

                                    if (mConnections.ContainsKey(nodeA))
                                    {
                                        if (mConnections[nodeA].ContainsKey(nodeB))
                                        {
                                            mConnections[nodeA][nodeB].GetComponent<CanvasGroup>().alpha = 1.0f;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Set action for each node
            for (int i = 1; i <= _maxCols; i++)
            {
                for (int j = 1; j <= _maxRows; j++)
                {
                    string key = i.ToString() + "," + j.ToString();
                    if (mNodes.ContainsKey(key))
                    {
                        GameObject node = mNodes[key];
                        if (node != null)
                        {
                            // Replaces this button's earlier listener before adding the new one,
                            // so each button keeps exactly one handler from this screen.
                            UnityEngine.UI.Button btn = node.GetComponent<UnityEngine.UI.Button>();
                            if (mActionButtons.ContainsKey(btn))
                            {
                                btn.onClick.RemoveListener(mActionButtons[btn]);
                            }
                            // The lambda captures node, a new local in each iteration, so each
                            // button passes its own node to __onClick.
                            mActionButtons[btn] = () => { __onClick(node); };
                            node.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(mActionButtons[btn]);

                            // COUNT is the number obtained in the whole column i. mainNode is the
                            // main node at this position in the viewed house, and its Image is
                            // drawn on the node when it exists.
                            int COUNT = AvatarManager.Instance.countObtained(i);
                            AvatarManager.TSpellMainNode mainNode = AvatarManager.Instance.getMainNodeAtPosition(i.ToString() + "," + j.ToString(), mTempMagicHouse);

                            // With a house chosen and nothing obtained in column 1, every column-1
                            // node can be chosen. It glows with an E_CHOOSE action in the active
                            // house; in any other house it is disabled with E_INFO_LOCKED.
                            if (i == 1 && COUNT == 0 && AvatarManager.Instance.HouseSku != string.Empty)
                            {
                                if (mTempMagicHouse == AvatarManager.Instance.HouseSku)
                                {
                                    AvatarManager.glow(node, (mainNode != null) ? mainNode.Image : "", true, true);
                                    mActions.Add(node, new TAction(TAction.eAction.E_CHOOSE, AvatarManager.Instance.getSkusForColumn(i, mTempMagicHouse), AvatarManager.Instance.getSku(i, j, mTempMagicHouse)));
                                }
                                else
                                {
                                    AvatarManager.disable(node, (mainNode != null) ? mainNode.Image : "");
                                    mActions.Add(node, new TAction(TAction.eAction.E_INFO_LOCKED, AvatarManager.Instance.getSku(i, j, mTempMagicHouse), AvatarManager.Instance.getSku(i, j, mTempMagicHouse)));
                                }
                            }
                            else if (i > 1 && AvatarManager.Instance.obtainedAll(i - 1) && COUNT == 0 && AvatarManager.Instance.HouseSku != string.Empty)
                            {
                                if (mTempMagicHouse == AvatarManager.Instance.HouseSku)
                                {
                                    AvatarManager.glow(node, (mainNode != null) ? mainNode.Image : "", true, true);
                                    mActions.Add(node, new TAction(TAction.eAction.E_CHOOSE, AvatarManager.Instance.getSkusForColumn(i, mTempMagicHouse), AvatarManager.Instance.getSku(i, j, mTempMagicHouse)));
                                }
                                else
                                {
                                    AvatarManager.disable(node, (mainNode != null) ? mainNode.Image : "");
                                    mActions.Add(node, new TAction(TAction.eAction.E_INFO_LOCKED, AvatarManager.Instance.getSku(i, j, mTempMagicHouse), AvatarManager.Instance.getSku(i, j, mTempMagicHouse)));
                                }
                            }
                            else
                            {
                                // Any other case looks at this node's own count. With a count
                                // above zero the node is E_INFO_UNLOCKED, drawn enabled with its
                                // count only in the active house and disabled elsewhere. With a
                                // count of zero it is disabled and E_INFO_LOCKED.
                                int count = AvatarManager.Instance.countObtained(i, j);
                                if (count > 0)
                                {
                                    if (mTempMagicHouse == AvatarManager.Instance.HouseSku)
                                    {
                                        AvatarManager.enable(node, (mainNode != null) ? mainNode.Image : "", count);
                                    }
                                    else
                                    {
                                        AvatarManager.disable(node, (mainNode != null) ? mainNode.Image : "");
                                    }
                                    mActions.Add(node, new TAction(TAction.eAction.E_INFO_UNLOCKED, AvatarManager.Instance.getSku(i, j, mTempMagicHouse), AvatarManager.Instance.getSku(i, j, mTempMagicHouse)));
                                }
                                else
                                {
                                    AvatarManager.disable(node, (mainNode != null) ? mainNode.Image : "");
                                    mActions.Add(node, new TAction(TAction.eAction.E_INFO_LOCKED, AvatarManager.Instance.getSku(i, j, mTempMagicHouse), AvatarManager.Instance.getSku(i, j, mTempMagicHouse)));
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    //-----------------------------------------
    // IScreen implementation

    public override string NavBar
    {
        get
        {
            return "ScreenNavigationBar";
        }
    }

    /// <summary>
    /// The right side of the navigation bar shows the hard and soft currency amounts.
    /// </summary>
    public override INavBar.eItem[] RightNavBarComponents
    {
        get
        {
            return new INavBar.eItem[]
            {
                INavBar.eItem.E_CURRENCY_HARD,
                INavBar.eItem.E_CURRENCY_SOFT,
            };
        }
    }

    public override INavBar.eItem[] LeftNavBarComponents
    {
        get
        {
            return new INavBar.eItem[] { INavBar.eItem.E_BACK_BUTTON, };
        }
    }

    /// <summary>
    /// The navigation bar's back button uses __back, so it leaves through the same state change.
    /// </summary>
    public override System.Action BackCallback
    {
        get
        {
            return __back;
        }
    }

    public override bool IsFullyLoaded
    {
        get { return true; }
    }

    public override ManagerBack.eBackSecondaryAction BackSecondaryAction
    {
        get { return ManagerBack.eBackSecondaryAction.E_NONE; }
    }

    /// <summary>
    /// Makes three passes over one transform list. The first binds the action buttons and the
    /// second stores the panels. The third builds the ButtonGroup last, because selecting a tab
    /// runs __setHouse, which writes to mGOInfoText, mGOActive and mGOInactive. Inside each pass
    /// the else-if chain matches one name per transform, and a later duplicate name replaces an
    /// earlier one.
    /// </summary>
    public override void configure(string _params = "")
    {
        __setTitleTID("TID_AVATAR_SKILL_EDIT");
        __setBackButtonMode(IBackButton.eType.E_ARROW_BACK);

        UnityEngine.Transform[] transforms = gameObject.GetComponentsInChildren<UnityEngine.Transform>();
        foreach (UnityEngine.Transform t in transforms)
        {
            if (t.name == "ButtonChangeHouse")
            {
                mGOButtonChangeHouse = t.gameObject;
                // Removing the same method-group listener before adding it stops a repeated
                // configure from registering __changeHouse twice; the other two buttons do the
                // same.
                mGOButtonChangeHouse.GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(__changeHouse);
                mGOButtonChangeHouse.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(__changeHouse);
            }

            else if (t.name == "ButtonUpgrade")
            {
                mGOButtonUpgrade = t.gameObject;
                mGOButtonUpgrade.GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(__buySpell);
                mGOButtonUpgrade.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(__buySpell);
            }

            else if (t.name == "ButtonRemove")
            {
                mGOButtonRemove = t.gameObject;
                mGOButtonRemove.GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(__removeSpell);
                mGOButtonRemove.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(__removeSpell);
            }

            else if (t.name == "AvailablePoints")
            {
                mGOAvailablePoints = t.gameObject;
            }

            else if (t.name == "ButtonAnima")
            {
                mGOButtonAnima = t.gameObject;
            }

            else if (t.name == "ButtonChimera")
            {
                mGOButtonChimera = t.gameObject;
            }

            else if (t.name == "ButtonMateria")
            {
                mGOButtonMateria = t.gameObject;
            }

            else if (t.name == "InfoText")
            {
                mGOInfoText = t.gameObject;
            }
        }

        MagicHouseManager.TMagicHouse activeMagicHouse = MagicHouseManager.Instance.getMagicHouse(AvatarManager.Instance.HouseSku);

        foreach (UnityEngine.Transform t in transforms)
        {
            if (t.name == "SpellUpgrades")
            {
                mGOSpellUpgrades = t.gameObject;
            }
            else if (t.name == "Connections")
            {
                mGOConnections = t.gameObject;
            }
            else if (t.name == "HouseName")
            {
                mGOHouse = t.gameObject;
            }
            else if (t.name == "HouseIcon")
            {
                mGOHouseIcon = t.gameObject;
            }
            else if (t.name == "SkillIcon")
            {
                mGOHouseSkillIcon = t.gameObject;
            }
            else if (t.name == "HouseArtChimera")
            {
                mGOHouseArt = t.gameObject;
            }
            else if (t.name == "Texts")
            {
                mGOTexts = t.gameObject;
            }
            else if (t.name == "ActiveHouse")
            {
                mGOActive = t.gameObject;
            }
            else if (t.name == "Inactive")
            {
                mGOInactive = t.gameObject;
            }
        }

        foreach (UnityEngine.Transform t in transforms)
        {
            if (t.name == "ButtonGroup")
            {
                // The ButtonGroup receives __setHouse as its tab callback, which links tab
                // selection to mTab and mTempMagicHouse.
                mButtonGroup = new ButtonGroup(__setHouse, t.gameObject, "");
            }
        }

        // Selects the tab of the player's active house, found by comparing skus. With no house, it
        // selects tab 0.
        if (AvatarManager.Instance.HouseSku != string.Empty)
        {
            for (int i = 0; i < MagicHouseManager.Instance.CountMagicHouses; i++)
            {
                MagicHouseManager.TMagicHouse magicHouse = MagicHouseManager.Instance.getMagicHouseAt(i);
                if (magicHouse != null && magicHouse.Sku == AvatarManager.Instance.HouseSku)
                {
                    mButtonGroup.forceClick(i);
                    break;
                }
            }
        }
        else
        {
            if (mButtonGroup != null)
            {
                mButtonGroup.forceClick(0);
            }
        }

        // Reloads at the end even if no tab matched and mTempMagicHouse was never set.
        reload();
    }

    /// <summary>
    /// Refreshes the whole screen for mTempMagicHouse. Nodes must be gathered before connections,
    /// which read mNodes, and __configNodes needs both, so the three calls keep this order. The
    /// upgrade button's state is set after the tree is rebuilt.
    /// </summary>
    public void reload()
    {
        translate();

        MagicHouseManager.TMagicHouse magicHouse = MagicHouseManager.Instance.getMagicHouse(mTempMagicHouse);

        if (mGOHouseIcon != null)
        {
            if (magicHouse != null)
            {
                // The icon texture is loaded from Resources by the house's Icon name. When no
                // house is viewed, the icon is hidden by alpha instead.
                mGOHouseIcon.gameObject.GetComponent<UnityEngine.UI.RawImage>().texture = Resources.Load<Texture>("UI/Assets/Buttons/Icons/" + magicHouse.Icon);
            }
            else
            {
                mGOHouseIcon.gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;
            }
        }

        if (mGOHouseSkillIcon != null)
        {
            AvatarManager.Instance.loadIcon(mGOHouseSkillIcon, mTempMagicHouse);
        }

        if (mGOHouseArt != null)
        {
            if (magicHouse != null)
            {
                mGOHouseArt.gameObject.GetComponent<UnityEngine.UI.RawImage>().texture = Resources.Load<Texture>("UI/Assets/Avatar and Magic Houses/Magic Houses Art/house-logo-" + magicHouse.Name);
            }
            else
            {
                mGOHouseArt.gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;
            }
        }

        if (mGOButtonRemove != null)
        {
            // HABILITAR O NO EL BOTON
            if (AvatarManager.Instance.HouseSku != string.Empty &&
                AvatarManager.Instance.countObtained(1) > 0)
            {
                // Uses the same condition as __removeSpell's guard, plus requiring a chosen house.
                mGOButtonRemove.GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
            else
            {
                mGOButtonRemove.GetComponent<UnityEngine.UI.Button>().interactable = false;
            }

            // SET PRICE OF NODE
            Transform[] transforms = mGOButtonRemove.GetComponentsInChildren<Transform>();
            foreach (Transform t in transforms)
            {
                if (t.name == "Text")
                {
                    // Shows the amount __removeSpell will charge: SCPerNodeRemove times
                    // countLastNode.
                    t.GetComponent<Text>().text = (AvatarManager.Instance.SCPerNodeRemove * AvatarManager.Instance.countLastNode()).ToString();
                }
            }
        }

        int MAXCOL = AvatarManager.Instance.MaxCol;
        int MAXROW = AvatarManager.Instance.MaxRow;

        __getNodes(MAXCOL, MAXROW);
        __getConnections(MAXCOL, MAXROW);
        __configNodes(MAXCOL, MAXROW);

        if (mGOButtonUpgrade != null)
        {
            // Enabled only while the tree is incomplete and the player holds at least
            // SpellPointPerNode spell points. For example, 2 points with a cost of 3 leave it
            // disabled.
            mGOButtonUpgrade.GetComponent<UnityEngine.UI.Button>().interactable = (!AvatarManager.Instance.isTreeCompleted() && PlayerProfile.Instance.getCurrency(Currency.eType.E_SPELL_POINTS) >= AvatarManager.Instance.SpellPointPerNode);
        }

        if (mGOTexts != null)
        {
            Transform[] transforms = mGOTexts.GetComponentsInChildren<Transform>();
            foreach (Transform t in transforms)
            {
                // Each label named "NodeN" shows the translated title of column N's main node in
                // the viewed house; it is hidden when that column has no main node.
                for (int i = 1; i <= AvatarManager.Instance.MaxCol; i++)
                {
                    if (t.name == "Node" + i.ToString())
                    {
                        CanvasGroup cGroup = t.GetComponent<CanvasGroup>();
                        AvatarManager.TSpellMainNode mainNode = AvatarManager.Instance.getMainNodeAtPosition(i, mTempMagicHouse);
                        if (mainNode != null)
                        {
                            cGroup.alpha = 1.0f;
                            t.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get(mainNode.TID);
                        }
                        else
                        {
                            cGroup.alpha = 0.0f;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Nothing changes per frame; every refresh goes through reload.
    /// </summary>
    public override void update()
    {
    }

    /// <summary>
    /// Called first in every reload, so its texts follow the current house and balances.
    /// </summary>
    public override void translate()
    {
        if (mGOButtonChangeHouse != null)
        {
            Transform[] transforms = mGOButtonChangeHouse.GetComponentsInChildren<Transform>();
            foreach (Transform t in transforms)
            {
                if (t.name == "Text")
                {
                    // With no house chosen, the button shows TID_FREE, matching the free path in
                    // __changeHouse; otherwise it shows the hard-currency price.
                    if (AvatarManager.Instance.HouseSku == string.Empty)
                    {
                        t.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get("TID_FREE");
                    }
                    else
                    {
                        t.GetComponent<UnityEngine.UI.Text>().text = AvatarManager.Instance.HCPerHouseChange.ToString();
                    }
                }
            }
        }

        if (mGOAvailablePoints != null)
        {
            mGOAvailablePoints.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get("TID_AVAILABLE_SPELL_POINTS") + " " + PlayerProfile.Instance.getCurrency(Currency.eType.E_SPELL_POINTS).ToString();
        }

        if (mGOHouse != null)
        {
            MagicHouseManager.TMagicHouse magicHouse = MagicHouseManager.Instance.getMagicHouse(mTempMagicHouse);
            if (magicHouse != null)
            {
                // Shows the house's raw Name; the tab labels below pass the same Name through
                // TranslationsManager.
                mGOHouse.GetComponent<UnityEngine.UI.Text>().text = magicHouse.Name;
            }
            else
            {
                mGOHouse.GetComponent<UnityEngine.UI.Text>().text = "TID_NO_HOUSE";
            }
        }

        if (mGOButtonAnima != null)
        {
            // Each tab button is labelled from a house looked up by its own fixed sku, whichever
            // house is viewed.
            MagicHouseManager.TMagicHouse magicHouse = MagicHouseManager.Instance.getMagicHouse("magic_house_0000");
            if (magicHouse != null)
            {
                Transform tr = mGOButtonAnima.transform.Find("Text");
                if (tr != null)
                {
                    tr.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get(magicHouse.Name);
                }
            }
        }

        if (mGOButtonChimera != null)
        {
            MagicHouseManager.TMagicHouse magicHouse = MagicHouseManager.Instance.getMagicHouse("magic_house_0001");
            if (magicHouse != null)
            {
                Transform tr = mGOButtonChimera.transform.Find("Text");
                if (tr != null)
                {
                    tr.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get(magicHouse.Name);
                }
            }
        }

        if (mGOButtonMateria != null)
        {
            MagicHouseManager.TMagicHouse magicHouse = MagicHouseManager.Instance.getMagicHouse("magic_house_0002");
            if (magicHouse != null)
            {
                Transform tr = mGOButtonMateria.transform.Find("Text");
                if (tr != null)
                {
                    tr.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get(magicHouse.Name);
                }
            }
        }

        if (mGOInactive != null)
        {
            MagicHouseManager.TMagicHouse magicHouse = MagicHouseManager.Instance.getMagicHouse(mTempMagicHouse);
            if (magicHouse != null)
            {
                // The description is set only for the three known house names; any other name
                // leaves the earlier text in place.
                Transform tr = mGOInactive.transform.Find("TextDesc");
                if (tr != null)
                {
                    if (magicHouse.Name == "anima")
                    {
                        tr.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get("TID_ANIMA_DESC");
                    }
                    else if (magicHouse.Name == "chimera")
                    {
                        tr.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get("TID_CHIMERA_DESC");
                    }
                    else if (magicHouse.Name == "materia")
                    {
                        tr.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get("TID_MATERIA_DESC");
                    }
                }
            }
        }
    }
}
