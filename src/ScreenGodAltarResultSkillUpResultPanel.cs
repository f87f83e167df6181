/*
 * Fills the texts of a spell's skill-up result: its name, the level reached and the bonus that
 * level grants. configure finds the three text objects for a valid spell and then calls translate,
 * which writes the texts and can be called again to refresh them.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenGodAltarResultSkillUpResultPanel : MonoBehaviour
{
	GameObject			mGOSpellName;
	GameObject			mGOSpellLevelAquired;
	GameObject			mGOSpellDetailAquired;
	CreatureData.TCreatureSpell mSpell;
	
	//-----------------------------------------------------------------------------
	public void configure(CreatureData _cd, int _spell)
	{
		// _cd must not be null. For an out-of-range index or an unknown spell the text objects
		// stay unfound, and translate writes nothing.
		if(_spell >= 0 && _spell < _cd.CountSpells)
		{
			mSpell = _cd.getSpellAt(_spell);
			
			if(mSpell != null)
			{
				string _spellSKU = mSpell.Sku;
				
				if(_spellSKU != string.Empty && _spellSKU != null && SpellManager.Instance.existsCreatureSpell(_spellSKU))
				{
					
					Transform[] _childrens = GetComponentsInChildren<Transform>();
					foreach(Transform _child in _childrens)
					{
						if(_child.name == "SpellName")
						{
							mGOSpellName = _child.gameObject;
						}
						else if(_child.name == "SpellLevelAquired")
						{
							mGOSpellLevelAquired = _child.gameObject;
						}
						else if(_child.name == "SpellDetailAquired")
						{
							mGOSpellDetailAquired = _child.gameObject;
						}
					}
				}
			}
		}

		translate();
	}

	//-----------------------------------------------------------------------------
	public void translate()
	{
		if(mSpell != null && mGOSpellDetailAquired != null && mGOSpellLevelAquired != null && mGOSpellName != null)
		{
			CreatureActiveSpell _s = (CreatureActiveSpell)SpellManager.Instance.getCreatureSpellCloned(mSpell.Sku);

			if(_s != null)
			{
				System.Collections.Generic.List<ISpellIngredientSkillUp> _ils = _s.SpellSkillUps;

				// SpellSkillUps is read at Level - 1, so level 3 shows entry 2. An amount under 1
				// is shown as a percentage: 0.1 reads 10 and 4 reads 4, each followed by the
				// entry's suffix.
				if(mSpell.Level - 1 < _ils.Count)
				{
					float _val = _ils[mSpell.Level - 1].Amount;

					if(_val < 1.0f)
					{
						_val *= 100;
					}

					mGOSpellDetailAquired.GetComponent<Text>().text = TranslationsManager.Instance.get(_ils[mSpell.Level - 1].TID) + " " + Mathf.RoundToInt(_val).ToString() + _ils[mSpell.Level - 1].Suffix;
				}
			}

			mGOSpellName.GetComponent<Text>().text = TranslationsManager.Instance.get(mSpell.Name);
			mGOSpellLevelAquired.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_LEVEL", mSpell.Level.ToString());
		}
	}
}
