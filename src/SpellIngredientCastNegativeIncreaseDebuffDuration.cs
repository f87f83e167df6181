/*
 * Builds and runs an instant, non-groupable ingredient aimed at the rival team, usable only while
 * some rival has a debuff. getValidIngredient turns a parsed ingredient into an instance only for
 * the increaseDebuffDuration name and one of four target kinds. __configure then reads the amount
 * parameter. When cast, __getReceivers hands mAction.mTargets and this ingredient to the
 * launcher's prepareCastIncreaseDebuffDuration. __executeIngredient and getAction both call
 * castSpell on those same targets. mAction must be set before any of these three run, since each
 * reads mLauncher and mTargets from it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientCastNegativeIncreaseDebuffDuration : ISpellIngredient
{
		//.....
		//	STATIC INTERFACE
	
		public static readonly string sName = "increaseDebuffDuration";
	
		//.....
		//	PROPERTIES
		
		public override ISpellIngredient.eTeam Team { get { return ISpellIngredient.eTeam.E_RIVAL; } }
		public override ISpellIngredient.eType Type { get { return ISpellIngredient.eType.E_INCREASE_DEBUFF_DURATION; } }
		public override ISpellIngredient.eUpdateType UpdateType { get { return ISpellIngredient.eUpdateType.E_INSTANT; } }
		
		public override bool Groupable { get { return false; } }
		public override bool KeepOnlyLatest { get { return true; } }
		
		public override string Name { get { return sName; } }
		public override ISpellIngredient.eFamily Family { get { return ISpellIngredient.eFamily.E_CAST_NEGATIVE; } }
		
		public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_INCREASE_DEBUFF_DURATION"; } }
		
		private SpellIngredientCastNegativeIncreaseDebuffDuration() {}
		
		private SpellIngredientCastNegativeIncreaseDebuffDuration(ISpellIngredient.TIngredient _ingredient) {
			mTarget = _ingredient.TargetEnum;
		}
		
		/// <summary>
		/// Null means rejection, first for a name other than sName, then for a target outside
		/// E_ALL, E_ALL_MINUS_ONE, E_ONE and E_RANDOM. For example, an E_SELF target with the right
		/// name still returns null.
		/// </summary>
		public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient) {
			if (_ingredient.Type != SpellIngredientCastNegativeIncreaseDebuffDuration.sName) {
				return null;
			}
			
			if ( !ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum,
					ISpellIngredient.TIngredient.eTarget.E_ALL,
					ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_ONE,
					ISpellIngredient.TIngredient.eTarget.E_ONE,
					ISpellIngredient.TIngredient.eTarget.E_RANDOM) ) {
				return null;
			}
			
			return new SpellIngredientCastNegativeIncreaseDebuffDuration(_ingredient);
		}
		
		/// <summary>
		/// A missing amount returns false and leaves mAmount as it was. Otherwise the parsed value
		/// is stored and then passed through __updateAmount with the skill-ups before returning
		/// true.
		/// </summary>
		protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps) {
			string value = FileUtils.getParam(_params, "amount");
			if (value != string.Empty) {
				// float.Parse uses the invariant culture and throws on text that is not a number.
				mAmount = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
				
				__updateAmount(_skillUps);
				return true;
			}
			return false;
		}
		
		public override ISpellIngredient clone() {
			SpellIngredientCastNegativeIncreaseDebuffDuration ingredient = new SpellIngredientCastNegativeIncreaseDebuffDuration();
			return __clone(ingredient);
		}
		
		protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
			mAction.mLauncher.prepareCastIncreaseDebuffDuration(mAction.mTargets, this, ref _receivers);
		}
		
		protected override void __executeIngredient() {
			mAction.mLauncher.castSpell(mAction.mTargets);
		}
		
		/// <summary>
		/// Makes the same castSpell call as __executeIngredient, but with false as the second
		/// argument, and returns the launcher's string.
		/// </summary>
		public override string getAction() {
			return mAction.mLauncher.castSpell(mAction.mTargets, false);
		}
		
		protected override bool __canExecute() {
			// No condition.
			return true;
		}
		
		/// <summary>
		/// Team is E_RIVAL, so getTargets is asked for the side opposing the caster's IsEnemy flag.
		/// The first creature with a debuff returns true, and an empty list returns false.
		/// </summary>
		public override bool canUse(CharacterActions _character) {
			List<GameObject> targets = ISpellIngredient.getTargets(_character.IsEnemy, this.Team);
			foreach (GameObject target in targets) {
				if(target.GetComponent<Creature>().hasDebuffs()) {
					return true;
				}
			}
			return false;
		}
	}
