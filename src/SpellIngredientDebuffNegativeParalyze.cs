/*
 * Builds a turn-based paralyze ingredient aimed at the rival team. getValidIngredient accepts a
 * TIngredient typed "paralyze" with one of four target modes, and __configure reads a turn count
 * adjusted by skill-ups. Receivers are prepared through the launcher's shared prepareCastFreeze
 * routine with the "ACTION_RECEIVE_PARALYZE" action name and a false final flag, the same routine
 * sleep, stun and stone use. canUse allows the cast while any target lacks immunity.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellIngredientDebuffNegativeParalyze : ISpellIngredient
{
	/// <summary>
	/// Only clone calls this; __clone copies the remaining state in.
	/// </summary>
	private		SpellIngredientDebuffNegativeParalyze() {}
	private		SpellIngredientDebuffNegativeParalyze( TIngredient _ingredient )
	{
		// Keeps just the target mode; turns arrive through __configure.
		mTarget	=	_ingredient.TargetEnum;
	}

	public override eTeam		Team		{ get { return	eTeam.E_RIVAL;			} }
	public override eType		Type		{ get { return	eType.E_PARALYZE;		} }
	public override eUpdateType	UpdateType	{ get { return	eUpdateType.E_TURNS;	} }
	
	/// <summary>
	/// A new paralyze is groupable and keeps only the latest, so repeats replace rather than stack.
	/// </summary>
	public override bool		Groupable		{ get { return	true;				} }		
	public override bool		KeepOnlyLatest	{ get { return	true;				} }		


	public override string		Name		{ get { return sName;	} }
	public static readonly string	sName		=	"paralyze";

	public override eFamily		Family				{	get { return	eFamily.E_BUFF_NEGATIVE;	}	}
	public override string		TIDFeedbackText		{	get { return "TID_BATTLE_TEXT_PARALYZE";	}	}

	//--------------------------------------------------------------------------------------------------------------
	public static ISpellIngredient	getValidIngredient( bool _asAvatar, TIngredient _ingredient )
	{
		if( _ingredient.Type != sName )			return	null;
		// Only the one, all, all-minus-one and random modes pass; no avatar restriction applies
		// here.
		if( !__checkTargetsOr( _ingredient.TargetEnum, TIngredient.eTarget.E_ONE, TIngredient.eTarget.E_ALL, TIngredient.eTarget.E_ALL_MINUS_ONE
																					 , TIngredient.eTarget.E_RANDOM ) )			return	null;

		return	new SpellIngredientDebuffNegativeParalyze( _ingredient );
	}

	//--------------------------------------------------------------------------------------
	protected override bool __configure( string[] _params, List<ISpellIngredientSkillUp> _skillUps )
	{
		// The turn count is required; without it, false is returned and mTurns stays as it was.
		if( FileUtils.getParam( _params, "turns" ) != string.Empty )
		{
			mTurns	=	int.Parse( FileUtils.getParam( _params, "turns" ) );

			// Skill-ups modify the base turn count read from the file.
			__updateTurns( _skillUps );

			return	true;
		}

		return	false;
	}

	//--------------------------------------------------------------------------------------
	public override ISpellIngredient clone()
	{
		SpellIngredientDebuffNegativeParalyze	lInstance	=	new SpellIngredientDebuffNegativeParalyze();
		return __clone( lInstance );
	}

	//----------------------------------------------------------------------------------------
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		// mIsAllTargets is forwarded so the shared routine knows whether the action hits every
		// target; stone is the only caller in these files that passes true as the last argument.
		mAction.mLauncher.prepareCastFreeze( mAction.mTargets, this, mAction.mIsAllTargets, "ACTION_RECEIVE_PARALYZE"
												, ref _receivers, false );
	}

	//----------------------------------------------------------------------------------------
	protected override void	__executeIngredient()
	{
		// Second argument true here versus false in getAction, which returns castSpell's string
		// instead.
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
		// Gathers targets for the rival team relative to the character's IsEnemy side.
		List<GameObject>	lTargets	=	getTargets( _character.IsEnemy, Team );
		foreach( GameObject lTarget in lTargets )
		{
			//If one target has no immune, paralyze can be cast.
			if( !lTarget.GetComponent<Creature>().hasImmune() )		return	true;
		}

		// No target without immunity, including no targets at all, means paralyze can't be used.
		return	false;
	}
}
