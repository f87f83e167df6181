using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Negative effect that stops rival fighters from gaining buffs for a number of turns. Only the
/// "turns" parameter is read from design data.
/// </summary>
public class SpellIngredientDebuffNegativeBlockBuff : ISpellIngredient
{
	#region Variables and Accessors

	/// <summary>
	/// The name of the ingredient
	/// </summary>
	public static readonly string sName = "blockBuff";

	/// <summary>
	/// Team of the ingredient
	/// </summary>
	public override eTeam Team
	{
		get { return eTeam.E_RIVAL; }
	}

	/// <summary>
	/// Type of the ingredient
	/// </summary>
	public override eType Type
	{
		get { return eType.E_BLOCK_BUFF; }
	}

	/// <summary>
	/// Update strategy of the ingredient (per turn, on attack, on defense, on combat)
	/// -E_NONE:	No updates
	/// -E_TURNS:	Update turns count every player turn passed
	/// -E_ATTACKS: Update turns count every attack it participates
	/// -E_HIT:		Update turns count every time a character is attacked
	/// -E_COMBAT:	Update turns counts every time a combat starts
	/// </summary>
	public override eUpdateType UpdateType
	{
		get { return eUpdateType.E_TURNS; }
	}

	/// <summary>
	/// Some ingredients are groupable. That means that even having more than one with the same
	/// name, only the first one is going to be taking into account
	/// </summary>
	public override bool Groupable
	{
		get { return true; }
	}

	/// <summary>
	/// Only keeps the latest ingredient
	/// </summary>
	public override bool KeepOnlyLatest
	{
		get { return true; }
	}

	/// <summary>
	/// Name of the ingredient this instance belongs to
	/// </summary>
	public override string Name
	{
		get { return sName; }
	}

	/// <summary>
	/// Gets the family of the ingredient
	/// </summary>
	public override eFamily Family
	{
		get { return eFamily.E_BUFF_NEGATIVE; }
	}

    public override string TIDFeedbackText
    {
        get { return "TID_BATTLE_TEXT_BLOCKBUFF"; }
    }

	#endregion
	#region Protected Interface
	/// <summary>
	/// Constructor
	/// </summary>
	private SpellIngredientDebuffNegativeBlockBuff()
	{
		//ctor
	}

	/// <summary>
	/// Constructor
	/// </summary>
	private SpellIngredientDebuffNegativeBlockBuff(TIngredient _ingredient )
	{
		mTarget = _ingredient.TargetEnum;
	}

	#endregion
	#region Public Interface
	/// <summary>
	/// Get an instance of the ingredient if its parameters fit this type of ingredient
	/// </summary>
	public static ISpellIngredient getValidIngredient(bool _asAvatar, TIngredient _ingredient )
	{
		// The type string must equal sName exactly, so any other ingredient name yields null and
		// lets another ingredient class claim it.
		if (_ingredient.Type != sName)
		{
			return null;
		}
		// Only single, all, all-but-one and random targets are accepted; any other target kind
		// rejects the ingredient with null.
		if(!__checkTargetsOr( _ingredient.TargetEnum, new TIngredient.eTarget[]{TIngredient.eTarget.E_ONE,TIngredient.eTarget.E_ALL,TIngredient.eTarget.E_ALL_MINUS_ONE, TIngredient.eTarget.E_RANDOM}))
		{
			return null;
		}
		
		return new SpellIngredientDebuffNegativeBlockBuff( _ingredient );
	}
	#endregion
	#region Private Interface
	protected override bool __configure( string[] _params, List<ISpellIngredientSkillUp> _skillUps )
	{
        // A missing "turns" parameter fails configuration. A present but non-numeric value makes
        // int.Parse throw instead of returning false.
        if (FileUtils.getParam(_params, "turns") != string.Empty)
        {
            mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
            // Skill-ups adjust the turn count only after the base value has been parsed, so they
            // always start from the design number.
            __updateTurns(_skillUps);
            return true;
        }

        return false;
	}
	/// <summary>
	/// Clone this ingredient
	/// </summary>
	public override ISpellIngredient clone()
	{
		// The clone is built with the empty constructor, so mTarget and the other settings have to
		// come from __clone.
		SpellIngredientDebuffNegativeBlockBuff clone = new SpellIngredientDebuffNegativeBlockBuff( ); 
		return __clone( clone ); 
	}
	/// <summary>
	/// Gets a structure of all the receivers of this spell
	/// </summary>
	protected override void __getReceivers( ref Dictionary<GameObject,List<IReceiver> > _receivers )
	{
		mAction.mLauncher.prepareCastBlockBuff( mAction.mTargets, this,  ref _receivers );
	}
	protected override void __executeIngredient()
	{
		// The flags passed here differ from getAction only in the first argument, which is true
		// here and false there, so both paths build the same effect.
		mAction.mLauncher.castSpell( mAction.mTargets, true, true );
	}

	/// <summary>
	/// Gets the string with all effects and actions produced by the component in the simulation
	/// </summary>
	public override string getAction()
	{
		return mAction.mLauncher.castSpell( mAction.mTargets, false, true );
	}

	/// <summary>
	/// Check if it can be executed
	/// </summary>
	protected override bool __canExecute()
	{		
		return true;
	}

    /// <summary>
    /// The spell is worth using while at least one rival target isn't immune. An empty target list
    /// returns false.
    /// </summary>
    public override bool canUse(CharacterActions _character)
    {
        List<GameObject> targets = getTargets(_character.IsEnemy, Team);

        foreach (GameObject go in targets)
        {
            // This expects every target to carry a Creature component; if one doesn't,
            // GetComponent returns null and the call throws.
            if (!go.GetComponent<Creature>().hasImmune())
            {
                return true;
            }
        }

        return false;
    }

	#endregion
}
