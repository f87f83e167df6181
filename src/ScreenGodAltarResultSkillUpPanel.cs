/*
 * Runs a skill-up result: a jackpot picks one of the creature's spells, that spell goes up a
 * level, and the sacrificed creatures and books are charged through a queued game-flow action.
 * config builds the jackpot, creature view and rank badge and hides the result panel. Update polls
 * the jackpot each frame; once it yields a valid spell, Update shows the result panel, queues the
 * skill-up and moves to E_RESULT, which Done reports. setSacrifiedCreaturesSku must be called
 * before the jackpot finishes, or no skill-up action is queued.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

//-------------------------------------------------------------------------
public class ScreenGodAltarResultSkillUpPanel : IScreenGodAltarResultPanel
{
	private enum eState
	{
		E_JACKPOT,
		E_RESULT
	}

	GameObject 			mGOJackpot;
	GameObject 			mGOJackpotAnchor;
	GameObject 			mGOSkillUpgradedPanel;
	GameObject 			mGOCreatureHolder;
	GameObject			mGORank;
	GameObject			mGOSpellAnchor;
	eState				mState;
	string 				mCreatureSku;
	/// <summary>
	/// Set only by setSacrifiedCreaturesSku; while it is null, __skillUp queues nothing.
	/// </summary>
	List<string> 		mSacrifiedCreaturesSkus;
	VisualFXManager		mFXs;

	//-----------------------------------------------------------------------------
	public ScreenGodAltarResultSkillUpPanel()
	{

	}

	/// <summary>
	/// Copies the skus into a new list, so later changes to the caller's list do not reach it; a
	/// null argument gives an empty list.
	/// </summary>
	public void setSacrifiedCreaturesSku(List<string> _sacrifiedCreaturesSkus)
	{
		mSacrifiedCreaturesSkus = new List<string>();
		if(_sacrifiedCreaturesSkus != null)
		{
			foreach(string _sacrifiedCreaturesSku in _sacrifiedCreaturesSkus)
			{
				mSacrifiedCreaturesSkus.Add(_sacrifiedCreaturesSku);
			}
		}
	}

	//------------------------------------------------------------------------
	public override void config(string _sku, string _newSku)
	{
		// Each config starts a fresh effects manager; the jackpot fade-in is added to it below.
		mFXs = new VisualFXManager();
		
		mCreatureSku = _sku;
		CreatureData _data = CreatureManager.Instance.get(_sku);
		
		if(_data != null)
		{
			Transform[] _childrens = gameObject.GetComponentsInChildren<Transform>();

			foreach(Transform _child in _childrens)
			{
				if(_child.name == "JackpotAnchor")
				{
					mGOJackpotAnchor = _child.gameObject;
					mGOJackpot = GameObject.Instantiate(Resources.Load("UI/Prefabs/Screens & Popups/Jackpot")) as GameObject;

					mGOJackpot.GetComponent<Jackpot>().configure(new JackpotFilterCreaturesSpellList(_sku));
					mGOJackpot.transform.SetParent(_child, false);
					// Fades the jackpot anchor in from 0 to 1.
					mFXs.addAlpha(mGOJackpotAnchor, 0.2f, 0f, IEaseFunction.eType.E_LINEAL, false, false, 0.0f, 1.0f);
				}
				else if(_child.name == "SkillUpgraded")
				{
					mGOSkillUpgradedPanel = _child.gameObject;
					// Stays invisible until the jackpot result is shown.
					mGOSkillUpgradedPanel.GetComponent<CanvasGroup>().alpha = 0f;
				}
				else if(_child.name == "CreatureAnchor")
				{
					mGOCreatureHolder = GameObject.Instantiate(Resources.Load("UI/Prefabs/Screens & Popups/CreatureHolder")) as GameObject;
					mGOCreatureHolder.transform.SetParent(_child.transform, false);
					mGOCreatureHolder.GetComponent<CreatureHolder>().setUp(CreatureHolder.eMode.E_CHARACTER_MANAGEMENT_SCREEN, false, _sku, null, null, false, CreatureStats.eMode.E_CLASS_ELEMENT_LEVEL, "NewCreature");
					mGOCreatureHolder.GetComponent<CreatureHolder>().hideBase();
					mGOCreatureHolder.GetComponent<CreatureHolder>().hideFlag();
				}
				else if(_child.name == "RankAnchor")
				{
					mGORank = GameObject.Instantiate(Resources.Load("UI/Prefabs/Screens & Popups/Rank")) as GameObject;
					mGORank.GetComponent<Rank>().setUp(_data.Rank, -1.0f);
					mGORank.transform.SetParent(_child, false);
				}
				else if(_child.name == "SpellAnchor")
				{
					mGOSpellAnchor = _child.gameObject;
				}
			}
		}
	}

	public override bool Done
	{
		get 
		{
			return mState == eState.E_RESULT;
		}
	}
	public override string Parameters
	{
		get
		{
			return mCreatureSku;
		}
	}

	/// <summary>
	/// Queues the skill-up with the game flow, passing the sacrificed skus, the creature and the
	/// chosen spell; __skillUpDone runs as its callback.
	/// </summary>
	void __skillUp(CreatureData.TCreatureSpell _spell)
	{
		if(_spell != null)
		{
			if(mSacrifiedCreaturesSkus != null)
			{
				ManagerGameFlow.getThis().addActionSkillup(mSacrifiedCreaturesSkus, mCreatureSku, _spell.Sku, __skillUpDone);
			}
		}
	}

	/// <summary>
	/// Removes each sacrificed creature after tracking its discard, then tracks and deducts the
	/// books the skill-up costs.
	/// </summary>
	void __skillUpDone()
	{
		foreach(string _sku in mSacrifiedCreaturesSkus)
		{
			TrackingStatesManager.TrackRuneMonster(_sku, TrackingStatesManager.eNewCreature.Discard);
			CreatureManager.Instance.removeCreature(_sku);
		}

		CreatureData _data = CreatureManager.Instance.get(mCreatureSku);
		if(_data != null)
		{
			// Tracking happens before the deduction below, so the before and after counts are both
			// logged: with 10 books and a cost of 3 it logs 10 and 7, then addBook(-3) leaves 7.
			TrackingStatesManager.TrackRuneEcoSpent(TrackingStatesManager.eCurrency.Book, TrackingStatesManager.eWhere.Skill_Up, _data.Sku, EvolveItemsManager.Instance.ObtainedBook, EvolveItemsManager.Instance.ObtainedBook - PlayerProfile.Instance.BooksForSkillUp);
		}

		EvolveItemsManager.Instance.addBook(-PlayerProfile.Instance.BooksForSkillUp);
	}

	//-----------------------------------------------------------------------------
	private void Update()
	{
		if(mFXs != null)
		{
			mFXs.update();

			// Finished effects are cleared, so the manager keeps only running ones.
			if(!mFXs.Updating)
			{
				mFXs.clear();
			}
		}

		switch(mState)
		{
			case eState.E_JACKPOT:
				if(mGOJackpot != null && mGOJackpot.GetComponent<Jackpot>() != null)
				{
					if(mGOJackpot.GetComponent<Jackpot>().Done)
					{
						// Switches panels at once; the fades added below then run from these
						// values.
						mGOJackpotAnchor.GetComponent<CanvasGroup>().alpha = 0.0f;
						mGOSkillUpgradedPanel.GetComponent<CanvasGroup>().alpha = 1.0f;
						CreatureData _data = CreatureManager.Instance.get(mCreatureSku);
						GameObject _reward = mGOJackpot.GetComponent<Jackpot>().Reward;
						// The reward's spell index must be a valid index into the creature's
						// spells. If it is not, or the spell is null, the state stays E_JACKPOT
						// and the check repeats every frame.
						if(_data != null && _reward != null && _reward.GetComponent<ListCreatureSpell>().SpellIdx >= 0 && _reward.GetComponent<ListCreatureSpell>().SpellIdx < _data.CountSpells)
						{
							CreatureData.TCreatureSpell _spell = _data.getSpellAt(_reward.GetComponent<ListCreatureSpell>().SpellIdx);

							if(_spell != null)
							{
								// Moves the result panel vertically by the gap between the reward
								// and mGOSpellAnchor: a reward at y 120 and an anchor at y 100
								// move the panel up by 20.
								Vector3 _diff = _reward.transform.position - mGOSpellAnchor.transform.position;
								Vector3 _pos = mGOSkillUpgradedPanel.transform.position;
								_pos.y += _diff.y;
								mGOSkillUpgradedPanel.transform.position = _pos;

								// A copy of the chosen spell, scaled by 1.3, is placed where the
								// reward sits.
								GameObject _goSpell = GameObject.Instantiate(Resources.Load("UI/Prefabs/Screens & Popups/CreatureSpell")) as GameObject;
								_goSpell.transform.SetParent(gameObject.transform, false);
								_goSpell.GetComponent<ListCreatureSpell>().configure(mCreatureSku, _reward.GetComponent<ListCreatureSpell>().SpellIdx);
								_goSpell.transform.localScale = Vector3.one * 1.3f;
								_goSpell.transform.position = _reward.transform.position;

								mFXs.addAlpha(mGOJackpotAnchor, 0.2f, 0f, IEaseFunction.eType.E_LINEAL, false, false, 1.0f, 0.0f);
								mFXs.addAlpha(mGOSkillUpgradedPanel, 0.2f, 0f, IEaseFunction.eType.E_LINEAL, false, false, 0.0f, 1.0f);
								
								// The action is queued before the local skillUp, and the result
								// panel is configured after it, so the panel shows the raised
								// level.
								__skillUp(_spell);

								_spell.skillUp();

								mGOSkillUpgradedPanel.GetComponent<ScreenGodAltarResultSkillUpResultPanel>().configure(_data, _reward.GetComponent<ListCreatureSpell>().SpellIdx);

								mState = eState.E_RESULT;
							}
						}
					}
				}
				break;
			
			case eState.E_RESULT:
				break;
		}
	}

	//-----------------------------------------------------------------------------
	public override void translate()
	{
		// Only the result panel has text to refresh, and only once config has found it.
		if(mGOSkillUpgradedPanel != null)
		{
			mGOSkillUpgradedPanel.GetComponent<ScreenGodAltarResultSkillUpResultPanel>().translate();
		}
	}
}
