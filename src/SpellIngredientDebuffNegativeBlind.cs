/*
 * Defines the blind debuff, which is aimed at the rival side and lasts a number of turns. It is
 * groupable and keeps only the latest application. __configure needs both turns and amount, and
 * each is then adjusted with the skill-ups. The launcher prepares receivers with prepareCastBlind
 * before castSpell runs. canUse allows the cast while any rival lacks immunity.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellIngredientDebuffNegativeBlind : ISpellIngredient
{
	public static readonly string sName = "blind";

	private SpellIngredientDebuffNegativeBlind()
	{
		
	}

	private SpellIngredientDebuffNegativeBlind(ISpellIngredient.TIngredient _ingredient)
	{
		mTarget = _ingredient.TargetEnum;
	}

	public override eTeam Team { get { return ISpellIngredient.eTeam.E_RIVAL; } }
	public override eType Type { get { return ISpellIngredient.eType.E_BLIND; } }
	public override eUpdateType UpdateType { get { return ISpellIngredient.eUpdateType.E_TURNS; } }
	public override bool Groupable { get { return true; } }
	public override bool KeepOnlyLatest { get { return true; } }
	public override string Name { get { return sName; } }
	public override eFamily Family { get { return ISpellIngredient.eFamily.E_BUFF_NEGATIVE; } }
	public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_BLIND"; } }

	public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient)
	{
		if (_ingredient.Type != sName) return null;
		// The accepted targets are the same four as for instant life steal, but avatar casters are
		// not excluded.
		if (!ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum,
			TIngredient.eTarget.E_ONE,
			TIngredient.eTarget.E_ALL,
			TIngredient.eTarget.E_ALL_MINUS_ONE,
			TIngredient.eTarget.E_RANDOM)) return null;
		return new SpellIngredientDebuffNegativeBlind(_ingredient);
	}

	protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps)
	{
		// Both parameters are required; if either is missing, configuration fails and neither one
		// is read.
		if (FileUtils.getParam(_params, "turns") != string.Empty && FileUtils.getParam(_params, "amount") != string.Empty)
		{
			// Turns are parsed as a whole number with the current culture, while the amount uses
			// the invariant culture.
			mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
			mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
			__updateTurns(_skillUps);
			__updateAmount(_skillUps);
			return true;
		}
		return false;
	}

	public override ISpellIngredient clone()
	{
		SpellIngredientDebuffNegativeBlind clon = new SpellIngredientDebuffNegativeBlind();
		return __clone(clon);
	}

	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		mAction.mLauncher.prepareCastBlind(mAction.mTargets, this, ref _receivers);
	}

	protected override void __executeIngredient()
	{
		mAction.mLauncher.castSpell(mAction.mTargets, true);
	}

	public override string getAction()
	{
		return mAction.mLauncher.castSpell(mAction.mTargets, false);
	}

	protected override bool __canExecute()
	{
		return true;
	}
    
	/// <summary>
	/// True if at least one creature on the rival side is not immune; an empty side or an
	/// all-immune side returns false.
	/// </summary>
	public override bool canUse(CharacterActions _character)
	{
		List<GameObject> targets = ISpellIngredient.getTargets(_character.IsEnemy, Team);
		foreach (GameObject o in targets)
		{
			if (!o.GetComponent<Creature>().hasImmune())
			{
				return true;
			}
		}
		return false;
	}
}
