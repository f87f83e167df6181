/*
 * Sends the player's current PVP defense team to the server as a list of creature skus. Nothing
 * changes on the client, there is no callback and any reply passes the check.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class ManagerGameFlowActionGameActionPVPDefenders : ManagerGameFlowActionGameAction
{
	public ManagerGameFlowActionGameActionPVPDefenders ()
	{
		__sendAction();
	}
	
	public override string Status
	{
		get
		{
			return "Getting action (pvp defenders)";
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
			return IManagerGameFlowAction.eActionType.E_PVP_DEFENDERS;
		}
	}
	
	public override string ActionName
	{
		get
		{
			return "pvp/defenders";
		}
	}	
	
	public override bool SendNow
	{
        get { return true; }
	}
	
	protected override void __replyToGameAction ()
	{
	}
	
	protected override void __applyAction ()
	{
	}
	
	protected override bool __check (string _response)
	{
		return true;
	}
	
	protected override void __process (string _response)
	{
	}
	
	public override void onFinish ()
	{
	}
	
	public override JSONClass getData()
	{
		JSONClass ret = new JSONClass();
		JSONArray defenders = new JSONArray();
		// The team is read when getData runs, right after the constructor's __sendAction, so it is
		// the team at creation time. An empty team sends an empty array.
		foreach ( string sku in PVPManager.Instance.DefenseCreatures )
		{
			defenders.Add( new JSONData( sku ) );
		}
		ret[ "defenders" ] = defenders;
		
		return ret;
	}
}
