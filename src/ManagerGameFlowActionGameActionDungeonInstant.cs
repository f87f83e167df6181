/*
 * Reports an instant dungeon clear paid with tickets and applies its rewards locally. The
 * constructor copies the rewards, keeps non-empty creature skus if any were given and calls
 * __sendAction. __applyAction only runs __calculateCurrentStats, and __check compares the
 * resulting snapshot with the reply through __checkRewards. Unlike the end-of-dungeon action,
 * nothing is unlocked and no win is recorded.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;

public class ManagerGameFlowActionGameActionDungeonInstant : ManagerGameFlowActionGameActionPlayableRegionHelper
{
	private Action mCallbackWhenDone;

	private string mDifficultyLevelSku;

	private List<string> mCreatures;

	private int mTicketsUsed;

	public override string Status
	{
		get
		{
			return "Getting action (dungeon instant)";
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
			return IManagerGameFlowAction.eActionType.E_DUNGEON_INSTANT;
		}
	}

	public override string ActionName
	{
		get
		{
			return "dungeon/instant";
		}
	}

	public override bool SendNow
	{
		get
		{
			return true;
		}
	}

	private ManagerGameFlowActionGameActionDungeonInstant()
	{
	}

	public ManagerGameFlowActionGameActionDungeonInstant(string _difficultyLevelSku, int _ticketsUsed, List<IProcessedReward> _rewards, string[] _creatures, Action _callbackWhenDone)
	{
		this.mCallbackWhenDone = _callbackWhenDone;
		this.mDifficultyLevelSku = _difficultyLevelSku;
		this.mTicketsUsed = _ticketsUsed;
		this.mRewards = new List<IProcessedReward>();
		foreach (IProcessedReward current in _rewards)
		{
			this.mRewards.Add(current);
		}
		// A null _creatures leaves mCreatures null, which getData turns into an empty creatures
		// array; _rewards, by contrast, must be non-null.
		if (_creatures != null)
		{
			this.mCreatures = new List<string>();
			for (int i = 0; i < _creatures.Length; i++)
			{
				string text = _creatures[i];
				if (text != string.Empty)
				{
					this.mCreatures.Add(text);
				}
			}
		}
		this.__sendAction();
	}

	protected override void __replyToGameAction()
	{
		if (this.mCallbackWhenDone != null)
		{
			this.mCallbackWhenDone();
		}
	}

	protected override void __applyAction()
	{
		// mNumCreatures is left as the count of reward creatures alone, since no taken creatures
		// are added here.
		this.__calculateCurrentStats();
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
		// tickets carries the count passed to the constructor, not a value read from the profile.
		jSONClass["tickets"] = new JSONData(this.mTicketsUsed);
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
		// Unlike dungeon/end, no success or isTutorial keys are sent.
		return jSONClass;
	}
}
