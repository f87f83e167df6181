/*
 * Turn-based positive "decreaseChanceReceiveCritical" buff for the launcher's side. Validation
 * accepts the six usual target kinds. __configure requires "turns" and treats "amount" as
 * optional, but rejects the ingredient if the amount and the percentage are both zero. Receivers
 * come from the launcher's prepareChanceReceiveCritical, which is also told whether the action is
 * aimed at rivals. castSpell then applies the buff or reports the action.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientBuffPositiveDecreaseChanceReceiveCritical : ISpellIngredient
{
	public static readonly string sName = "decreaseChanceReceiveCritical";

	private SpellIngredientBuffPositiveDecreaseChanceReceiveCritical()
	{
	}

	private SpellIngredientBuffPositiveDecreaseChanceReceiveCritical(TIngredient _ingredient)
	{
		mTarget = _ingredient.TargetEnum;
	}

	public override eTeam Team { get { return eTeam.E_MINE; } }
	public override eType Type { get { return eType.E_DECREASE_CHANCE_RECEIVE_CRITICAL; } }
	public override eUpdateType UpdateType { get { return eUpdateType.E_TURNS; } }
	public override bool Groupable { get { return true; } }
	public override bool KeepOnlyLatest { get { return true; } }
	public override string Name { get { return sName; } }
	public override eFamily Family { get { return eFamily.E_BUFF_POSITIVE; } }
	public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_DECREASECHANCERECEIVECRIT"; } }

	public static ISpellIngredient getValidIngredient( bool _asAvatar, TIngredient _ingredient )
	{
		if(_ingredient.Type != sName)
		{
			return null;
		}

		if (!__checkTargetsOr(_ingredient.TargetEnum, TIngredient.eTarget.E_ALL, TIngredient.eTarget.E_ALL_MINUS_ONE, TIngredient.eTarget.E_ALL_MINUS_SELF, TIngredient.eTarget.E_ONE, TIngredient.eTarget.E_RANDOM, TIngredient.eTarget.E_SELF))
		{
			return null;
		}
		
		return new SpellIngredientBuffPositiveDecreaseChanceReceiveCritical(_ingredient);
	}

	protected override bool __configure( string[] _params, List<ISpellIngredientSkillUp> _skillUps )
	{
        // Turns are required; without them false is returned before the amount is looked at.
        if (FileUtils.getParam(_params, "turns") != string.Empty)
        {
            mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
			__updateTurns(_skillUps);
        }
        else
        {
            return false;
        }

        // The amount is optional; when it is absent, mAmount keeps whatever value it already had.
        if (FileUtils.getParam(_params, "amount") != string.Empty)
        {
            mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
			__updateAmount(_skillUps);
        }

        // mPercentage is not assigned in this method. If only "turns" is given and both values are
        // 0, configure returns false even though mTurns is already set.
        if (mAmount == 0 && mPercentage == 0)
        {
            return false;
        }

		return true;
	}

	public override ISpellIngredient clone()
	{
		SpellIngredientBuffPositiveDecreaseChanceReceiveCritical ret = new SpellIngredientBuffPositiveDecreaseChanceReceiveCritical();

		return __clone(ret);
	}

    protected override void __getReceivers(ref Dictionary<UnityEngine.GameObject, List<IReceiver>> _receivers)
    {
        // Passes true when the action's team is E_RIVAL, although this ingredient's Team is
        // E_MINE.
        mAction.mLauncher.prepareChanceReceiveCritical(mAction.mTargets, mAction.mTeam == eTeam.E_RIVAL, this, ref _receivers);
    }

    protected override void __executeIngredient()
    {
        mAction.mLauncher.castSpell(mAction.mTargets, true, true);
    }

	public override string getAction()
	{
		return mAction.mLauncher.castSpell(mAction.mTargets, false, true);
	}

	protected override bool __canExecute()
    {
        return true;
    }
    public override bool canUse( CharacterActions _character )
    {
        // Blocked for a non-avatar Creature that has a block buff.
        if (!_character.IsAvatar && (_character as Creature).hasBlockBuff())
        {
            return false;
        }
        return true;
    }
};
