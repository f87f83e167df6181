/*
 * Sends the player's country to the server as {"country": value}. The country passed to the
 * constructor is stored and the action is sent at once. There is no local update, callback or
 * reply check.
 */
using System;
using UnityEngine;
using SimpleJSON;

public class ManagerGameFlowActionGameActionProfileLocation : ManagerGameFlowActionGameAction
{
    private string mCountry = string.Empty;

    private ManagerGameFlowActionGameActionProfileLocation()
    { }

    public ManagerGameFlowActionGameActionProfileLocation(string _country)
    {
        this.mCountry = _country;
        // The send happens inside the constructor, after mCountry is set.
        __sendAction();
    }

    public override string Status
    {
        get
        {
            return "Getting action (location)";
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
            return eActionType.E_LOCATION;
        }
    }

    public override string ActionName
    {
        get
        {
            return "profile/location";
        }
    }

    public override bool SendNow
    {
        get
        {
            return true;
        }
    }

    protected override void __replyToGameAction()
    {
    }

    protected override void __applyAction()
    {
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

    public override JSONClass getData()
    {
        // For example, "ES" gives the payload {"country": "ES"}.
        return new JSONClass()
        {
            { "country", this.mCountry }
        };
    }
}
