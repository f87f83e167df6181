using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This is an interface whom knows how to operate with Creature instances.
/// It give us the
///   - playing animation or anims
///   - the spells ingredients
/// </summary>
public abstract class CharacterActions : MonoBehaviour 
{
	// Result of the cast
	public enum ECastResult
	{
		CAN_CAST,	// The spell can be cast
		RESISTED,	// The target resisted the spell
		NO_EFFECT	// The spell isn't going to have any effect
	}

	/// <summary>
	/// The numeric values are given explicitly, so reordering the members does not change the value
	/// stored for each timing type.
	/// </summary>
	public enum eTimmingType
	{
		eCastSpell = 0,
		eAttack = 1,
		eSummon = 2,
		eIdle = 3,
		eDie = 4,
		eVictory = 5,
		eMove = 6,
		eReceiveSpell = 7,
	}
	// Attributes
	protected bool mIsPlayingAction = false;
	protected bool mIAmEnemy = false;

	// Much faster to preallocate it once
	protected List<Creature> mTargets = new List<Creature>();

	// Cache the animator
	protected AnimatorManager mAnimator;

	// Cache so we only need to allocate 1
	protected List<GameObject> mAnimPrefabs = new List<GameObject>();

	protected bool mIsInCombat;

	// Times for each type
	protected float SPEED_FOR_CAST_SPELL = 1.0f * GlobalConfiguration.SPEED_MULTIPLIER;
	protected float SPEED_FOR_ATTACK = 1.0f * GlobalConfiguration.SPEED_MULTIPLIER;
	protected float SPEED_FOR_SUMMON = 1.0f * GlobalConfiguration.SPEED_MULTIPLIER;
	protected float SPEED_FOR_IDLE = 1.0f * GlobalConfiguration.SPEED_MULTIPLIER;
	protected float SPEED_FOR_VICTORY = 1.0f * GlobalConfiguration.SPEED_MULTIPLIER;
	protected float SPEED_FOR_DIE = 1.0f * GlobalConfiguration.SPEED_MULTIPLIER;
	protected float SPEED_FOR_MOVE = 1.0f * GlobalConfiguration.SPEED_MULTIPLIER;
	protected float SPEED_FOR_RECEIVE_SPELL = 1.0f * GlobalConfiguration.SPEED_MULTIPLIER;

	public abstract bool IsAvatar { get; }
	public bool IsEnemy { get { return mIAmEnemy; } }
	public bool IsPlayingAction { get { return mIsPlayingAction; } set { mIsPlayingAction = value; } }
	public bool IsInCombat { get { return mIsInCombat; } set { mIsInCombat = value; } }
	public abstract bool IsDead { get; }
	public abstract float MinAttack { get; }
	public abstract float Speed { set; }

	// Times for each type
	public void setTimeForType(eTimmingType _type, float _time)
	{
		switch (_type)
		{
			case eTimmingType.eCastSpell:
				SPEED_FOR_CAST_SPELL = _time * GlobalConfiguration.SPEED_MULTIPLIER;
				break;

			case eTimmingType.eAttack:
				SPEED_FOR_ATTACK = _time * GlobalConfiguration.SPEED_MULTIPLIER;
				break;

			case eTimmingType.eSummon:
				SPEED_FOR_SUMMON = _time * GlobalConfiguration.SPEED_MULTIPLIER;
				break;

			case eTimmingType.eIdle:
				SPEED_FOR_IDLE = _time * GlobalConfiguration.SPEED_MULTIPLIER;
				break;

			case eTimmingType.eVictory:
				SPEED_FOR_VICTORY = _time * GlobalConfiguration.SPEED_MULTIPLIER;
				break;

			case eTimmingType.eDie:
				SPEED_FOR_DIE = _time * GlobalConfiguration.SPEED_MULTIPLIER;
				break;

			case eTimmingType.eMove:
				SPEED_FOR_MOVE = _time * GlobalConfiguration.SPEED_MULTIPLIER;
				break;

			case eTimmingType.eReceiveSpell:
				SPEED_FOR_RECEIVE_SPELL = _time * GlobalConfiguration.SPEED_MULTIPLIER;
				break;
		}
	}

