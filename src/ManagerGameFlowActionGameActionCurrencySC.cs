/*
 * Adds the Max of the SCBuilding's RateCurrency component to soft currency and checks the result
 * against the server. __applyAction snapshots the new total into mSoft and resets both
 * building-full notifications with -1. __check compares mSoft with the reply's sc, and getData
 * sends no payload.
 */
using SimpleJSON;
using System;
using UnityEngine;

public class ManagerGameFlowActionGameActionCurrencySC : ManagerGameFlowActionGameAction
{
	private int mSoft;

	public override string Status
	{
		get
		{
			return "Getting action (refill SC building)";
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
			return IManagerGameFlowAction.eActionType.E_CURRENCY_REFILL_SC;
		}
	}

	public override string ActionName
	{
		get
		{
			return "currency/sc";
		}
	}

	public override bool SendNow
	{
		get
		{
			return true;
		}
	}

	public ManagerGameFlowActionGameActionCurrencySC()
	{
		this.__sendAction();
	}

	protected override void __replyToGameAction()
	{
	}

	protected override void __applyAction()
	{
		// Without a building nothing changes and mSoft stays 0, so any nonzero sc in the reply
		// fails __check.
		if (PlayerProfile.Instance.SCBuilding != null)
		{
			PlayerProfile.Instance.incCurrency(Currency.eType.E_SOFT, PlayerProfile.Instance.SCBuilding.GetComponent<RateCurrency>().Max, true);
			this.mSoft = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT);
			GameNotificationsManager.Instance.setBuildingFullNotification(-1);
			GameNotificationsManager.Instance.setAllBuildingsFullNotification(-1);
		}
	}

	protected override bool __check(string _response)
	{
		JSONNode jsonServer = JSON.Parse(_response);
		// A reply lacking sc passes; a mismatch is logged as out of sync and fails.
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
		return null;
	}
}
