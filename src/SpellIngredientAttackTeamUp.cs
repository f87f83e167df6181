/*
 * Makes randomly chosen living allies of the launcher attack the action's targets.
 * getValidIngredient accepts only the "teamUp" type with a random target. __configure requires an
 * "amount", which sets how many allies join. Each __getReceivers call picks the allies again into
 * mTargets and has each one prepare its attack. __executeIngredient then makes those same allies
 * attack, so it depends on a preceding __getReceivers call.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientAttackTeamUp : ISpellIngredient
{
	public static readonly string sName = "teamUp";

	private SpellIngredientAttackTeamUp()
	{
	}

	private SpellIngredientAttackTeamUp(TIngredient _ingredient)
	{
		mTarget = _ingredient.TargetEnum;
	}

	public override eTeam Team { get { return eTeam.E_RIVAL; } }
	public override eType Type { get { return eType.E_TEAM_UP; } }
	public override eUpdateType UpdateType { get { return eUpdateType.E_INSTANT; } }
	public override bool Groupable { get { return false; } }
	public override bool KeepOnlyLatest { get { return true; } }
	public override string Name { get { return sName; } }
	public override eFamily Family { get { return eFamily.E_INSTANT; } }

	public static ISpellIngredient getValidIngredient(bool _asAvatar, TIngredient _ingredient)
	{
		if(_ingredient.Type != sName)
		{
			return null;
		}

		if (!__checkTargetsOr(_ingredient.TargetEnum, TIngredient.eTarget.E_RANDOM))
		{
			return null;
		}
		
		return new SpellIngredientAttackTeamUp(_ingredient);
	}

	protected override bool __configure( string[] _params, List<ISpellIngredientSkillUp> _skillUps )
	{
		// Checking required parameters
		if(FileUtils.getParam(_params, "amount") != string.Empty)
		{
			mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
			__updateAmount(_skillUps);
			return true;
		}

		// Without an amount the ingredient is rejected and mAmount keeps its previous value.
		return false;
	}

	public override ISpellIngredient clone()
	{
		SpellIngredientAttackTeamUp ret = new SpellIngredientAttackTeamUp();

		return __clone(ret);
	}

	void __getAttackers()
	{
		// Characters on the launcher's own side, found through its IsEnemy flag.
		List<GameObject> targetsBuf = ISpellIngredient.getTargets(mAction.mLauncher.IsEnemy, eTeam.E_MINE);

		// Filter attackers who the target is themselves it's dead
		List<GameObject> attackersBuf = new List<GameObject>();
		foreach (GameObject target in targetsBuf)
		{
			attackersBuf.Add(target);
		}

		CharacterActions launcherCharAct = mAction.mLauncher.GetComponent<CharacterActions>();
		// Walking backwards keeps RemoveAt from shifting entries that have not been checked yet.
		for (int i = attackersBuf.Count - 1; i >= 0; --i)
		{
			CharacterActions attackerCharAct = attackersBuf[i].GetComponent<CharacterActions>();
			if (attackerCharAct == launcherCharAct || attackerCharAct.IsDead)
			{
				attackersBuf.RemoveAt(i);
			}
		}

		mTargets = new List<GameObject>();
		// Draws without repeats until mAmount allies are chosen or none remain. A fractional
		// amount rounds up: with 2.5, counts 0, 1 and 2 are all below 2.5, so three allies are
		// picked.
		while (attackersBuf.Count > 0 && mTargets.Count < mAmount)
		{
			// The int overload of Random.Range excludes its upper bound, so the index always lies
			// inside the list; the float cast and Floor leave it unchanged.
			int attackerIdx = (int)Mathf.Floor((float)UnityEngine.Random.Range(0, attackersBuf.Count));
			mTargets.Add(attackersBuf[attackerIdx]);
			attackersBuf.RemoveAt(attackerIdx);
		}
	}

    protected override void __getReceivers(ref Dictionary<UnityEngine.GameObject, List<IReceiver>> _receivers)
    {
		__getAttackers();
		// One flag is shared by all attackers and then dropped; execution passes false for
		// critical.
		bool isCritical = false;
		foreach (GameObject attacker in mTargets)
		{
			// mAmount is also passed as the attack amount, the same value that limits how many
			// allies join.
			attacker.GetComponent<Creature>().prepareAttack(mAmount, mAction.mTargets, ref isCritical, ref _receivers, false);
		}
    }

    protected override void __executeIngredient()
    {
		foreach (GameObject attacker in mTargets)
		{
			attacker.GetComponent<Creature>().doAttack(mAction.mTargets, mAnimation, false, true);
		}
    }

	public override string getAction()
	{
		// A fixed action name, whichever allies were picked.
		return "ACTION_ATTACK";
	}

	protected override bool __canExecute()
    {
        return true;
    }
    public override bool canUse( CharacterActions _character )
    {
        return true;
    }
};