	public float getTimeForType(eTimmingType _type)
	{
		switch (_type)
		{
			case eTimmingType.eCastSpell:
				return SPEED_FOR_CAST_SPELL;

			case eTimmingType.eAttack:
				return SPEED_FOR_ATTACK;

			case eTimmingType.eSummon:
				return SPEED_FOR_SUMMON;

			case eTimmingType.eIdle:
				return SPEED_FOR_IDLE;
				
			case eTimmingType.eVictory:
				return SPEED_FOR_VICTORY;
				
			case eTimmingType.eDie:
				return SPEED_FOR_DIE;
				
			case eTimmingType.eMove:
				return SPEED_FOR_MOVE;
				
			case eTimmingType.eReceiveSpell:
				return SPEED_FOR_RECEIVE_SPELL;
				
			// A type with no stored timing reads as 0.
			default:
				return 0.0f;
		}
	}
	
	/// <summary>
	/// With null targets only this creature's prefab is animated; otherwise every target's prefab
	/// is passed along too. The shared mAnimPrefabs list gets refilled on each call, so it must not
	/// be kept between calls.
	/// </summary>
	public void playAction(List<Creature> _targets, string _action, bool _critical = false, float _speed = 1f, float _offset = 0f, bool _killPreviousActions = false, bool _onlyIfNothingIsPlayed = false)
	{
		// This only logs. An idle request on a dead creature still gets played.
		if (IsDead && _action == "ACTION_IDLE")
			Debug.Log("Trying to idle a dead creature!");

		if (_targets == null)
		{
			ActionsManager.SharedInstance.PlayAction(mAnimator.Prefab, _action, _critical, _speed, _offset, _killPreviousActions, _onlyIfNothingIsPlayed);
		}
		else
		{
            // The list is reused to avoid allocating one per call, so any earlier contents have to
            // be cleared first.
            mAnimPrefabs.Clear();
			foreach(Creature c in _targets)
			{
                mAnimPrefabs.Add(c.mAnimator.Prefab);
			}
            
			ActionsManager.SharedInstance.PlayAction(mAnimator.Prefab, mAnimPrefabs, _action, _critical, _speed, _offset, _killPreviousActions, _onlyIfNothingIsPlayed);
		}
	}

	#region spell procedure generation	
	public abstract bool prepareAttack(float _amount, List<Creature> _targets, ref bool _critical, ref Dictionary<GameObject, List<IReceiver>> _receivers, bool calculateCritical = true);
	public abstract string doAttack(List<Creature> _targets, string _animation, bool _critical, bool _execute);

	// Add spell ingredients to the caster's one
	// This is due to ingredients that remains active forcing changes in xp gain at the end of combat
	public virtual void addActiveIngredient(ISpellIngredient _ingredient) { }
    
	/// <summary>
	/// Filters targets by state. With _alive true only living targets are kept, and with _alive
	/// false only dead ones. When _targets is null, mTargets keeps whatever the previous call left
	/// in it.
	/// </summary>
	public string castSpell(List<Creature> _targets, bool _execute = true, bool _alive = true)
	{
        if (_targets != null)
        {
            mTargets.Clear();
				foreach (Creature c in _targets)
				{
					// The XOR is true only when the wanted state and the dead state differ, so
					// true ^ false keeps living targets and false ^ true keeps dead ones.
					if (_alive ^ c.IsDead)
						mTargets.Add (c);
				}
			}
	        
		if (_execute)
		{
			// Marks the creature busy before the cast animation is queued. The shown code has
			// nothing that resets it.
			mIsPlayingAction = true;

			// Play the action
            playAction(mTargets, "ACTION_CAST", false, SPEED_FOR_CAST_SPELL, 0, true);
		}

		// The action name is returned even when _execute is false, so callers can find out the
		// animation without playing it.
		return "ACTION_CAST";
	}
	
