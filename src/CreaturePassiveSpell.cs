/*
 * Holds a spell whose use depends on launch conditions taken from the definition node's "launch"
 * value, split on ';' into entries of the form name or name:value. The constructor loads
 * skill-ups, ingredients and these entries. isExecutable checks every entry against the launcher
 * and the next target, and also rejects the spell when a non-permanent ingredient does not apply
 * to the launcher. clone builds a new instance through the parameterless constructor and copies
 * the image path, text IDs, ingredients, skill-ups and condition strings into it.
 */
using UnityEngine;

using System;
using System.Globalization;

/// <summary>
/// Class to use with some launch condition spell.
/// </summary>
public class CreaturePassiveSpell : CreatureSpell
{
	// Enum ---------------------------------------
	public enum eTrigger
	{
		ONCE = 0,
		ALWAYS,
	}
	// Enum ---------------------------------------
	
	// Attributes ----------------------------------------------
	protected string[] mLaunchConditions;
	protected eTrigger mTrigger;
	// Attributes ----------------------------------------------
	
	public CreaturePassiveSpell()
	{
	
	}
	
	public CreaturePassiveSpell(string _imgPath, DefinitionNode _defNode, string _skillUpsSku) : base(_imgPath)
	{
		this.__addSkillUps(true, _skillUpsSku);
		this.__addIngredients(false, _defNode);
		// __addLaunchConditions always leaves a non-null array, which is empty when the node has
		// no "launch" value.
		this.__addLaunchConditions(_defNode);
	}
	
	/// <summary>
	/// Determines whether this instance is executable at the specified condition, launcher and nextTarget.
	/// </summary>
	/// <returns><c>true</c> if this instance is executable the specified condition launcher nextTarget; otherwise, <c>false</c>.</returns>
	/// <param name="condition">Condition.</param> Launch condition to check
	/// <param name="launcher">Launcher.</param> Creature who casts the skill
	/// <param name="nextTarget">Next target.</param> Creature who will be affected
	public bool isExecutable(Spell.eLaunchCondition condition, Creature launcher, Creature nextTarget = null)
	{
		// Starts true only when at least one entry exists, so a spell with no launch conditions is
		// never executable. Later checks can only set it to false, which means every entry must
		// pass.
		bool executable = this.mLaunchConditions.Length > 0;
		foreach(string launch in this.mLaunchConditions)
		{
			// For example, "TARGET_HP_BELOW:0.5" gives the name "TARGET_HP_BELOW" and the value
			// "0.5". An entry without ':' keeps an empty value, and anything after a second ':' is
			// ignored.
			string[] splittedCondition = launch.Split(':');
			string conditionName = splittedCondition[0];
			string conditionValue = string.Empty;
			if(splittedCondition.Length > 1)
				conditionValue = splittedCondition[1];

			Spell.eLaunchCondition evaluatedCondition = Spell.strToLaunchCondition(conditionName);
			switch(evaluatedCondition)
			{
				// In the buff/debuff cases, a missing creature fails the check, and the value is
				// passed as the buff or debuff name to look for.
				case Spell.eLaunchCondition.TARGET_HAS_BUFF_DEBUFF:
					if(nextTarget == null)
						executable = false;
					else if (!nextTarget.hasBuffs(conditionValue) && !nextTarget.hasDebuffs(conditionValue))
						executable = false;
					break;
				case Spell.eLaunchCondition.SELF_HAS_BUFF_DEBUFF:
					if(launcher == null)
						executable = false;
					else if (!launcher.hasBuffs(conditionValue) && !launcher.hasDebuffs(conditionValue))
						executable = false;
					break;
				case Spell.eLaunchCondition.TARGET_HAS_BUFF:
					if(nextTarget == null)
						executable = false;
					else if (!nextTarget.hasBuffs(conditionValue))
						executable = false;
					break;
				case Spell.eLaunchCondition.SELF_HAS_BUFF:
					if(launcher == null)
						executable = false;
					else if (!launcher.hasBuffs(conditionValue))
						executable = false;
					break;
				case Spell.eLaunchCondition.TARGET_HAS_DEBUFF:
					if(nextTarget == null)
						executable = false;
					else if (!nextTarget.hasDebuffs(conditionValue))
						executable = false;
					break;
				case Spell.eLaunchCondition.SELF_HAS_DEBUFF:
					if(launcher == null)
						executable = false;
					else if (!launcher.hasDebuffs(conditionValue))
						executable = false;
					break;
				// The HP cases compare Life/TotalLife with the parsed value. With
				// TARGET_HP_BELOW:0.5, a target at 30 of 100 gives 0.3 and passes, while one at 80
				// fails. A ratio exactly equal to the value passes both ABOVE and BELOW. The
				// invariant culture makes '.' the decimal separator.
				case Spell.eLaunchCondition.TARGET_HP_ABOVE:
					if(nextTarget == null)
						executable = false;
					else if (nextTarget.Life/nextTarget.TotalLife < float.Parse(conditionValue, CultureInfo.InvariantCulture))
						executable = false;
					break;
				case Spell.eLaunchCondition.TARGET_HP_BELOW:
					if(nextTarget == null)
						executable = false;
					else if (nextTarget.Life/nextTarget.TotalLife > float.Parse(conditionValue, CultureInfo.InvariantCulture))
						executable = false;
					break;
				case Spell.eLaunchCondition.SELF_HP_ABOVE:
					if(launcher == null)
						executable = false;
					else if (launcher.Life/launcher.TotalLife < float.Parse(conditionValue, CultureInfo.InvariantCulture))
						executable = false;
					break;
				case Spell.eLaunchCondition.SELF_HP_BELOW:
					if(launcher == null)
						executable = false;
					else if (launcher.Life/launcher.TotalLife > float.Parse(conditionValue, CultureInfo.InvariantCulture))
						executable = false;
					break;
				// Any other condition is an event, and it passes only when it equals the condition
				// this call is evaluating.
				default:
					if(!evaluatedCondition.Equals(condition))
						executable = false;
					break;
			}
		}
		
		foreach(ISpellIngredient ingredient in this.SpellIngredients)
		{
			// Only 'once' spells care about removing buff/debuff
			if(!ingredient.Permanent && !ingredient.appliesTo(launcher))
				executable = false;
		}
		
		return executable;
	}
	
