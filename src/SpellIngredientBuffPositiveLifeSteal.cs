/*
 * Builds a turn-based life-steal ingredient that targets the rival team. The static
 * getValidIngredient filter makes an instance from a parsed TIngredient only when its type is
 * "lifeSteal", it isn't set up for an avatar and its target mode is allowed. __configure then
 * reads amount and turns and applies skill-ups. During a battle, __getReceivers asks the current
 * action's launcher to prepare life-steal receivers. Execution and getAction both go through the
 * launcher's castSpell on the same targets, differing in the second flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientBuffPositiveLifeSteal : ISpellIngredient
{
	/// <summary>
	/// Reached only through clone, which hands the blank instance to __clone to be filled in.
	/// </summary>
	private		SpellIngredientBuffPositiveLifeSteal() {}
	private		SpellIngredientBuffPositiveLifeSteal( TIngredient _ingredient )
	{
		// Only the target mode is taken from the ingredient here; in this class amount and turns
		// are set later by __configure.
		mTarget	=	_ingredient.TargetEnum;
	}

	public override eTeam		Team		{ get { return	eTeam.E_RIVAL;			} }
	public override eType		Type		{ get { return	eType.E_LIFE_STEAL;		} }
	public override eUpdateType	UpdateType	{ get { return	eUpdateType.E_TURNS;	} }
	

	public override bool		Groupable		{ get { return	false;				} }		//Lifesteal don't need group, async action are mean to be used with lifesteal.
	public override bool		KeepOnlyLatest	{ get { return	true;				} }		//A target could get lots off lifesteal, but only the latest count.

	public override string		Name		{ get { return	sName;	} }
	public static readonly string	sName	=	"lifeSteal";

	public override eFamily		Family				{	get { return	eFamily.E_BUFF_NEGATIVE;	}	}
	public override string		TIDFeedbackText		{	get { return "TID_BATTLE_TEXT_LIFESTEAL";	}	}

	//--------------------------------------------------------------------------------------------------------------
	public static ISpellIngredient	getValidIngredient( bool _asAvatar, TIngredient _ingredient )
	{
		if( _ingredient.Type != sName )			return	null;
		// Unlike the other type filters, being configured for an avatar rejects the ingredient
		// outright, giving the same null as a type mismatch.
		if( _asAvatar )							return	null;
		// Accepts only the one, all, all-minus-one and random target modes; any other mode yields
		// null.
		if( !__checkTargetsOr( _ingredient.TargetEnum, TIngredient.eTarget.E_ONE, TIngredient.eTarget.E_ALL, TIngredient.eTarget.E_ALL_MINUS_ONE
																					 , TIngredient.eTarget.E_RANDOM ) )			return	null;

		return	new SpellIngredientBuffPositiveLifeSteal( _ingredient );
	}

	//--------------------------------------------------------------------------------------
	protected override bool __configure( string[] _params, List<ISpellIngredientSkillUp> _skillUps )
	{
		// Both keys must be present; if either is missing, nothing is parsed, amount and turns
		// keep their values, and false is returned.
		if( FileUtils.getParam( _params, "amount" ) != string.Empty
			&&	FileUtils.getParam( _params, "turns" ) != string.Empty )
		{
			// Invariant culture makes "0.5" read as one half whatever the device locale is,
			// whereas turns is parsed with the default culture.
			mAmount	=	float.Parse( FileUtils.getParam( _params, "amount"), System.Globalization.CultureInfo.InvariantCulture );
			mTurns	=	int.Parse( FileUtils.getParam( _params, "turns" ) );

			// Skill-ups are applied after parsing, so the file holds the base values and the
			// skill-ups adjust them.
			__updateAmount( _skillUps );
			__updateTurns( _skillUps );

			return	true;
		}

		return	false;
	}

	//--------------------------------------------------------------------------------------
	public override ISpellIngredient clone()
	{
		SpellIngredientBuffPositiveLifeSteal	lInstance	=	new SpellIngredientBuffPositiveLifeSteal();
		return __clone( lInstance );
	}

	//----------------------------------------------------------------------------------------
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		mAction.mLauncher.prepareCastLifeSteal( mAction.mTargets, this, ref _receivers );
	}

	//----------------------------------------------------------------------------------------
	protected override void	__executeIngredient()
	{
		// Same call as getAction except the second argument is true here; getAction passes false
		// and returns castSpell's string.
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
		// Always usable: unlike the debuff ingredients, it never checks whether targets are
		// immune.
		return	true;
	}
}
