/*
 * Defines a cast-random ingredient bound to the caster's own team (E_MINE) and the castRandomAlly
 * type name. Everything beyond its identity, the factory check and cloning comes from
 * SpellIngredientCastRandom.
 */
using UnityEngine;

public class SpellIngredientCastNegativeCastRandomAlly : SpellIngredientCastRandom
{
		//.....
		//	STATIC INTERFACE

		public static readonly string sName = "castRandomAlly";
	
		//.....
		//	PROPERTIES

		public override ISpellIngredient.eTeam Team { get { return ISpellIngredient.eTeam.E_MINE; } }
		public override ISpellIngredient.eType Type { get { return ISpellIngredient.eType.E_CAST_RANDOM_ALLY; } }

		public override string Name { get { return sName; } }
		
		private SpellIngredientCastNegativeCastRandomAlly() {}
		
		private SpellIngredientCastNegativeCastRandomAlly(ISpellIngredient.TIngredient _ingredient) {
			mTarget = _ingredient.TargetEnum;
		}
		
		/// <summary>
		/// Only the type name is checked, so any target value is accepted. Null means the name did
		/// not match.
		/// </summary>
		public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient) {
			if (_ingredient.Type != SpellIngredientCastNegativeCastRandomAlly.sName) {
				return null;
			}
			
			return new SpellIngredientCastNegativeCastRandomAlly(_ingredient);
		}
		
		public override ISpellIngredient clone() {
			// The parameterless constructor leaves mTarget unset. mSpellSlots is carried over by
			// hand before the instance is passed to __clone.
			SpellIngredientCastNegativeCastRandomAlly ingredient = new SpellIngredientCastNegativeCastRandomAlly();
			ingredient.mSpellSlots = mSpellSlots;
			return __clone(ingredient);
		}
	}
