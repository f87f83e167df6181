/*
 * Holds the ordered ingredient entries read from one definition node, each an ability text with
 * its TID and an optional suffix.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientSkillUp
{
	private List<SpellIngredientSkillUpIngredient> mIngredients;

	
	private SpellIngredientSkillUp () {}

	public SpellIngredientSkillUp (DefinitionNode _defNode)
	{
		mIngredients = new List<SpellIngredientSkillUpIngredient>();
		if (_defNode != null)
		{
			// Entries are read from consecutive numbered keys starting at skillUp0. The loop stops
			// at the first number that lacks either the value key or its TID key, so any gap ends
			// the list. At most 999 entries are read.
			for (int i = 0; i < 999; i++)
			{
				if (_defNode.Has("skillUp" + i) && _defNode.Has("skillUp" + i + "TID"))
				{
					string suffix = string.Empty;
					// A missing suffix key leaves the suffix as an empty string rather than null.
					if (_defNode.Has("skillUp" + i + "Suffix"))
					{
						suffix = _defNode.Get("skillUp" + i + "Suffix");
					}
					mIngredients.Add(new SpellIngredientSkillUpIngredient(_defNode.Get("skillUp" + i), _defNode.Get("skillUp" + i + "TID"), suffix));
				}
				else
				{
					break;
				}
			}
		}
	}

	public int CountIngredients { get { return mIngredients != null ? mIngredients.Count : 0; } }

	/// <summary>
	/// Returns null for a negative or out-of-range index instead of throwing.
	/// </summary>
	public SpellIngredientSkillUpIngredient getIngredientAt (int _idx)
	{
		if (mIngredients != null && _idx >= 0 && _idx < mIngredients.Count)
		{
			return mIngredients[_idx];
		}
		return null;
	}


	public class SpellIngredientSkillUpIngredient
	{
		private string mAbility;
		private string mTID;
		private string mSuffix;

		private SpellIngredientSkillUpIngredient () {}

		public SpellIngredientSkillUpIngredient (string _ability, string _tid, string _suffix)
		{
			mAbility = _ability;
			mTID = _tid;
			mSuffix = _suffix;
		}
		

		public string Ability { get { return mAbility; } }

		public string TID { get { return mTID; } }
		
		public string Suffix { get { return mSuffix; } }
	}
}
