/*
 * Asks the server for the whole inbox and loads the reply into InboxManager. It sends no payload,
 * changes nothing before sending, has no callback and accepts any reply.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class ManagerGameFlowActionGameActionInboxGetAll : ManagerGameFlowActionGameAction
{		
	public ManagerGameFlowActionGameActionInboxGetAll ()
	{	
		__sendAction();
	}
	
	public override string Status
	{
		get
		{
			return "Getting action (inbox get all)";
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
			return IManagerGameFlowAction.eActionType.E_INBOX_GET_ALL;
		}
	}
	
	public override string ActionName
	{
		get
		{
			return "inbox/getall";
		}
	}	
	
	public override bool Block
	{
		get
		{
        	return true;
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
		// The whole parsed response goes to the inbox loader. An empty reply also reaches this
		// point, because process skips only the check on empty input.
		JSONNode response = JSON.Parse( _response );			
		InboxManager.Instance.loadPersistence(response);
	}
	
	public override void onFinish ()
	{
	}
	
	public override JSONClass getData()
	{		
		return null;
	}
}
