/*
 * Avatar is the player-side character component: the static configure call runs __create, which
 * sets the enemy flag, builds the spell list, hides child canvases and loads an animator prefab
 * with body parts and colours. __create then parents itself under that prefab, registers with the
 * scene's turn order and, for non-enemies only, spawns a progress-bar canvas. Attack, idle, summon
 * and victory calls play named actions through playAction; those that set mIsPlayingAction let
 * Update poll ActionsManager and fall back to idle once no action is reported for the prefab.
 * OnDestroy releases the animator and the canvas.
 */
using System.Collections.Generic;
using UnityEngine;

public class Avatar : CharacterActions {
	
	/// <summary>
	/// _go must already carry an Avatar component; this static entry forwards every argument to
	/// that instance's __create.
	/// </summary>
	public static void configure(Scene _gameScene, GameObject _go, bool _isEnemy, bool bIsPopupModel, AvatarManager.eGenre _genre, int _visual, int _head, int _hair, Color _eyesColor, Color _hairColor, Color _skinColor, Color _secondaryColor)
	{
		_go.GetComponent<Avatar>().__create(_gameScene,_isEnemy, bIsPopupModel, _genre, _visual, _head, _hair, _eyesColor, _hairColor, _skinColor, _secondaryColor);
	}
	
	public bool		Updating
	{
		get
		{
			// Reads mAnimator.Prefab, so this is only meaningful after __create has loaded the
			// animator.
			return ActionsManager.SharedInstance.GetCurrentPlayingAction(mAnimator.Prefab, null) != null;
		}
	}
	
	public AnimatorManager Anim
	{
		get
		{
			return mAnimator;
		}
	}
	
	public override bool IsAvatar
	{
		get
		{
			return true;
		}
	}
	
	public override bool IsDead
	{
		get
		{
			return false;
		}
	}
	
	public override float MinAttack
	{
		get
		{
			// Taken from the shared AvatarManager, so every Avatar instance reports the same
			// value.
			return AvatarManager.Instance.MinAttack;
		}
	}
	
	public override float Speed
	{
		set
		{
		}
	}
	
	/// <summary>
	/// Only created for non-enemy avatars; while null, the ProgressBarVisible and Progress setters
	/// do nothing.
	/// </summary>
	private GameObject mGOCreatureCanvas = null;
	private List<AvatarSpell> mSpells = null;

	private void __create(Scene _gameScene, bool _isEnemy, bool bIsPopupModel, AvatarManager.eGenre _genre, int _visual, int _head, int _hair, Color _eyesColor, Color _hairColor, Color _skinColor, Color _secondaryColor)
	{
		mIAmEnemy = _isEnemy;
		
		Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Created <color=#ffffff>Avatar</color> (Enemy: " + _isEnemy + ")");

		// Spells are set up before the animator exists.
		__setUpSpells();
		
		// Every canvas under this object is switched off before the object is moved under the
		// animator prefab.
		Canvas[] _myCanvases = transform.GetComponentsInChildren<Canvas>();
		foreach(Canvas _canvas in _myCanvases)
			_canvas.enabled = false;
		
		gameObject.transform.position = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;

		__loadAnimator(_genre, _visual, _head, _hair, _eyesColor, _hairColor, _skinColor, _secondaryColor, bIsPopupModel);

		// Must follow __loadAnimator, which is where mAnimator is assigned; passing false keeps
		// the current local transform values relative to the new parent.
		transform.SetParent(mAnimator.Prefab.transform, false);
		
		// Turn timing comes from AvatarManager, so all avatars enter the sort with the same
		// initial and end turn times.
		_gameScene.addAvatarToSort(this, AvatarManager.Instance.InitialTurnTime, AvatarManager.Instance.EndTurnTime);
		
		// PROGRESS BAR
		if(!mIAmEnemy)
		{
			// The canvas is a separate root object bound to the prefab transform, not a child of
			// it, which is why OnDestroy destroys it explicitly.
			mGOCreatureCanvas = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/InGame/CreatureCanvas"));
			mGOCreatureCanvas.GetComponent<CreatureCanvas>().config(mAnimator.Prefab.transform);
		}
	}
	
