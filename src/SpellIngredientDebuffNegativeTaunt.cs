/*
 * Builds a turn-based taunt ingredient aimed at the rival team. Avatars are kept out twice:
 * getValidIngredient rejects an avatar configuration, and __canExecute refuses when the action's
 * launcher is an avatar. __configure reads a turn count adjusted by skill-ups. The launcher's
 * prepareCastTaunt prepares the receivers. canUse allows the cast while any target lacks immunity.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellIngredientDebuffNegativeTaunt : ISpellIngredient
{
	/// <summary>
	/// Only clone uses this constructor; __clone fills the state.
	/// </summary>
	private		SpellIngredientDebuffNegativeTaunt() {}
	private		SpellIngredientDebuffNegativeTaunt( TIngredient _ingredient )
	{
		// The target mode is the only value set here; turns come from __configure.
		mTarget	=	_ingredient.TargetEnum;
	}

	public override eTeam		Team		{ get { return	eTeam.E_RIVAL;			} }
	public override eType		Type		{ get { return	eType.E_TAUNT;			} }
	public override eUpdateType	UpdateType	{ get { return	eUpdateType.E_TURNS;	} }
	
	public override bool		Groupable		{ get { return	true;				} }		
	public override bool		KeepOnlyLatest	{ get { return	true;				} }		//Replace the old if previous, max 1.


	public override string		Name		{ get { return sName;	} }
	public static readonly string	sName	=	"taunt";

	public override eFamily		Family				{	get { return	eFamily.E_BUFF_NEGATIVE;	}	}
	public override string		TIDFeedbackText		{	get { return "TID_BATTLE_TEXT_TAUNT";		}	}

	//--------------------------------------------------------------------------------------------------------------
	public static ISpellIngredient	getValidIngredient( bool _asAvatar, TIngredient _ingredient )
	{
		if( _ingredient.Type != sName )			return	null;
		// Like life steal, taunt can't be configured for an avatar; such an ingredient yields
		// null.
		if( _asAvatar )							return	null;
		// Only the one, all, all-minus-one and random target modes are accepted.
		if( !__checkTargetsOr( _ingredient.TargetEnum, TIngredient.eTarget.E_ONE, TIngredient.eTarget.E_ALL, TIngredient.eTarget.E_ALL_MINUS_ONE
																					 , TIngredient.eTarget.E_RANDOM ) )			return	null;



		return	new SpellIngredientDebuffNegativeTaunt( _ingredient );
	}

	//--------------------------------------------------------------------------------------
	protected override bool __configure( string[] _params, List<ISpellIngredientSkillUp> _skillUps )
	{
		// Without "turns", configuration fails with false and nothing is set.
		if( FileUtils.getParam( _params, "turns" ) != string.Empty )
		{
			mTurns	=	int.Parse( FileUtils.getParam( _params, "turns" ) );

			// The file's duration is the base that skill-ups adjust.
			__updateTurns( _skillUps );

			return	true;
		}

		return	false;
	}

	//--------------------------------------------------------------------------------------
	public override ISpellIngredient clone()
	{
		SpellIngredientDebuffNegativeTaunt	lInstance	=	new SpellIngredientDebuffNegativeTaunt();
		return __clone( lInstance );
	}

	//----------------------------------------------------------------------------------------
	protected override void	__getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		// Taunt has its own preparation routine rather than the shared freeze one.
		mAction.mLauncher.prepareCastTaunt( mAction.mTargets, this, ref _receivers );
	}

	//----------------------------------------------------------------------------------------
	protected override void	__executeIngredient()
	{
		// castSpell gets true as its second argument here and false in getAction.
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
		// A runtime check, separate from the avatar filter in getValidIngredient, that blocks
		// execution whenever the launcher is an avatar.
		return	!mAction.mLauncher.IsAvatar;
	}

	//----------------------------------------------------------------------------------------
	public	override bool	canUse( CharacterActions _character )
	{
		// Targets are the rival Team as seen from the character's IsEnemy side.
		List<GameObject>	lTargets	=	getTargets( _character.IsEnemy, Team );
		foreach( GameObject lTarget in lTargets )
		{
			//If one target has no immune, taunt can be cast.
			if( !lTarget.GetComponent<Creature>().hasImmune() )		return	true;
		}

		// All targets immune, or none at all, means taunt can't be used.
		return	false;
	}
}
