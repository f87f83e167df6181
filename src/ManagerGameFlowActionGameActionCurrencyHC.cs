/*
 * Adds the Max of the HCBuilding's RateCurrency component to hard currency and checks the result
 * against the server. __applyAction snapshots the new total into mHard and resets both
 * building-full notifications with -1. __check compares mHard with the reply's hc, and getData
 * sends no payload.
 */
using SimpleJSON;
using System;
using UnityEngine;

public class ManagerGameFlowActionGameActionCurrencyHC : ManagerGameFlowActionGameAction
{
	private int mHard;

	public override string Status
	{
		get
		{
			return "Getting action (refill HC building)";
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
			return IManagerGameFlowAction.eActionType.E_CURRENCY_REFILL_HC;
		}
	}

	public override string ActionName
	{
		get
		{
			return "currency/hc";
		}
	}

	public override bool SendNow
	{
		get
		{
			return true;
		}
	}

	public ManagerGameFlowActionGameActionCurrencyHC()
	{
		this.__sendAction();
	}

	protected override void __replyToGameAction()
	{
	}

	protected override void __applyAction()
	{
		// Without a building nothing changes and mHard stays 0, so any nonzero hc in the reply
		// fails __check.
		if (PlayerProfile.Instance.HCBuilding != null)
		{
			PlayerProfile.Instance.incCurrency(Currency.eType.E_HARD, PlayerProfile.Instance.HCBuilding.GetComponent<RateCurrency>().Max, true);
			this.mHard = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD);
			GameNotificationsManager.Instance.setBuildingFullNotification(-1);
			GameNotificationsManager.Instance.setAllBuildingsFullNotification(-1);
		}
	}

	protected override bool __check(string _response)
	{
		JSONNode jsonServer = JSON.Parse(_response);
		// A reply lacking hc passes; a mismatch is logged as out of sync and fails.
		if (jsonServer["hc"] != null && this.mHard != jsonServer["hc"].AsInt)
		{
			LogManager.Instance.logOoS<int, int>(this.ActionName, "hc", this.mHard, jsonServer["hc"].AsInt);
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