	// can cast from _caster to _target with _spell
	private ECastResult __canCast(Creature _target, ISpellIngredient _spell, bool _calculateAccuracyResistance = true)
	{
		// * Check for accuracy and resistance before the probability!

		ECastResult result = ECastResult.NO_EFFECT;

		// always cast to avatar
        if (IsAvatar)
            result = ECastResult.CAN_CAST;
        
		// Check for accuracy vs resistance
		else if (_spell.Family == ISpellIngredient.eFamily.E_BUFF_NEGATIVE && _calculateAccuracyResistance)
		{
			// Assumes every non-avatar caster is a Creature; the cast throws for any other
			// subclass.
			Creature caster = (Creature) this;

			// For cheks
			float targetResistance = _target.getResistanceStatWithIncrement() + _target.getResistanceValue();	
			float callerAccuracy = caster.getAccuracyStatWithIncrement() + caster.getAccuracyValue();
			float minAccuracyResistance = GlobalVariablesManager.Instance.ResistanceAccuracy;

			// Difference and verifications
			float difference = targetResistance - callerAccuracy;
			if (difference < 0)
				difference = minAccuracyResistance;
			else if (difference < minAccuracyResistance)
				difference = minAccuracyResistance;

			// Check
			float drawValue = Random.Range (0f, 1f);
			// A draw above the resist chance lets the spell through. With a chance of 0.2, about
			// 80% of casts get past this step.
			if (drawValue > difference)
				result = ECastResult.CAN_CAST;
			else
				result = ECastResult.RESISTED;
		}
		else
			result = ECastResult.CAN_CAST;

        // Evaluated only when the first step passes, so a resisted cast never also rolls its
        // probability.
        if (result == ECastResult.CAN_CAST)
        {
            // Check for the probability
            float drawValue = Random.Range(0f, 1f);

            // A spell with Probability 0 or below never takes effect. Probability 1 always does,
            // because the draw is at most 1.
            if (_spell.Probability > 0 && drawValue <= _spell.Probability)
            {
                result = ECastResult.CAN_CAST;
            }
            else
            {
                result = ECastResult.NO_EFFECT;
            }
        }

		return result;
	}


