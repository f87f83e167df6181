/*
 * Reports the start of a dungeon and checks hard currency and energy against the server. The
 * constructor snapshots both from the profile before calling __sendAction, so the values compared
 * are those at construction, not after __applyAction. __applyAction counts a fight for missions
 * when the level's region is known and records the level as last played. The callback runs in
 * __replyToGameAction.
 */
using SimpleJSON;
using System;

public class ManagerGameFlowActionGameActionDungeonStart : ManagerGameFlowActionGameAction
{
	private Action mCallbackWhenDone;

	private string mDifficultyLevelSku;

	private bool mRetry;

	private int mHC;

	private int mEnergy;

	private bool mIsTutorial;

	public override string Status
	{
		get
		{
			return "Getting action (dungeon start)";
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
			return IManagerGameFlowAction.eActionType.E_DUNGEON_START;
		}
	}

	public override string ActionName
	{
		get
		{
			return "dungeon/start";
		}
	}

	public override bool SendNow
	{
		get
		{
			return true;
		}
	}

	private ManagerGameFlowActionGameActionDungeonStart()
	{
	}

	public ManagerGameFlowActionGameActionDungeonStart(string _difficultyLevelSku, bool _retry, bool _isTutorial, Action _callbackWhenDone)
	{
		this.mCallbackWhenDone = _callbackWhenDone;
		this.mDifficultyLevelSku = _difficultyLevelSku;
		this.mRetry = _retry;
		this.mIsTutorial = _isTutorial;
		// These are read before __sendAction, and nothing later in this class updates them.
		this.mHC = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD);
		this.mEnergy = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY);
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
		LevelManager.TRegion regionWithDifficultyLevel = LevelManager.Instance.getRegionWithDifficultyLevel(this.mDifficultyLevelSku);
		if (regionWithDifficultyLevel != null)
		{
			MissionsManager.Instance.fightPVE(IMission.eDungeonType.E_NORMAL, regionWithDifficultyLevel.Sku);
		}
		// The level is recorded as last played even when no region is found.
		LevelManager.Instance.setLastPlayed(new JSONData(this.mDifficultyLevelSku));
	}

	protected override bool __check(string _response)
	{
		JSONNode jsonServer = JSON.Parse(_response);
		// The check stops at the first mismatch, so when hc differs the energy difference is
		// neither checked nor logged; missing keys pass.
		if (jsonServer["hc"] != null && jsonServer["hc"].AsInt != this.mHC)
		{
			LogManager.Instance.logOoS<int, int>(this.ActionName, "hc", this.mHC, jsonServer["hc"].AsInt);
			return false;
		}
		if (jsonServer["energy"] != null && jsonServer["energy"].AsInt != this.mEnergy)
		{
			LogManager.Instance.logOoS<int, int>(this.ActionName, "energy", this.mEnergy, jsonServer["energy"].AsInt);
			return false;
		}
		return true;
	}

	protected override void __process(string _response)
	{
	}

	public override void onFinish()
	{
	}

	public override SimpleJSON.JSONClass getData()
	{
		// retry and isTutorial are sent exactly as given to the constructor.
		return new JSONClass
		{
			{
				"dungeonDifficultyLevel",
				new JSONData(this.mDifficultyLevelSku)
			},
			{
				"retry",
				new JSONData(this.mRetry)
			},
			{
				"isTutorial",
				new JSONData(this.mIsTutorial)
			}
		};
	}
}