	private void __loadAnimator(AvatarManager.eGenre _genre, int _visual, int _head, int _hair, Color _eyesColor, Color _hairColor, Color _skinColor, Color _secondaryColor, bool bIsPopupModel = false, bool bCreateShadow = true)
	{
		mAnimator = CharacterHelper.CreateAnimatorManager("Scene/Avatar/Avatar", bCreateShadow, bIsPopupModel);
		string myHouse = string.Empty;
		
		// Three cases: a set sku that resolves gives the house name; a set sku that does not
		// resolve leaves myHouse empty; an empty sku uses NO_HOUSE_NAME.
		if(AvatarManager.Instance.HouseSku != string.Empty)
		{
			MagicHouseManager.TMagicHouse _houseDef = MagicHouseManager.Instance.getMagicHouse(AvatarManager.Instance.HouseSku);
			if(_houseDef != null)
				myHouse = _houseDef.Name;
		}
		else
		{
			myHouse = AvatarManager.NO_HOUSE_NAME;
		}
		
		// LOAD COMPLEMENTS
		CharacterHelper.LoadAvatarComplements(mAnimator.Prefab, myHouse, AvatarManager.genreEnumToStr(_genre), _visual, _head.ToString(), _hair.ToString(), bIsPopupModel);
		
		CharacterHelper.PostCreateAnimator(mAnimator.Prefab, bIsPopupModel);
		
		Renderer[] _renderers = mAnimator.Prefab.GetComponentsInChildren<Renderer>();
		// Every renderer under the prefab casts shadows but receives none.
		foreach(Renderer _renderer in _renderers)
		{
			// SHADOW
			_renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
			_renderer.receiveShadows = false;
		}

		// Colours are applied after the complements have been loaded onto the prefab.
		mAnimator.setEyesColor(_eyesColor);
        mAnimator.setHairColor(_hairColor);
        mAnimator.setSkinColor(_skinColor);
        mAnimator.setSecondaryColor(_secondaryColor);

		mAnimator.setPositionAndScale(1.0f);
	}

	void OnDestroy()
	{
		if( mAnimator != null )
		{
			mAnimator.destroy();
		}
		
		if(mGOCreatureCanvas != null)
		{
			GameObject.Destroy(mGOCreatureCanvas);
		}
	}
	
	void Update ()
	{
		if(mIsPlayingAction)
		{
			// Polled each frame while an action is flagged; a null result means the action ended,
			// and idle clears the flag.
			AEEventsController.AETimeLineAction _timeLinePerformer = ActionsManager.SharedInstance.GetCurrentPlayingAction(Anim.Prefab, null);
			if(_timeLinePerformer == null)
				idle();
		}
		
		// Resets the tint to neutral whenever this avatar is in combat and its life bar reports no
		// pending updates; enemies never pass because they have no canvas.
		if(mAnimator != null && mGOCreatureCanvas != null && !mGOCreatureCanvas.GetComponent<CreatureCanvas>().LifeBarNeedsUpdates && IsInCombat)
		{
			mAnimator.tint(AnimatorManager.eTint.E_NEUTRAL, 0.5f, 0.0f);
		}
		
		if(mAnimator != null)
			mAnimator.update();
	}
	
	/// <summary>
	/// Targets without an animator or already dead are dropped into mTargets, which doAttack also
	/// clears and refills. Each remaining target gets one ReceiverAttack under this gameObject's
	/// key, with damage MinAttack * _amount; for example, MinAttack 10 and _amount 1.5 give 15 per
	/// target.
	/// </summary>
	public override bool prepareAttack(float _amount, List<Creature> _targets, ref bool _critical, ref Dictionary<GameObject, List<IReceiver>> _receivers, bool calculateCritical = true)
	{
		bool _hit = false;
		
		if(_targets != null && mAnimator != null)
		{
			mTargets.Clear();
			
			foreach(Creature _target in _targets)
			{
				if(_target.Anim != null && !_target.IsDead)
				{
					mTargets.Add(_target);
				}
			}
			
			if(mTargets.Count == 0)
				return false;
			
			foreach(Creature _target in mTargets)
			{
				float _currentDamage = MinAttack*_amount;
				// A zero or negative product adds no receiver; with _amount 0, the method returns
				// false even when targets exist.
				if(_currentDamage>0.0f)
				{
					if(!_receivers.ContainsKey(gameObject))
						_receivers.Add(gameObject, new List<IReceiver>());
					_receivers[gameObject].Add(new ReceiverAttack(_target, false, _currentDamage, false, this));
					_hit = true;
				}
			}
		}
		
		return _hit;
	}
	
