/*
 * Sends a request to attach a rune to a creature and mirrors its local effect on missions. The
 * constructor stores both skus and calls __sendAction at once. getData serializes them as runeId
 * and creatureId, and __applyAction adjusts a mission bonus. __check accepts every reply, and the
 * remaining hooks do nothing.
 */
using System;

public class ManagerGameFlowActionGameActionCreatureRuneCouple : ManagerGameFlowActionGameAction
{
	private string mRuneSku = string.Empty;

	private string mCreatureSku = string.Empty;

	public override string Status
	{
		get
		{
			return "Getting action (attach rune)";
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
			return IManagerGameFlowAction.eActionType.E_CREATURE_ADD_RUNE;
		}
	}

	public override string ActionName
	{
		get
		{
			return "creature/rune/couple";
		}
	}

	public override bool SendNow
	{
		get
		{
			return true;
		}
	}

	private ManagerGameFlowActionGameActionCreatureRuneCouple()
	{
	}

	public ManagerGameFlowActionGameActionCreatureRuneCouple(string _runeSku, string _creatureSku)
	{
		this.mRuneSku = _runeSku;
		this.mCreatureSku = _creatureSku;
		this.__sendAction();
	}

	protected override void __replyToGameAction()
	{
	}

	protected override void __applyAction()
	{
		CreatureData creatureData = CreatureManager.Instance.get(this.mCreatureSku);
		RuneManager.TRune rune = RuneManager.Instance.getRune(this.mRuneSku);
		// The bonus rises only when the creature counts exactly two runes of this rune's type, so
		// a count of 1 or 3 changes nothing; a missing creature skips the step entirely.
		if (creatureData != null && creatureData.countRunesByType(rune.TypeSku) == 2)
		{
			MissionsManager.Instance.incBonus(rune.TypeSku);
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
		return new SimpleJSON.JSONClass
		{
			{
				"runeId",
				new SimpleJSON.JSONData(this.mRuneSku)
			},
			{
				"creatureId",
				new SimpleJSON.JSONData(this.mCreatureSku)
			}
		};
	}
}
