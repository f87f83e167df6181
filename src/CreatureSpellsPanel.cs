using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Creature list of spells.
/// </summary>
public class CreatureSpellsPanel : MonoBehaviour
{
    // Module members.
    private GameObject mGORootSpells;			// The root spell node.
    private List<GameObject> mListGOSpells = new List<GameObject>();	// The actual list of spell game objects.

    /// <summary>
    /// Gets the list of game objects that were generated for the list.
    /// </summary>
    public List<GameObject> listGOSpells
    {
        get{ return mListGOSpells; }
    }

    /// <summary>
    /// Set the skill data to the left and right text for a spell.
    /// </summary>
    /// <param name="_data">A copy of the creature data.</param>
    /// <param name="_idx">The index of the creature's spell we want to look at in the creatures spells array.</param>
    /// <param name="_text">The return text to show in the description.</param>
    /// <param name="_title">The return title of the spell.</param>
    /// <param name="_turns">The number of turns the spell takes.</param>
    /// <param name="_buffsIcons">The return buff icons to show.</param>
    private void __getSpellText(CreatureData _data, int _idx, out string _text, out string _title, out string _turns, out List<string> _buffsIcons)
    {
        _text = _title = string.Empty;
        _turns = "-1";
        _buffsIcons = new List<string>();

        if (_data != null && _idx >= 0 && _idx < _data.CountSpells)
        {
            CreatureData.TCreatureSpell rCreatureSpell = _data.getSpellAt(_idx);
            if (rCreatureSpell != null)
            {
                string Sku = rCreatureSpell.Sku;
                bool Passive = rCreatureSpell.Passive;
                if (Sku != string.Empty && Sku != null && SpellManager.Instance.existsCreatureSpell(Sku))
                {
                    _title = rCreatureSpell.Name;
                    _text = rCreatureSpell.Description;
                    _turns = "0";

                    Spell rSpell = SpellManager.Instance.getCreatureSpellCloned(Sku);
                    _buffsIcons = rSpell.getBuffIcons();

                    if (!Passive)
                    {
                        _turns = ((CreatureActiveSpell)SpellManager.Instance.getCreatureSpellCloned(Sku)).Turns.ToString();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates a button over an item.
    /// </summary>
    /// <param name="_go">Target game object.</param>
    /// <param name="_onClickCallback">A callback when the button is clicked.</param>
    private void __createButton( GameObject _go, Action<GameObject> _onClickCallback)
    {
        // Create a button as the parent of the game object.
        GameObject ret = new GameObject();
        ret.AddComponent<RectTransform>();
        ret.transform.SetParent(_go.transform);
        ret.transform.localRotation = Quaternion.identity;
        ret.transform.localScale = Vector3.one;
        ret.GetComponent<RectTransform>().sizeDelta = _go.GetComponent<RectTransform>().sizeDelta;
        ret.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        ret.transform.SetAsLastSibling();
        Button rButton = ret.AddComponent<Button>();
        rButton.transition = Selectable.Transition.None;
        Image rImg = ret.AddComponent<Image>();
        Color rColor = Color.white;
        rColor.a = 1 / 255f; // Nearly transparent.
        rImg.color = rColor;
        rButton.onClick.AddListener( () => { _onClickCallback( _go ); });
    }

    /// <summary>
    /// Sets up the list.
    /// </summary>
    /// <param name="_creatureSku">Creature sku to assign to the spells that get listed.</param>
    /// <param name="_anchor">The anchor that the tooltips are relative to.</param>
    /// <param name="_onClickCallback">Click callback for the spell game objects.</param>
    public void setUp(string _creatureSku, GameObject _anchor, System.Action<GameObject> _onClickCallback = null)
    {
        // We are looking for the node to create children under.  "RootSpells" is the name of the node.
        Transform[] rTransforms = this.gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform rT in rTransforms)
        {
            if (rT.name == "RootSpells")
            {
                mGORootSpells = rT.gameObject;

                // Clear existing items.
                clear();

                // Creat items.
                CreatureData rCreatureData = CreatureManager.Instance.get(_creatureSku);
                GameObject rGOListCreatureSpell = Resources.Load<GameObject>("UI/Prefabs/Lists/ListCreatureSpell");
                if (rCreatureData != null && rGOListCreatureSpell != null)
                {
                    for (int i = 0; i < rCreatureData.CountSpells; i++)
                    {
                        GameObject rGO = (GameObject)GameObject.Instantiate(rGOListCreatureSpell);
                        rGO.GetComponent<ListCreatureSpell>().configure(rCreatureData.Sku, i);
                        rGO.transform.SetParent(rT);
                        rGO.transform.localScale = Vector3.one;
                        rGO.transform.localRotation = Quaternion.identity;
                        rGO.transform.localPosition = Vector3.zero;

                        if (_onClickCallback != null)
                        {
                            __createButton(rGO, _onClickCallback);
                        }

                        string text = string.Empty;
                        string title = string.Empty;
                        string turns = string.Empty;
                        List<string> buffsIcons = null;
                        __getSpellText(rCreatureData, i, out text, out title, out turns, out buffsIcons);
                        TooltipManager.Instance.add(rGO, _anchor != null ? _anchor : rGO, TooltipManager.eAnchorType.E_CENTER,
                            TooltipManager.eTooltipType.E_TITLE_AND_TEXT_AND_ICONS, TooltipManager.eOffsetType.E_LIST,
                            buffsIcons, new string[] { title, text, turns });

                        mListGOSpells.Add(rGO);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clear set elements from the list.
    /// </summary>
    public void clear()
    {
        if (mGORootSpells == null)
        {
            return;
        }

        foreach (Transform rTransform in mGORootSpells.transform)
        {
            Destroy(rTransform.gameObject);
        }

        mListGOSpells.Clear();
    }
}