	// Clean a bad status
	public bool prepareCastClean(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
    {
		bool foundTarget = false;
        // Every prepareCast method refills the shared mTargets list, so none of them may be nested
        // inside another's target loop.
        if (_targets != null && _spell != null)
        {
            mTargets.Clear();
			foreach (Creature c in _targets)
			{
				if (!c.IsDead)
					mTargets.Add (c);
			}

            if (mTargets.Count == 0)
            {
                return false;
            }

			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverClean(target, spellIngredient));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}

				// Set that we found at least 1 target
				foundTarget = true;
			}
		}

		return foundTarget;
	}

	// Heal a creature
	public bool prepareCastHeal(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		if (_targets != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				if (!c.IsDead)
					mTargets.Add (c);
			}

			if (mTargets.Count == 0)
            {
                return false;
            }

			foreach (Creature target in mTargets)
			{
                // We need to update the values
                SpellIngredientCastPositiveHeal spellIngredientCastPositiveHeal = (SpellIngredientCastPositiveHeal)_spell.clone();
                // Values are computed per caster and target pair before the roll, so each receiver
                // carries its own amount.
                spellIngredientCastPositiveHeal.UpdateValues(this, target);

				// Create a copy of the spell
				ISpellIngredient spellIngredient = spellIngredientCastPositiveHeal;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverHeal(target, spellIngredient));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}

				// Set that we found at least 1 target
				foundTarget = true;
			}
		
		}
		return foundTarget;
	}

	// Revive a creature
	public bool prepareCastRevive(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		if (_targets != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				if (c.IsDead)
					mTargets.Add (c);
			}

			if (mTargets.Count == 0)
            {
                return false;
            }
			foreach (Creature target in mTargets)
			{
				// Copy spell and calculate life to revive postcalcule the amount of spell
				ISpellIngredient spellIngredient = _spell.clone ();
				// Amount is a fraction of maximum life. For example, 0.5 on a target with
				// TotalLife 800 revives with 400.
				spellIngredient.Amount = _spell.Amount * target.TotalLife;

				// Bug check, prevents the AI from trying to heal itself when it is dead
				if (target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					// reset values for resurrection
					target.prepareToRevive();
					_receivers[this.gameObject].Add(new ReceiverRevive(target, spellIngredient));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}

				// Set that we found at least 1 target
				foundTarget = true;
			}
		}

		return foundTarget;

	}

	// Attack with
	public bool prepareCastAttack(List<Creature> _targets, bool _isRival, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive and doesn't have immune or similar
				if (!c.IsDead && !c.hasImmune())
				{
					mTargets.Add (c);
				}
			}

			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;

			// Skipping immune targets here means an immune creature is neither resisted nor
			// counted.
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, spellIngredient.isNegative ? "ACTION_RECEIVE_ATTACK_DEBUF" : "ACTION_RECEIVE_ATTACK_BUF" , false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}

				// Set that we found at least 1 target
				foundTarget = true;
			}
		}

		return foundTarget;
	}

	// Defense with
	public bool prepareCastDefense(List<Creature> _targets, bool _isRival, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive and doesn't have immune or similar
				if (!c.IsDead && !c.hasImmune())
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, spellIngredient.isNegative ? "ACTION_RECEIVE_DEFENSE_DEBUF" : "ACTION_RECEIVE_DEFENSE_BUF" , false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}

				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Speed with
	public bool prepareCastSpeed(List<Creature> _targets, bool _isRival, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive and doesn't have immune or similar
				if (!c.IsDead && !c.hasImmune())
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, spellIngredient.isNegative ? "ACTION_RECEIVE_SPEED_DEBUF" : "ACTION_RECEIVE_SPEED_BUF" , false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}

				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Shield
	public bool prepareCastShield(List<Creature> _targets, bool _isRival, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
                SpellIngredientBuffPositiveShield spellIngredient = (SpellIngredientBuffPositiveShield)_spell.clone();

                // We need to update the values
                spellIngredient.UpdateValues(this, target);

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;
				
				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
                    _receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_SHIELD", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Confuse
	public bool prepareCastConfuse(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive and doesn't have immune or similar
				if (!c.IsDead && !c.hasImmune())
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_CONFUSE", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Taunt
	public bool prepareCastTaunt(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		// Avatars cannot taunt, because the taunt points at the caster as a Creature.
		if (IsAvatar)
			return false;

		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive and doesn't have immune or similar
				if (!c.IsDead && !c.hasImmune())
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();
				// The taunt stores the caster, so affected targets are tied to this creature.
				spellIngredient.TargetCharacter = (Creature) this;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_TAUNT", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}

	// Regen
	public bool prepareCastRegen(List<Creature> _targets, bool _isRival, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_REGEN", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}

	// Poison
	public bool prepareCastPoison(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive and doesn't have immune or similar
				if (!c.IsDead && !c.hasImmune())
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_POISON", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}

	// Elemental Attack with
	public bool prepareCastElementalAttack(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_ATTACK_ELEMENTAL", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}

	// Elemental Defense with
	public bool prepareCastElementalDefense(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_DEFENSE_ELEMENTAL", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}

	// Freeze a creature
	public bool prepareCastFreeze(List<Creature> _targets, ISpellIngredient _spell, bool _all, string _animation, ref Dictionary<GameObject, List<IReceiver>> _receivers, bool _cleanPreviousActions = false)
	{
		bool foundTarget = false;

		if (_targets != null && _spell != null)
		{
			// Retrieve the valid targets
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				if (!c.IsDead && !c.hasImmune ())
				{
					mTargets.Add(c);
				}
			}
			
			// Check that we have found at least one target
			if (mTargets.Count == 0)
			{
				return false;
			}
			
			// Execute the action once per target
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				//if its a boss the spell will never work
				ECastResult canCast = target.IsBoss ? ECastResult.RESISTED : __canCast (target, _spell);

				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell apply it
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());

					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, _animation, _cleanPreviousActions));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}

				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		

		return foundTarget;
	}

	// Blind a creature
	public bool prepareCastBlind(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;

		if (_targets != null && _spell != null)
		{
			// Retrieve the valid targets
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				if (!c.IsDead && !c.hasImmune())
				{
					mTargets.Add(c);
				}
			}
			
			// Check that we have found at least one target
			if (mTargets.Count == 0)
			{
				return false;
			}
			
			// Execute the action once per target
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell apply it
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());

					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_BLIND", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}

				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		
		return foundTarget;
	}

	// Bomb
	public bool prepareCastBomb(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive and doesn't have immune or similar
				if (!c.IsDead && !c.hasImmune())
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();
                // Damage scales with the caster's minimum attack and is stored as a negative
                // amount. For example, 2.0 with MinAttack 50 gives -100.
                spellIngredient.Amount = - _spell.Amount * MinAttack;

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_BOMB", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Explode
	public bool prepareCastExplode(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();
                spellIngredient.Amount = _spell.Amount;

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				// Don't calculate resistance/accuracy, this kills the user to let the other creature to survive at 1HP for AI
				ECastResult canCast = __canCast (target, _spell, false);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverExplode(target, spellIngredient));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
    
	// Sacrifice
	public bool prepareCastSacrifice(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();
                // Loss is a fraction of maximum life, stored as a negative amount. For example,
                // 0.3 with TotalLife 1000 gives -300.
                spellIngredient.Amount = - _spell.Amount * target.TotalLife;

                // Special case ... this value should not be killed with the given range ... be smart!
                if (_spell.Amount * target.TotalLife >= target.Life)
                {
                    spellIngredient.Amount = -(target.Life - 1);
                }

                if ((Creature)this == target)
                spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverSacrifice(target, spellIngredient));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
    
	// MatchHP
	public bool prepareCastMatchHP(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{				
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;

			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();
				// Amount is the change that moves current life to a fraction of maximum life. For
				// example, 0.5 with TotalLife 1000 and Life 700 gives -200, and with Life 300 it
				// gives +200.
				spellIngredient.Amount = target.TotalLife * _spell.Amount - target.Life;

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverMatchHP(target, spellIngredient));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}

				// Set that we found at least 1 target
				foundTarget = true;
			}
		}

		return foundTarget;
	}

	// Fill bar
	public bool prepareCastFillBar(List<Creature> _targets, bool _isNegative, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverFillUnfillBar(target, spellIngredient, _isNegative ? "ACTION_RECEIVE_UNFILL_BAR" : "ACTION_RECEIVE_FILL_BAR"));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Activate cooldown
	public bool prepareCastActivateCooldown(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverActivateCooldown(target, _spell));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Increase cooldown
	public bool prepareCastIncreaseCooldown(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers, int _turns)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverIncreaseCooldown(target, _spell, _turns));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Reset cooldown
	public bool prepareCastResetCooldown(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResetCooldown(target, _spell));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Decrease cooldown
	public bool prepareCastDecreaseCooldown(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers, int _turns)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverDecreaseCooldown(target, _spell, _turns));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Return
	public bool prepareCastReturn(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverReturn(target));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Avoid Damage
	public bool prepareCastAvoidDamage(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_AVOID_DAMAGE", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Avoid Death
	public bool prepareCastAvoidDeath(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_AVOID_DEATH", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Transfer debuff
	public bool prepareCastTransferDebuff(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		if (IsAvatar)
            return false;

        bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverTransferDebuff(target, (Creature) this, spellIngredient));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Steal buff
	public bool prepareCastStealBuff(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		if (IsAvatar)
			return false;
		
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverStealBuff(target, (Creature) this, spellIngredient));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}

	// Block buff
	public bool prepareCastBlockBuff(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		if (IsAvatar)
			return false;
		
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive and doesn't have immune or similar
				if (!c.IsDead && !c.hasImmune())
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_BLOCK_BUFF", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}

	// Block heal
	public bool prepareCastBlockHeal(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		if (IsAvatar)
			return false;
		
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive and doesn't have immune or similar
				if (!c.IsDead && !c.hasImmune())
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_BLOCK_HEAL", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Block revive
	public bool prepareCastBlockRevive(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		if (IsAvatar)
			return false;
		
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive and doesn't have immune or similar
				if (!c.IsDead && !c.hasImmune())
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_BLOCK_REVIVE", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}

	// Mark
	public bool prepareCastMark(List<Creature> _targets, bool _isRival, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive and doesn't have immune or similar
				if (!c.IsDead && !c.hasImmune())
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, spellIngredient.isNegative ? "ACTION_RECEIVE_PROTECTIVE_MARK" : "ACTION_RECEIVE_HUNTING_MARK", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Purge
	public bool prepareCastPurge(List<Creature> _targets, bool _toOpponents, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();
				// Amount carries only the direction: 1 when _toOpponents is true, -1 otherwise.
				// The spell's own amount gets overwritten.
				spellIngredient.Amount = (_toOpponents ? 1.0f : -1.0f);

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverPurge(target, spellIngredient));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Duration buffs
	public bool prepareCastIncreaseBuffDuration(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();
				
				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverIncreaseBuffDuration(target, spellIngredient));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Duration debuffs
	public bool prepareCastIncreaseDebuffDuration(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();
				
				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverIncreaseDebuffDuration(target, spellIngredient));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Mute
	public bool prepareCastMute(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive and doesn't have immune or similar
				if (!c.IsDead && !c.hasImmune())
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_MUTE", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Critical chance
	public bool prepareCastCriticalChance(List<Creature> _targets, bool _isRival, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive and doesn't have immune or similar
				if (!c.IsDead && !c.hasImmune())
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, spellIngredient.isNegative ? "ACTION_RECEIVE_CRITICAL_CHANCE_DEBUF" : "ACTION_RECEIVE_CRITICAL_CHANCE_BUF", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Critical damage
	public bool prepareCastCriticalDamage(List<Creature> _targets, bool _isRival, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive and doesn't have immune or similar
				if (!c.IsDead && !c.hasImmune())
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, spellIngredient.isNegative ? "ACTION_RECEIVE_CRITICAL_DAMAGE_DEBUF" : "ACTION_RECEIVE_CRITICAL_DAMAGE_BUF" , false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Phoenix Soul
	public bool prepareCastPhoenixSoul(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_PHOENIX_SOUL", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Immune
	public bool prepareCastImmune(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_IMMUNE", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}

	// Immune to X
	public bool prepareCastImmuneToX(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_IMMUNE_TO_X", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Invicible
	public bool prepareCastInvicible(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_INVICIBLE", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Accuracy
	public bool prepareCastAccuracy(List<Creature> _targets, bool _isRival, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive and doesn't have immune or similar
				if (!c.IsDead && !c.hasImmune())
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, spellIngredient.isNegative ? "ACTION_RECEIVE_ACCURACY_DEBUF" : "ACTION_RECEIVE_ACCURACY_BUF" , false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Resistance
	public bool prepareCastResistance(List<Creature> _targets, bool _isRival, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive and doesn't have immune or similar
				if (!c.IsDead && !c.hasImmune())
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, spellIngredient.isNegative ? "ACTION_RECEIVE_RESISTANCE_DEBUF" : "ACTION_RECEIVE_RESISTANCE_BUF", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Poison Mail
	public bool prepareCastPoisonMail(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_POISON_MAIL", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Reflect Damage
	public bool prepareCastReflectDamage(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_REFLECT_DAMAGE", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Blow
	public bool prepareCastBlow(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();
                spellIngredient.Amount = _spell.Amount;

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBlow(target, spellIngredient));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Thorn Mail
	public bool prepareCastThornMail(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_THORN_MAIL", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Increase healing effects
	public bool prepareCastIncreaseHealingEffects(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_INCREASE_HEALING_EFFECTS", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Steal bar
	public bool prepareCastStealBar(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverStealBar(target, spellIngredient, this));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Chance for rec rival rist
	public bool prepareChanceReceiveCritical(List<Creature> _targets, bool _isRival, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, spellIngredient.isNegative ? "ACTION_RECEIVE_CHANCE_CRITICAL_DAMAGE_DEBUF" : "ACTION_RECEIVE_CHANCE_CRITICAL_DAMAGE_BUF", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Life Steal Instant
	public bool prepareCastLifeStealInstant(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null && !IsAvatar)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}

			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;

			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();
				// Amount is a multiplier on the caster's total attack. For example, 0.4 with
				// attack 250 gives 100.
				spellIngredient.Amount *= ((Creature) this).getTotalAttack ();
				spellIngredient.TargetCharacter = (Creature) this;

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverLifeStealInstant(this, target, spellIngredient));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Life Steal
	public bool prepareCastLifeSteal(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null && !IsAvatar)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();
				spellIngredient.Amount *= ((Creature) this).getTotalAttack ();
				spellIngredient.TargetCharacter = (Creature) this;

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_LIFE_STEAL", false));
				}
				else if (canCast == ECastResult.RESISTED)
				{
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverResisted(target));
				}
				
				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Human Shield
	public bool prepareCastHumanShield(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null && !IsAvatar)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();
				spellIngredient.TargetCharacter = (Creature) this;

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				// A RESISTED result is dropped with no receiver, yet the target still counts as
				// found.
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_HUMAN_SHIELD", false));
				}

				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	
	// Counter attack
	public bool prepareCastCounterAttack(List<Creature> _targets, ISpellIngredient _spell, ref Dictionary<GameObject, List<IReceiver>> _receivers)
	{
		bool foundTarget = false;
		// Check if we have something to do
		if (_targets != null && _spell != null && !IsAvatar)
		{
			mTargets.Clear();
			foreach (Creature c in _targets)
			{
				// Check that the target is alive
				if (!c.IsDead)
				{
					mTargets.Add (c);
				}
			}
			
			// Check that we have at least one target
			if (mTargets.Count == 0)
				return false;
			
			foreach (Creature target in mTargets)
			{
				// Create a copy of the spell
				ISpellIngredient spellIngredient = _spell.clone ();
				spellIngredient.TargetCharacter = (Creature) this;

				// Bug preventer
				if(target == this)
					spellIngredient.CanSubstractOnThisTurn = false;

				// Check if the target can receive the spell
				ECastResult canCast = __canCast (target, _spell);
				if (canCast == ECastResult.CAN_CAST)
				{
					// If it can receive the spell, add a receiver for this spell
					if (!_receivers.ContainsKey(this.gameObject))
						_receivers.Add(this.gameObject, new List<IReceiver>());
					_receivers[this.gameObject].Add(new ReceiverBuffDebuff(target, spellIngredient, "ACTION_RECEIVE_COUNTER_ATTACK", false));
				}

				// Set that we found at least 1 target
				foundTarget = true;
			}
		}
		
		return foundTarget;
	}
	#endregion

	/// <summary>
	/// Returns the prefab to x = 0 and z = 0 while keeping its height, then clears any queued
	/// animation actions.
	/// </summary>
	public void resetActions() {
		Vector3 v = mAnimator.Prefab.transform.localPosition;
		v.x = v.z = 0f;
		mAnimator.Prefab.transform.localPosition = v;
		mAnimator.Prefab.GetComponent<AEEventsController>().CleanActions();
	}
}
