/*
 * Fills a scroll box with one spell card per spell of a single creature, each with a hover tooltip
 * built from that spell's data. fill walks the spell indices and loads the card prefab
 * asynchronously or synchronously depending on mInBackground. It configures each card with the
 * creature SKU and index, scales it, adds it to the box and registers a tooltip whose title, text
 * and turns come from __getSpellText. Every element query returns false or E_NORMAL, and every
 * setter, update and recreateElement do nothing, so the list is display only.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIScrollListFilterTypeCreatureDataSpells : IUIScrollListFilterType {

	private CreatureData mCreatureData = null;
	private float mScale;
	private bool mInBackground = false;
	private GameObject mGOTooltipAnchor = null;

	//------------------------------------------------------------------------//
	// CREATION																  //
	//------------------------------------------------------------------------//
	private UIScrollListFilterTypeCreatureDataSpells() {
	}

	public UIScrollListFilterTypeCreatureDataSpells(
		bool _inverse, CreatureData _cd, float _scale, bool _inBackground, GameObject _goTooltipAnchor) {

		mCreatureData = _cd;
		mScale = _scale;
		mInBackground = _inBackground;
		mGOTooltipAnchor = _goTooltipAnchor;
	}

	/// <summary>
	/// The out values default to empty title and text, turns "-1" and no icons. They stay that way
	/// when the index is out of range, the spell is null or SpellManager does not know its SKU. A
	/// known spell gets turns "0" if passive, otherwise the active spell's turn count as text; for
	/// example, Turns 3 gives "3".
	/// </summary>
	private void __getSpellText(int _idx, out string _text, out string _title, out string _turns, out List<string> _buffIcons) {
		_text = _title = string.Empty;
		_turns = "-1";
		_buffIcons = new List<string>();
		if(mCreatureData != null && _idx >= 0 && _idx < mCreatureData.CountSpells) {
			CreatureData.TCreatureSpell spell = mCreatureData.getSpellAt(_idx);
			if(spell != null) {
				string spellSku = spell.Sku;
				bool isPassive = spell.Passive;
				if(spellSku != string.Empty && spellSku != null && SpellManager.Instance.existsCreatureSpell(spellSku)) {
					_title = spell.Name;
					_text = spell.Description;
					_turns = "0";
					Spell spellInfo = SpellManager.Instance.getCreatureSpellCloned(spellSku);
					_buffIcons = spellInfo.getBuffIcons();
					if(!isPassive) {
						_turns = ((CreatureActiveSpell)SpellManager.Instance.getCreatureSpellCloned(spellSku)).Turns.ToString();
					}
				}
			}
		}
	}

	public override IEnumerator fill(ScrollBox _box, int _selected) {

		mSelected = _selected;
		mLoaded = false;

		if(_box != null) {
			if(mCreatureData != null) {

				// Load base spells.
				for(int i = 0; i < mCreatureData.CountSpells; ++i) {
					GameObject instance = null;

					// Background loading polls once per frame until the request is done, so fill
					// must run as a coroutine; the request is issued again for every spell.
					if(mInBackground) {
						// Get resources.
						ResourceRequest resourceRequest = Resources.LoadAsync("UI/Prefabs/Lists/ListCreatureSpell");

						// Wait for all resources to be loaded.
						while(!resourceRequest.isDone) {
							yield return 0;
						}

						if(resourceRequest.asset != null) {
							instance = (GameObject)Instantiate(resourceRequest.asset);
						}
					} else {
						// The synchronous path never yields inside the loop, so all cards are
						// built in a single frame.
						GameObject prefab = Resources.Load<GameObject>("UI/Prefabs/Lists/ListCreatureSpell");
						if(prefab != null) {
							instance = Instantiate(prefab) as GameObject;
						}
					}

					// Configure instance.
					if(instance != null) {
						instance.GetComponent<ListCreatureSpell>().configure(mCreatureData.Sku, i);
						// A uniform scale from the constructor, applied after instantiation; a
						// value of 1 keeps the prefab size.
						instance.transform.localScale = Vector3.one * mScale;
						_box.add(instance, true);

						// Show tooltip on over.
						int idx = i;
						string text = string.Empty;
						string title = string.Empty;
						string turns = string.Empty;
						List<string> buffIcons;
						__getSpellText(idx, out text, out title, out turns, out buffIcons);
						TooltipManager.Instance.add(instance,
							mGOTooltipAnchor,
							TooltipManager.eAnchorType.E_CENTER,
							TooltipManager.eTooltipType.E_TITLE_AND_TEXT_AND_ICONS,
							TooltipManager.eOffsetType.E_LIST,
							buffIcons,
							new string[] { title, text, turns });
					}
				}
			}
		}

		// Set even when the box or creature data is null, so an empty fill still finishes in the
		// loaded state.
		mLoaded = true;
		yield return null;
	}

	public override void recreateElement(GameObject _go, ScrollBox _box) {

	}

	public override void setElementEnabled(string _sku, ScrollBox _box, bool _enabled) {

	}

	public override bool getElementEnabled(string _sku, ScrollBox _box) {

		return false;
	}

	public override void setElementEnabled(GameObject _go, ScrollBox _box, bool _enabled) {

	}

	public override bool getElementEnabled(GameObject _go, ScrollBox _box) {

		return false;
	}

	public override bool existsElement(string _sku, ScrollBox _box) {

		return false;
	}

	public override void setElementState(string _sku, ScrollBox _box, EScrollListElementState _state) {

	}

	public override EScrollListElementState getElementState(string _sku, ScrollBox _box) {

		return EScrollListElementState.E_NORMAL;
	}

	public override void setElementState(GameObject _go, ScrollBox _box, EScrollListElementState _state) {
		
	}

	public override EScrollListElementState getElementState(GameObject _go, ScrollBox _box) {
		
		return EScrollListElementState.E_NORMAL;
	}

	public override void update() {

	}
}
