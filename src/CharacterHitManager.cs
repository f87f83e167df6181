using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Resolves a cast spell. Between start and end the spell's ingredients are queued; end creates
/// each ingredient's action, collects the receivers it produces and splits them over the hits of
/// the animation that delivers them. Each animation hit event (consume) then executes the
/// receivers it reaches. Counterattacks queued while the hits land run afterwards, one at a time.
/// </summary>
public class CharacterHitManager
{
	/// <summary>
	/// One hit of an animation. Target is null when the hit reaches every receiver, otherwise it is
	/// the model of the only creature it reaches. HitOnlyIngredients hits deal no damage.
	/// </summary>
	public class THitInfo
	{
		public bool HitOnlyIngredients;
		public GameObject Target;

		public THitInfo(bool _hitOnlyIngredients, GameObject _target)
		{
			HitOnlyIngredients = _hitOnlyIngredients;
			Target = _target;
		}
	}

	/// <summary>
	/// The receivers delivered by the animation of one character (the key of the receivers
	/// dictionary), with the hits each one takes.
	/// </summary>
	private class THitGroup
	{
		public GameObject mOwner;
		public List<THitInfo> mHits = new List<THitInfo>();
		public List<IReceiver> mReceivers = new List<IReceiver>();
		public List<List<int>> mReceiverHits = new List<List<int>>();
		public int mCurrentHit = 0;
	}

	private class TQueued
	{
		public ISpellIngredient mIngredient;
		public CharacterActions mLauncher;
		public GameObject mTappedMine;
		public GameObject mTappedOpponent;
	}

	private class TPending
	{
		public CreatureActiveSpell mSpell;
		public Creature mCreature;
		public GameObject mTappedMine;
		public GameObject mTappedOpponent;
	}

	private static CharacterHitManager sInstance = null;

	private List<TQueued> mQueued = new List<TQueued>();
	private List<ISpellIngredient> mUpdating = new List<ISpellIngredient>();
	private List<THitGroup> mGroups = new List<THitGroup>();
	private List<TPending> mPending = new List<TPending>();
	private List<CharacterActions> mCriticalLaunchers = new List<CharacterActions>();
	private bool mIsFirst = true;

	private CharacterHitManager()
	{
	}

	public static CharacterHitManager Instance
	{
		get
		{
			if(sInstance == null)
			{
				sInstance = new CharacterHitManager();
			}
			return sInstance;
		}
	}

	/// <summary>
	/// False while a queued counterattack is being resolved, so it cannot queue another one.
	/// </summary>
	public bool IsFirst
	{
		get { return mIsFirst; }
	}

	public void reset()
	{
		mQueued.Clear();
		mUpdating.Clear();
		mGroups.Clear();
		mPending.Clear();
		mCriticalLaunchers.Clear();
		mIsFirst = true;
	}

	public void start()
	{
		mQueued.Clear();
		mCriticalLaunchers.Clear();
	}

	public void addIngredient(ISpellIngredient _ingredient, CharacterActions _launcher, GameObject _tappedMine, GameObject _tappedOpponent)
	{
		if(_ingredient != null)
		{
			TQueued queued = new TQueued();
			queued.mIngredient = _ingredient;
			queued.mLauncher = _launcher;
			queued.mTappedMine = _tappedMine;
			queued.mTappedOpponent = _tappedOpponent;
			mQueued.Add(queued);
		}
	}

