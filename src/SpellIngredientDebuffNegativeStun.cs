/*
 * Builds a turn-based stun ingredient aimed at the rival team. getValidIngredient accepts a
 * TIngredient typed "stun" with one of four target modes, and __configure reads only a turn count,
 * adjusted by skill-ups. Receivers are prepared through the launcher's shared prepareCastFreeze
 * with the "ACTION_RECEIVE_STUN" action name and a false final flag, so stun prepares like
 * paralyze and sleep. canUse allows casting while any target lacks immunity.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellIngredientDebuffNegativeStun : ISpellIngredient
{
	/// <summary>
	/// Only clone calls this; the state is copied in by __clone.
	/// </summary>
	private		SpellIngredientDebuffNegativeStun() {}
	private		SpellIngredientDebuffNegativeStun( TIngredient _ingredient )
	{
		// Copies just the target mode; turns are set in __configure.
		mTarget	=	_ingredient.TargetEnum;
	}

	public override eTeam		Team		{ get { return	eTeam.E_RIVAL;			} }
	public override eType		Type		{ get { return	eType.E_STUN;			} }
	public override eUpdateType	UpdateType	{ get { return	eUpdateType.E_TURNS;	} }
	
	/// <summary>
	/// Groupable, so a new stun can be grouped with other effects of the action.
	/// </summary>
	public override bool		Groupable		{ get { return	true;				} }		
	public override bool		KeepOnlyLatest	{ get { return	true;				} }		//Replace the old if previous, max 1.


	public override string		Name		{ get { return sName;	} }
	public static readonly string	sName	=	"stun";

	public override eFamily		Family				{	get { return	eFamily.E_BUFF_NEGATIVE;	}	}
	public override string		TIDFeedbackText		{	get { return "TID_BATTLE_TEXT_STUN";		}	}

	//--------------------------------------------------------------------------------------------------------------
	public static ISpellIngredient getValidIngredient( bool _asAvatar, TIngredient _ingredient )
	{
		if( _ingredient.Type != sName )			return	null;
		// Allows only the one, all, all-minus-one and random modes; there's no avatar check for
		// stun.
		if( !__checkTargetsOr( _ingredient.TargetEnum, TIngredient.eTarget.E_ONE, TIngredient.eTarget.E_ALL, TIngredient.eTarget.E_ALL_MINUS_ONE
																					 , TIngredient.eTarget.E_RANDOM ) )			return	null;

		return	new SpellIngredientDebuffNegativeStun( _ingredient );
	}

	//--------------------------------------------------------------------------------------
	protected override bool __configure( string[] _params, List<ISpellIngredientSkillUp> _skillUps )
	{
		// A missing turn count makes configuration return false without changing mTurns.
		if( FileUtils.getParam( _params, "turns" ) != string.Empty )
		{
			mTurns	=	int.Parse( FileUtils.getParam( _params, "turns" ) );

			// Skill-ups adjust the turn count parsed from the file.
			__updateTurns( _skillUps );

			return	true;
		}

		return	false;
	}

	//--------------------------------------------------------------------------------------
	public override ISpellIngredient clone()
	{
		SpellIngredientDebuffNegativeStun	lInstance	=	new SpellIngredientDebuffNegativeStun();
		return __clone( lInstance );
	}

	//----------------------------------------------------------------------------------------
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		// Identical to the paralyze and sleep preparation apart from the action name.
		mAction.mLauncher.prepareCastFreeze( mAction.mTargets, this, mAction.mIsAllTargets, "ACTION_RECEIVE_STUN"
												, ref _receivers, false );
	}

	//----------------------------------------------------------------------------------------
	protected override void	__executeIngredient()
	{
		// True as the second argument; getAction makes the same call with false and returns the
		// result string.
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
		// Selects rival-team targets based on the character's IsEnemy side.
		List<GameObject>	lTargets	=	getTargets( _character.IsEnemy, Team );
		foreach( GameObject lTarget in lTargets )
		{
			//If one target has no immune, stun can be cast.
			if( !lTarget.GetComponent<Creature>().hasImmune() )		return	true;
		}

		// An empty target list, like an all-immune one, makes stun unusable.
		return	false;
	}
}
