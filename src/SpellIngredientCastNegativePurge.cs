/*
 * Builds and runs an instant, non-groupable ingredient aimed at the rival team, usable only while
 * some rival carries a buff. getValidIngredient accepts only the purge name with an all,
 * all-minus-one, one or random target. __configure reads the amount. At cast time __getReceivers
 * asks the launcher's prepareCastPurge for receivers. __executeIngredient and getAction then call
 * castSpell on the same mAction.mTargets.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellIngredientCastNegativePurge : ISpellIngredient
{
		//.....
		//	STATIC INTERFACE
	
		public static readonly string sName = "purge";
	
		//.....
		//	PROPERTIES
		
		public override ISpellIngredient.eTeam Team { get { return ISpellIngredient.eTeam.E_RIVAL; } }
		public override ISpellIngredient.eType Type { get { return ISpellIngredient.eType.E_PURGE; } }
		public override ISpellIngredient.eUpdateType UpdateType { get { return ISpellIngredient.eUpdateType.E_INSTANT; } }
		
		public override bool Groupable { get { return false; } }
		public override bool KeepOnlyLatest { get { return true; } }
		
		public override string Name { get { return sName; } }
		public override ISpellIngredient.eFamily Family { get { return ISpellIngredient.eFamily.E_CAST_NEGATIVE; } }
		
		public override string TIDFeedbackText { get { return "TID_BATTLE_TEXT_PURGE"; } }
		
		private SpellIngredientCastNegativePurge() {}
		
		private SpellIngredientCastNegativePurge(ISpellIngredient.TIngredient _ingredient) {
			mTarget = _ingredient.TargetEnum;
		}
		
		/// <summary>
		/// Returns null on a name other than sName, or on a target outside the four listed kinds.
		/// Self targets are not among them.
		/// </summary>
		public static ISpellIngredient getValidIngredient(bool _asAvatar, ISpellIngredient.TIngredient _ingredient) {
			if (_ingredient.Type != SpellIngredientCastNegativePurge.sName) {
				return null;
			}
			
			if ( !ISpellIngredient.__checkTargetsOr(_ingredient.TargetEnum,
					ISpellIngredient.TIngredient.eTarget.E_ALL,
					ISpellIngredient.TIngredient.eTarget.E_ALL_MINUS_ONE,
					ISpellIngredient.TIngredient.eTarget.E_ONE,
					ISpellIngredient.TIngredient.eTarget.E_RANDOM) ) {
				return null;
			}
			
			return new SpellIngredientCastNegativePurge(_ingredient);
		}
		
		/// <summary>
		/// Without an amount parameter this returns false. With one, the parsed number goes through
		/// __updateAmount with the skill-ups, then the method returns true.
		/// </summary>
		protected override bool __configure(string[] _params, List<ISpellIngredientSkillUp> _skillUps) {
			string value = FileUtils.getParam(_params, "amount");
			if (value != string.Empty) {
				mAmount = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
				
				__updateAmount(_skillUps);
				return true;
			}
			return false;
		}
		
		public override ISpellIngredient clone() {
			SpellIngredientCastNegativePurge ingredient = new SpellIngredientCastNegativePurge();
			return __clone(ingredient);
		}
		
		protected override void __getReceivers(ref Dictionary<GameObject, List<IReceiver>> _receivers) {
			// Team always returns E_RIVAL, so the second argument here is always true.
			mAction.mLauncher.prepareCastPurge(mAction.mTargets, Team == ISpellIngredient.eTeam.E_RIVAL, this, ref _receivers);
		}
		
		protected override void __executeIngredient() {
			mAction.mLauncher.castSpell(mAction.mTargets);
		}
		
		/// <summary>
		/// Uses the same castSpell call as execution, with false added, and returns the resulting
		/// string.
		/// </summary>
		public override string getAction() {
			return mAction.mLauncher.castSpell(mAction.mTargets, false);
		}
		
		protected override bool __canExecute() {
			// No condition.
			return true;
		}
		
		/// <summary>
		/// Rivals are checked for buffs rather than debuffs. The first buffed creature gives true,
		/// and no rivals or no buffs give false.
		/// </summary>
		public override bool canUse(CharacterActions _character) {
			List<GameObject> targets = ISpellIngredient.getTargets(_character.IsEnemy, this.Team);
			foreach (GameObject target in targets) {
				if(target.GetComponent<Creature>().hasBuffs()) {
					return true;
				}
			}
			return false;
		}
	}