	/// <summary>
	/// Returns the name of the animation it chose, or an empty string when _targets or mAnimator is
	/// null. With _execute false, the name is resolved without playing anything.
	/// </summary>
	public override string doAttack(List<Creature> _targets, string _animation, bool _critical, bool _execute)
	{
		string _animationName = string.Empty;
		
		if(_targets != null && mAnimator != null)
		{
			mTargets.Clear();
			
			foreach(Creature _target in _targets)
			{
				if(_target.Anim != null && !_target.IsDead)
				{
					mTargets.Add(_target);
				}
			}
			
			// Particle effects are made non-permanent before any attack animation is chosen.
			removeNonDecoParticles();
			if(_animation == string.Empty)
			{
				if(_execute)
				{
					// Setting the flag makes Update return to idle once ActionsManager stops
					// reporting this action.
					mIsPlayingAction = true;
					playAction(mTargets, "ACTION_ATTACK", _critical, SPEED_FOR_ATTACK, 0.0f, true, false);
				}
				_animationName = "ACTION_ATTACK";
			}
			else if(ActionsManager.SharedInstance.GetActionByName(mAnimator.Prefab, _animation, -1) == null)
			{
				if(_execute)
				{
					mIsPlayingAction = true;
					playAction(mTargets, "ACTION_ATTACK", _critical, SPEED_FOR_ATTACK, 0.0f, true, false);
				}
				_animationName = "ACTION_ATTACK";
			}
			else
			{
				if(_execute)
				{
					mIsPlayingAction = true;
					playAction(mTargets, _animation, _critical, SPEED_FOR_ATTACK, 0.0f, true, false);
				}
				_animationName = _animation;
			}
		}
		
		return _animationName;
	}
	
	/// <summary>
	/// Clears the action flag so Update stops polling, plays the idle action and hides the progress
	/// bar.
	/// </summary>
	public void idle(float _offset = 0.0f)
	{
		mIsPlayingAction = false;
		playAction( null, "ACTION_IDLE", false, SPEED_FOR_IDLE, _offset, false, false);
		
		ProgressBarVisible = false;
	}
	
	public void idleReadyToAttack(bool _new, float _offset = 0.0f)
	{
		mIsPlayingAction = false;
		string _animationName = "ACTION_IDLE_READY_TO_ATTACK";
		// _new true plays the opening animation and clears particles; false plays the looping one,
		// ACTION_IDLE_READY_TO_ATTACK_LOOP.
		if(_new)
			removeNonDecoParticles();
		else
			_animationName += "_LOOP";
		
		playAction( null, _animationName, false, SPEED_FOR_IDLE, _offset, true, false);
		
		ProgressBarVisible = false;
	}
	
	public void summoned(float _offset = 0.0f)
	{
		// The flag is set so that Update switches to idle after the summon action ends.
		mIsPlayingAction = true;
		playAction( null, "ACTION_SUMMON", false, SPEED_FOR_SUMMON, _offset, false, false);
		ProgressBarVisible = false;
	}
	
	public void victory(float _offset = 0.0f)
	{
		// Like summoned, this returns to idle once the action ends, but it leaves the progress bar
		// as it is.
		mIsPlayingAction = true;
		playAction( null, "ACTION_VICTORY", false, SPEED_FOR_VICTORY, _offset, false, false);
	}
	
	private void removeNonDecoParticles()
	{
		ParticleEffectComposer[] _particleEffectComposers = Anim.Prefab.GetComponentsInChildren<ParticleEffectComposer>();
		foreach(ParticleEffectComposer _particle in _particleEffectComposers)
		{
			// Clears m_Permanent on every composer under the prefab and enables the auto-destruct
			// component where one exists.
			_particle.m_Permanent = false;
			if(_particle.GetComponent<CFX_AutoDestructShuriken>())
				_particle.GetComponent<CFX_AutoDestructShuriken>().enabled = true;
		}
	}
	
	public int CountSpells
	{
		get
		{
			return mSpells != null ? mSpells.Count : 0;
		}
	}
	
