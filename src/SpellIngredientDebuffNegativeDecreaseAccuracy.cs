using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lowers the accuracy of rival fighters for a number of turns, by a flat amount, a percentage, or
/// both.
/// </summary>
public class SpellIngredientDebuffNegativeDecreaseAccuracy : ISpellIngredient
{
	#region Variables and Accessors

	/// <summary>
	/// The name of the ingredient
	/// </summary>
	public static readonly string sName = "decreaseAccuracy";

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
		get { return eType.E_DECREASE_ACCURACY; }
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
        get { return "TID_BATTLE_TEXT_DECREASE_ACC"; }
    }

	#endregion
	#region Protected Interface
	/// <summary>
	/// Constructor
	/// </summary>
	private SpellIngredientDebuffNegativeDecreaseAccuracy()
	{
		//ctor
	}

	/// <summary>
	/// Constructor
	/// </summary>
	private SpellIngredientDebuffNegativeDecreaseAccuracy(TIngredient _ingredient )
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
		
		return new SpellIngredientDebuffNegativeDecreaseAccuracy( _ingredient );
	}
	#endregion
	#region Private Interface
	protected override bool __configure( string[] _params, List<ISpellIngredientSkillUp> _skillUps )
	{
        if (FileUtils.getParam(_params, "turns") != string.Empty)
        {
            mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
            __updateTurns(_skillUps);
		}
		else
		{
		    return false;
		}

        // Amount and percentage are each optional, but at least one of them has to be non-zero, as
        // the check below enforces.
        if( FileUtils.getParam( _params, "amount" ) != string.Empty )
        {
            mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
            __updateAmount(_skillUps);
        }

        if (FileUtils.getParam(_params, "percentage") != string.Empty)
        {
            mPercentage = float.Parse(FileUtils.getParam(_params, "percentage"), System.Globalization.CultureInfo.InvariantCulture);
            __updatePercentage(_skillUps);
        }

        // This check runs on the design values, which are still positive, before they are negated.
        if( mAmount == 0.0f && mPercentage == 0.0f )
		{
			return false;
		}

        // Design data stores the size of the reduction as a positive number; negating it here
        // turns it into a penalty. For example, amount 10 becomes -10 and percentage 0.2 becomes
        // -0.2.
        mAmount *= -1;
        mPercentage *= -1;

		return true;
	}
	/// <summary>
	/// Clone this ingredient
	/// </summary>
	public override ISpellIngredient clone()
	{
		SpellIngredientDebuffNegativeDecreaseAccuracy clone = new SpellIngredientDebuffNegativeDecreaseAccuracy( ); 
		return __clone( clone ); 
	}
	/// <summary>
	/// Gets a structure of all the receivers of this spell
	/// </summary>
	protected override void __getReceivers( ref Dictionary<GameObject,List<IReceiver> > _receivers )
	{
        // The second argument tells the launcher whether the action is aimed at the rival team.
        mAction.mLauncher.prepareCastAccuracy(mAction.mTargets, mAction.mTeam == eTeam.E_RIVAL, this, ref _receivers);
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
