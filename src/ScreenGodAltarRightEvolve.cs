/*
 * Fills the evolve panel. configure caches the named children, including inactive ones, and
 * collects every "SpellAnchor" in hierarchy order. setCreatureSku points the evolution chain
 * widget at a callback that opens the creature viewer. It then rebuilds one spell card per
 * evolution inside the anchors and shows or hides the stat-upgrade line. translate picks the info
 * text from the evolution count of the last sku set, so it must follow setCreatureSku. The cards
 * belong to mGOEvolutionSpells and are destroyed on the next setCreatureSku.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScreenGodAltarRightEvolve : MonoBehaviour 
{	
	private GameObject mGOEvolutions					= null;
	private GameObject mGOText							= null;
	private string mSku									= null;
	private GameObject mGOSpellInfo						= null;
	private GameObject mGOSpellTooltipAnchor			= null;
	/// <summary>
	/// Anchor i receives the card for the i-th evolution sku. Any anchors beyond the number of
	/// evolutions are hidden by alpha.
	/// </summary>
	private List<GameObject> mGOEvolutionSpellsAnchors	= new List<GameObject>();
	/// <summary>
	/// Holds the cards created by the last setCreatureSku so the next call can destroy them before
	/// building new ones.
	/// </summary>
	private List<GameObject> mGOEvolutionSpells			= new List<GameObject>();
	
	private GameObject mGOEvolutionSpellsInfo			= null;
	
	private GameObject mGOStatEvo						= null;
	private GameObject mGOStatInfo						= null;
	private GameObject mGOSpellsEvo						= null;
    private GameObject mGOStatUpgrade                   = null;
	
	private void					__callbackToSeeCreature(string _sku)
	{
		// A null or empty sku, such as a blank chain entry, leaves the game state unchanged.
		if(_sku!=null && _sku!=string.Empty)
		{
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CREATURE_VIEWER,null,_sku,string.Empty,string.Empty,string.Empty,string.Empty,string.Empty);
		}
	}
	
	/// <summary>
	/// The outputs keep their defaults (empty title and text, turns "-1", no icons) in four cases:
	/// the index is out of range, the spell is null, its sku is empty, or SpellManager does not
	/// know it. A known passive spell reports "0" turns. An active spell reports the Turns of a
	/// second cloned copy cast to CreatureActiveSpell.
	/// </summary>
	private void					__getSpellText(CreatureData _data,int _idx,out string _text,out string _title,out string _turns,out List<string> _buffsIcons)
	{
		_text			= _title			= string.Empty;
		_turns			= "-1";
		_buffsIcons 	= new List<string>();
		if(_data!=null && _idx>=0 && _idx < _data.CountSpells)
		{
			CreatureData.TCreatureSpell _spell	= _data.getSpellAt(_idx);
			if(_spell!=null)
			{
				string _sku		= _spell.Sku;
				bool _passive	= _spell.Passive;
				if(_sku != string.Empty && _sku!=null && SpellManager.Instance.existsCreatureSpell(_sku))
				{
					_title		= _spell.Name;
					_text		= _spell.Description;
					_turns		= "0";
					Spell _sp	= SpellManager.Instance.getCreatureSpellCloned(_sku);
					_buffsIcons	= _sp.getBuffIcons();
					if(!_passive)
					{
						_turns	= ((CreatureActiveSpell)SpellManager.Instance.getCreatureSpellCloned(_sku)).Turns.ToString();
					}
					
				}
			}
		}
	}
	
	public void						setCreatureSku(string _creatureSku)
	{
		mSku			= _creatureSku;
		bool _found		= false;
		if(mGOEvolutions != null)
		{
			CreatureEvolutionInfo _info		= mGOEvolutions.GetComponent<CreatureEvolutionInfo>();
			if(_info!=null)
			{
				_info.setup(this.__callbackToSeeCreature,_creatureSku);
			}
		}
		// The previous cards are destroyed and the list is cleared before any new cards are built,
		// so cards never accumulate across calls.
		CreatureData _data				= CreatureManager.Instance.getCloned(_creatureSku);
		foreach(GameObject _go in mGOEvolutionSpells)
		{
			GameObject.Destroy(_go);	
		}
		mGOEvolutionSpells.Clear();

		// With no first evolution, the whole preview is hidden by alpha. The anchors keep their
		// old alpha, but their cards are already gone.
		if(string.IsNullOrEmpty(_data.FirstEvolutionSku))
		{
			mGOEvolutionSpellsInfo.GetComponent<CanvasGroup>().alpha = 0.0f;
		}
		else
		{
			mGOEvolutionSpellsInfo.GetComponent<CanvasGroup>().alpha = 1.0f;
		
			List<string>_evolutionSkus	= _data.EvolutionSkus;
			int _cAnchors				= 0;
			// Cards are built only when the chain holds more than one sku. With a single sku,
			// SpellsEvo is deactivated, _cAnchors stays 0, and the loop below hides every anchor.
			if(_evolutionSkus.Count > 1)
			{
				mGOSpellsEvo.SetActive(true);
				GameObject _prefab			= Resources.Load<GameObject>("UI/Prefabs/Lists/ListCreatureSpell");
				// The loop is bounded by both lists. Three skus and two anchors give two cards.
				// Two skus and three anchors leave the third anchor for the hiding loop.
				for(;_cAnchors<_evolutionSkus.Count && _cAnchors < mGOEvolutionSpellsAnchors.Count ;_cAnchors++)
				{
					mGOEvolutionSpellsAnchors[_cAnchors].GetComponent<CanvasGroup>().alpha					= 1;
					CreatureData _evolutionData				= CreatureManager.Instance.get(_evolutionSkus[_cAnchors]);
					GameObject _find						= (GameObject)UnityEngine.Object.Instantiate(_prefab);
					_find.GetComponent<ListCreatureSpell>().configure(_evolutionData.Sku,0);
					// Setting transform.parent keeps the world transform, so position, rotation
					// and scale are reset afterwards to sit exactly on the anchor.
					// SetAsFirstSibling draws the card behind the anchor's other children.
					_find.transform.parent					= mGOEvolutionSpellsAnchors[_cAnchors].transform; 
					_find.GetComponent<RectTransform>().anchoredPosition		= Vector2.zero;
					_find.transform.localRotation			= Quaternion.identity;
					_find.transform.localScale				= Vector3.one;
					_find.transform.SetAsFirstSibling();
					string _text							= string.Empty;
					string _title							= string.Empty;
					string _turns							= string.Empty;
					List<string> _buffsIconsEvo				= new List<string>();
					// Each tooltip describes the first spell (index 0) of that evolution.
					__getSpellText(_evolutionData,0,out _text, out _title, out _turns,out _buffsIconsEvo);
					TooltipManager.Instance.add(_find,mGOSpellTooltipAnchor,TooltipManager.eAnchorType.E_CENTER, TooltipManager.eTooltipType.E_TITLE_AND_TEXT_AND_ICONS, TooltipManager.eOffsetType.E_LIST, _buffsIconsEvo, new string[]{_title,_text,_turns}); 
									
					mGOEvolutionSpells.Add(_find);
				}
			}
			else
			{
				mGOSpellsEvo.SetActive(false);
			}

			//We hide the rest of the spells if there are not enough
			for(;_cAnchors<mGOEvolutionSpellsAnchors.Count;++_cAnchors)
			{
				mGOEvolutionSpellsAnchors[_cAnchors].GetComponent<CanvasGroup>().alpha = 0;
			}
			
			// The upgrade line appears only when the creature has an EvolveTID. Otherwise StatEvo
			// is deactivated.
			if(!string.IsNullOrEmpty(_data.EvolveTID))
			{
                mGOStatUpgrade.GetComponent<UnityEngine.UI.Text>().text = TranslationsManager.Instance.get(_data.EvolveTID, string.Empty, string.Empty, string.Empty);
                mGOStatEvo.SetActive(true);
			}
			else
			{
				mGOStatEvo.SetActive(false);
			}
			
			// StatInfo's Translator is re-run so its text is refreshed after this update.
			if(mGOStatInfo != null && mGOStatInfo.GetComponent<Translator>() != null)
			{
				mGOStatInfo.GetComponent<Translator>().translate();
			}
		}
	}

	public void						configure()
	{
		// Passing true includes inactive children, so SpellsEvo and StatEvo are still found after
		// an earlier setCreatureSku has deactivated them.
		Transform[] childs 					= this.gameObject.GetComponentsInChildren<Transform>(true);
		for(int c = 0; c < childs.Length; c++)
		{
			if(childs[c].name == "CreatureEvolutionInfo")
			{
				mGOEvolutions = childs[c].gameObject;
			}
			else if(childs[c].name == "TextInfo")
			{
				mGOText = childs[c].gameObject;
			}
			else if(childs[c].name == "SpellAnchor")
			{
				mGOEvolutionSpellsAnchors.Add(childs[c].gameObject);
			}
			else if(childs[c].name == "SpellInfo")
			{
				mGOSpellInfo = childs[c].gameObject;
			}
			else if(childs[c].name == "SpellsTooltipAnchor")
			{
				mGOSpellTooltipAnchor = childs[c].gameObject;
			}
			else if(childs[c].name == "StatEvo")
			{
				mGOStatEvo = childs[c].gameObject;
			}
			else if(childs[c].name == "SpellsEvo")
			{
				mGOSpellsEvo = childs[c].gameObject;
			}
			else if(childs[c].name == "StatUpgrade")
			{
				mGOStatUpgrade = childs[c].gameObject;
			}
			else if(childs[c].name == "EvolutionPreview")
			{
				mGOEvolutionSpellsInfo = childs[c].gameObject;
			}
			else if(childs[c].name == "StatInfo")
			{
				mGOStatInfo = childs[c].gameObject;
			}
		}
	}		
	
	public void						translate()
	{
		if(mGOText != null)
		{
			CreatureData _data											= CreatureManager.Instance.get(mSku);
			// If findEvolutionSkus returns exactly one sku, the "no evolution" text is used. Any
			// other count uses the evolution info text.
			string _tid													= CreatureManager.Instance.findEvolutionSkus(mSku).Count == 1 ? "TID_GOD_ALTAR_NO_EVOLUTION" : "TID_GOD_ALTAR_EVOLUTION_INFO";
			mGOText.GetComponent<Text>().text							= TranslationsManager.Instance.get(_tid,string.Empty,string.Empty,string.Empty);		
		}
	}
}