	/// <summary>
	/// Lists the index of every spell, 0 to Count-1, without checking canUse; with one spell, the
	/// result is [0].
	/// </summary>
	public List<int> getSpellsToUse()
	{
		List<int> _spellsList = new List<int>();
		if(mSpells != null)
		{
			for(int _j = 0; _j < mSpells.Count; _j++)
			{
				_spellsList.Add(_j);
			}
		}
		return _spellsList;
	}
	
	public bool hasValidSpells()
	{
		if(mSpells != null)
		{
			foreach(AvatarSpell _avatarSpell in mSpells)
			{
				if(_avatarSpell != null && _avatarSpell.canUse(this))
					return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns null for a negative or too-large index, or before spells are set up.
	/// </summary>
	public AvatarSpell getSpellAt(int _idx)
	{
		if(mSpells != null && _idx >= 0 && _idx < mSpells.Count)
		{
			return mSpells[_idx];
		}
		
		return null;
	}
	
	private void __setUpSpells()
	{
		// The list always holds exactly one entry, the shared AvatarManager spell; the other spell
		// methods check that entry for null.
		mSpells = new List<AvatarSpell>();
		
		mSpells.Add(AvatarManager.Instance.Spell);
	}
	
	public bool hasSpellIngredientsUpdating()
	{
		if(mSpells != null)
		{
			// Returns true as soon as any ingredient of any non-null spell reports Updating.
			for(int _j = 0; _j < mSpells.Count; _j++)
			{
				if(mSpells[_j] != null)
				{
					foreach(ISpellIngredient _spellIngredient in mSpells[_j].SpellIngredients)
					{
						if(_spellIngredient.Updating)
							return true;
					}
				}
			}
		}
		return false;
	}
	
	public void removeAllParticleSpells()
	{
		AEParticlesController _aeParticlesController = mAnimator.Prefab.transform.GetComponent<AEParticlesController>();
		if(_aeParticlesController != null)
		{
			_aeParticlesController.RemoveAllPermanentParticles();
		}
	}
	
	public void preloadAllParticleSpells(GameObject _container)
	{
		// Both preloads hand this avatar's prefab and the given container to ActionsManager.
		ActionsManager.SharedInstance.PreloadParticleSpells(mAnimator.Prefab, _container, string.Empty);
	}
	
	public void preloadAllSounds(GameObject _container)
	{
		ActionsManager.SharedInstance.PreloadSounds(mAnimator.Prefab, _container, string.Empty);
	}
	
	public bool ProgressBarVisible
	{
		set
		{
			if(mGOCreatureCanvas != null && mGOCreatureCanvas.GetComponent<CreatureCanvas>() != null)
			{
				mGOCreatureCanvas.GetComponent<CreatureCanvas>().ProgressBarVisible = value;
			}
		}
	}
	
	public float Progress
	{
		set
		{
			if(mGOCreatureCanvas != null && mGOCreatureCanvas.GetComponent<CreatureCanvas>() != null)
			{
				mGOCreatureCanvas.GetComponent<CreatureCanvas>().Progress = value;
			}
		}
	}
	
	public void configSpellCounterArrows(int _idx)
	{
		// Without a UI screen, no arrows are configured; enqueue is used here to fetch the
		// existing UI screen object.
		if(!ScreenManager.Instance.exists("UI")) return;
		
		GameObject _goUIScreen = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
		ScreenUI _uiScreen = _goUIScreen.GetComponent<ScreenUI>();
		
		if(_idx >= 0 && _idx < mSpells.Count && mSpells[_idx] != null)
		{
			// The first pass checks for any ingredient whose team value is 0 and, if it finds one,
			// shows counters for this avatar and stops. Only when none is found does the second
			// pass show heal counters, once, if any ingredient is E_MINE.
			foreach(ISpellIngredient _spellIngredient in mSpells[_idx].SpellIngredients)
			{
				if((int)_spellIngredient.Team == 0)
				{
					_uiScreen.GameScene.showCounters(true, this, false);
					return;
				}
			}
			
			foreach(ISpellIngredient _spellIngredient in mSpells[_idx].SpellIngredients)
			{
				if(_spellIngredient.Team == ISpellIngredient.eTeam.E_MINE)
				{
					_uiScreen.GameScene.showCounters(false, CreatureCounterArrows.eCounterType.E_HEAL, false);
					break;
				}
			}
		}
	}
}
