/*
 * Builds a turn-based poison ingredient aimed at the rival team. Unlike the other debuffs it
 * carries a damage amount as well as turns. __configure parses both, applies skill-ups and then
 * flips the amount negative. The create factory builds a single-target instance directly from
 * values without parsing. Receivers are prepared by the launcher's prepareCastPoison. canUse
 * allows the cast while at least one target lacks immunity.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellIngredientDebuffNegativePoison : ISpellIngredient
{
	/// <summary>
	/// Used by create and clone; neither path goes through getValidIngredient.
	/// </summary>
	private		SpellIngredientDebuffNegativePoison() {}
	private		SpellIngredientDebuffNegativePoison( TIngredient _ingredient )
	{
		// Copies only the target mode; amount and turns are set by __configure.
		mTarget	=	_ingredient.TargetEnum;
	}

	public override eTeam		Team		{ get { return	eTeam.E_RIVAL;			} }
	public override eType		Type		{ get { return	eType.E_POISON;			} }
	public override eUpdateType	UpdateType	{ get { return	eUpdateType.E_TURNS;	} }
	
	public override bool		Groupable		{ get { return	false;				} }		//Poison is mean to be multiple types on target.
	public override bool		KeepOnlyLatest	{ get { return	false;				} }		//Each poison must be treated


	public override string		Name		{ get { return sName;	} }
	public static readonly string	sName	=	"poison";

	public override eFamily		Family				{	get { return	eFamily.E_BUFF_NEGATIVE;	}	}
	public override string		TIDFeedbackText		{	get { return "TID_BATTLE_TEXT_POISON";		}	}

	//--------------------------------------------------------------------------------------------------------------
	public static ISpellIngredient	getValidIngredient( bool _asAvatar, TIngredient _ingredient )
	{
		if( _ingredient.Type != sName )			return	null;
		if( !__checkTargetsOr( _ingredient.TargetEnum, TIngredient.eTarget.E_ONE, TIngredient.eTarget.E_ALL, TIngredient.eTarget.E_ALL_MINUS_ONE
																					 , TIngredient.eTarget.E_RANDOM ) )			return	null;

		return	new SpellIngredientDebuffNegativePoison( _ingredient );
	}

	/// <summary>
	/// Bypasses parsing, skill-ups and the sign flip. For example, create(10, 3) stores +10 for 3
	/// turns, whereas "amount=10" in a file ends as -10, so callers pass the sign they want.
	/// </summary>
	public static ISpellIngredient	create( float _amount, int _turns )
	{
		return new SpellIngredientDebuffNegativePoison()
		{
			mTarget = TIngredient.eTarget.E_ONE,
			mAmount = _amount,
			mTurns = _turns
		};
	}

	//--------------------------------------------------------------------------------------
	protected override bool __configure( string[] _params, List<ISpellIngredientSkillUp> _skillUps )
	{
		// Both amount and turns are required; if either is missing, false is returned and nothing
		// changes.
		if( FileUtils.getParam( _params, "amount" ) != string.Empty
			&&	FileUtils.getParam( _params, "turns" ) != string.Empty )
		{
			// Parsed with the invariant culture so a decimal point works under any locale; turns
			// uses the default culture.
			mAmount	=	float.Parse( FileUtils.getParam( _params, "amount"), System.Globalization.CultureInfo.InvariantCulture );
			mTurns	=	int.Parse( FileUtils.getParam( _params, "turns" ) );

			// Skill-ups run on the positive value read from the file, before the negation below.
			__updateAmount( _skillUps );
			__updateTurns( _skillUps );

			//Valeur negative
			mAmount *=	-1.0f;

			return	true;
		}

		return	false;
	}

	//--------------------------------------------------------------------------------------
	public override ISpellIngredient clone()
	{
		SpellIngredientDebuffNegativePoison		lInstance	=	new SpellIngredientDebuffNegativePoison();
		return __clone( lInstance );
	}

	//----------------------------------------------------------------------------------------
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		// Poison has its own preparation routine rather than the shared freeze one, in keeping
		// with multiple poisons being kept per target.
		mAction.mLauncher.prepareCastPoison( mAction.mTargets, this, ref _receivers );
	}

	//----------------------------------------------------------------------------------------
	protected override void	__executeIngredient()
	{
		// Calls castSpell with a true second flag, whereas getAction passes false and returns the
		// string.
		mAction.mLauncher.castSpell( mAction.mTargets, true, true );
	}

	//----------------------------------------------------------------------------------------
	public override	string	getAction()
	{
		return	mAction.mLauncher.castSpell( mAction.mTargets, false, true );
	}

	//----------------------------------------------------------------------------------------
	protected override bool __canExecute()
	{
		return	true;
	}

	//----------------------------------------------------------------------------------------
	public	override bool	canUse( CharacterActions _character )
	{
		// Uses the character's IsEnemy side and the rival Team to pick targets.
		List<GameObject>	lTargets	=	getTargets( _character.IsEnemy, Team );
		foreach( GameObject lTarget in lTargets )
		{
			//If one target has no immune, poison can be cast.
			if( !lTarget.GetComponent<Creature>().hasImmune() )		return	true;
		}

		// Every target immune, or no targets, means poison is unusable.
		return	false;
	}
}
