using UnityEngine;

/// <summary>
/// Casts a random spell against the enemy team. Configuration and execution come from
/// SpellIngredientCastRandom, and this class fixes only the team, type and name.
/// </summary>
public class SpellIngredientCastNegativeCastRandomEnemy : SpellIngredientCastRandom
{
	public static readonly string sName = "castRandomEnemy";

	private SpellIngredientCastNegativeCastRandomEnemy()
	{
	}

	private SpellIngredientCastNegativeCastRandomEnemy( ISpellIngredient.TIngredient _ingredient )
	{
		mTarget = _ingredient.TargetEnum;
	}

	#region IActionIngredient implementation

	public override ISpellIngredient.eTeam			Team				{ get { return ISpellIngredient.eTeam.				E_RIVAL; } }
	public override ISpellIngredient.eType			Type				{ get { return ISpellIngredient.eType.				E_CAST_RANDOM_ENEMY; } }

	public override string 							Name				{ get { return sName; } }

	/// <summary>
	/// 	Little factory that checks if it the ingredient has a valid Name and creates it in such a case.
	/// </summary>
	/// <param name='_asAvatar'>
	/// 	TRUE if it is a skill for an avatar, FALSE otherwise.
	/// </param>
	/// <param name="_ingredient">The ingredient definition.</param>
	public static ISpellIngredient getValidIngredient( bool _asAvatar, ISpellIngredient.TIngredient _ingredient)
	{
		// Unlike the other ingredients, this one checks no target kinds. Any target kind in the
		// definition is accepted.
		if (_ingredient.Type != sName)
			return null;

		return new SpellIngredientCastNegativeCastRandomEnemy(_ingredient);
	}


	/// <summary>
	/// 	Create a clone of this ingredient.
	/// </summary>
	/// <returns>A clone of this ingredient.</returns>
	public override ISpellIngredient clone()
	{
		SpellIngredientCastNegativeCastRandomEnemy nuevo = new SpellIngredientCastNegativeCastRandomEnemy();
        // The spell slots are shared by reference with the clone, not copied item by item.
        nuevo.mSpellSlots = mSpellSlots;
		return __clone(nuevo);
	}

	#endregion
}
