/*
 * Shows a creature evolving into another after an altar result, then swaps it for the evolved
 * creature in the roster. config builds the creature view, the rank badge, the spell panel
 * (PanelL) and the stat panel (PanelR) from the old and new creature data. Update then runs a
 * per-frame state machine: it waits 1.5 seconds, fades a flash in, replaces the displayed model
 * while the flash fades out, then calls CreatureManager.swapCreature and copies the rune holes.
 * Done turns true only after that swap, and Parameters then returns the sku that swapCreature gave
 * back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

//-------------------------------------------------------------------------
public class ScreenGodAltarResultEvolvePanel : IScreenGodAltarResultPanel
{
	/// <summary>
	/// Update moves through these one step at a time, in declaration order; E_FINISHING is terminal
	/// and is what Done reports.
	/// </summary>
	public enum eState
	{
		E_WAITING,
		E_FLASHING,
		E_UNFLASHING,
		E_FINISHING
	}

	GameObject			mGOCreatureHolder;
	GameObject			mGOFlash;
	GameObject			mGORank;
	GameObject			mGOName;
	GameObject			mGODescription;
	/// <summary>
	/// Taken from the child named SkillUpgradedAnchor; it parents the spell icon and anchors its
	/// tooltip.
	/// </summary>
	GameObject			mGOSpellAnchor;
	GameObject			mGOTooltipAnchor;

	/// <summary>
	/// Created in config only when a CreatureAnchor child exists; without it, Update stays in
	/// E_WAITING.
	/// </summary>
	Crono				mCrono;
	eState				mState;
	/// <summary>
	/// Null until the wait ends; the same manager then runs both the flash-in and the flash-out
	/// fade, and its Updating flag tells Update when each has finished.
	/// </summary>
	VisualFXManager		mFXs;
	string				mSku;
	/// <summary>
	/// Target sku from config; after the swap in Update it is overwritten with the sku returned by
	/// swapCreature.
	/// </summary>
	string				mEvolutionSku;
	/// <summary>
	/// Both are loaded in __configureSkillUpgraded and read afterwards by __createSpellIcon and
	/// __configStats.
	/// </summary>
	CreatureData		oldCreatureData;
	CreatureData		newCreatureData;

    public override bool Done
    {
		get 
		{
			return mState == eState.E_FINISHING;
		}
	}

	public override string Parameters
	{
		get
		{
			return mEvolutionSku;
		}
	}

	/// <summary>
	/// Fills the outputs from spell _idx of _data: the title is the spell name and the text its
	/// description. Turns is the active spell's Turns, or "0" for a passive spell, and the icons
	/// come from a cloned spell. For an out-of-range index, a null spell or an sku that is not a
	/// known creature spell, callers get empty strings, turns "-1" and an empty icon list.
	/// </summary>
	void __getSpellText(CreatureData _data, int _idx, out string _text, out string _title, out string _turns, out List<string> _buffsIcons)
	{
		_text = _title = string.Empty;
		_turns = "-1";
		_buffsIcons = new List<string>();

		if(_data != null && _idx >= 0 && _idx < _data.CountSpells)
		{
			CreatureData.TCreatureSpell _spell = _data.getSpellAt(_idx);

			if(_spell != null)
			{
				string _spellSKU = _spell.Sku;
				bool _spellPassive = _spell.Passive;

				if(_spellSKU != string.Empty && _spellSKU != null && SpellManager.Instance.existsCreatureSpell(_spellSKU))
				{
					_title = _spell.Name;
					_text = _spell.Description;
					_turns = "0";
					Spell _s = SpellManager.Instance.getCreatureSpellCloned(_spellSKU);
					_buffsIcons = _s.getBuffIcons();

					if(!_spellPassive)
					{
						// Only active spells carry a turn count, so the clone is cast to
						// CreatureActiveSpell; passive spells keep "0".
						_turns = ((CreatureActiveSpell)SpellManager.Instance.getCreatureSpellCloned(_spellSKU)).Turns.ToString();
					}
				}
			}
		}
	}

	/// <summary>
	/// Instantiates the spell list prefab under _go showing spell 0 of the new creature, and resets
	/// its scale, rotation and anchored position to sit on the anchor. Its tooltip text comes from
	/// spell 0 of the old creature.
	/// </summary>
	void __createSpellIcon(GameObject _go)
	{
		GameObject _goIcon = Resources.Load<GameObject>("UI/Prefabs/Lists/ListCreatureSpell");

		GameObject _obj = GameObject.Instantiate(_goIcon) as GameObject;

		_obj.GetComponent<ListCreatureSpell>().configure(newCreatureData.Sku, 0);
		_obj.transform.SetParent(_go.transform);
		_obj.transform.localScale = Vector3.one;
		_obj.transform.localRotation = Quaternion.identity;
		_obj.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		//add tooltip
		string _text1 = string.Empty;
		string _text2 = string.Empty;
		string _text3 = string.Empty;

		List<string> _buffsIcons;

		// Outputs land as _text1 description, _text2 name, _text3 turns; the tooltip call passes
		// them in the order name, description, turns.
		__getSpellText(oldCreatureData, 0, out _text1, out _text2, out _text3, out _buffsIcons);

		// The tooltip anchors at mGOSpellAnchor when that child was found, otherwise at the icon
		// itself.
		TooltipManager.Instance.add(_obj, mGOSpellAnchor != null ? mGOSpellAnchor : _obj, TooltipManager.eAnchorType.E_CENTER, TooltipManager.eTooltipType.E_TITLE_AND_TEXT_AND_ICONS, TooltipManager.eOffsetType.E_LIST, _buffsIcons, _text2, _text1, _text3);
	}

	/// <summary>
	/// Loads both creature records, which __configStats also needs, then either hides _go or fills
	/// it: named children are located, the spell icon is built, and the name and description come
	/// from spell 0 of the new creature.
	/// </summary>
	void __configureSkillUpgraded(GameObject _go)
	{
		oldCreatureData = CreatureManager.Instance.get(mSku);
		newCreatureData = CreatureManager.Instance.get(mEvolutionSku);

		//si sku tiene 1 solo evolution sku no entra por metodo pasajero
		if(oldCreatureData.EvolutionSkus.Count == 1)
		{
			_go.GetComponent<CanvasGroup>().alpha = 0.0f;

			return;
		}

		// Children are matched by exact name; any that are absent leave their field null and the
		// step that uses it is skipped.
		Transform[] _childrens = _go.GetComponentsInChildren<Transform>();

		foreach(Transform _child in _childrens)
		{
			if(_child.name == "SpellName")
			{
				mGOName = _child.gameObject;
			}
			else if(_child.name == "SpellDetail")
			{
				mGODescription = _child.gameObject;
			}
			else if(_child.name == "SkillUpgradedAnchor")
			{
				mGOSpellAnchor = _child.gameObject;
			}
			else if(_child.name == "SpellAnchor")
			{
				mGOTooltipAnchor = _child.gameObject;
			}
		}

		if(mGOSpellAnchor != null)
		{
			__createSpellIcon(mGOSpellAnchor);
		}

		string _spellText1 = string.Empty;
		string _spellText2 = string.Empty;
		string _spellText3 = string.Empty;

		List<string> _buffsIcons;

		// _spellText2 holds the spell name and _spellText1 its description, so the name goes to
		// SpellName and the description to SpellDetail.
		__getSpellText(newCreatureData, 0, out _spellText1, out _spellText2, out _spellText3, out _buffsIcons);

		//config texts
		if(mGOName != null)
		{
			mGOName.GetComponent<Text>().text = TranslationsManager.Instance.get(_spellText2);
		}

		if(mGODescription != null)
		{
			mGODescription.GetComponent<Text>().text = TranslationsManager.Instance.get(_spellText1);
		}

		// Plays the UIFXAlpha "show" effect when the component exists; otherwise the CanvasGroup
		// is made fully visible at once.
		if(_go.GetComponent<UIFXAlpha>() != null)
		{
			_go.GetComponent<UIFXAlpha>().execute("show");
		}
		else
		{
			_go.GetComponent<CanvasGroup>().alpha = 1.0f;
		}
	}

	/// <summary>
	/// Shows how much the old creature's EvolveStat grows through the evolution, or hides _go when
	/// the old record is missing or lacks EvolveStat or EvolveTID. Both creature fields must
	/// already be loaded by __configureSkillUpgraded.
	/// </summary>
	void __configStats(GameObject _go)
	{
		//si el oldCreatureData tiene evolve Stat..
		if(oldCreatureData != null && !string.IsNullOrEmpty(oldCreatureData.EvolveStat) && !string.IsNullOrEmpty(oldCreatureData.EvolveTID))
		{
			//configúralo
			Transform[] _childrens = _go.GetComponentsInChildren<Transform>();

			foreach(Transform _child in _childrens)
			{
				if(_child.name == "Text")
				{
					_child.GetComponent<Text>().text = TranslationsManager.Instance.get(StatsManager.Instance.getCreatureStatByName(oldCreatureData.EvolveStat).CompleteTID);
				}
				else if(_child.name == "StatIncrement")
				{
					float _newVal = newCreatureData.getStat(CreatureData.strToStatType(oldCreatureData.EvolveStat));
					float _oldVal = oldCreatureData.getStat(CreatureData.strToStatType(oldCreatureData.EvolveStat));
					// A gain below 1 is shown as a percentage: 0.25 to 0.40 gives 0.15, shown as
					// +15, while 100 to 105 gives +5. The value is rounded to an int and the
					// stat's suffix appended.
					float _val = _newVal - _oldVal;

					if(_val < 1.0f)
					{
						_val *= 100;
					}

					string _suffix = StatsManager.Instance.getCreatureStatByName(oldCreatureData.EvolveStat).Suffix;

					string _text = string.Format("+{0}{1}", Mathf.RoundToInt(_val), _suffix);
					_child.GetComponent<Text>().text = TranslationsManager.Instance.get(_text);
				}
				else if(_child.name == "StatIcon")
				{
					string _iconSS = StatsManager.Instance.getCreatureStatByName(oldCreatureData.EvolveStat).Icon;
					_child.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Icons/" + _iconSS);
				}
			}

			if(_go.GetComponent<UIFXAlpha>() != null)
			{
				_go.GetComponent<UIFXAlpha>().execute("show");
			}
			else
			{
				_go.GetComponent<CanvasGroup>().alpha = 1.0f;
			}
		}
		else
		{
			//esconde _go
			_go.GetComponent<CanvasGroup>().alpha = 0.0f;
		}
	}

	//------------------------------------------------------------------------
	public override void config(string _sku, string _newSku)
	{
		// The source sku is stored even when setup fails. The rest runs only when the source
		// creature exists and _newSku is not empty; otherwise nothing is built and Update never
		// leaves E_WAITING.
		mSku = _sku;
		CreatureData _data = CreatureManager.Instance.get(_sku);
		
		if(_data != null && _newSku != string.Empty)
		{
			mEvolutionSku = _newSku;

			// Children are handled in hierarchy order, so PanelL must come before PanelR:
			// __configStats reads the creature data that __configureSkillUpgraded loads, and it
			// hides the stats panel if that data is still null.
			Transform[] _childrens = gameObject.GetComponentsInChildren<Transform>();
			foreach(Transform _child in _childrens)
			{
				if(_child.name == "CreatureAnchor")
				{
					mGOCreatureHolder = GameObject.Instantiate(Resources.Load("UI/Prefabs/Screens & Popups/CreatureHolder")) as GameObject;
					mGOCreatureHolder.transform.SetParent(_child.transform, false);
					mGOCreatureHolder.GetComponent<CreatureHolder>().setUp(CreatureHolder.eMode.E_CHARACTER_MANAGEMENT_SCREEN, false, _sku, null, null, false, CreatureStats.eMode.E_CLASS_ELEMENT_LEVEL, "NewCreature");
					mGOCreatureHolder.GetComponent<CreatureHolder>().hideBase();
					mGOCreatureHolder.GetComponent<CreatureHolder>().hideFlag();
					mGOCreatureHolder.GetComponent<CreatureHolder>().playAnimation("ACTION_NEW_CREATURE");

					// The 1.5-second wait runs while the new-creature animation plays, before the
					// flash begins.
					mCrono = new Crono(1.5f);

					// The evolved sku is preloaded here; Update later calls replace with the same
					// sku while the flash fades out.
					mGOCreatureHolder.GetComponent<CreatureHolder>().preload(mEvolutionSku);
				}
				else if(_child.name == "Flash")
				{
					mGOFlash = _child.gameObject;
				}
				else if(_child.name == "RankAnchor")
				{
					mGORank = GameObject.Instantiate(Resources.Load("UI/Prefabs/Screens & Popups/Rank")) as GameObject;
					// The badge shows the original creature's rank.
					mGORank.GetComponent<Rank>().setUp(_data.Rank, -1.0f);
					mGORank.transform.SetParent(_child, false);
				}
				else if(_child.name == "PanelL")
				{
					__configureSkillUpgraded(_child.gameObject);
				}
				else if(_child.name == "PanelR")
				{
					__configStats(_child.gameObject);
				}
			}
		}
	}

	//-----------------------------------------------------------------------------
	private void Update()
	{
		// Effects are stepped before the switch, so the Updating checks below see this frame's
		// progress.
		if(mFXs != null)
		{
			mFXs.update();
		}

		switch(mState)
		{
			case eState.E_WAITING:
				if(mGOFlash != null && mCrono != null)
				{
					if(mCrono.Finished)
					{
						// First use of the effects manager: fades the flash from 0 to 1, the last
						// two arguments.
						mFXs = new VisualFXManager();
						mFXs.addAlpha(mGOFlash, 0.3f, 0.0f, IEaseFunction.eType.E_LINEAL, false, false, 0.0f, 1.0f);

						mState = eState.E_FLASHING;
					}
				}
				break;
			
			case eState.E_FLASHING:
				if(mGOFlash != null)
				{
					if(mFXs != null && !mFXs.Updating)
					{
						// Once the flash-in ends, queues the fade back to 0 and replaces the shown
						// model with the evolved creature.
						mFXs.addAlpha(mGOFlash, 0.3f, 0.0f, IEaseFunction.eType.E_LINEAL, false, false, 1.0f, 0.0f);
						
						CreatureData _data = CreatureManager.Instance.get(mSku);
						if(_data != null)
						{
							mGOCreatureHolder.GetComponent<CreatureHolder>().replace(mEvolutionSku);
						}

						mState = eState.E_UNFLASHING;
					}
				}
				break;
			
			case eState.E_UNFLASHING:
				if(mGOFlash != null)
				{
					if(mFXs != null && !mFXs.Updating)
					{
						// Both records must exist; if either is missing, the state stays
						// E_UNFLASHING and Done never turns true.
						CreatureData _dataOriginal = CreatureManager.Instance.get(mSku);
						CreatureData _dataNew = CreatureManager.Instance.get(mEvolutionSku);
						if(_dataOriginal != null && _dataNew != null)
						{
							// swapCreature takes the evolved and original skus, and its result
							// becomes mEvolutionSku, which Parameters reports. The creature under
							// that sku then takes over the original's rune holes.
							mEvolutionSku = CreatureManager.Instance.swapCreature(mEvolutionSku, mSku);
							CreatureManager.Instance.get(mEvolutionSku).RuneHoles = _dataOriginal.RuneHoles;

							mState = eState.E_FINISHING;
						}
					}
				}
				break;
			
			case eState.E_FINISHING:
				break;
		}
	}

	//-----------------------------------------------------------------------------
	public override void translate()
	{

	}
}