	/// <summary>
	/// Ingredients that get an action and pass their launch condition give their receivers, in
	/// order, so a later "attackCriticalLaunched" ingredient sees whether the attack before it was
	/// critical. Only one ingredient plays its animation (the attack if there is one, else the
	/// first): the others would replace it, and their effects travel as receivers on its hits.
	/// </summary>
	public void end(CharacterActions _launcher)
	{
		Dictionary<GameObject, List<IReceiver>> receivers = new Dictionary<GameObject, List<IReceiver>>();
		List<ISpellIngredient> executable = new List<ISpellIngredient>();
		foreach(TQueued queued in mQueued)
		{
			ISpellIngredient ingredient = queued.mIngredient;
			GameObject tapped = ingredient.Team == ISpellIngredient.eTeam.E_MINE ? queued.mTappedMine : queued.mTappedOpponent;
			if(!ingredient.createAction(queued.mLauncher, tapped != null ? tapped.GetComponent<Creature>() : null))
			{
				continue;
			}
			if(!ingredient.isExecutable())
			{
				ingredient.removeAction();
				continue;
			}
			ingredient.getReceivers(ref receivers);
			if(ingredient is SpellIngredientAttackAttack && ((SpellIngredientAttackAttack)ingredient).isCritical())
			{
				mCriticalLaunchers.Add(queued.mLauncher);
			}
			executable.Add(ingredient);
		}
		mQueued.Clear();

		ISpellIngredient main = executable.Find(ing => ing.Type == ISpellIngredient.eType.E_ATTACK);
		if(main == null && executable.Count > 0)
		{
			main = executable[0];
		}
		foreach(ISpellIngredient ingredient in executable)
		{
			if(ingredient != main)
			{
				ingredient.removeAction();
			}
		}
		if(main == null)
		{
			return;
		}

		string action = main.getAction();
		foreach(KeyValuePair<GameObject, List<IReceiver>> pair in receivers)
		{
			__addGroup(pair.Key, pair.Value, action);
		}
		mUpdating.Add(main);
	}

	private void __addGroup(GameObject _owner, List<IReceiver> _receivers, string _action)
	{
		THitGroup group = new THitGroup();
		group.mOwner = _owner;
		group.mReceivers.AddRange(_receivers);

		AnimatorManager anim = __getAnim(_owner);
		List<GameObject> targets = new List<GameObject>();
		foreach(IReceiver receiver in _receivers)
		{
			if(receiver.Creature != null && receiver.Creature.Anim != null && !targets.Contains(receiver.Creature.Anim.Prefab))
			{
				targets.Add(receiver.Creature.Anim.Prefab);
			}
		}
		if(anim != null && !string.IsNullOrEmpty(_action))
		{
			List<ActionsManager.HitInfo> hitsInfo = new List<ActionsManager.HitInfo>();
			ActionsManager.SharedInstance.GetActionHitInfo(anim.Prefab, targets, _action, ref hitsInfo);
			foreach(ActionsManager.HitInfo hitInfo in hitsInfo)
			{
				group.mHits.Add(new THitInfo(hitInfo.m_bIsOnlyForIngredients, hitInfo.m_kTarget));
			}
		}
		// Without hit events the receivers land at once, as a single hit.
		bool immediate = group.mHits.Count == 0;
		if(immediate)
		{
			group.mHits.Add(new THitInfo(false, null));
		}

		foreach(IReceiver receiver in group.mReceivers)
		{
			GameObject model = (receiver.Creature != null && receiver.Creature.Anim != null) ? receiver.Creature.Anim.Prefab : null;
			List<int> indexes = new List<int>();
			List<THitInfo> hits = new List<THitInfo>();
			for(int i = 0; i < group.mHits.Count; i++)
			{
				if(group.mHits[i].Target == null || group.mHits[i].Target == model)
				{
					indexes.Add(i);
					hits.Add(group.mHits[i]);
				}
			}
			// Receivers other than attacks apply once: on the first ingredient-only hit, else on
			// the last hit, after the damage.
			if(receiver.Family != IReceiver.eFamily.E_ATTACK && indexes.Count > 1)
			{
				int once = hits.FindIndex(hit => hit.HitOnlyIngredients);
				once = once >= 0 ? once : hits.Count - 1;
				indexes = new List<int> { indexes[once] };
				hits = new List<THitInfo> { hits[once] };
			}
			receiver.divideAmount(hits);
			group.mReceiverHits.Add(indexes);
		}

		mGroups.Add(group);
		if(immediate)
		{
			__executeHit(group);
		}
	}

