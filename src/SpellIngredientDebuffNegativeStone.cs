/*
 * Builds a turn-based stone ingredient aimed at the rival team. getValidIngredient accepts a
 * TIngredient typed "stone" with one of four target modes, and __configure reads a turn count that
 * skill-ups may adjust. Receivers are prepared with the launcher's shared prepareCastFreeze under
 * "ACTION_RECEIVE_STONE". Unlike paralyze, sleep and stun, it passes true as the final argument.
 * canUse permits the cast while any target lacks immunity.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellIngredientDebuffNegativeStone : ISpellIngredient
{
	/// <summary>
	/// Reached only from clone, which fills it through __clone.
	/// </summary>
	private		SpellIngredientDebuffNegativeStone() {}
	private		SpellIngredientDebuffNegativeStone( TIngredient _ingredient )
	{
		// Keeps the target mode only; turns come from __configure.
		mTarget	=	_ingredient.TargetEnum;
	}

	public override eTeam		Team		{ get { return	eTeam.E_RIVAL;			} }
	public override eType		Type		{ get { return	eType.E_STONE;			} }
	public override eUpdateType	UpdateType	{ get { return	eUpdateType.E_TURNS;	} }
	
	public override bool		Groupable		{ get { return	true;				} }		//Replace the old if previous, max 1.
	/// <summary>
	/// Only the most recent stone is kept, matching the single-instance rule noted above.
	/// </summary>
	public override bool		KeepOnlyLatest	{ get { return	true;				} }


	public override string		Name		{ get { return sName;	} }
	public static readonly string	sName	=	"stone";

	public override eFamily		Family				{	get { return	eFamily.E_BUFF_NEGATIVE;	}	}
	public override string		TIDFeedbackText		{	get { return "TID_BATTLE_TEXT_STONE";		}	}

	//--------------------------------------------------------------------------------------------------------------
	public static ISpellIngredient	getValidIngredient( bool _asAvatar, TIngredient _ingredient )
	{
		if( _ingredient.Type != sName )			return	null;
		// Same four allowed target modes as the other debuffs; avatars aren't filtered out.
		if( !__checkTargetsOr( _ingredient.TargetEnum, TIngredient.eTarget.E_ONE, TIngredient.eTarget.E_ALL, TIngredient.eTarget.E_ALL_MINUS_ONE
																					 , TIngredient.eTarget.E_RANDOM ) )			return	null;

		return	new SpellIngredientDebuffNegativeStone( _ingredient );
	}

	//--------------------------------------------------------------------------------------
	protected override bool __configure( string[] _params, List<ISpellIngredientSkillUp> _skillUps )
	{
		// If "turns" is absent, nothing is parsed and false is returned.
		if( FileUtils.getParam( _params, "turns" ) != string.Empty )
		{
			mTurns	=	int.Parse( FileUtils.getParam( _params, "turns" ) );

			// Skill-ups adjust the base duration taken from the file.
			__updateTurns( _skillUps );

			return	true;
		}

		return	false;
	}

	//--------------------------------------------------------------------------------------
	public override ISpellIngredient clone()
	{
		SpellIngredientDebuffNegativeStone	lInstance	=	new SpellIngredientDebuffNegativeStone();
		return __clone( lInstance );
	}

	//----------------------------------------------------------------------------------------
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		// The final true sets stone apart from the other freeze-style ingredients, which all pass
		// false here.
		mAction.mLauncher.prepareCastFreeze( mAction.mTargets, this, mAction.mIsAllTargets, "ACTION_RECEIVE_STONE"
												, ref _receivers, true );
	}

	//----------------------------------------------------------------------------------------
	protected override void	__executeIngredient()
	{
		// Passes true as castSpell's second argument; getAction passes false and returns the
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
		// Targets come from the rival Team relative to the character's IsEnemy flag.
		List<GameObject>	lTargets	=	getTargets( _character.IsEnemy, Team );
		foreach( GameObject lTarget in lTargets )
		{
			//If one target has no immune, stone can be cast.
			if( !lTarget.GetComponent<Creature>().hasImmune() )		return	true;
		}

		// Reached when every target is immune or none exist, so stone can't be used.
		return	false;
	}
}