	/// <summary>
	/// Returns a copy of the current instance
	/// </summary>
	/// <returns>The clone.</returns>
	public CreaturePassiveSpell clone()
	{
		// The parameterless constructor leaves every field at its default, so each field the clone
		// needs is copied explicitly below.
		CreaturePassiveSpell cloned = new CreaturePassiveSpell();
		cloned.mImagePath = this.mImagePath;
		
		cloned.mNameTID = this.mNameTID;
		cloned.mDescriptionTID = this.mDescriptionTID;
		this.__setIngredients(cloned);
		this.__setSkillUps(cloned);
		
		this.__setLaunchConditions(cloned);
		
		return cloned;
	}

	private void __setLaunchConditions(CreaturePassiveSpell cloned)
	{
		// Builds a new array so that later changes to either instance's array do not reach the
		// other.
		cloned.mLaunchConditions = new string[this.mLaunchConditions.Length];
		for(int i = 0; i < this.mLaunchConditions.Length; ++i)
		{
			cloned.mLaunchConditions[i] = this.mLaunchConditions[i];
		}
	}

	private void __addLaunchConditions(DefinitionNode _defNode)
	{
		string launchConditions = _defNode.Get("launch");
		if(!string.IsNullOrEmpty(launchConditions))
		{
			string[] splitted = launchConditions.Split(';');
			this.mLaunchConditions = new string[splitted.Length];
			for(int i = 0; i < splitted.Length; ++i)
			{
				this.mLaunchConditions[i] = splitted[i];
			}
		}
		else
		{
			// The empty array keeps isExecutable and clone working on a node with no "launch"
			// value.
			this.mLaunchConditions = new string[0];
		}
	}
}
