/*
 * Represents one combatant, ally or enemy, and ties its data, spells, status effects, animation
 * and life bar together. A string or CreatureData goes through configure into create, then
 * __create; that builds the spell lists, loads the animator, instantiates the life-bar canvas and
 * registers the creature with the scene's speed order. During a fight, mActiveIngredients holds
 * every buff, debuff and permanent passive effect, and many has/get helpers query it. changeLife
 * passes a life change through defense, shields and immunity checks before it reaches the canvas,
 * and die() handles rewards, cleanup and phoenix revival. Update runs each frame: it falls back to
 * idle, refreshes the canvas through the shared dirty flag, tints the model and syncs the collider
 * after death state changes.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Members such as mAnimator, mIAmEnemy, mTargets, mIsPlayingAction, playAction and the SPEED_FOR_*
/// values are not declared here and come from the CharacterActions base.
/// </summary>
public class Creature : CharacterActions
{
	/// <summary>
	/// Tags the cause of a life change. changeLife uses it to pick camera shake, shield use and
	/// avoid-damage handling, and __damageIgnoresDefense uses it to skip defense. E_BY_WAVE_CHANGE
	/// alone treats the amount as a percentage of total life.
	/// </summary>
	public enum eLifeAddType
	{
		E_NORMAL,
		E_SACRIFICE,
		E_BY_POISON,
		E_BY_REFLECT_DAMAGE,
		E_BY_THORN_MAIL,
		E_BY_BOMB,
		E_CRITICAL,
		E_LIFE_STEAL_INSTANT,
		E_LIFE_STEAL,
		E_CONFUSION,
		E_BY_WAVE_CHANGE
	}

	/// <summary>
	/// Tracks whether the collider state still has to follow a death or revive. die() and revive()
	/// set E_DIRTY and Update sets it back to E_DONE. prepareToRevive sets E_IN_TRANSITION, which
	/// keeps idle() from running until revive() marks it dirty.
	/// </summary>
	private enum EDeadState
	{
		E_DONE,
		E_DIRTY,
		E_IN_TRANSITION
	}

	private bool mIsDead;

	/// <summary>
	/// Starts at E_DONE, the enum's first value, so a new creature can idle at once.
	/// </summary>
	private EDeadState mIsDeadDirty;

	private bool mIsSelected;

	/// <summary>
	/// Scale passed to create. It is applied to the transform and the animator, and offsets such as
	/// the reward height are divided by it to undo that scaling.
	/// </summary>
	private float mScale;

	private GameObject mGOReward;

	/// <summary>
	/// Instantiated life-bar canvas. While it is null, Life and TotalLife read 0 and most display
	/// calls do nothing.
	/// </summary>
	private GameObject mGOCreatureCanvas;

	private CreatureData mData;

	/// <summary>
	/// Created lazily by the first addActiveIngredient call. Null means no effects, and every
	/// helper below checks for it.
	/// </summary>
	private List<ISpellIngredient> mActiveIngredients;

	/// <summary>
	/// Passed by ref into CreatureCanvas.update, which can clear it. It starts true so the first
	/// frame draws the effect icons, and any change to the ingredient list sets it again.
	/// </summary>
	private bool mActiveSpellAbilitiesDirty = true;

	private List<CreatureActiveSpell> mActiveSpells = new List<CreatureActiveSpell>();

	private List<CreaturePassiveSpell> mPassiveSpells = new List<CreaturePassiveSpell>();

	/// <summary>
	/// Accepts three string forms. "sku:wolf,level:5,rank:2" splits on commas into key:value pairs.
	/// "sku:wolf" is a single pair. A bare "wolf" is used as the sku. Defaults are lifeBarScale
	/// 100, level 1, rank -1 and scale 1.
	/// </summary>
	public static void configure(Scene _gameScene, GameObject _go, string _sku, int _id, int _total, bool _isEnemy)
	{
		string[] skuParts = _sku.Split(new char[1] { ',' });
		if (skuParts.Length > 1)
		{
			string defaultSKU = string.Empty;
			string lifeBarScaleString = "100";
			string levelString = "1";
			string rankString = "-1";
			string scaleString = "1";
			CreatureData.eInBattleType inBattleType = CreatureData.eInBattleType.E_NORMAL;
			// Pieces without exactly one colon, and unknown keys, are ignored here. The full
			// skuParts array still goes to TMultipliers, which reads its own keys from it.
			foreach (string param in skuParts)
			{
				string[] keyValue = param.Split(new char[1] { ':' });
				if (keyValue.Length != 2)
				{
					continue;
				}
				if (keyValue[0] == "sku")
				{
					defaultSKU = keyValue[1];
				}
				else if (keyValue[0] == "lifeBarScale")
				{
					lifeBarScaleString = keyValue[1];
				}
				else if (keyValue[0] == "level")
				{
					levelString = keyValue[1];
				}
				else if (keyValue[0] == "rank")
				{
					rankString = keyValue[1];
				}
				else if (keyValue[0] == "scale")
				{
					scaleString = keyValue[1];
				}
				else if (keyValue[0] == "type")
				{
					if (keyValue[1] == "miniBoss")
					{
						inBattleType = CreatureData.eInBattleType.E_MINI_BOSS;
					}
					else if (keyValue[1] == "boss")
					{
						inBattleType = CreatureData.eInBattleType.E_BOSS;
					}
				}
			}
			// Only a present sku key lets the creature be built, so a list without one creates
			// nothing and returns silently.
			CreatureData.TMultipliers multipliers = new CreatureData.TMultipliers(skuParts);
			if (defaultSKU != string.Empty && lifeBarScaleString != string.Empty && levelString != string.Empty)
			{
				// Scale and life-bar values are parsed with the invariant culture, so "1.5" reads
				// the same on any locale. lifeBarScale is a percentage, so 100 becomes 1.0 and 150
				// becomes 1.5. Level and rank use int.Parse, which throws on non-integer text.
				_go.GetComponent<Creature>().create(_gameScene, defaultSKU, float.Parse(scaleString, CultureInfo.InvariantCulture), int.Parse(levelString), int.Parse(rankString), float.Parse(lifeBarScaleString, CultureInfo.InvariantCulture) * 0.01f, _id, _total, _isEnemy, multipliers, inBattleType);
			}
			return;
		}
		// Reached only when the string has no comma. "sku:wolf" splits into two parts and uses
		// "wolf". A pair with any other key creates nothing. A string without a colon falls to the
		// else branch and is used whole.
		string[] singleParts = _sku.Split(new char[1] { ':' });
		if (singleParts.Length == 2)
		{
			if (singleParts[0] == "sku")
			{
				_go.GetComponent<Creature>().create(_gameScene, singleParts[1], 1f, 1f, 1, 1f, _id, _total, _isEnemy, null, CreatureData.eInBattleType.E_NORMAL);
			}
		}
		else
		{
			_go.GetComponent<Creature>().create(_gameScene, skuParts[0], 1f, 1f, 1, 1f, _id, _total, _isEnemy, null, CreatureData.eInBattleType.E_NORMAL);
		}
	}

	/// <summary>
	/// Uses the given CreatureData as is. This create overload does not apply level, rank or
	/// multipliers.
	/// </summary>
	public static void configure(Scene _gameScene, GameObject _go, CreatureData _cd, int _id, int _total, bool _isEnemy)
	{
		_go.GetComponent<Creature>().create(_gameScene, _cd, 1f, 1f, 1, 1f, _id, _total, _isEnemy, null);
	}

	/// <summary>
	/// Only forwards the highlight to the animator. It does not change mIsSelected, which is kept
	/// separately through IsSelected.
	/// </summary>
	public bool Selected
	{
		set
		{
			if (mAnimator != null)
			{
				mAnimator.Selected = value;
			}
		}
	}

	/// <summary>
	/// recreateAlly reads this flag to restore the selection after the model is rebuilt.
	/// </summary>
	public bool IsSelected
	{
		get
		{
			return mIsSelected;
		}
		set
		{
			mIsSelected = value;
		}
	}

	public AnimatorManager Anim
	{
		get
		{
			return mAnimator;
		}
	}

	/// <summary>
	/// The following getters fall back to a neutral value (1, empty string, null or false) while
	/// mData is unset.
	/// </summary>
	public float Level
	{
		get
		{
			return (mData == null) ? 1f : mData.Level;
		}
	}

	public float Rank
	{
		get
		{
			return (mData == null) ? ((float)1) : ((float)mData.Rank);
		}
	}

	public string CreatureName
	{
		get
		{
			return (mData == null) ? string.Empty : mData.Name;
		}
	}

	public string CreatureSku
	{
		get
		{
			return (mData == null) ? string.Empty : mData.Sku;
		}
	}

	public string CreatureFileName
	{
		get
		{
			return (mData == null) ? string.Empty : mData.FileName;
		}
	}

	public string Element
	{
		get
		{
			return (mData == null) ? string.Empty : mData.Element;
		}
	}

	public string Class
	{
		get
		{
			return (mData == null) ? string.Empty : mData.Class;
		}
	}

	public string BundleID
	{
		get
		{
			return (mData == null) ? string.Empty : mData.BundleID;
		}
	}

	public string Type
	{
		get
		{
			return (mData == null) ? string.Empty : mData.Class;
		}
	}

	public Texture PortraitTexture
	{
		get
		{
			return (mData == null) ? null : mData.PortraitTexture;
		}
	}

	/// <summary>
	/// While the canvas is still animating its bar, Update holds off on the freeze/neutral tint.
	/// </summary>
	public bool LifeBarNeedsUpdates
	{
		get
		{
			return (mGOCreatureCanvas != null) ? mGOCreatureCanvas.GetComponent<CreatureCanvas>().LifeBarNeedsUpdates : false;
		}
	}

	public float Life
	{
		get
		{
			return (!(mGOCreatureCanvas != null)) ? 0f : mGOCreatureCanvas.GetComponent<CreatureCanvas>().Life;
		}
	}

	public float TotalLife
	{
		get
		{
			return (!(mGOCreatureCanvas != null)) ? 0f : mGOCreatureCanvas.GetComponent<CreatureCanvas>().TotalLife;
		}
	}

	public GameObject LifebarPrefab
	{
		get
		{
			return (!(mGOCreatureCanvas != null)) ? null : mGOCreatureCanvas.GetComponent<CreatureCanvas>().LifebarPrefab;
		}
	}

	public GameObject ArrowPrefab
	{
		get
		{
			return (!(mGOCreatureCanvas != null)) ? null : mGOCreatureCanvas.GetComponent<CreatureCanvas>().ArrowPrefab;
		}
	}

	/// <summary>
	/// Needs mAnimator to be set. It is true while ActionsManager reports an action playing on this
	/// model.
	/// </summary>
	public bool Updating
	{
		get
		{
			return ActionsManager.SharedInstance.GetCurrentPlayingAction(mAnimator.Prefab) != null;
		}
	}

	public string TrackingName
	{
		get
		{
			return (mData == null) ? string.Empty : mData.TrackingName;
		}
	}

	public override bool IsAvatar
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Raw attack stat with no player increments or spell effects. prepareAttack uses it as the
	/// base damage for enemies.
	/// </summary>
	public override float MinAttack
	{
		get
		{
			return (mData == null) ? 0f : mData.getStat(CreatureData.eStatType.attack);
		}
	}

	public override bool IsDead
	{
		get
		{
			return mIsDead;
		}
	}

	public bool IsBoss
	{
		get
		{
			return (mData == null) ? false : (mData.InBattleType == CreatureData.eInBattleType.E_BOSS);
		}
	}

	public bool IsMiniBoss
	{
		get
		{
			return (mData == null) ? false : (mData.InBattleType == CreatureData.eInBattleType.E_MINI_BOSS);
		}
	}

	public bool CanDoFunnyAnimInGame
	{
		get
		{
			return (mData == null) ? false : mData.CanDoFunnyAnimInGame;
		}
	}

	public List<CreatureData.TRuneSlot> RuneHoles
	{
		get
		{
			return (mData == null) ? null : mData.RuneHoles;
		}
	}

	/// <summary>
	/// mIAmEnemy must be set before __create, which branches on it and on the data's battle type.
	/// </summary>
	public void create(Scene _gameScene, CreatureData _cd, float _scale, float _level, int _rank, float _lifeBarSizeMultiplier, int _id, int _total, bool _isEnemy, CreatureData.TMultipliers _multipliers, CreatureData.eInBattleType _inBattleType = CreatureData.eInBattleType.E_NORMAL)
	{
		mIAmEnemy = _isEnemy;
		mData = _cd;
		__create(_gameScene, _scale, _lifeBarSizeMultiplier, _isEnemy, _inBattleType);
	}

	/// <summary>
	/// An sku the player has not obtained is cloned from its base data, then given the requested
	/// level, the rank unless it is -1, and the multipliers when given. An obtained sku is cloned
	/// from the player's copy, so those overrides do not apply.
	/// </summary>
	public void create(Scene _gameScene, string _sku, float _scale, float _level, int _rank, float _lifeBarSizeMultiplier, int _id, int _total, bool _isEnemy, CreatureData.TMultipliers _multipliers, CreatureData.eInBattleType _inBattleType = CreatureData.eInBattleType.E_NORMAL)
	{
		mIAmEnemy = _isEnemy;
		if (!CreatureManager.Instance.isObtained(_sku))
		{
			mData = CreatureManager.Instance.cloneFromBase(_sku);
			mData.Level = _level;
			if (_rank != -1)
			{
				mData.Rank = _rank;
			}
			if (_multipliers != null)
			{
				mData.setMultipliers(_multipliers);
			}
		}
		else
		{
			mData = CreatureManager.Instance.getCloned(_sku);
		}
		__create(_gameScene, _scale, _lifeBarSizeMultiplier, _isEnemy, _inBattleType);
	}

	/// <summary>
	/// Order matters. Spells are built before the canvas so the HP and level shown on the bar can
	/// be computed. Without an AnimationPath, the method returns before the animator and canvas are
	/// created and before updatePermanentIngredients runs.
	/// </summary>
	public void __create(Scene _gameScene, float _scale, float _lifeBarSizeMultiplier, bool _isEnemy, CreatureData.eInBattleType _inBattleType)
	{
		if (_isEnemy)
		{
			mData.InBattleType = _inBattleType;
		}
		mScale = _scale;
		if (mData != null)
		{
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Created <color=#ffffff>Creature</color> (Enemy: " + _isEnemy + ", Element: " + mData.Element + ", Sku: " + mData.Sku + ")");
			__setUpSpells(mData, false);
			__setUpSpells(mData, true);
			// Turns off every Canvas under this object. The visible life bar is the separately
			// instantiated CreatureCanvas.
			Canvas[] canvases = GetComponentsInChildren<Canvas>();
			foreach (Canvas canvas in canvases)
			{
				canvas.enabled = false;
			}
			base.gameObject.transform.position = Vector3.zero;
			base.gameObject.transform.localScale = new Vector3(mScale, mScale, 1f);
			if (mData.AnimationPath == null)
			{
				return;
			}
			__loadAnimator();
			// Makes this object a child of the animator's prefab so it moves with the model.
			base.transform.SetParent(mAnimator.Prefab.transform, false);
			mGOCreatureCanvas = (GameObject)Object.Instantiate(Resources.Load("UI/Prefabs/InGame/CreatureCanvas"));
			BoxCollider modelCollider = mAnimator.Prefab.transform.Find("Model").GetComponent<BoxCollider>();
			if (!(mGOCreatureCanvas != null) || !(modelCollider != null))
			{
				return;
			}
			// True only when a scene config exists and its difficulty sku is known to
			// SpecialDungeonManager. The flag is passed on to the canvas.
			bool isSpecialDungeon = _gameScene != null && _gameScene.CurrentSceneConfig != null && SpecialDungeonManager.Instance.existsDifficultyLevel(_gameScene.CurrentSceneConfig.DifficultyLevelSku);
			float barOffset = 0.5f;
			float barLookAtCameraOffsetY = modelCollider.bounds.size.y + barOffset;
			// The bar sits above the model's collider. For a model 2 units tall, an ally's bar is
			// at 2.35, a regular enemy's at 2.5 and a boss's at 1.0 (half height).
			barLookAtCameraOffsetY = ((!_isEnemy) ? (modelCollider.bounds.size.y + 0.35f) : ((!IsBoss) ? (modelCollider.bounds.size.y + 0.5f) : (modelCollider.bounds.size.y * 0.5f)));
			mGOCreatureCanvas.GetComponent<CreatureCanvas>().config(mAnimator.Prefab.transform, barLookAtCameraOffsetY, _lifeBarSizeMultiplier, getHPStatWithIncrement(), (int)mData.Level, __getBarColor(), _inBattleType == CreatureData.eInBattleType.E_BOSS, isSpecialDungeon);
			// Adds this creature to the scene's turn order by its speed, including stat
			// increments, and its initial speed.
			_gameScene.addCreatureToSort(this, getSpeedStatWithIncrement(), mData.InitialSpeed);
		}
		updatePermanentIngredients();
	}

	/// <summary>
	/// Builds the animator from mData, runs post-creation setup on the prefab, and then applies
	/// mScale.
	/// </summary>
	private void __loadAnimator(bool bIsPopupModel = false, bool bCreateShadow = true)
	{
		mAnimator = CharacterHelper.CreateAnimatorManager(mData, bCreateShadow, bIsPopupModel);
		CharacterHelper.PostCreateAnimator(mAnimator.Prefab, bIsPopupModel);
		mAnimator.setPositionAndScale(mScale);
	}

	/// <summary>
	/// Swaps an ally to another sku in place. The old prefab's parent and the selection state are
	/// recorded, the old animator is replaced with a new one, and the new prefab is put back under
	/// the same parent at the local origin.
	/// </summary>
	public void recreateAlly(Scene _gameScene, GameObject _selectionObj, string _newSku, int _level, float _lifeBarSizeMultiplier, string _oldSku)
	{
		mData = CreatureManager.Instance.cloneFromBase(_newSku);
		mData.Level = _level;
		if (mData != null)
		{
			__setUpSpells(mData, false);
			__setUpSpells(mData, true);
			if (mData.AnimationPath != null)
			{
				Transform parent = mAnimator.Prefab.transform.parent;
				bool isSelected = IsSelected;
				// Detaches this object from the old prefab before mAnimator.destroy() runs on it.
				// It is parented to the new prefab further down.
				base.transform.SetParent(null, false);
				mAnimator.destroy();
				__loadAnimator();
				mAnimator.Prefab.transform.SetParent(parent, false);
				mAnimator.Prefab.transform.localPosition = Vector3.zero;
				IsSelected = isSelected;
				if (isSelected)
				{
					_selectionObj.GetComponent<CreatureSelection>().enable(base.gameObject.GetComponent<Creature>());
				}
				base.transform.SetParent(mAnimator.Prefab.transform, false);
				BoxCollider modelCollider = mAnimator.Prefab.transform.Find("Model").GetComponent<BoxCollider>();
				if (!(mGOCreatureCanvas != null) || !(modelCollider != null))
				{
					return;
				}
				// Unlike __create, this offset is divided by the scale. A 1-unit model at scale 2
				// gives (1 + 2) × 0.5 = 1.5.
				float barLookAtCameraOffsetY = (modelCollider.bounds.size.y + 2f) * (1f / mScale);
				mGOCreatureCanvas.GetComponent<CreatureCanvas>().config(mAnimator.Prefab.transform, barLookAtCameraOffsetY, _lifeBarSizeMultiplier, getHPStatWithIncrement(), _level, __getBarColor(), false, false);
			}
		}
	}

	/// <summary>
	/// Neither the animator's prefab nor the canvas is a child of this object: the canvas was
	/// instantiated without a parent, and this object sits under the prefab. Both are cleaned up
	/// explicitly here.
	/// </summary>
	private void OnDestroy()
	{
		if (mAnimator != null)
		{
			mAnimator.destroy();
		}
		if (mGOCreatureCanvas != null)
		{
			Object.Destroy(mGOCreatureCanvas);
		}
	}

	public bool contains(GameObject _go)
	{
		if (mAnimator != null && mAnimator.Prefab == _go)
		{
			return true;
		}
		return false;
	}

	private void Update()
	{
		// Once a started action has finished and none are cached, the creature returns to idle.
		// The random negative offset keeps creatures out of step. Frozen and stone creatures are
		// skipped so they stay in their statue pose.
		if (mIsPlayingAction && !isStatue())
		{
			AEEventsController.AETimeLineAction currentAction = ActionsManager.SharedInstance.GetCurrentPlayingAction(Anim.Prefab);
			if (currentAction == null && !ActionsManager.SharedInstance.HasCachedActions(Anim.Prefab))
			{
				idle(Random.Range(-1000f, 0f));
			}
		}
		if (mGOCreatureCanvas != null)
		{
			mGOCreatureCanvas.GetComponent<CreatureCanvas>().update(mActiveIngredients, ref mActiveSpellAbilitiesDirty);
		}
		// Applies the freeze tint while frozen and the neutral tint otherwise, each frame during
		// combat, except while the life bar is animating.
		if (mAnimator != null && mGOCreatureCanvas != null && !mGOCreatureCanvas.GetComponent<CreatureCanvas>().LifeBarNeedsUpdates && IsInCombat)
		{
			if (isFrozen())
			{
				mAnimator.tint(AnimatorManager.eTint.E_FREEZE, 0.5f, 0f, false);
			}
			else
			{
				mAnimator.tint(AnimatorManager.eTint.E_NEUTRAL, 0.5f, 0f, false);
			}
		}
		// Only enemies change the collider. A dead enemy's collider is turned off and a revived
		// enemy's is turned back on. Allies only have the flag cleared.
		if (mIsDeadDirty == EDeadState.E_DIRTY)
		{
			if (IsEnemy)
			{
				if (IsDead && Anim.Prefab.GetComponentInChildren<BoxCollider>().enabled)
				{
					Anim.Prefab.GetComponentInChildren<BoxCollider>().enabled = false;
				}
				else if (!IsDead && !Anim.Prefab.GetComponentInChildren<BoxCollider>().enabled)
				{
					Anim.Prefab.GetComponentInChildren<BoxCollider>().enabled = true;
				}
			}
			mIsDeadDirty = EDeadState.E_DONE;
		}
		if (mAnimator != null)
		{
			mAnimator.update();
		}
	}

	public void setStatModifier(ISpellIngredient.TStatModifier _statModifier)
	{
		if (mData != null)
		{
			mData.setStatModifier(_statModifier);
		}
	}

	public void removeStatModifier()
	{
		if (mData != null)
		{
			mData.removeStatModifier();
		}
	}

	public float getStat(CreatureData.eStatType _type)
	{
		if (mData != null)
		{
			return mData.getStat(_type);
		}
		return 0f;
	}

	/// <summary>
	/// Maps a base stat named by a spell modifier to a current value. lostHP is the missing life:
	/// with TotalLife 500 and Life 320 it returns 180.
	/// </summary>
	public float getStat(ISpellIngredient.TStatModifier.eBaseStat stat)
	{
		switch (stat)
		{
		case ISpellIngredient.TStatModifier.eBaseStat.maxHP:
			return TotalLife;
		case ISpellIngredient.TStatModifier.eBaseStat.remainingHP:
			return Life;
		case ISpellIngredient.TStatModifier.eBaseStat.lostHP:
			return TotalLife - Life;
		case ISpellIngredient.TStatModifier.eBaseStat.attack:
			return getAttackStatWithIncrement();
		case ISpellIngredient.TStatModifier.eBaseStat.defense:
			return getDefenseStatWithIncrement();
		case ISpellIngredient.TStatModifier.eBaseStat.critDmg:
			return getCriticalDamageStatWithIncrement();
		case ISpellIngredient.TStatModifier.eBaseStat.speed:
			return getSpeedStatWithIncrement();
		default:
			return 0f;
		}
	}

	/// <summary>
	/// Stat with increments, scaled by spell multipliers, plus the flat spell amounts. Attack 100
	/// with one ingredient of Percentage 0.2 and Amount 10 gives 100 × 1.2 + 10 = 130.
	/// </summary>
	public float getTotalAttack()
	{
		return getAttackStatWithIncrement() * getSpellAbilityMultiplierAttack() + getSpellAbilityIncrementAttack();
	}

	public float getTotalSpeed()
	{
		return getSpeedStatWithIncrement() * getSpellAbilityMultiplierSpeed() + getSpellAbilityIncrementSpeed();
	}

	public float getTotalDefense()
	{
		return getDefenseStatWithIncrement() * __getSpellAbilityMultiplierDefense() + __getSpellAbilityIncrementDefense();
	}

	public float getTotalCriticalDamage()
	{
		return getCriticalDamageStatWithIncrement() * __getSpellAbilityMultiplierCriticalDamage() + __getSpellAbilityIncrementCriticalDamage();
	}

	/// <summary>
	/// Maps the four element names to bar colors. Any other element keeps white.
	/// </summary>
	private Color __getBarColor()
	{
		Color result = Color.white;
		if (mData.Element == "air")
		{
			result = UIUtils.hexStrtoColor("4d7086");
		}
		else if (mData.Element == "earth")
		{
			result = UIUtils.hexStrtoColor("00962a");
		}
		else if (mData.Element == "fire")
		{
			result = UIUtils.hexStrtoColor("ff6000");
		}
		else if (mData.Element == "water")
		{
			result = UIUtils.hexStrtoColor("0078ff");
		}
		return result;
	}

	/// <summary>
	/// Computes damage for each living target and records it as ReceiverAttack entries in
	/// _receivers under this creature's GameObject. It plays no animation. It returns false with
	/// _critical untouched when no target is alive or this creature is frozen.
	/// </summary>
	public override bool prepareAttack(float _amount, List<Creature> _targets, ref bool _critical, ref Dictionary<GameObject, List<IReceiver>> _receivers, bool calculateCritical = true)
	{
		bool result = false;
		if (_targets != null && mAnimator != null)
		{
			mTargets.Clear();
			foreach (Creature target in _targets)
			{
				if (target.mAnimator != null && !target.IsDead)
				{
					mTargets.Add(target);
				}
			}
			if (mTargets.Count == 0)
			{
				return false;
			}
			if (isFrozen())
			{
				return false;
			}
			bool anyCritical = false;
			foreach (Creature target in mTargets)
			{
				// Starts from the element counter table. Elemental attack and elemental defense
				// cancel to 1. Attack alone forces the highest counter, and defense alone forces
				// the lowest.
				float elementMultiplier = 1f;
				if (Element != string.Empty)
				{
					elementMultiplier = CreatureConfigurations.Instance.getElement(Element).getCounter(target.Element);
				}
				if (hasElementalAttack() && target.hasElementalDefense())
				{
					elementMultiplier = 1f;
				}
				else if (hasElementalAttack() && !target.hasElementalDefense())
				{
					elementMultiplier = CreatureConfigurations.SingleElement.HighestCounter;
				}
				else if (!hasElementalAttack() && target.hasElementalDefense())
				{
					elementMultiplier = CreatureConfigurations.SingleElement.LowestCounter;
				}
				float damage = 0f;
				// Allies use the full getTotalAttack. Enemies start from MinAttack with spell
				// modifiers only. _amount then scales the result, for example 0.5 for
				// half-strength hits.
				damage = ((!mIAmEnemy) ? getTotalAttack() : (MinAttack * getSpellAbilityMultiplierAttack() + getSpellAbilityIncrementAttack()));
				damage *= elementMultiplier * _amount;
				bool critical = false;
				if (calculateCritical)
				{
					// The chance is a percentage: attacker chance plus spell bonus plus the
					// target's receive-crit modifiers, floored at 0. Critical damage is also a
					// percentage, floored at 1, so 150 multiplies the damage by 1.5.
					float criticalChance = getCriticalDamageProbabilityIncrement() + __getSpellAbilityCriticalChance() + target.getReceiveChanceCriticalDamage();
					criticalChance = ((!(criticalChance < 0f)) ? criticalChance : 0f);
					float criticalDamage = getCriticalDamageStatWithIncrement() + __getSpellAbilityIncrementCriticalDamage();
					criticalDamage = ((!(criticalDamage < 1f)) ? criticalDamage : 1f);
					if (Random.Range(0f, 100f) < criticalChance)
					{
						damage *= criticalDamage * 0.01f;
						critical = true;
					}
				}
				anyCritical |= critical;
				// Hits that work out to zero or less are dropped. A blind roll still records the
				// hit, with 0 damage and the blinded flag, so it can be shown as a miss.
				if (damage > 0f)
				{
					bool blinded = false;
					if (hasBlind())
					{
						damage = 0f;
						blinded = true;
					}
					if (!_receivers.ContainsKey(base.gameObject))
					{
						_receivers.Add(base.gameObject, new List<IReceiver>());
					}
					_receivers[base.gameObject].Add(new ReceiverAttack(target, critical, damage, blinded, this));
					result = true;
				}
			}
			_critical = anyCritical;
			return result;
		}
		return result;
	}

	/// <summary>
	/// Picks the attack animation name and, only when _execute is true, plays it. An empty or
	/// unknown _animation falls back to ACTION_ATTACK, with "_BOSS" added for bosses. The critical
	/// flourish is shown only when SpeedSelected is below 3.
	/// </summary>
	public override string doAttack(List<Creature> _targets, string _animation, bool _critical, bool _execute)
	{
		string result = string.Empty;
		if (_targets != null && mAnimator != null)
		{
			mTargets.Clear();
			foreach (Creature target in _targets)
			{
				if (target.mAnimator != null && !target.IsDead)
				{
					mTargets.Add(target);
				}
			}
			bool animateCritical = _critical && PersistenceManager.Instance.SpeedSelected < 3;
			if (_animation == string.Empty)
			{
				result = "ACTION_ATTACK";
				if (IsBoss)
				{
					result += "_BOSS";
				}
				if (_execute)
				{
					mIsPlayingAction = true;
					playAction(mTargets, result, animateCritical, SPEED_FOR_ATTACK, 0f, true);
				}
			}
			else if (ActionsManager.SharedInstance.GetActionByName(mAnimator.Prefab, _animation) == null)
			{
				result = "ACTION_ATTACK";
				if (IsBoss)
				{
					result += "_BOSS";
				}
				if (_execute)
				{
					mIsPlayingAction = true;
					playAction(mTargets, result, animateCritical, SPEED_FOR_ATTACK, 0f, true);
				}
			}
			else
			{
				result = _animation;
				if (_execute)
				{
					mIsPlayingAction = true;
					playAction(mTargets, result, animateCritical, SPEED_FOR_ATTACK, 0f, true);
				}
			}
			return result;
		}
		return result;
	}

	/// <summary>
	/// The first call creates the list. Later calls first clear permanent particles. For
	/// KeepOnlyLatest ingredients, older ones of the same type are removed, and a replaced bomb
	/// goes off with its Amount as E_BY_BOMB damage before removal.
	/// </summary>
	public override void addActiveIngredient(ISpellIngredient _ingredient)
	{
		if (mActiveIngredients == null)
		{
			mActiveIngredients = new List<ISpellIngredient>();
		}
		else
		{
			removeAllParticleSpells();
		}
		if (_ingredient.KeepOnlyLatest)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == _ingredient.Type)
				{
					if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_BOMB)
					{
						changeLife(mActiveIngredients[i].Amount, eLifeAddType.E_BY_BOMB);
					}
					mActiveIngredients.RemoveAt(i);
					// Steps back after RemoveAt so the element that moved into slot i is still
					// checked.
					i--;
				}
			}
		}
		mActiveIngredients.Add(_ingredient);
		mActiveSpellAbilitiesDirty = true;
	}

	public void removeActiveIngredient(ISpellIngredient _ingredient)
	{
		if (mActiveIngredients != null)
		{
			mActiveIngredients.Remove(_ingredient);
		}
	}

	/// <summary>
	/// Works only after prepareToRevive has cleared mIsDead. Life is added through the life bar,
	/// and E_DIRTY makes Update re-enable an enemy's collider.
	/// </summary>
	public void revive(float _life)
	{
		if (mAnimator != null)
		{
			mIsDeadDirty = EDeadState.E_DIRTY;
			LifebarPrefab.GetComponent<CreatureLifeBar>().addLife(_life);
			mIsPlayingAction = true;
			playAction(null, "ACTION_REVIVE", false, SPEED_FOR_CAST_SPELL);
		}
	}

	/// <summary>
	/// Does nothing if revival is blocked or the creature is alive. E_IN_TRANSITION keeps idle()
	/// from replacing the coming revive animation, and all non-permanent effects are cleared.
	/// </summary>
	public void prepareToRevive()
	{
		if (!hasBlockRevive() && mIsDead)
		{
			mIsDead = false;
			mIsDeadDirty = EDeadState.E_IN_TRANSITION;
			removeSpellAbilities();
		}
	}

	/// <summary>
	/// Runs only when alive and no death or revive change is pending. It clears mIsPlayingAction so
	/// Update stops checking for finished actions.
	/// </summary>
	public void idle(float _offset = 0f)
	{
		if (!mIsDead && mIsDeadDirty == EDeadState.E_DONE)
		{
			mIsPlayingAction = false;
			playAction(null, "ACTION_IDLE", false, SPEED_FOR_IDLE, _offset, false);
		}
	}

	/// <summary>
	/// Idle is queued first and AEEventsController.Update is called directly so it is processed
	/// before the summon action. The hit-flash delay comes from the offset: 500 gives 500/1000 +
	/// 0.5 = 1.0 seconds.
	/// </summary>
	public void summoned(float _offset = 0f)
	{
		if (!mIsDead)
		{
			mIsPlayingAction = true;
			playAction(null, "ACTION_IDLE", false, SPEED_FOR_IDLE);
			Anim.Prefab.GetComponent<AEEventsController>().Update();
			playAction(null, "ACTION_SUMMON", false, SPEED_FOR_SUMMON, _offset, false);
			LifeBarVisible = false;
			mAnimator.tint(AnimatorManager.eTint.E_HIT, 0.15f, _offset / 1000f + 0.5f);
		}
	}

	public void show(float offset = 0f)
	{
		if (!mIsDead)
		{
			mIsPlayingAction = true;
			// Adds up to 0.3 random speed so several creatures appearing together do not move in
			// sync.
			playAction(null, "ACTION_SHOW_UP", false, SPEED_FOR_SUMMON + Random.value * 0.3f);
			Anim.Prefab.GetComponent<AEEventsController>().Update();
			LifeBarVisible = false;
		}
	}

	public void showBoss()
	{
		if (!mIsDead)
		{
			mIsPlayingAction = true;
			// After the boss entrance, idle is queued with a 100 offset and a final true argument,
			// which this file's other calls do not pass.
			playAction(null, "ACTION_SHOW_UP_BOSS", true, SPEED_FOR_SUMMON);
			Anim.Prefab.GetComponent<AEEventsController>().Update();
			playAction(null, "ACTION_IDLE", false, SPEED_FOR_IDLE, 100f, false, true);
			LifeBarVisible = false;
		}
	}

	/// <summary>
	/// Runs once per death: a dead creature or one without an animator returns at once. Order
	/// matters: actions are reset, effects are stripped except revive-related and statue ones, the
	/// bar is hidden, a reward may drop, the death animation plays, statue effects finish, and a
	/// phoenix revive may follow.
	/// </summary>
	public void die()
	{
		if (mAnimator == null || mIsDead)
		{
			return;
		}
		resetActions();
		if (mAnimator != null && mAnimator.Prefab != null && mAnimator.Prefab.transform.Find("Model") != null && mAnimator.Prefab.transform.Find("Model").gameObject.GetComponent<RuneguardShadersUpdater>() != null)
		{
			mAnimator.Prefab.transform.Find("Model").gameObject.GetComponent<RuneguardShadersUpdater>().TurnFXsOff();
		}
		mIsDead = true;
		mIsDeadDirty = EDeadState.E_DIRTY;
		removeSpellAbilitiesWhenDie();
		if (mGOCreatureCanvas != null)
		{
			mGOCreatureCanvas.GetComponent<CreatureCanvas>().disableCounterArrow();
			LifeBarVisible = false;
		}
		if (mIAmEnemy)
		{
			// For an enemy with no UI screen, the method returns here, before the death animation
			// and any revive.
			if (!ScreenManager.Instance.exists("UI"))
			{
				return;
			}
			ScreenUI screenUI = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>();
			float dropChance = 0f;
			float roll = Random.Range(0f, 100f);
			int amount = 0;
			Currency.eType type = Currency.eType.E_NONE;
			screenUI.GameScene.CurrentSceneConfig.Currencies.whenKillAnEnemy(ref amount, ref dropChance, ref type);
			// The drop roll is a percentage. dropChance 25 with a roll of 17.3 drops the reward. A
			// zero amount or an E_NONE or E_COUNT currency never drops.
			if (roll <= dropChance && amount > 0 && type != Currency.eType.E_COUNT && type != Currency.eType.E_NONE)
			{
				BoxCollider modelCollider = mAnimator.Prefab.transform.Find("Model").GetComponent<BoxCollider>();
				mGOReward = (GameObject)Object.Instantiate(Resources.Load(Currency.get3DAsset(type)));
				if (mGOReward != null && modelCollider != null)
				{
					mGOReward.transform.SetParent(mAnimator.Prefab.transform, false);
					// The reward is parented to the model and floats 0.2 above its collider,
					// divided by mScale to undo the prefab's scale.
					mGOReward.GetComponent<ICreatureReward>().setUp(amount, (modelCollider.bounds.size.y + 0.2f) * (1f / mScale));
				}
			}
		}
		mIsPlayingAction = true;
		// Queued actions are kept when a frost or stone effect is present, so the matching finish
		// animation can still play after the death animation.
		bool cleanActions = true;
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_FROST)
				{
					cleanActions = false;
					break;
				}
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_STONE)
				{
					cleanActions = false;
					break;
				}
			}
		}
		if (cleanActions)
		{
			Anim.Prefab.GetComponent<AEEventsController>().CleanActions();
		}
		Anim.Prefab.GetComponent<AESceneEffectsController>().StopParticles();
		if (IsBoss && ActionsManager.SharedInstance.GetActionByName(mAnimator.Prefab, "ACTION_DIE_BOSS") != null)
		{
			playAction(null, "ACTION_DIE_BOSS", false, SPEED_FOR_DIE);
		}
		else
		{
			playAction(null, "ACTION_DIE", false, SPEED_FOR_DIE);
		}
		if (mActiveIngredients != null)
		{
			for (int j = 0; j < mActiveIngredients.Count; j++)
			{
				if (mActiveIngredients[j].Type == ISpellIngredient.eType.E_FROST)
				{
					playAction(null, "ACTION_FINISH_FROST", false, 1f, 0f, false);
					mActiveIngredients.RemoveAt(j);
					j--;
				}
				else if (mActiveIngredients[j].Type == ISpellIngredient.eType.E_STONE)
				{
					playAction(null, "ACTION_FINISH_STONE", false, 1f, 0f, false);
					mActiveIngredients.RemoveAt(j);
					j--;
				}
			}
		}
		// Sums all phoenix-soul amounts and clamps the total to 0..1 as a fraction of total life.
		// 0.3 on a creature with 800 total life revives it with 240.
		if (hasPhoenixSoul() && !hasBlockRevive())
		{
			float reviveHP = getPhoenixSoulReviveHP();
			reviveHP = ((!(reviveHP < 0f)) ? reviveHP : 0f);
			reviveHP = ((!(reviveHP > 1f)) ? reviveHP : 1f);
			Anim.Prefab.GetComponent<AEEventsController>().CleanActions();
			prepareToRevive();
			revive(reviveHP * TotalLife);
		}
	}

	public void victory()
	{
		if (!mIsDead)
		{
			mIsPlayingAction = true;
			playAction(null, "ACTION_VICTORY");
		}
	}

	/// <summary>
	/// Enemies get no player stat increments. A percentage lookup adds "%" to the key, so "attack"
	/// becomes "attack%".
	/// </summary>
	public float getStatIncrement(string _stat, bool _percentage = false)
	{
		if (!mIAmEnemy)
		{
			if (_percentage)
			{
				_stat += "%";
			}
			return mData.getStatIncrement(_stat);
		}
		return 0f;
	}

	/// <summary>
	/// Flat increment plus base scaled by the percentage increment. Base 1000, flat 50 and 10% give
	/// 50 + 1.1 × 1000 = 1150.
	/// </summary>
	public float getHPStatWithIncrement()
	{
		float increment = getStatIncrement(CreatureData.eStatType.hp.ToString());
		return increment + (1f + getStatIncrement(CreatureData.eStatType.hp.ToString(), true) * 0.01f) * getStat(CreatureData.eStatType.hp);
	}

	public float getAttackStatWithIncrement()
	{
		float increment = getStatIncrement(CreatureData.eStatType.attack.ToString());
		return increment + (1f + getStatIncrement(CreatureData.eStatType.attack.ToString(), true) * 0.01f) * getStat(CreatureData.eStatType.attack);
	}

	public float getDefenseStatWithIncrement()
	{
		float increment = getStatIncrement(CreatureData.eStatType.defense.ToString());
		return increment + (1f + getStatIncrement(CreatureData.eStatType.defense.ToString(), true) * 0.01f) * getStat(CreatureData.eStatType.defense);
	}

	/// <summary>
	/// Unlike the other stats, the percentage increment is added directly. Base 150, flat 10 and
	/// percent 5 give 165.
	/// </summary>
	public float getCriticalDamageStatWithIncrement()
	{
		float increment = getStatIncrement(CreatureData.eStatType.criticalDamage.ToString());
		return increment + getStatIncrement(CreatureData.eStatType.criticalDamage.ToString(), true) + getStat(CreatureData.eStatType.criticalDamage);
	}

	public float getCriticalDamageProbabilityIncrement()
	{
		float increment = getStatIncrement(CreatureData.eStatType.criticalChance.ToString());
		float total = getStatIncrement(CreatureData.eStatType.criticalChance.ToString(), true) + getStat(CreatureData.eStatType.criticalChance);
		return total + increment;
	}

	public float getSpeedStatWithIncrement()
	{
		float increment = getStatIncrement(CreatureData.eStatType.speed.ToString());
		return increment + (1f + getStatIncrement(CreatureData.eStatType.speed.ToString(), true) * 0.01f) * getStat(CreatureData.eStatType.speed);
	}

	public float getAccuracyStatWithIncrement()
	{
		if (!mIAmEnemy)
		{
			float increment = getStatIncrement(CreatureData.eStatType.accuracy.ToString());
			return increment + (1f + getStatIncrement(CreatureData.eStatType.accuracy.ToString(), true) * 0.01f) * getStat(CreatureData.eStatType.accuracy);
		}
		return 0f;
	}

	public float getResistanceStatWithIncrement()
	{
		if (!mIAmEnemy)
		{
			float increment = getStatIncrement(CreatureData.eStatType.resistance.ToString());
			return increment + (1f + getStatIncrement(CreatureData.eStatType.resistance.ToString(), true) * 0.01f) * getStat(CreatureData.eStatType.resistance);
		}
		return 0f;
	}

	public int CountSpells
	{
		get
		{
			return (mActiveSpells != null) ? mActiveSpells.Count : 0;
		}
	}

	/// <summary>
	/// Returns the indices of spells whose RemainingTurns is 0. Mute limits the check to index 0,
	/// so a muted creature can only use its first spell.
	/// </summary>
	public List<int> getSpellsToUse()
	{
		List<int> list = new List<int>();
		if (mActiveSpells != null)
		{
			int count = mActiveSpells.Count;
			if (hasMute())
			{
				count = 1;
			}
			for (int i = 0; i < count; i++)
			{
				if (mActiveSpells[i] != null && mActiveSpells[i].RemainingTurns == 0)
				{
					list.Add(i);
				}
			}
		}
		return list;
	}

	public bool hasValidSpells()
	{
		if (mActiveSpells != null)
		{
			int count = mActiveSpells.Count;
			if (hasMute())
			{
				count = 1;
			}
			for (int i = 0; i < count; i++)
			{
				if (mActiveSpells[i] != null && mActiveSpells[i].canUse(this))
				{
					return true;
				}
			}
		}
		return false;
	}

	public CreatureActiveSpell getSpellAt(int _idx)
	{
		if (mActiveSpells != null && _idx >= 0 && _idx < mActiveSpells.Count)
		{
			return mActiveSpells[_idx];
		}
		return null;
	}

	public CreaturePassiveSpell getPassiveSpell()
	{
		if (mPassiveSpells != null && mPassiveSpells.Count > 0)
		{
			return mPassiveSpells[0];
		}
		return null;
	}

	/// <summary>
	/// Rebuilds either the active or the passive list from the data, cloning each spell from
	/// SpellManager and setting its text, ingredients and cast setup. Unknown skus are skipped,
	/// which can shift list indices away from the data's indices. A clone of the wrong subclass
	/// fails the cast and throws.
	/// </summary>
	private void __setUpSpells(CreatureData _cd, bool passive)
	{
		if (_cd == null)
		{
			return;
		}
		int count = 0;
		if (passive)
		{
			mPassiveSpells.Clear();
			count = _cd.CountPassiveSpells;
		}
		else
		{
			mActiveSpells.Clear();
			count = _cd.CountActiveSpells;
		}
		for (int i = 0; i < count; i++)
		{
			CreatureData.TCreatureSpell spellData = null;
			spellData = ((!passive) ? _cd.getActiveSpellAt(i) : _cd.getPassiveSpellAt(i));
			CreatureSpell creatureSpellCloned = SpellManager.Instance.getCreatureSpellCloned(spellData.Sku);
			if (creatureSpellCloned == null)
			{
				continue;
			}
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Added spell to creature <color=#ffffff>" + spellData.Sku + "</color> (" + spellData.Sku + ")");
			creatureSpellCloned.OverrideImagePath = spellData.OverrideSpellImage;
			creatureSpellCloned.NameTID = spellData.Name;
			creatureSpellCloned.DescriptionTID = spellData.Description;
			creatureSpellCloned.active();
			creatureSpellCloned.configureIngredients(spellData.Params, spellData.Level);
			if (creatureSpellCloned.containsCastSpell())
			{
				creatureSpellCloned.setupCastSpell(this);
			}
			if (passive)
			{
				mPassiveSpells.Add((CreaturePassiveSpell)creatureSpellCloned);
			}
			else
			{
				mActiveSpells.Add((CreatureActiveSpell)creatureSpellCloned);
			}
		}
	}

	/// <summary>
	/// Removes every non-permanent effect and keeps permanent ones. The index only moves forward
	/// when an element is kept, since RemoveAt shifts the rest down. Frost and stone play their
	/// finish animation on removal.
	/// </summary>
	public void removeSpellAbilities()
	{
		if (mActiveIngredients == null)
		{
			return;
		}
		removeAllParticleSpells();
		int i = 0;
		while (mActiveIngredients.Count > i)
		{
			if (!mActiveIngredients[i].Permanent)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_FROST)
				{
					playAction(null, "ACTION_FINISH_FROST", false);
				}
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_STONE)
				{
					playAction(null, "ACTION_FINISH_STONE", false);
				}
				mActiveIngredients.RemoveAt(i);
				mActiveSpellAbilitiesDirty = true;
			}
			else
			{
				i++;
			}
		}
	}

	/// <summary>
	/// Keeps block-revive and phoenix-soul, which die() checks afterwards, and frost and stone,
	/// whose finish animations die() plays.
	/// </summary>
	public void removeSpellAbilitiesWhenDie()
	{
		if (mActiveIngredients == null)
		{
			return;
		}
		removeAllParticleSpells();
		for (int i = 0; i < mActiveIngredients.Count; i++)
		{
			if (mActiveIngredients[i].Type != ISpellIngredient.eType.E_BLOCK_REVIVE && mActiveIngredients[i].Type != ISpellIngredient.eType.E_PHOENIX_SOUL && mActiveIngredients[i].Type != ISpellIngredient.eType.E_STONE && mActiveIngredients[i].Type != ISpellIngredient.eType.E_FROST)
			{
				mActiveIngredients.RemoveAt(i);
				mActiveSpellAbilitiesDirty = true;
				i--;
			}
		}
	}

	/// <summary>
	/// Ends taunt and human-shield effects whose linked creature is dead by setting their turns to
	/// 0.
	/// </summary>
	public void removeObsoleteSpells()
	{
		for (int i = 0; mActiveIngredients != null && i < mActiveIngredients.Count; i++)
		{
			if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_TAUNT && mActiveIngredients[i].TargetCharacter.IsDead && mActiveIngredients[i].Turns > 0)
			{
				mActiveIngredients[i].Turns = 0;
				mActiveSpellAbilitiesDirty = true;
			}
			if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_HUMAN_SHIELD && mActiveIngredients[i].TargetCharacter.IsDead && mActiveIngredients[i].Turns > 0)
			{
				mActiveIngredients[i].Turns = 0;
				mActiveSpellAbilitiesDirty = true;
			}
		}
	}

	/// <summary>
	/// Increase and decrease ingredients are summed together with their own signs. The same pattern
	/// is used by the flat and multiplier helpers for critical chance, critical damage, defense and
	/// speed below.
	/// </summary>
	public float getSpellAbilityIncrementAttack()
	{
		float total = 0f;
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_INCREASE_ATTACK || ingredient.Type == ISpellIngredient.eType.E_DECREASE_ATTACK)
				{
					total += ingredient.Amount;
				}
			}
		}
		return total;
	}

	/// <summary>
	/// Starts at 1 and adds each Percentage. +0.25 and -0.1 give 1.15.
	/// </summary>
	public float getSpellAbilityMultiplierAttack()
	{
		float multiplier = 1f;
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_INCREASE_ATTACK || ingredient.Type == ISpellIngredient.eType.E_DECREASE_ATTACK)
				{
					multiplier += ingredient.Percentage;
				}
			}
		}
		return multiplier;
	}

	private float __getSpellAbilityCriticalChance()
	{
		float total = 0f;
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_INCREASE_CRITICAL_CHANCE || ingredient.Type == ISpellIngredient.eType.E_DECREASE_CRITICAL_CHANCE)
				{
					total += ingredient.Amount;
				}
			}
		}
		return total;
	}

	private float __getSpellAbilityMultiplierCriticalDamage()
	{
		float multiplier = 1f;
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_INCREASE_CRITICAL_DAMAGE || ingredient.Type == ISpellIngredient.eType.E_DECREASE_CRITICAL_DAMAGE)
				{
					multiplier += ingredient.Percentage;
				}
			}
		}
		return multiplier;
	}

	private float __getSpellAbilityIncrementCriticalDamage()
	{
		float total = 0f;
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_INCREASE_CRITICAL_DAMAGE || ingredient.Type == ISpellIngredient.eType.E_DECREASE_CRITICAL_DAMAGE)
				{
					total += ingredient.Amount;
				}
			}
		}
		return total;
	}

	private float __getSpellAbilityIncrementDefense()
	{
		float total = 0f;
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_INCREASE_DEFENSE || ingredient.Type == ISpellIngredient.eType.E_DECREASE_DEFENSE)
				{
					total += ingredient.Amount;
				}
			}
		}
		return total;
	}

	private float __getSpellAbilityMultiplierDefense()
	{
		float multiplier = 1f;
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_INCREASE_DEFENSE || ingredient.Type == ISpellIngredient.eType.E_DECREASE_DEFENSE)
				{
					multiplier += ingredient.Percentage;
				}
			}
		}
		return multiplier;
	}

	/// <summary>
	/// Spends shields in list order and returns the damage left over. Shields of 30 against 50
	/// damage: the shield drops to 0, 20 remains, the emptied shield is removed in the second pass,
	/// and 20 is returned.
	/// </summary>
	private float __useShield(float _amountOfLife)
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count && _amountOfLife >= 0f; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_SHIELD)
				{
					float amount = mActiveIngredients[i].Amount;
					if (amount >= _amountOfLife)
					{
						mActiveIngredients[i].Amount -= _amountOfLife;
						mActiveSpellAbilitiesDirty = true;
						return 0f;
					}
					mActiveIngredients[i].Amount = 0f;
					mActiveSpellAbilitiesDirty = true;
					removeAllParticleSpells();
					_amountOfLife -= amount;
				}
			}
			for (int j = 0; j < mActiveIngredients.Count; j++)
			{
				if (mActiveIngredients[j].Type == ISpellIngredient.eType.E_SHIELD && mActiveIngredients[j].Amount == 0f)
				{
					mActiveIngredients.RemoveAt(j);
					mActiveSpellAbilitiesDirty = true;
					j--;
				}
			}
		}
		return _amountOfLife;
	}

	public Creature tauntTarget()
	{
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_TAUNT && ingredient.TargetCharacter != null && !ingredient.TargetCharacter.IsDead)
				{
					return ingredient.TargetCharacter;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Only the first confuse ingredient is checked. Its Amount is a 0..1 probability and is rolled
	/// on every call.
	/// </summary>
	public bool isConfused()
	{
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_CONFUSE)
				{
					float amount = ingredient.Amount;
					float roll = Random.Range(0f, 1f);
					if (roll <= amount)
					{
						return true;
					}
					return false;
				}
			}
		}
		return false;
	}

	public bool hasElementalAttack()
	{
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_ELEMENTAL_ATTACK)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool hasElementalDefense()
	{
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_ELEMENTAL_DEFENSE)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool hasShield()
	{
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_SHIELD)
				{
					return true;
				}
			}
		}
		return false;
	}

	public ISpellIngredient getShield()
	{
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_SHIELD)
				{
					return ingredient;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Removes up to _amount non-permanent debuffs in list order. The loop stops early once the
	/// count reaches 0.
	/// </summary>
	public void removeNegativeModifiers(int _amount)
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count && _amount > 0; i++)
			{
				if (mActiveIngredients[i].Family == ISpellIngredient.eFamily.E_BUFF_NEGATIVE && !mActiveIngredients[i].Permanent)
				{
					mActiveIngredients.RemoveAt(i);
					mActiveSpellAbilitiesDirty = true;
					i--;
					_amount--;
				}
			}
		}
	}

	public void removePositiveModifiers(int _amount)
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count && _amount > 0; i++)
			{
				if (mActiveIngredients[i].Family == ISpellIngredient.eFamily.E_BUFF_POSITIVE && !mActiveIngredients[i].Permanent)
				{
					mActiveIngredients.RemoveAt(i);
					mActiveSpellAbilitiesDirty = true;
					i--;
					_amount--;
				}
			}
		}
	}

	/// <summary>
	/// Extends every positive effect, permanent ones included.
	/// </summary>
	public void increaseBuffDuration(int _turns)
	{
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if (ingredient.Family == ISpellIngredient.eFamily.E_BUFF_POSITIVE)
				{
					ingredient.incTurns(_turns);
					mActiveSpellAbilitiesDirty = true;
				}
			}
		}
	}

	public void increaseDebuffDuration(int _turns)
	{
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if (ingredient.Family == ISpellIngredient.eFamily.E_BUFF_NEGATIVE)
				{
					ingredient.incTurns(_turns);
					mActiveSpellAbilitiesDirty = true;
				}
			}
		}
	}

	public void removeSleepModifiers()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_SLEEP)
				{
					mActiveIngredients.RemoveAt(i);
					mActiveSpellAbilitiesDirty = true;
					i--;
				}
			}
		}
	}

	/// <summary>
	/// Despite its name, this returns the longest remaining Turns among effects with a negative
	/// Amount (or positive, when _negatives is false). It returns 0 when none match.
	/// </summary>
	public int getWorstModifier(bool _negatives)
	{
		int result = 0;
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if ((_negatives && mActiveIngredients[i].Amount < 0f) || (!_negatives && mActiveIngredients[i].Amount > 0f))
				{
					if (mActiveIngredients[i].Turns > result)
					{
						result = mActiveIngredients[i].Turns;
					}
				}
			}
		}
		return result;
	}

	public bool hasSpellAbilitiesUpdating()
	{
		if (mActiveSpells != null)
		{
			for (int i = 0; i < mActiveSpells.Count; i++)
			{
				if (mActiveSpells[i] == null)
				{
					continue;
				}
				foreach (ISpellIngredient ingredient in mActiveSpells[i].SpellIngredients)
				{
					if (ingredient.Updating)
					{
						return true;
					}
				}
			}
		}
		if (mPassiveSpells != null)
		{
			for (int j = 0; j < mPassiveSpells.Count; j++)
			{
				if (mPassiveSpells[j] == null)
				{
					continue;
				}
				foreach (ISpellIngredient ingredient in mPassiveSpells[j].SpellIngredients)
				{
					if (ingredient.Updating)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Each blind ingredient is rolled separately and any success counts. prepareAttack calls this
	/// once per target, so every target gets its own roll.
	/// </summary>
	public bool hasBlind()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_BLIND)
				{
					float amount = mActiveIngredients[i].Amount;
					float roll = Random.Range(0f, 1f);
					if (roll <= amount)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public bool hasBomb()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_BOMB)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool hasBlockBuff()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_BLOCK_BUFF)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool hasBlockHeal()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_BLOCK_HEAL)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool hasBlockRevive()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_BLOCK_REVIVE)
				{
					return true;
				}
			}
		}
		return false;
	}

	public void removeRegen()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_REGEN && !mActiveIngredients[i].Permanent)
				{
					mActiveIngredients.RemoveAt(i);
					i--;
				}
			}
		}
	}

	/// <summary>
	/// Removes every debuff, permanent ones included, unlike removeNegativeModifiers.
	/// </summary>
	public void removeDebuffs()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Family == ISpellIngredient.eFamily.E_BUFF_NEGATIVE)
				{
					mActiveIngredients.RemoveAt(i);
					i--;
				}
			}
		}
	}

	/// <summary>
	/// _ingredients is a '/'-separated list of ingredient names. Only debuffs with a listed name
	/// are removed.
	/// </summary>
	public void removeDebuffs(string _ingredients)
	{
		List<string> ingredientsToRemove = _ingredients.Split('/').ToList();
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Family == ISpellIngredient.eFamily.E_BUFF_NEGATIVE && ingredientsToRemove.Contains(mActiveIngredients[i].Name))
				{
					mActiveIngredients.RemoveAt(i);
					i--;
				}
			}
		}
	}

	public bool hasAvoidDamage()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_AVOID_DAMAGE)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool hasAvoidDeath()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_AVOID_DEATH)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first bomb's Amount, or 0. The same first-match rule holds for getPoisonDamage.
	/// </summary>
	public float getBombDamage()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_BOMB)
				{
					return mActiveIngredients[i].Amount;
				}
			}
		}
		return 0f;
	}

	public void removeBomb()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_BOMB)
				{
					mActiveIngredients.RemoveAt(i);
					i--;
				}
			}
		}
	}

	public float getPoisonDamage()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_POISON)
				{
					return mActiveIngredients[i].Amount;
				}
			}
		}
		return 0f;
	}

	public void removePoison()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_POISON)
				{
					mActiveIngredients.RemoveAt(i);
					i--;
				}
			}
		}
	}

	public void activateCooldown()
	{
		if (mActiveSpells != null)
		{
			foreach (CreatureActiveSpell spell in mActiveSpells)
			{
				if (spell != null)
				{
					spell.activateCooldown();
				}
			}
		}
	}

	/// <summary>
	/// Starts at index 1, so the first spell's cooldown is never increased.
	/// </summary>
	public void increaseCooldown(int _turns)
	{
		if (mActiveSpells == null)
		{
			return;
		}
		for (int i = 1; i < mActiveSpells.Count; i++)
		{
			CreatureActiveSpell creatureActiveSpell = mActiveSpells[i];
			if (creatureActiveSpell != null)
			{
				creatureActiveSpell.increaseCooldown(_turns);
			}
		}
	}

	public void resetCooldown()
	{
		if (mActiveSpells != null)
		{
			foreach (CreatureActiveSpell spell in mActiveSpells)
			{
				if (spell != null)
				{
					spell.resetCooldown();
				}
			}
		}
	}

	public void decreaseCooldown(int _turns)
	{
		if (mActiveSpells != null)
		{
			foreach (CreatureActiveSpell spell in mActiveSpells)
			{
				if (spell != null)
				{
					spell.decreaseCooldown(_turns);
				}
			}
		}
	}

	public bool hasCooldown()
	{
		if (mActiveSpells != null)
		{
			foreach (CreatureActiveSpell spell in mActiveSpells)
			{
				if (spell != null && spell.hasCooldown())
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns 1 plus all mark amounts. Marks of 0.2 and 0.1 give 1.3.
	/// </summary>
	public float getMarkValue()
	{
		float total = 0f;
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_PROTECTIVE_MARK || mActiveIngredients[i].Type == ISpellIngredient.eType.E_HUNTING_MARK)
				{
					total += mActiveIngredients[i].Amount;
				}
			}
		}
		return 1f + total;
	}

	public bool hasMute()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_MUTE)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool hasPhoenixSoul()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_PHOENIX_SOUL)
				{
					return true;
				}
			}
		}
		return false;
	}

	public float getPhoenixSoulReviveHP()
	{
		float total = 0f;
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_PHOENIX_SOUL)
				{
					total += mActiveIngredients[i].Amount;
				}
			}
		}
		return total;
	}

	public bool hasImmune()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_IMMUNE_TO_ALL)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Matches _ingredient against each immune-to-X ingredient's '/'-separated name list.
	/// </summary>
	public bool hasImmune(string _ingredient)
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_IMMUNE_TO_X)
				{
					List<string> list = mActiveIngredients[i].Ingredients.Split('/').ToList();
					if (list.Contains(_ingredient))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public bool hasInvincible()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_INVINCIBLE)
				{
					return true;
				}
			}
		}
		return false;
	}

	public float getResistanceValue()
	{
		float total = 0f;
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_INCREASE_RESISTANCE || mActiveIngredients[i].Type == ISpellIngredient.eType.E_DECREASE_RESISTANCE)
				{
					total += mActiveIngredients[i].Amount;
				}
			}
		}
		return total;
	}

	public float getAccuracyValue()
	{
		float total = 0f;
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_INCREASE_ACCURACY || mActiveIngredients[i].Type == ISpellIngredient.eType.E_DECREASE_ACCURACY)
				{
					total += mActiveIngredients[i].Amount;
				}
			}
		}
		return total;
	}

	public float getReceiveChanceCriticalDamage()
	{
		float total = 0f;
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_INCREASE_CHANCE_RECEIVE_CRITICAL || mActiveIngredients[i].Type == ISpellIngredient.eType.E_DECREASE_CHANCE_RECEIVE_CRITICAL)
				{
					total += mActiveIngredients[i].Amount;
				}
			}
		}
		return total;
	}

	/// <summary>
	/// Rolls each poison-mail ingredient's SecAmount as a 0..1 chance and returns the first one
	/// that succeeds.
	/// </summary>
	public ISpellIngredient getPoisonMail()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_POISON_MAIL)
				{
					float secAmount = mActiveIngredients[i].SecAmount;
					float roll = Random.Range(0f, 1f);
					if (roll <= secAmount)
					{
						return mActiveIngredients[i];
					}
				}
			}
		}
		return null;
	}

	public ISpellIngredient getReflectDamage()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_REFLECT_DAMAGE)
				{
					return mActiveIngredients[i];
				}
			}
		}
		return null;
	}

	public bool hasPoison()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_POISON)
				{
					return true;
				}
			}
		}
		return false;
	}

	public ISpellIngredient getThornMail()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_THORN_MAIL)
				{
					return mActiveIngredients[i];
				}
			}
		}
		return null;
	}

	public bool hasIncreaseHealingEffects()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_INCREASE_HEALING_EFFECTS)
				{
					return true;
				}
			}
		}
		return false;
	}

	public float getIncreaseHealingEffectsValue()
	{
		float total = 0f;
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_INCREASE_HEALING_EFFECTS)
				{
					total += mActiveIngredients[i].Amount;
				}
			}
		}
		return total;
	}

	/// <summary>
	/// A frozen creature never counters. Otherwise each counter ingredient's Amount is rolled as a
	/// 0..1 chance.
	/// </summary>
	public bool hasCounterAttack()
	{
		if (mActiveIngredients != null && !isFrozen())
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_COUNTER_ATTACK)
				{
					float amount = mActiveIngredients[i].Amount;
					float roll = Random.Range(0f, 1f);
					if (roll <= amount)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Looks only at the first human-shield ingredient and reports it unusable while its protector
	/// is frozen.
	/// </summary>
	public bool hasHumanShield()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_HUMAN_SHIELD)
				{
					return !mActiveIngredients[i].TargetCharacter.isFrozen();
				}
			}
		}
		return false;
	}

	public Creature getHumanShieldTarget()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_HUMAN_SHIELD)
				{
					return mActiveIngredients[i].TargetCharacter;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Six effect types disable the creature. hasEyesClosed and isStatue below check subsets of
	/// them.
	/// </summary>
	public bool isFrozen()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_STUN || mActiveIngredients[i].Type == ISpellIngredient.eType.E_FROST || mActiveIngredients[i].Type == ISpellIngredient.eType.E_FEAR || mActiveIngredients[i].Type == ISpellIngredient.eType.E_STONE || mActiveIngredients[i].Type == ISpellIngredient.eType.E_PARALYZE || mActiveIngredients[i].Type == ISpellIngredient.eType.E_SLEEP)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool hasEyesClosed()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_FROST || mActiveIngredients[i].Type == ISpellIngredient.eType.E_STONE || mActiveIngredients[i].Type == ISpellIngredient.eType.E_SLEEP)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool isStatue()
	{
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_FROST || mActiveIngredients[i].Type == ISpellIngredient.eType.E_STONE)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Index 0 is excluded by the &gt; 0 test. Returns the first plain attack ingredient of that
	/// spell, or null.
	/// </summary>
	public SpellIngredientAttackAttack getActiveAttackSpell(int iAttackIdx)
	{
		if (iAttackIdx < mActiveSpells.Count && iAttackIdx > 0)
		{
			foreach (ISpellIngredient ingredient in mActiveSpells[iAttackIdx].SpellIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_ATTACK)
				{
					return (SpellIngredientAttackAttack)ingredient;
				}
			}
		}
		return null;
	}

	public float getSpellAbilityMultiplierSpeed()
	{
		float multiplier = 1f;
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_INCREASE_SPEED || ingredient.Type == ISpellIngredient.eType.E_DECREASE_SPEED)
				{
					multiplier += ingredient.Percentage;
				}
			}
		}
		// The speed multiplier is floored at 0.5, so stacked slows can at most halve speed.
		return (!(multiplier < 0.5f)) ? multiplier : 0.5f;
	}

	public float getSpellAbilityIncrementSpeed()
	{
		float total = 0f;
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_INCREASE_SPEED || ingredient.Type == ISpellIngredient.eType.E_DECREASE_SPEED)
				{
					total += ingredient.Amount;
				}
			}
		}
		return total;
	}

	/// <summary>
	/// With no name, matches any non-permanent debuff. With a name, matches any non-permanent
	/// ingredient of that name, whatever its family.
	/// </summary>
	public bool hasDebuffs(string name = "")
	{
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if ((string.IsNullOrEmpty(name) && ingredient.Family == ISpellIngredient.eFamily.E_BUFF_NEGATIVE) || name.Equals(ingredient.Name))
				{
					if (!ingredient.Permanent)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public bool hasBuffs(string name = "")
	{
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if ((string.IsNullOrEmpty(name) && ingredient.Family == ISpellIngredient.eFamily.E_BUFF_POSITIVE) || name.Equals(ingredient.Name))
				{
					if (!ingredient.Permanent)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Moves one random non-permanent debuff to _dstCreature. hasDebuffs() uses the same test, so
	/// the list is never empty and Random.Range(0, Count) picks a valid index. A taunt is removed
	/// from this creature without being passed on.
	/// </summary>
	public void transferDebuffTo(Creature _dstCreature)
	{
		if (!(_dstCreature != null) || !hasDebuffs())
		{
			return;
		}
		List<ISpellIngredient> list = new List<ISpellIngredient>();
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if (ingredient.Family == ISpellIngredient.eFamily.E_BUFF_NEGATIVE && !ingredient.Permanent)
				{
					list.Add(ingredient);
				}
			}
		}
		int index = Random.Range(0, list.Count);
		if (list[index].Type != ISpellIngredient.eType.E_TAUNT)
		{
			_dstCreature.addActiveIngredient(list[index]);
		}
		for (int i = 0; i < mActiveIngredients.Count; i++)
		{
			if (mActiveIngredients[i] == list[index])
			{
				mActiveIngredients.RemoveAt(i);
				mActiveSpellAbilitiesDirty = true;
				break;
			}
		}
	}

	/// <summary>
	/// The chosen buff gets one extra turn, and the same instance is handed to the target. A human
	/// shield is removed without being passed on.
	/// </summary>
	public void transferBuffTo(Creature _dstCreature)
	{
		if (!(_dstCreature != null) || !hasBuffs())
		{
			return;
		}
		List<ISpellIngredient> list = new List<ISpellIngredient>();
		if (mActiveIngredients != null)
		{
			foreach (ISpellIngredient ingredient in mActiveIngredients)
			{
				if (ingredient.Family == ISpellIngredient.eFamily.E_BUFF_POSITIVE && !ingredient.Permanent)
				{
					list.Add(ingredient);
				}
			}
		}
		int index = Random.Range(0, list.Count);
		ISpellIngredient spellIngredient = list[index];
		spellIngredient.incTurns(1);
		if (spellIngredient.Type != ISpellIngredient.eType.E_HUMAN_SHIELD)
		{
			_dstCreature.addActiveIngredient(spellIngredient);
		}
		for (int i = 0; i < mActiveIngredients.Count; i++)
		{
			if (mActiveIngredients[i] == spellIngredient)
			{
				mActiveIngredients.RemoveAt(i);
				mActiveSpellAbilitiesDirty = true;
				break;
			}
		}
	}

	public bool wasLastAttackCritical(int selectedSpell)
	{
		if (selectedSpell >= 0)
		{
			SpellIngredientAttackAttack attackIngredient = (SpellIngredientAttackAttack)mActiveSpells[selectedSpell].getAttackIngredient();
			return attackIngredient != null && attackIngredient.isCritical();
		}
		return false;
	}

	/// <summary>
	/// Adds each permanent passive ingredient whose appliesTo check passes and removes it when the
	/// check fails. The Contains test stops it from being added twice.
	/// </summary>
	public void updatePermanentIngredients()
	{
		for (int i = 0; i < mPassiveSpells.Count; i++)
		{
			foreach (ISpellIngredient ingredient in mPassiveSpells[i].SpellIngredients)
			{
				if (ingredient.Permanent)
				{
					if (ingredient.appliesTo(this))
					{
						if (mActiveIngredients == null || !mActiveIngredients.Contains(ingredient))
						{
							addActiveIngredient(ingredient);
						}
					}
					else
					{
						removeActiveIngredient(ingredient);
					}
				}
			}
		}
	}

	public void updateCooldownSpells()
	{
		if (mIsDead || mActiveSpells == null)
		{
			return;
		}
		foreach (CreatureActiveSpell spell in mActiveSpells)
		{
			if (spell != null)
			{
				spell.updateCooldown();
			}
		}
	}

	/// <summary>
	/// Runs once per turn for a living creature: permanent effects are refreshed, life-changing
	/// effects are applied, and timed effects count down.
	/// </summary>
	public void updateSpells()
	{
		if (mIsDead)
		{
			return;
		}
		updatePermanentIngredients();
		if (mActiveIngredients != null)
		{
			for (int i = 0; i < mActiveIngredients.Count; i++)
			{
				if (mActiveIngredients[i] == null)
				{
					continue;
				}
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_POISON || mActiveIngredients[i].Type == ISpellIngredient.eType.E_REGEN)
				{
					DebugHelper.LogCharactersLifes("#00ffff");
					Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "<b><color=#ffff00>Life spell</color></b>: <color=#eeeeee>Life: " + mActiveIngredients[i].Amount + "</color> ");
					// Amount is a fraction of total life. -0.05 on 1000 life deals 50. A regen of
					// 0.05 with a +0.2 healing bonus heals 60. Both use E_BY_POISON, so defense
					// does not apply.
					float lifeChange = mActiveIngredients[i].Amount * TotalLife;
					if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_REGEN && hasIncreaseHealingEffects())
					{
						lifeChange *= 1f + getIncreaseHealingEffectsValue();
					}
					// changeLife returns true when the change killed the creature. The loop then
					// skips the rest of this entry.
					if (changeLife(lifeChange, eLifeAddType.E_BY_POISON))
					{
						continue;
					}
					playAction(null, "ACTION_RECEIVE_REGEN", false, SPEED_FOR_CAST_SPELL, 0f, false);
					DebugHelper.LogCharactersLifes("#00ffff");
				}
				// A bomb goes off only on its last turn, when Turns is 1.
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_BOMB && mActiveIngredients[i].Turns == 1)
				{
					DebugHelper.LogCharactersLifes("#00ffff");
					Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "<b><color=#ffff00>Bomb spell</color></b>: <color=#eeeeee>Life: " + mActiveIngredients[i].Amount + "</color> ");
					if (changeLife(mActiveIngredients[i].Amount, eLifeAddType.E_BY_BOMB))
					{
						continue;
					}
					DebugHelper.LogCharactersLifes("#00ffff");
				}
				if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_LIFE_STEAL)
				{
					DebugHelper.LogCharactersLifes("#00ffff");
					Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "<b><color=#ffff00>Life steal</color></b>: <color=#eeeeee>Life: " + mActiveIngredients[i].Amount + "</color> ");
					float stolen = mActiveIngredients[i].Amount;
					// Takes a snapshot of life so that only the life actually lost, after shields
					// and defense, is given to the linked creature, boosted by its healing bonus.
					float life = Life;
					if (changeLife(0f - stolen, eLifeAddType.E_LIFE_STEAL))
					{
						continue;
					}
					life -= Life;
					Anim.tint(AnimatorManager.eTint.E_HIT, 0.5f);
					if (mActiveIngredients[i].TargetCharacter != null && !mActiveIngredients[i].TargetCharacter.IsDead)
					{
						if (mActiveIngredients[i].TargetCharacter.hasIncreaseHealingEffects())
						{
							life *= 1f + mActiveIngredients[i].TargetCharacter.getIncreaseHealingEffectsValue();
						}
						mActiveIngredients[i].TargetCharacter.changeLife(life, eLifeAddType.E_NORMAL);
						mActiveIngredients[i].TargetCharacter.Anim.tint(AnimatorManager.eTint.E_HEAL, 0.5f);
					}
					DebugHelper.LogCharactersLifes("#00ffff");
				}
				// Stops if an effect above killed the creature. Permanent effects never count
				// down.
				if (mIsDead || mActiveIngredients[i].Permanent)
				{
					continue;
				}
				if (mActiveIngredients[i].UpdateType == ISpellIngredient.eUpdateType.E_TURNS || mActiveIngredients[i].UpdateType == ISpellIngredient.eUpdateType.E_TURNS_AND_AMOUNT || mActiveIngredients[i].UpdateType == ISpellIngredient.eUpdateType.E_TURNS_AND_NO_AMOUNT)
				{
					// A newly added effect skips its first countdown and only sets this flag.
					// After that, each turn removes one. An effect that reaches 0 is removed, with
					// the finish animation for frost or stone.
					if (mActiveIngredients[i].CanSubstractOnThisTurn)
					{
						mActiveIngredients[i].decTurns(1);
						if (mActiveIngredients[i].Turns == 0)
						{
							removeAllParticleSpells();
							if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_FROST)
							{
								playAction(null, "IDLE", false);
								playAction(null, "ACTION_FINISH_FROST", false, 1f, 0f, false);
							}
							else if (mActiveIngredients[i].Type == ISpellIngredient.eType.E_STONE)
							{
								playAction(null, "IDLE", false);
								playAction(null, "ACTION_FINISH_STONE", false, 1f, 0f, false);
							}
							mActiveIngredients.RemoveAt(i);
							i--;
						}
					}
					else
					{
						mActiveIngredients[i].CanSubstractOnThisTurn = true;
					}
					mActiveSpellAbilitiesDirty = true;
				}
			}
		}
	}

	public void removeAllParticleSpells()
	{
		if (mAnimator != null && mAnimator.Prefab != null)
		{
			AEParticlesController particles = mAnimator.Prefab.transform.GetComponent<AEParticlesController>();
			if (particles != null)
			{
				particles.RemoveAllPermanentParticles();
			}
		}
	}

	public void preloadAllParticleSpells(GameObject _container)
	{
		ActionsManager.SharedInstance.PreloadParticleSpells(mAnimator.Prefab, _container, BundleID);
	}

	public void preloadAllSounds(GameObject _container)
	{
		ActionsManager.SharedInstance.PreloadSounds(mAnimator.Prefab, _container, BundleID);
	}

	public bool LifeBarVisible
	{
		set
		{
			if (mGOCreatureCanvas != null && mGOCreatureCanvas.GetComponent<CreatureCanvas>() != null)
			{
				mGOCreatureCanvas.GetComponent<CreatureCanvas>().LifeBarVisible = value;
			}
		}
	}

	public override float Speed
	{
		set
		{
			if (mGOCreatureCanvas != null)
			{
				mGOCreatureCanvas.GetComponent<CreatureCanvas>().Speed = value;
			}
		}
	}

	public void showCounterArrow(CreatureCounterArrows.eCounterType _type)
	{
		if (mGOCreatureCanvas != null)
		{
			mGOCreatureCanvas.GetComponent<CreatureCanvas>().showCounterArrow(_type);
		}
	}

	public void disableCounterArrow()
	{
		if (mGOCreatureCanvas != null)
		{
			mGOCreatureCanvas.GetComponent<CreatureCanvas>().disableCounterArrow();
		}
	}

	/// <summary>
	/// Does nothing in auto mode. Otherwise it shows target arrows by the first match: an attack
	/// ingredient, a revive on the caster's team, or the first ingredient aimed at the caster's
	/// team or at everyone.
	/// </summary>
	public void configSpellCounterArrows(int _idx)
	{
		if (!ScreenManager.Instance.exists("UI"))
		{
			return;
		}
		ScreenUI screenUI = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>();
		if (screenUI.AutoMode)
		{
			return;
		}
		if (_idx >= 0 && _idx < mActiveSpells.Count && mActiveSpells[_idx] != null)
		{
			foreach (ISpellIngredient ingredient in mActiveSpells[_idx].SpellIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_ATTACK)
				{
					screenUI.GameScene.showCounters(true, this);
					return;
				}
			}
			foreach (ISpellIngredient ingredient in mActiveSpells[_idx].SpellIngredients)
			{
				if (ingredient.Type == ISpellIngredient.eType.E_REVIVE && ingredient.Team == ISpellIngredient.eTeam.E_MINE)
				{
					screenUI.GameScene.showCounters(this, ingredient, true);
					return;
				}
			}
			foreach (ISpellIngredient ingredient in mActiveSpells[_idx].SpellIngredients)
			{
				if (ingredient.Team == ISpellIngredient.eTeam.E_MINE)
				{
					screenUI.GameScene.showCounters(this, ingredient);
					return;
				}
				if (ingredient.Team == ISpellIngredient.eTeam.E_ALL)
				{
					screenUI.GameScene.showCounters(true, this);
					return;
				}
			}
		}
	}

	private void __generateDamagePoints(float fDamagePoints, bool _critical)
	{
		if (mGOCreatureCanvas != null)
		{
			mGOCreatureCanvas.GetComponent<CreatureCanvas>().generateDamagePoints(fDamagePoints, _critical);
		}
	}

	public void generateCriticalText(string _text)
	{
		if (mGOCreatureCanvas != null)
		{
			mGOCreatureCanvas.GetComponent<CreatureCanvas>().generateCriticalText(_text);
		}
	}

	public void generateResistText(string _text)
	{
		if (mGOCreatureCanvas != null)
		{
			mGOCreatureCanvas.GetComponent<CreatureCanvas>().generateResistText(_text);
		}
	}

	public void generateIngredientFeedbackText(string _text, Color _color)
	{
		if (mGOCreatureCanvas != null)
		{
			mGOCreatureCanvas.GetComponent<CreatureCanvas>().generateIngredientFeedbackText(_text, _color);
		}
	}

	/// <summary>
	/// A negative _life is damage and a positive one is healing. Returns true only when this call
	/// killed the creature. Nothing happens without both a canvas and an animator.
	/// </summary>
	public bool changeLife(float _life, eLifeAddType _type, bool _tint = true)
	{
		bool result = false;
		if (mGOCreatureCanvas != null && mAnimator != null)
		{
			float damage = _life;
			string debug = string.Empty;
			// Only direct, bomb and critical damage to an enemy shakes the camera.
			if (mIAmEnemy && damage < 0f)
			{
				switch (_type)
				{
				case eLifeAddType.E_NORMAL:
				case eLifeAddType.E_BY_BOMB:
				case eLifeAddType.E_CRITICAL:
					if (ScreenManager.Instance.exists("UI"))
					{
						ScreenUI screenUI = ScreenManager.Instance.enqueue("UI").GetComponent<ScreenUI>();
						screenUI.GameScene.enableCameraShake();
					}
					break;
				}
			}
			damage = applyDefense(damage, _type, debug);
			switch (_type)
			{
			case eLifeAddType.E_NORMAL:
			case eLifeAddType.E_BY_BOMB:
			case eLifeAddType.E_CRITICAL:
				if (damage < 0f)
				{
					// Shields absorb only direct, bomb and critical damage, after defense has
					// reduced it.
					damage = 0f - __useShield(0f - damage);
				}
				break;
			}
			bool applyChange = true;
			// Invincibility cancels any damage. Avoid-damage cancels only direct, critical and
			// instant life-steal hits. Block-heal cancels any gain.
			if (_life < 0f && (hasInvincible() || (hasAvoidDamage() && (_type == eLifeAddType.E_NORMAL || _type == eLifeAddType.E_CRITICAL || _type == eLifeAddType.E_LIFE_STEAL_INSTANT))))
			{
				applyChange = false;
			}
			if (damage > 0f && hasBlockHeal())
			{
				applyChange = false;
			}
			if (applyChange)
			{
				switch (_type)
				{
				case eLifeAddType.E_NORMAL:
				case eLifeAddType.E_BY_REFLECT_DAMAGE:
					debug = "<b><color=#ff8800>Attacked</color></b>: <color=#eeeeee>Life: " + _life + "</color> <color=#eeeeee>Life after shield: " + damage + "</color>";
					break;
				case eLifeAddType.E_LIFE_STEAL_INSTANT:
					debug = "<b><color=#ff8800>Attacked</color></b>: <color=#eeeeee>Life: " + _life + "</color> <color=#eeeeee>Life after shield: " + damage + "</color>";
					break;
				case eLifeAddType.E_LIFE_STEAL:
					debug = "<b><color=#ff8800>Attacked</color></b>: <color=#eeeeee>Life: " + _life + "</color> <color=#eeeeee>Life after shield: " + damage + "</color>";
					break;
				case eLifeAddType.E_SACRIFICE:
					debug = "<b><color=#ff8800>Attacked</color></b>: <color=#eeeeee>Life: " + _life + "</color> <color=#eeeeee>Life after shield: " + damage + "</color>";
					break;
				case eLifeAddType.E_BY_POISON:
					debug = "<b><color=#ff8800>Attacked</color></b>: <color=#eeeeee>Life: " + _life + "</color> <color=#eeeeee>Life after shield: " + damage + "</color>";
					break;
				case eLifeAddType.E_BY_BOMB:
					debug = "<b><color=#ff8800>Attacked</color></b>: <color=#eeeeee>Life: " + _life + "</color> <color=#eeeeee>Life after shield: " + damage + "</color>";
					break;
				case eLifeAddType.E_CRITICAL:
					debug = "<b><color=#ff8800>Attacked</color></b>: <color=#eeeeee>Life: " + _life + "</color> <color=#eeeeee>Life after shield: " + damage + "</color>";
					break;
				case eLifeAddType.E_BY_WAVE_CHANGE:
					// For E_BY_WAVE_CHANGE, _life is a percentage of total life: 20 on 1000 total
					// life adds 200.
					damage *= TotalLife * 0.01f;
					debug = "<b><color=#ff8800>Increment life</color></b>: <color=#eeeeee>Total life: " + TotalLife + "</color> <color=#eeeeee>Life to add: " + damage + "</color> <color=#eeeeee>Percentage: " + _life + "</color>";
					break;
				}
				Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, debug);
				mGOCreatureCanvas.GetComponent<CreatureCanvas>().addLife(damage);
				// Tracking records the requested _life, not the amount left after defense and
				// shields. It is logged as healing for allies and as damage dealt or received by
				// side.
				if (_life > 0f)
				{
					if (!mIAmEnemy)
					{
						TrackingStatesManager.Instance.addDamageHealed(_life);
					}
				}
				else if (mIAmEnemy)
				{
					TrackingStatesManager.Instance.addDamageGet(_life);
				}
				else
				{
					TrackingStatesManager.Instance.addDamageReceived(_life);
				}
				if (_tint)
				{
					mAnimator.tint((!(damage > 0f)) ? AnimatorManager.eTint.E_HIT : AnimatorManager.eTint.E_HEAL, 0.5f);
				}
				__generateDamagePoints(damage, _type == eLifeAddType.E_CRITICAL);
				// At zero life, avoid-death leaves the creature at 1 life. Otherwise die() runs
				// and true is returned.
				if (mGOCreatureCanvas.GetComponent<CreatureCanvas>().Life <= 0f)
				{
					if (hasAvoidDeath())
					{
						mGOCreatureCanvas.GetComponent<CreatureCanvas>().setLife(1f);
					}
					else
					{
						die();
						result = true;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// These damage sources skip defense entirely.
	/// </summary>
	private static bool __damageIgnoresDefense(eLifeAddType damageType)
	{
		switch (damageType)
		{
		case eLifeAddType.E_BY_POISON:
		case eLifeAddType.E_BY_REFLECT_DAMAGE:
		case eLifeAddType.E_BY_THORN_MAIL:
		case eLifeAddType.E_SACRIFICE:
		case eLifeAddType.E_BY_BOMB:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Only damage (a negative value) is scaled, by 1000 / (1000 + 3 × defense). With defense 500
	/// the factor is 0.4, so -100 becomes -40. Defense 0 leaves the damage unchanged, and healing
	/// is never altered.
	/// </summary>
	public float applyDefense(float damage, eLifeAddType damageType, string debug = null)
	{
		if (!__damageIgnoresDefense(damageType))
		{
			float totalDefense = getTotalDefense();
			if (damage < 0f)
			{
				damage *= 1000f / (1000f + 3f * totalDefense);
			}
			debug += "<color=#eeeeee>Defense: " + totalDefense + "</color>";
		}
		return damage;
	}
}
