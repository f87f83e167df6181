using UnityEngine;

using System;

/// <summary>
/// Class to use with all active and passive actions
/// </summary>
public class CreatureSpell : Spell
{
	// Attributes ----------------------------------------------
	protected string mImagePath;
	protected string mNameTID;
	protected string mDescriptionTID;
	protected string mOverrideImagePath = string.Empty;
	// Attributes ----------------------------------------------
	
	protected CreatureSpell()
	{
		
	}
	
	public CreatureSpell(string _imgPath)
	{
		this.mImagePath = _imgPath;
	}
	
	// Properties -----------------------------------------
	public string ImagePath
	{
		get { return this.mImagePath; }
	}
	public string NameTID
	{
		set { this.mNameTID = value; }
		get { return this.mNameTID; }
	}
	public string DescriptionTID
	{
		set { this.mDescriptionTID = value; }
		get { return this.mDescriptionTID; }
	}
	public string OverrideImagePath
	{
		set { this.mOverrideImagePath = value;}
		get { return this.mOverrideImagePath;}
	}
	// Properties -----------------------------------------
	
	public void setupCastSpell(Creature character)
	{
		// Every cast-spell ingredient is replaced in place by the ingredients of the creature's
		// active spell at SpellIdx.
		for(int i = 0; i < this.mIngredients.Count; ++i)
		{			
			if(this.mIngredients[i].Type == ISpellIngredient.eType.E_CAST_SPELL)
			{
				SpellIngredientAttackCastSpell castSpellIngredient = (SpellIngredientAttackCastSpell)this.mIngredients[i];
				int spellIdx = castSpellIngredient.SpellIdx;
				
				if(spellIdx < character.CountSpells)
				{
					CreatureActiveSpell spell = character.getSpellAt(spellIdx);
					for(int j = 0; j < spell.SpellIngredients.Count; ++j)
					{
						// Inserting before position i moves the placeholder forward; i follows it,
						// so RemoveAt(i) drops the placeholder and not an inserted ingredient.
						this.mIngredients.Insert(i, spell.SpellIngredients[j]);
						++i;
					}
				}
				
				// An index past CountSpells still removes the placeholder, and nothing replaces
				// it. After removal i steps back so the element that shifted into i is visited.
				this.mIngredients.RemoveAt(i);
				--i;
			}
		}
	}
}