	private static AnimatorManager __getAnim(GameObject _owner)
	{
		if(_owner == null)
		{
			return null;
		}
		if(_owner.GetComponent<Creature>() != null)
		{
			return _owner.GetComponent<Creature>().Anim;
		}
		if(_owner.GetComponent<Avatar>() != null)
		{
			return _owner.GetComponent<Avatar>().Anim;
		}
		return null;
	}

	/// <summary>
	/// An animation hit of the model _go: the next hit of the group it delivers.
	/// </summary>
	public void consume(GameObject _go)
	{
		foreach(THitGroup group in mGroups)
		{
			AnimatorManager anim = __getAnim(group.mOwner);
			if(group.mOwner == _go || (anim != null && anim.Prefab == _go))
			{
				__executeHit(group);
				return;
			}
		}
	}

	private void __executeHit(THitGroup _group)
	{
		int hit = _group.mCurrentHit;
		_group.mCurrentHit++;
		for(int i = 0; i < _group.mReceivers.Count; i++)
		{
			if(_group.mReceiverHits[i].Contains(hit))
			{
				_group.mReceivers[i].execute();
			}
		}
		if(_group.mCurrentHit >= _group.mHits.Count)
		{
			mGroups.Remove(_group);
		}
	}

	/// <summary>
	/// A counterattack of _creature with _spell, run once the current spell has resolved.
	/// </summary>
	public void addPending(CreatureActiveSpell _spell, Creature _creature, GameObject _tappedMine, GameObject _tappedOpponent)
	{
		TPending pending = new TPending();
		pending.mSpell = _spell;
		pending.mCreature = _creature;
		pending.mTappedMine = _tappedMine;
		pending.mTappedOpponent = _tappedOpponent;
		mPending.Add(pending);
	}

	public bool isCriticalAttackPending(CharacterActions _launcher)
	{
		return mCriticalLaunchers.Contains(_launcher);
	}

	/// <summary>
	/// True while the animation of a resolved spell still plays.
	/// </summary>
	public bool isUpdating()
	{
		return mUpdating.Count > 0;
	}

	/// <summary>
	/// True while hits wait for their animation event or counterattacks wait to be launched.
	/// </summary>
	public bool hasPending()
	{
		return mGroups.Count > 0 || mPending.Count > 0;
	}

	/// <summary>
	/// Drives the ingredient that plays the animation; a group whose animation ended before all of
	/// its hit events arrived lands its remaining hits. Then the next counterattack is launched;
	/// the counterattacking creature's next turn comes later, as after any attack.
	/// </summary>
	public void update()
	{
		for(int i = mUpdating.Count - 1; i >= 0; i--)
		{
			mUpdating[i].update();
			if(!mUpdating[i].Updating)
			{
				mUpdating.RemoveAt(i);
			}
		}
		if(mUpdating.Count > 0)
		{
			return;
		}
		while(mGroups.Count > 0)
		{
			__executeHit(mGroups[0]);
		}
		if(mPending.Count > 0)
		{
			TPending pending = mPending[0];
			mPending.RemoveAt(0);
			if(pending.mCreature != null && !pending.mCreature.IsDead && pending.mTappedOpponent != null && !pending.mTappedOpponent.GetComponent<CharacterActions>().IsDead)
			{
				mIsFirst = false;
				pending.mSpell.execute(pending.mCreature, pending.mTappedMine, pending.mTappedOpponent, false);
				if(ScreenManager.Instance.exists("UI"))
				{
					ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI).GetComponent<ScreenUI>().GameScene.decCreatureSpeedPercentage(pending.mCreature);
				}
			}
		}
		else
		{
			mIsFirst = true;
		}
	}
}
