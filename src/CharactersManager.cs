using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds and holds the creatures of one side of a battle. Each fighter is a GameObject with a
/// Creature component, configured through Creature.configure.
/// </summary>
public class CharactersManager
{
	private List<GameObject> mCreatures = new List<GameObject>();

	public CharactersManager()
	{
	}

	#region properties
	/// <summary>
	/// The live list: the scene removes dead creatures from it between waves.
	/// </summary>
	public List<GameObject> Creatures
	{
		get { return mCreatures; }
	}

	public int NumAlive
	{
		get
		{
			int alive = 0;
			foreach(GameObject go in mCreatures)
			{
				if(go != null && !go.GetComponent<Creature>().IsDead)
				{
					alive++;
				}
			}
			return alive;
		}
	}

	public bool AreAlive
	{
		get { return NumAlive > 0; }
	}

	/// <summary>
	/// True while any creature still plays an action.
	/// </summary>
	public bool Updating
	{
		get
		{
			foreach(GameObject go in mCreatures)
			{
				if(go != null && go.GetComponent<Creature>().Anim != null && go.GetComponent<Creature>().Updating)
				{
					return true;
				}
			}
			return false;
		}
	}

	public bool LifeBarsFinishedUpdating
	{
		get
		{
			foreach(GameObject go in mCreatures)
			{
				if(go != null && go.GetComponent<Creature>().LifeBarNeedsUpdates)
				{
					return false;
				}
			}
			return true;
		}
	}
	#endregion

	#region creation
	/// <summary>
	/// One ally per entry: an obtained creature's id or a base sku (or a "sku:x,level:n" string).
	/// Empty entries are skipped.
	/// </summary>
	public void createAllies(Scene _gameScene, List<string> _skus)
	{
		if(_skus != null)
		{
			for(int i = 0; i < _skus.Count; i++)
			{
				if(!string.IsNullOrEmpty(_skus[i]))
				{
					Creature.configure(_gameScene, __createGO("Ally" + i), _skus[i], i, _skus.Count, false);
				}
			}
		}
	}

	/// <summary>
	/// A wave's enemies: up to _numEnemies ';'-separated entries such as
	/// "sku:x,level:5,rank:2,type:boss".
	/// </summary>
	public void createEnemies(Scene _gameScene, int _numEnemies, string _enemies)
	{
		if(!string.IsNullOrEmpty(_enemies))
		{
			string[] enemies = _enemies.Split(';');
			int total = Mathf.Min(_numEnemies, enemies.Length);
			for(int i = 0; i < total; i++)
			{
				if(enemies[i].Trim() != string.Empty)
				{
					Creature.configure(_gameScene, __createGO("Enemy" + i), enemies[i].Trim(), i, total, true);
				}
			}
		}
	}

	/// <summary>
	/// PVP enemies from their data, which is copied so the battle leaves the owner's data as it was.
	/// </summary>
	public void createEnemies(Scene _gameScene, Dictionary<string, CreatureData> _enemies)
	{
		if(_enemies != null)
		{
			int i = 0;
			foreach(KeyValuePair<string, CreatureData> pair in _enemies)
			{
				if(pair.Value != null)
				{
					Creature.configure(_gameScene, __createGO("Enemy" + i), pair.Value.clone(), i, _enemies.Count, true);
					i++;
				}
			}
		}
	}

	private GameObject __createGO(string _name)
	{
		GameObject go = new GameObject(_name);
		go.AddComponent<Creature>();
		mCreatures.Add(go);
		return go;
	}
	#endregion

	#region operations
	/// <summary>
	/// Drops the entries whose creature has already been destroyed. Dead creatures stay, so they
	/// can still be revived; the scene destroys them when the wave ends.
	/// </summary>
	public void removeDead()
	{
		mCreatures.RemoveAll(go => go == null);
	}

	public void preloadCreatureAssets(GameObject _container)
	{
		foreach(GameObject go in mCreatures)
		{
			if(go != null && go.GetComponent<Creature>().Anim != null)
			{
				go.GetComponent<Creature>().preloadAllParticleSpells(_container);
				go.GetComponent<Creature>().preloadAllSounds(_container);
			}
		}
	}

	public void setTimeForType(CharacterActions.eTimmingType _type, float _time)
	{
		foreach(GameObject go in mCreatures)
		{
			if(go != null)
			{
				go.GetComponent<Creature>().setTimeForType(_type, _time);
			}
		}
	}

	public void destroy()
	{
		foreach(GameObject go in mCreatures)
		{
			if(go != null)
			{
				Object.Destroy(go);
			}
		}
		mCreatures.Clear();
	}
	#endregion
}
