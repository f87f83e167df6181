/*
 * Sends a request to destroy a rune and removes it locally from the creature that holds it. Only
 * the rune ID is given: __applyAction looks up the owning creature and stores it in mCreatureID,
 * which getData then sends. getData therefore relies on __applyAction having run first, and
 * __check accepts every reply.
 */
using SimpleJSON;
using System;

public class ManagerGameFlowActionGameActionCreatureRuneDestroy : ManagerGameFlowActionGameAction
{
	private string mRuneID;

	private string mCreatureID;

	public override string Status
	{
		get
		{
			return "Getting action (destroy)";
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
			return IManagerGameFlowAction.eActionType.E_RUNE_DESTROY;
		}
	}

	public override string ActionName
	{
		get
		{
			return "creature/rune/destroy";
		}
	}

	public override bool SendNow
	{
		get
		{
			return true;
		}
	}

	private ManagerGameFlowActionGameActionCreatureRuneDestroy()
	{
	}

	public ManagerGameFlowActionGameActionCreatureRuneDestroy(string _runeID)
	{
		this.mRuneID = _runeID;
		this.__sendAction();
	}

	protected override void __replyToGameAction()
	{
	}

	protected override void __applyAction()
	{
		RuneManager.TRune rune = RuneManager.Instance.getRune(this.mRuneID);
		if (rune != null)
		{
			this.mCreatureID = CreatureManager.Instance.getCreatureSkuWithRune(this.mRuneID);
			// When no rune or no holder is found, nothing is tracked or removed, so a rune not
			// attached to any creature stays in the rune manager.
			if (this.mCreatureID != string.Empty)
			{
				CreatureData creatureData = CreatureManager.Instance.get(this.mCreatureID);
				if (creatureData != null)
				{
					RuneManager.TRune rune2 = RuneManager.Instance.getRune(this.mRuneID);
					if (rune2 != null)
					{
						TrackingStatesManager.TrackRuneAction(rune.Sku, TrackingStatesManager.eRuneAction.Destroy);
					}
					creatureData.removeRuneSku(this.mRuneID);
					RuneManager.Instance.removeRune(this.mRuneID);
				}
			}
		}
	}

	protected override bool __check(string _response)
	{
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
		// Both IDs are sent as integers after double quotes are stripped, e.g. "42" with quotes
		// becomes 42; a null ID or a non-numeric one makes this throw.
		return new SimpleJSON.JSONClass
		{
			{
				"runeId",
				new SimpleJSON.JSONData(int.Parse(this.mRuneID.Replace("\"", string.Empty)))
			},
			{
				"creatureId",
				new SimpleJSON.JSONData(int.Parse(this.mCreatureID.Replace("\"", string.Empty)))
			}
		};
	}
}
