using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Battle-wide settings from content: how many segments a life bar is split into (LIFE_BAR_SPLITS:
/// each definition gives the splits for bars from its minLife up).
/// </summary>
public class BattleManager : IContentManager
{
	private static BattleManager sInstance = null;

	private SortedList<int, int> mSplits = new SortedList<int, int>();

	private BattleManager()
	{
		reloadContent();
	}

	public static BattleManager Instance
	{
		get
		{
			if(sInstance == null)
			{
				sInstance = new BattleManager();
				SingletonManager.Instance.addSingleton(sInstance);
			}
			return sInstance;
		}
	}

	public override void reloadContent()
	{
		mSplits = new SortedList<int, int>();
		Dictionary<string, DefinitionNode> defs = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_LIFE_BAR_SPLITS);
		if(defs != null)
		{
			foreach(DefinitionNode def in defs.Values)
			{
				mSplits[def.GetAsInt("minLife", 0)] = def.GetAsInt("splits", 0);
			}
		}
	}

	/// <summary>
	/// The splits of the highest minLife not above _totalLife; 0 below every entry.
	/// </summary>
	public int getSplits(int _totalLife)
	{
		int splits = 0;
		foreach(KeyValuePair<int, int> pair in mSplits)
		{
			if(pair.Key > _totalLife)
			{
				break;
			}
			splits = pair.Value;
		}
		return splits;
	}
}
