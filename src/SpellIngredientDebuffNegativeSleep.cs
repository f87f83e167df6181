/*
 * Builds a turn-based sleep ingredient aimed at the rival team. getValidIngredient accepts a
 * TIngredient typed "sleep" with one of four target modes, and __configure reads only a turn
 * count, then applies skill-ups. Battle-time receivers come from the launcher's shared
 * prepareCastFreeze with the "ACTION_RECEIVE_SLEEP" action name and a false final flag. canUse
 * allows the cast while any target lacks immunity.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellIngredientDebuffNegativeSleep : ISpellIngredient
{
	/// <summary>
	/// Only clone uses this; __clone supplies the state.
	/// </summary>
	private		SpellIngredientDebuffNegativeSleep() {}
	private		SpellIngredientDebuffNegativeSleep( TIngredient _ingredient )
	{
		// Target mode only; the duration is set later in __configure.
		mTarget	=	_ingredient.TargetEnum;
	}

	public override eTeam		Team		{ get { return	eTeam.E_RIVAL;			} }
	public override eType		Type		{ get { return	eType.E_SLEEP;			} }
	public override eUpdateType	UpdateType	{ get { return	eUpdateType.E_TURNS;	} }

	/// <summary>
	/// Groupable, and a newer sleep replaces the older one because only the latest is kept.
	/// </summary>
	public override bool		Groupable		{ get { return	true;				} }		
	public override bool		KeepOnlyLatest	{ get { return	true;				} }


	public override string		Name		{ get { return sName;	} }
	public static readonly string	sName	=	"sleep";

	public override eFamily		Family				{	get { return	eFamily.E_BUFF_NEGATIVE;	}	}
	public override string		TIDFeedbackText		{	get { return "TID_BATTLE_TEXT_SLEEP";		}	}

	//--------------------------------------------------------------------------------------------------------------
	public static ISpellIngredient	getValidIngredient( bool _asAvatar, TIngredient _ingredient )
	{
		if( _ingredient.Type != sName )			return	null;
		// Rejects target modes outside one, all, all-minus-one and random; avatars aren't
		// excluded.
		if( !__checkTargetsOr( _ingredient.TargetEnum, TIngredient.eTarget.E_ONE, TIngredient.eTarget.E_ALL, TIngredient.eTarget.E_ALL_MINUS_ONE
																					 , TIngredient.eTarget.E_RANDOM ) )			return	null;
		return	new SpellIngredientDebuffNegativeSleep( _ingredient );
	}

	//--------------------------------------------------------------------------------------
	protected override bool __configure( string[] _params, List<ISpellIngredientSkillUp> _skillUps )
	{
		// Missing "turns" makes configuration fail with false and leaves mTurns unchanged.
		if( FileUtils.getParam( _params, "turns" ) != string.Empty )
		{
			mTurns	=	int.Parse( FileUtils.getParam( _params, "turns" ) );

			// The file gives the base duration; skill-ups adjust it here.
			__updateTurns( _skillUps );

			return	true;
		}

		return	false;
	}

	//--------------------------------------------------------------------------------------
	public override ISpellIngredient clone()
	{
		SpellIngredientDebuffNegativeSleep	lInstance	=	new SpellIngredientDebuffNegativeSleep();
		return __clone( lInstance );
	}

	//----------------------------------------------------------------------------------------
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		// Shares the freeze preparation with paralyze and stun, including the false last argument;
		// only the action name differs.
		mAction.mLauncher.prepareCastFreeze( mAction.mTargets, this, mAction.mIsAllTargets, "ACTION_RECEIVE_SLEEP"
												, ref _receivers, false );
	}

	//----------------------------------------------------------------------------------------
	protected override void	__executeIngredient()
	{
		// Same castSpell call as getAction except for true as the second argument.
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
		// Picks targets from the rival Team as seen from the character's IsEnemy side.
		List<GameObject>	lTargets	=	getTargets( _character.IsEnemy, Team );
		foreach( GameObject lTarget in lTargets )
		{
			//If one target has no immune, sleep can be cast.
			if( !lTarget.GetComponent<Creature>().hasImmune() )		return	true;
		}

		// Returns false when all targets are immune, and also when the list is empty.
		return	false;
	}
}
