/*
 * Builds a turn-based mute ingredient aimed at the rival team. The static getValidIngredient
 * accepts a TIngredient typed "mute" with an allowed target mode, whether or not it is for an
 * avatar. __configure needs only a turn count, adjusted by skill-ups. In battle, the launcher
 * prepares mute receivers, and canUse allows the spell while at least one target lacks immunity.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellIngredientDebuffNegativeMute : ISpellIngredient
{
	/// <summary>
	/// Used only by clone; __clone fills in the state.
	/// </summary>
	private		SpellIngredientDebuffNegativeMute() {}
	private		SpellIngredientDebuffNegativeMute( TIngredient _ingredient )
	{
		// Only the target mode is copied; turns come later from __configure.
		mTarget	=	_ingredient.TargetEnum;
	}

	public override eTeam		Team		{ get { return	eTeam.E_RIVAL;			} }
	public override eType		Type		{ get { return	eType.E_MUTE;			} }
	public override eUpdateType	UpdateType	{ get { return	eUpdateType.E_TURNS;	} }
	
	/// <summary>
	/// Groupable and kept-only-latest: a newer mute replaces the earlier one rather than stacking.
	/// </summary>
	public override bool		Groupable		{ get { return	true;				} }
	public override bool		KeepOnlyLatest	{ get { return	true;				} }


	public override string		Name		{ get { return sName;	} }
	public static readonly string	sName		=	"mute";

	public override eFamily		Family				{	get { return	eFamily.E_BUFF_NEGATIVE;	}	}
	public override string		TIDFeedbackText		{	get { return "TID_BATTLE_TEXT_MUTE";		}	}

	//--------------------------------------------------------------------------------------------------------------
	public static ISpellIngredient	getValidIngredient( bool _asAvatar, TIngredient _ingredient )
	{
		if( _ingredient.Type != sName )			return	null;
		// Same four accepted target modes as the other debuffs; there's no avatar check, so
		// avatars can carry mute.
		if( !__checkTargetsOr( _ingredient.TargetEnum, TIngredient.eTarget.E_ONE, TIngredient.eTarget.E_ALL, TIngredient.eTarget.E_ALL_MINUS_ONE
																					 , TIngredient.eTarget.E_RANDOM ) )			return	null;

		return	new SpellIngredientDebuffNegativeMute( _ingredient );
	}

	//--------------------------------------------------------------------------------------
	protected override bool __configure( string[] _params, List<ISpellIngredientSkillUp> _skillUps )
	{
		// Without a "turns" key, nothing is set and false is returned; any other parameters are
		// ignored.
		if( FileUtils.getParam( _params, "turns" ) != string.Empty )
		{
			mTurns	=	int.Parse( FileUtils.getParam( _params, "turns" ) );

			// Skill-ups are applied to the parsed turn count, so the file stores the base
			// duration.
			__updateTurns( _skillUps );

			return	true;
		}

		return	false;
	}

	//--------------------------------------------------------------------------------------
	public override ISpellIngredient clone()
	{
		SpellIngredientDebuffNegativeMute	lInstance	=	new SpellIngredientDebuffNegativeMute();
		return __clone( lInstance );
	}

	//----------------------------------------------------------------------------------------
	protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		mAction.mLauncher.prepareCastMute( mAction.mTargets, this, ref _receivers );
	}

	//----------------------------------------------------------------------------------------
	protected override void __executeIngredient()
	{
		// Passes true as the second flag to castSpell; getAction makes the same call with false
		// and returns the resulting string.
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
		// Targets come from the caster's side (IsEnemy) and this ingredient's rival Team.
		List<GameObject>	lTargets	=	getTargets( _character.IsEnemy, Team );
		foreach( GameObject lTarget in lTargets )
		{
			//If one target has no immune, mute can be cast.
			if( !lTarget.GetComponent<Creature>().hasImmune() )		return	true;
		}

		// Reached when every target is immune or the list is empty, so an empty target list also
		// blocks the spell.
		return	false;
	}
}
