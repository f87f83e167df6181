using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Confuses rival fighters for a number of turns with a given strength. Both parameters are
/// required, and a missing one is logged as an error.
/// </summary>
public class SpellIngredientDebuffNegativeConfuse : ISpellIngredient
{
	#region Variables and Accessors

	/// <summary>
	/// The name of the ingredient
	/// </summary>
	public static readonly string sName = "confuse";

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
		get { return eType.E_CONFUSE; }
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
        get { return "TID_BATTLE_TEXT_CONFUSE"; }
    }

	#endregion
	#region Protected Interface
	/// <summary>
	/// Constructor
	/// </summary>
	private SpellIngredientDebuffNegativeConfuse()
	{
		//ctor
	}

	/// <summary>
	/// Constructor
	/// </summary>
	private SpellIngredientDebuffNegativeConfuse(TIngredient _ingredient )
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
		
		return new SpellIngredientDebuffNegativeConfuse( _ingredient );
	}
	#endregion
	#region Private Interface
	protected override bool __configure( string[] _params, List<ISpellIngredientSkillUp> _skillUps )
	{
        // Turns are checked first. If they are missing, the method returns before the amount is
        // read, so only the turns error gets logged.
        if (FileUtils.getParam(_params, "turns") != string.Empty)
        {
            mTurns = int.Parse(FileUtils.getParam(_params, "turns"));
            __updateTurns(_skillUps);
		}
		else
		{
            Debug.LogError("Confuse turns param is not defined. Ask designers.");
            return false;
		}

        // By this point mTurns is already set, so a missing amount fails configuration with the
        // turns value left assigned.
        if (FileUtils.getParam(_params, "amount") != string.Empty)
        {
            mAmount = float.Parse(FileUtils.getParam(_params, "amount"), System.Globalization.CultureInfo.InvariantCulture);
            __updateAmount(_skillUps);
		}
		else
		{
            Debug.LogError("Confuse amount param is not defined. Ask designers.");
		    return false;
		}

		return true;
	}
	/// <summary>
	/// Clone this ingredient
	/// </summary>
	public override ISpellIngredient clone()
	{
		// The clone is built with the empty constructor, so mTarget and the other settings have to
		// come from __clone.
		SpellIngredientDebuffNegativeConfuse clone = new SpellIngredientDebuffNegativeConfuse( ); 
		return __clone( clone ); 
	}
	/// <summary>
	/// Gets a structure of all the receivers of this spell
	/// </summary>
	protected override void __getReceivers( ref Dictionary<GameObject,List<IReceiver> > _receivers )
	{
		mAction.mLauncher.prepareCastConfuse( mAction.mTargets, this,  ref _receivers );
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
