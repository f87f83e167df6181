/*
 * Turns skill-up text entries into typed upgrade objects. addSpellSkillUps asks SpellManager for a
 * definition, keyed by a creature flag and a sku, and walks its ingredients in index order. For
 * each ingredient it hands the ability text, TID and suffix to addSpellSkillUp. That method parses
 * the text and appends at most one subclass instance to the shared list. The subclasses differ
 * only in the eType they report. Their clone builds the same subclass from the same four fields.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class ISpellIngredientSkillUp
{
	public enum eType
	{
		E_AMOUNT = 0,
		E_PERCENTAGE,
		E_PROBABILITY ,
		E_TURNS,
		E_SPELL_TURNS,
	}

	/// <summary>
	/// Stays -1 when the entry text has no comma-separated index prefix.
	/// </summary>
	protected int mIndex;
	protected float mAmount;
	protected string mTID;
	protected string mSuffix;

	public abstract eType Type { get; }
	/// <summary>
	/// Each override returns a new instance of its own subclass with the same index, amount, TID
	/// and suffix.
	/// </summary>
	public abstract ISpellIngredientSkillUp clone();

	
	protected ISpellIngredientSkillUp () {}


	public int Index { get { return mIndex; } }

	public float Amount { get { return mAmount; } }

	public string TID { get { return mTID; } }

	public string Suffix { get { return mSuffix; } }

	/// <summary>
	/// Reads text of the form "[index,]key:value" and appends to _skills, so _skills must already
	/// exist. For example, "2,prob:0.5" gives index 2 and a Probability entry worth 0.5, while
	/// "amount:5" gives index -1 and an Amount entry worth 5. int.Parse and float.Parse throw on
	/// malformed numbers. An unknown key, or a value part that does not split into exactly two
	/// pieces on ':', adds nothing.
	/// </summary>
	public static void addSpellSkillUp(ref List<ISpellIngredientSkillUp> _skills, string _skillUp, string _tid, string _suffix)
	{
		string[] upSplited = _skillUp.Split(new char[] {','});
		int upIdx = -1;
		string upValues = string.Empty;
		// With three or more comma parts the whole text falls to the else branch, and only the
		// first part is read: "1,2,amount:3" yields "1", which has no colon, so nothing is added.
		if (upSplited.Length == 2)
		{
			upIdx = int.Parse(upSplited[0]);
			upValues = upSplited[1];
		}
		else
		{
			upValues = upSplited[0];
		}
		
		
		if (upValues != string.Empty)
		{
			string[] valuesSplit = upValues.Split(new char[] {':'});
			if (valuesSplit.Length == 2)
			{
				if (valuesSplit[0] == "amount")
				{
					// float.Parse uses the invariant culture, so the data's decimal separator is read the
					// same on every device.
					_skills.Add(new SpellIngredientSkillUpAmount(upIdx, float.Parse(valuesSplit[1], System.Globalization.CultureInfo.InvariantCulture), _tid, _suffix));
				}
				else if (valuesSplit[0] == "percentage")
				{
					_skills.Add(new SpellIngredientSkillUpPercentage(upIdx, float.Parse(valuesSplit[1], System.Globalization.CultureInfo.InvariantCulture), _tid, _suffix));
				}
				else if (valuesSplit[0] == "prob")
				{
					_skills.Add(new SpellIngredientSkillUpProbability(upIdx,  float.Parse(valuesSplit[1], System.Globalization.CultureInfo.InvariantCulture), _tid, _suffix));
				}
				else if (valuesSplit[0] == "turns")
				{
					// The same "turns" key maps to two types: without an index it becomes E_TURNS,
					// and with one it becomes E_SPELL_TURNS.
					if (upIdx == -1)
						_skills.Add(new SpellIngredientSkillUpTurns(upIdx, float.Parse(valuesSplit[1], System.Globalization.CultureInfo.InvariantCulture), _tid, _suffix));
					else
						_skills.Add(new SpellIngredientSkillUpSpellTurns(upIdx, float.Parse(valuesSplit[1], System.Globalization.CultureInfo.InvariantCulture), _tid, _suffix));
				}
			}
		}
	}

	/// <summary>
	/// Appends to the list and never clears it. Because the list is passed by ref, a null list is
	/// replaced by a new one that the caller then sees. A null or empty sku, or a sku with no
	/// definition, leaves the list as it was.
	/// </summary>
	public static void addSpellSkillUps(bool _creature, ref List<ISpellIngredientSkillUp> _skills,string _skillUpsSku)
	{
		if (_skills == null)
		{
			_skills = new List<ISpellIngredientSkillUp>();
		}
		if (_skillUpsSku != null && _skillUpsSku != string.Empty)
		{
			SpellIngredientSkillUp skillUpDef = SpellManager.Instance.getSpellIngredientUpgrade(_creature, _skillUpsSku);
			if (skillUpDef != null)
			{
				for (int i = 0; i < skillUpDef.CountIngredients; i ++)
				{
					SpellIngredientSkillUp.SpellIngredientSkillUpIngredient ingredient = skillUpDef.getIngredientAt(i);
					if (ingredient != null)
					{
						ISpellIngredientSkillUp.addSpellSkillUp(ref _skills, ingredient.Ability, ingredient.TID, ingredient.Suffix);
					}
				}
			}
		}
	}
}



public class SpellIngredientSkillUpAmount : ISpellIngredientSkillUp
{
	public SpellIngredientSkillUpAmount(int _idx, float _value, string _tid, string _suffix) { mIndex = _idx; mAmount = _value; mTID = _tid; mSuffix = _suffix;}
	public override eType Type { get { return eType.E_AMOUNT; } }
	public override ISpellIngredientSkillUp clone () { return new SpellIngredientSkillUpAmount(mIndex, mAmount, mTID, mSuffix); }
}

public class SpellIngredientSkillUpPercentage : ISpellIngredientSkillUp
{
	public SpellIngredientSkillUpPercentage(int _idx, float _value, string _tid, string _suffix) { mIndex = _idx; mAmount = _value; mTID = _tid; mSuffix = _suffix;}
	public override eType Type { get { return eType.E_PERCENTAGE; } }
	public override ISpellIngredientSkillUp clone () { return new SpellIngredientSkillUpPercentage(mIndex, mAmount, mTID, mSuffix); }
}

public class SpellIngredientSkillUpProbability : ISpellIngredientSkillUp
{
	public SpellIngredientSkillUpProbability(int _idx, float _value, string _tid, string _suffix) { mIndex = _idx; mAmount = _value; mTID = _tid; mSuffix = _suffix; }
	public override eType Type { get { return eType.E_PROBABILITY; } }
	public override ISpellIngredientSkillUp clone () { return new SpellIngredientSkillUpProbability(mIndex, mAmount, mTID, mSuffix); }
}

public class SpellIngredientSkillUpSpellTurns : ISpellIngredientSkillUp
{
	public SpellIngredientSkillUpSpellTurns(int _idx, float _value, string _tid, string _suffix ) { mIndex = _idx; mAmount = _value; mTID = _tid; mSuffix = _suffix; }
	public override eType Type { get { return eType.E_SPELL_TURNS; } }
	public override ISpellIngredientSkillUp clone () { return new SpellIngredientSkillUpSpellTurns(mIndex, mAmount, mTID, mSuffix); }
}
public class SpellIngredientSkillUpTurns : ISpellIngredientSkillUp
{
	public SpellIngredientSkillUpTurns(int _idx, float _value, string _tid, string _suffix ) { mIndex = _idx; mAmount = _value; mTID = _tid; mSuffix = _suffix; }
	public override eType Type { get { return eType.E_TURNS; } }
	public override ISpellIngredientSkillUp clone () { return new SpellIngredientSkillUpTurns(mIndex, mAmount, mTID, mSuffix); }
}
