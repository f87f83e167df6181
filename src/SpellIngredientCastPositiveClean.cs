/*
 * Builds and runs a helpful ingredient that clears debuffs from allies. getValidIngredient screens
 * a parsed entry by its type name and target mode, then builds an instance that keeps that mode.
 * __configure reads the amount and applies any skill-ups to it. When a spell runs, __getReceivers
 * has the action's launcher prepare the clean on the action's targets, and __executeIngredient
 * casts the spell on those same targets. canUse decides whether casting is worthwhile by checking
 * the allied creatures for debuffs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Helpful ingredient that removes debuffs from allied creatures.
/// </summary>
public class SpellIngredientCastPositiveClean : ISpellIngredient
{
		//.....
		//	STATIC INTERFACE

		public static readonly string sName = "clean";
	
		//.....
		//	PROPERTIES
		
		public override ISpellIngredient.eTeam Team { get { return ISpellIngredient.eTeam.E_MINE; } }
		public override ISpellIngredient.eType Type { get { return ISpellIngredient.eType.E_CLEAN; } }
		public override ISpellIngredient.eUpdateType UpdateType { get { return ISpellIngredient.eUpdateType.E_INSTANT; } }
		
		public override bool Groupable { get { return false; } }
		public override bool KeepOnlyLatest { get { return true; } }
		
		public override string Name { get { return sName; } }
		public override ISpellIngredient.eFamily Family { get { return ISpellIngredient.eFamily.E_CAST_POSITIVE; } }
		
		public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_CLEAN"; } }
		
		/// <summary>
		/// Only clone uses this empty constructor; __clone then fills in the copy's state.
		/// </summary>
		private SpellIngredientCastPositiveClean() {}
		
		private SpellIngredientCastPositiveClean(ISpellIngredient.TIngredient _ingredient) {
			mTarget = _ingredient.TargetEnum;
		}
		
		/// <summary>
		/// Helpful ingredients also accept the self and all-but-self target modes, which the
		/// harmful ones reject.
		/// </summary>
		public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient) {
			if (_ingredient.Type != SpellIngredientCastPositiveClean.sName) {
				return null;
			}
			
			if ( !ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum,
					ISpellIngredient.TIngredient.eTarget.E_ALL,
					ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_ONE,
					ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_SELF,
					ISpellIngredient.TIngredient.eTarget.E_ONE,
					ISpellIngredient.TIngredient.eTarget.E_RANDOM,
					ISpellIngredient.TIngredient.eTarget.E_SELF) ) {
				return null;
			}
			
			return new SpellIngredientCastPositiveClean(_ingredient);
		}
		
		/// <summary>
		/// Configuration fails without an "amount"; skill-ups then adjust the parsed value.
		/// </summary>
		protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps) {
			string value = FileUtils.getParam(_params, "amount");
			if (value != string.Empty) {
				// The invariant culture always reads the decimal separator as a dot, so a value
				// such as 1.5 parses the same on every device; text that is not a number throws
				// rather than returning false.
				mAmount = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
				
				__updateAmount(_skillUps);
				return true;
			}
			return false;
		}
		
		public override ISpellIngredient clone() {
			SpellIngredientCastPositiveClean ingredient = new SpellIngredientCastPositiveClean();
			return __clone(ingredient);
		}
		
		protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
			// The launcher fills the shared receivers map, keyed by each target's game object,
			// before anything is cast.
			mAction.mLauncher.prepareCastClean(mAction.mTargets, this, ref _receivers);
		}
		
		protected override void __executeIngredient() {
			mAction.mLauncher.castSpell(mAction.mTargets);
		}
		
		public override string getAction() {
			// This makes the same launcher call as execution, adding a false argument, and returns
			// that call's string result.
			return mAction.mLauncher.castSpell(mAction.mTargets, false);
		}
		
		protected override bool __canExecute() {
			// No condition.
			return true;
		}
		
		/// <summary>
		/// Worth casting only when at least one ally has a debuff to clear; an empty team gives
		/// false.
		/// </summary>
		public override bool canUse(CharacterActions _character) {
			List<GameObject> targets = ISpellIngredient.getTargets(_character.IsEnemy, this.Team);
			foreach (GameObject target in targets) {
				// Each ally is read through its Creature component, and the loop stops at the
				// first one that has a debuff.
				if(target.GetComponent<Creature>().hasDebuffs()) {
					return true;
				}
			}
			return false;
		}
	}
