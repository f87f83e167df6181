/*
 * Runs the skill-up panel. configure creates the "Levels" ScrollBox once, caches named children,
 * and puts a CreatureSpellsPanel prefab instance under "Spells". setCreatureSku loads the
 * creature, sets up that panel with __tap as its tap callback, and selects the first spell.
 * Selecting a spell highlights it, shows its name, and rebuilds the ScrollBox with one line per
 * skill-up step, marked done, current or next against the spell's level. It then translates those
 * lines.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScreenGodAltarRightSkillUp : MonoBehaviour 
{
	private ScrollBox mGOLevelsBox				= null;
	private CreatureData mData					= null;
	private GameObject mGOSkillName				= null;
	/// <summary>
	/// Returns an empty string when there is no creature data, the index is out of range, or the
	/// spell entry is null.
	/// </summary>
	public string SelectedSpellSku
	{
		get
		{
			if(mData!=null && mSelectedSpell >=0 && mSelectedSpell < mData.CountSpells)
			{
				CreatureData.TCreatureSpell _spell = mData.getSpellAt(mSelectedSpell);
				if(_spell!=null)
				{
					return _spell.Sku;
				}
			}
			return string.Empty;
		}
	}
	/// <summary>
	/// The index keeps its previous value whenever __select rejects a new one.
	/// </summary>
	private int mSelectedSpell					= 0;
	private GameObject mGOSpellsPanel			= null;
	private GameObject mGOTooltipAnchor			= null;
	private GameObject mGONoSkillupText			= null;

	/// <summary>
	/// Finds the tapped object's index in listGOSpells by reference. An object not in the list is
	/// ignored.
	/// </summary>
	private void					__tap(GameObject _go)
	{
		if(_go!=null && mGOSpellsPanel!=null)
		{
			CreatureSpellsPanel _panel		= mGOSpellsPanel.GetComponent<CreatureSpellsPanel>();
			for(int i=0;i<_panel.listGOSpells.Count;i++)
			{
				if(_panel.listGOSpells[i]==_go)
				{
					__select(i);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Only the first GlowHighlightedHolder found is toggled. Inactive children are not searched.
	/// </summary>
	private void					__spellEnabled(GameObject _spellGO, bool _enabled)
	{
		if(_spellGO!=null)
		{
			Transform[] _childs							= _spellGO.GetComponentsInChildren<Transform>();
			foreach(Transform _child in _childs)
			{
				if(_child.name == "GlowHighlightedHolder")
				{
					_child.GetComponent<CanvasGroup>().alpha = _enabled ? 1 : 0;
					break;
				}
			}
		}
	}
	
	private void					__select(int _spell)
	{
		CreatureSpellsPanel _panel		= mGOSpellsPanel.GetComponent<CreatureSpellsPanel>();
		// mGOSpellsPanel is used before this check, so configure must already have found "Spells".
		// An out-of-range index changes nothing.
		if(_panel!=null && mData!=null && mGOSkillName!=null && _spell >= 0 && _spell < mData.CountSpells)
		{
			//Set who is selected
			for(int i=0;i<_panel.listGOSpells.Count;i++)
			{
				// Every spell's highlight is turned off except the chosen one.
				__spellEnabled(_panel.listGOSpells[i],i==_spell);	
			}
			
			CreatureData.TCreatureSpell _spellData = mData.getSpellAt(_spell);
			if(_spellData!=null)
			{
				mGOSkillName.GetComponent<CanvasGroup>().alpha = 1.0f;
				mSelectedSpell = _spell;
				GameObject _go = _panel.listGOSpells[_spell];
				// The spell's Name is passed to the translation lookup as the key.
				mGOSkillName.GetComponent<Text>().text		= TranslationsManager.Instance.get(_spellData.Name,string.Empty,string.Empty,string.Empty);
				
				string _skuCreatureSpell		= _spellData.Sku;
				int _level						= _spellData.Level;
				// With an empty spell sku, only the name updates and the levels box keeps its
				// previous lines.
				if(_skuCreatureSpell != string.Empty)
				{
					CreatureSpell _creatureSpell	= SpellManager.Instance.getCreatureSpellCloned(_skuCreatureSpell);
					if(_creatureSpell!=null)
					{
						List<ISpellIngredientSkillUp> _steps		= _creatureSpell.SpellSkillUps;
						if(mGOLevelsBox!=null)
						{
							mGOLevelsBox.clear();
						}
						for(int s=0;s<_steps.Count;s++)
						{
							GameObject _found						= (GameObject)GameObject.Instantiate(Resources.Load("UI/Screens/ScreenGodAltar Items/ScreenGodAltarLevelDescriptionText"));
							// Step s is compared with the spell level. At level 2 with 4 steps,
							// steps 0 and 1 are done, step 2 is current and step 3 is next. At
							// level 0 the first step is current.
							if(s<_level)
							{
								ScreenGodAltarLevelDescriptionText.eStatus _stat = ScreenGodAltarLevelDescriptionText.eStatus.E_DONE;
								_found.GetComponent<ScreenGodAltarLevelDescriptionText>().configure(_stat, _steps[s].TID, _steps[s].Suffix, _steps[s].Amount, true, true);
							}
							else if(s==_level)
							{
								ScreenGodAltarLevelDescriptionText.eStatus _stat = ScreenGodAltarLevelDescriptionText.eStatus.E_CURRENT;
								_found.GetComponent<ScreenGodAltarLevelDescriptionText>().configure(_stat, _steps[s].TID, _steps[s].Suffix, _steps[s].Amount, true, true);
							}
							else
							{
								ScreenGodAltarLevelDescriptionText.eStatus _stat = ScreenGodAltarLevelDescriptionText.eStatus.E_NEXT;
								_found.GetComponent<ScreenGodAltarLevelDescriptionText>().configure(_stat, _steps[s].TID, _steps[s].Suffix, _steps[s].Amount, true, true);
							}
							// add is called without a null check, so the ScrollBox from configure
							// must exist.
							mGOLevelsBox.add(_found,true);
						}
						if(mGONoSkillupText!=null)
						{
							// The "no skill-up" text is visible only when the spell has zero
							// steps.
							mGONoSkillupText.GetComponent<CanvasGroup>().alpha = _steps.Count > 0 ? 0 : 1;
						}
					}
				}
				// translate runs here so the newly added lines get their text.
				translate();
			}
		}				
	}
	
	public void						setCreatureSku(string _creatureSku)
	{
		// A sku with no data leaves mData null, and nothing else changes.
		mData = CreatureManager.Instance.get(_creatureSku);
		if(mData!=null)
		{
			if(mGOSpellsPanel!=null)
			{
				// When there is no tooltip anchor, the panel itself is used as the anchor.
				mGOSpellsPanel.GetComponent<CreatureSpellsPanel>().setUp(_creatureSku,mGOTooltipAnchor!=null?mGOTooltipAnchor:mGOSpellsPanel,this.__tap);
			}
			// Each new creature resets the selection to its first spell.
			this.__select(0);
		}
	}
	
	public void						configure()
	{
		// The ScrollBox is created only while none exists, so a repeated configure does not add a
		// second one.
		if(mGOLevelsBox==null)
		{
			GameObject _go							= ScrollBox.create(false, false, false, this.gameObject, this.gameObject,"Levels",ScrollBox.eScrollType.E_VERTICAL,false,0);
			if(_go!=null)
			{
				mGOLevelsBox						= _go.GetComponent<ScrollBox>();
			}
		}
		Transform[] childs 					= this.gameObject.GetComponentsInChildren<Transform>();
		for(int c = 0; c < childs.Length; c++)
		{
			if(childs[c].name == "SkillName")
			{
				mGOSkillName = childs[c].gameObject;
			}
			else if(childs[c].name == "Spells")
			{
				mGOSpellsPanel = childs[c].gameObject;
				// The cached reference is replaced by a new prefab instance parented under the
				// "Spells" node. Because that instance was not in childs, the loop does not visit
				// it. Its local transform is reset to sit exactly on the node.
				mGOSpellsPanel				= (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/Prefabs/Panels/CreatureSpellsPanel"));
				mGOSpellsPanel.transform.parent = childs[c];
				mGOSpellsPanel.transform.localPosition = Vector3.zero;
				mGOSpellsPanel.transform.localScale = Vector3.one;
				mGOSpellsPanel.transform.localRotation = Quaternion.identity;
			}
			else if(childs[c].name == "SkillsTooltipAnchor")
			{
				mGOTooltipAnchor = childs[c].gameObject;
			}
			else if(childs[c].name == "NoSkillsText")
			{
				mGONoSkillupText = childs[c].gameObject;
			}
	    }
	}
	
	public void						translate()
	{
		if(mGOLevelsBox!= null)
		{
			// Retranslates every line in the box that carries a
			// ScreenGodAltarLevelDescriptionText. Entries without one are skipped.
			for(int i=0;i<mGOLevelsBox.Count;i++)
			{
				GameObject _found		= mGOLevelsBox.getAt(i);
				if(_found!=null)
				{
					if(_found.GetComponent<ScreenGodAltarLevelDescriptionText>() != null)
					{
						_found.GetComponent<ScreenGodAltarLevelDescriptionText>().translate();
					}
				}
			}
		}
	} 
}
