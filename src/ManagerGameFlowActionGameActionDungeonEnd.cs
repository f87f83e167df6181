/*
 * Reports the end of a dungeon run with its difficulty level, success flag, rewards and the
 * creatures taken. Either constructor copies its input, keeps only non-empty creature skus and
 * calls __sendAction. The one without rewards leaves mRewards null, which drops the rewards key
 * from getData and skips reward processing in the base class. __applyAction applies rewards and
 * snapshots counters through __calculateCurrentStats, and on success records a win and unlocks the
 * level. __check delegates to __checkRewards.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;

public class ManagerGameFlowActionGameActionDungeonEnd : ManagerGameFlowActionGameActionPlayableRegionHelper
{
	private Action mCallbackWhenDone;

	private string mDifficultyLevelSku;

	private bool mSuccess;

	private List<string> mCreatures;

	private int mCurrentWave;

	public override string Status
	{
		get
		{
			return "Getting action (dungeon end)";
		}
	}

	public override string Progress
	{
		get
		{
			return string.Empty;
		}
	}

	public override IManagerGameFlowAction.eActionType Type
	{
		get
		{
			return IManagerGameFlowAction.eActionType.E_DUNGEON_END;
		}
	}

	public override string ActionName
	{
		get
		{
			return "dungeon/end";
		}
	}

	public override bool SendNow
	{
		get
		{
			return true;
		}
	}

	private ManagerGameFlowActionGameActionDungeonEnd()
	{
	}

	public ManagerGameFlowActionGameActionDungeonEnd(string _difficultyLevelSku, int _wave, bool _success, List<IProcessedReward> _rewards, string[] _creatures, Action _callbackWhenDone)
	{
		this.mCallbackWhenDone = _callbackWhenDone;
		this.mDifficultyLevelSku = _difficultyLevelSku;
		this.mSuccess = _success;
		this.mCurrentWave = _wave;
		// The rewards go into a new list, so later changes to the caller's list are not seen;
		// _rewards and _creatures must both be non-null here.
		this.mRewards = new List<IProcessedReward>();
		foreach (IProcessedReward current in _rewards)
		{
			this.mRewards.Add(current);
		}
		this.mCreatures = new List<string>();
		for (int i = 0; i < _creatures.Length; i++)
		{
			string text = _creatures[i];
			// Empty skus are dropped, e.g. {"a", "", "b"} keeps two entries.
			if (text != string.Empty)
			{
				this.mCreatures.Add(text);
			}
		}
		this.__sendAction();
	}

	public ManagerGameFlowActionGameActionDungeonEnd(string _difficultyLevelSku, int _wave, bool _success, string[] _creatures, Action _callbackWhenDone)
	{
		this.mCallbackWhenDone = _callbackWhenDone;
		this.mDifficultyLevelSku = _difficultyLevelSku;
		this.mSuccess = _success;
		this.mCurrentWave = _wave;
		this.mRewards = null;
		this.mCreatures = new List<string>();
		for (int i = 0; i < _creatures.Length; i++)
		{
			string text = _creatures[i];
			if (text != string.Empty)
			{
				this.mCreatures.Add(text);
			}
		}
		this.__sendAction();
	}

	protected override void __replyToGameAction()
	{
		// Runs the caller's callback if one was given; null is allowed.
		if (this.mCallbackWhenDone != null)
		{
			this.mCallbackWhenDone();
		}
	}

	protected override void __applyAction()
	{
		this.__calculateCurrentStats();
		// This must follow __calculateCurrentStats, which resets mNumCreatures to 0 before adding
		// reward creatures. For example, 2 reward creatures plus 3 taken gives 5, which is
		// compared with the length of the reply's creatures array.
		this.mNumCreatures += this.mCreatures.Count;
		LevelManager.TRegion regionWithDifficultyLevel = LevelManager.Instance.getRegionWithDifficultyLevel(this.mDifficultyLevelSku);
		if (regionWithDifficultyLevel != null && this.mSuccess)
		{
			MissionsManager.Instance.winPVE(IMission.eDungeonType.E_NORMAL, regionWithDifficultyLevel.Sku);
		}
		// The level is unlocked on success even when no region contains it, whereas recording the
		// win needs the region.
		if (this.mSuccess)
		{
			LevelManager.Instance.unlock(this.mDifficultyLevelSku);
		}
	}

	protected override bool __check(string _response)
	{
		return this.__checkRewards(_response);
	}

	protected override void __process(string _response)
	{
	}

	public override void onFinish()
	{
	}

	public override SimpleJSON.JSONClass getData()
	{
		JSONClass jSONClass = new JSONClass();
		jSONClass["dungeonDifficultyLevel"] = new JSONData(this.mDifficultyLevelSku);
		jSONClass["success"] = new JSONData(this.mSuccess);
		if (this.mRewards != null)
		{
			JSONArray jSONArray = new JSONArray();
			foreach (IProcessedReward current in this.mRewards)
			{
				jSONArray.Add(current.Node);
			}
			jSONClass["rewards"] = jSONArray;
		}
		JSONArray jSONArray2 = new JSONArray();
		if (this.mCreatures != null)
		{
			foreach (string current2 in this.mCreatures)
			{
				jSONArray2.Add(new JSONData(current2));
			}
		}
		jSONClass["creatures"] = jSONArray2;
		JSONArray jSONArray3 = new JSONArray();
		foreach (int current3 in RandomMD5.Instance.DebugRolls)
		{
			jSONArray3.Add(new JSONData(current3));
		}
		jSONClass["debug"] = jSONArray3;
		// isTutorial is sent as false when the difficulty level is not found.
		bool hasValidTutorial = false;
		LevelManager.TDifficultyLevel difficultyLevel = LevelManager.Instance.getDifficultyLevel(this.mDifficultyLevelSku);
		if (difficultyLevel != null)
		{
			hasValidTutorial = difficultyLevel.HasValidTutorial;
		}
		jSONClass["isTutorial"] = new JSONData(hasValidTutorial);
		return jSONClass;
	}
}
