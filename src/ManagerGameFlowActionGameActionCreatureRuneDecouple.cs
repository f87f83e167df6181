/*
 * Sends a request to detach a rune from a creature, adjusts a mission bonus locally and checks the
 * server's soft currency against a local snapshot. The constructor stores both skus and calls
 * __sendAction, and getData serializes them. __applyAction records soft currency and may lower the
 * bonus, and __check compares that snapshot with the reply.
 */
using SimpleJSON;
using System;

public class ManagerGameFlowActionGameActionCreatureRuneDecouple : ManagerGameFlowActionGameAction
{
	/// <summary>
	/// Soft currency as read in __applyAction; it stays 0 until that runs, and __check compares
	/// against it.
	/// </summary>
	private int mSoft;

	private string mRuneSku = string.Empty;

	private string mCreatureSku = string.Empty;

	public override string Status
	{
		get
		{
			return "Getting action (remove rune from creature)";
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
			return IManagerGameFlowAction.eActionType.E_CREATURE_REMOVE_RUNE;
		}
	}

	public override string ActionName
	{
		get
		{
			return "creature/rune/decouple";
		}
	}

	public override bool SendNow
	{
		get
		{
			return true;
		}
	}

	private ManagerGameFlowActionGameActionCreatureRuneDecouple()
	{
	}

	public ManagerGameFlowActionGameActionCreatureRuneDecouple(string _runeSku, string _creatureSku)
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
		this.mSoft = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT);
		CreatureData creatureData = CreatureManager.Instance.get(this.mCreatureSku);
		RuneManager.TRune rune = RuneManager.Instance.getRune(this.mRuneSku);
		// The bonus is lowered only when exactly three runes of this rune's type are counted on
		// the creature at this point.
		if (creatureData != null && creatureData.countRunesByType(rune.TypeSku) == 3)
		{
			MissionsManager.Instance.decBonus(rune.TypeSku);
		}
	}

	protected override bool __check(string _response)
	{
		JSONNode jsonServer = JSON.Parse(_response);
		// A reply without sc passes. A different value, e.g. 500 locally against 480 from the
		// server, is logged as out of sync and fails the check.
		if (jsonServer["sc"] != null && this.mSoft != jsonServer["sc"].AsInt)
		{
			LogManager.Instance.logOoS<int, int>(this.ActionName, "sc", this.mSoft, jsonServer["sc"].AsInt);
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
