/*
 * Collects one inbox letter. When the action is created, the letter's reward is collected and the
 * letter is deleted locally, then the letter id is sent to the server. The action always blocks,
 * so the callback runs only after the reply, and the reply is never checked.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class ManagerGameFlowActionGameActionInboxCollect : ManagerGameFlowActionGameAction
{	
	Action mCallbackWhenDone;
	
	InboxTray.Letter mLetter;
	
	private ManagerGameFlowActionGameActionInboxCollect ()
	{
	}
	public ManagerGameFlowActionGameActionInboxCollect ( InboxTray.Letter _letter, Action _callbackWhenDone)
	{
		mCallbackWhenDone = _callbackWhenDone;
		mLetter = _letter;
						
		// With no letter nothing is sent, and the callback never runs.
		if( mLetter != null ){
			__sendAction();
		}
	}
	
	public override string Status
	{
		get
		{
			return "Getting action (inbox collect)";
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
			return IManagerGameFlowAction.eActionType.E_INBOX_COLLECT;
		}
	}
	
	public override string ActionName
	{
		get
		{
			return "inbox/collect";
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
		if ( mCallbackWhenDone != null )
		{
			mCallbackWhenDone();
		}
	}
	
	protected override void __applyAction ()
	{
		mLetter.collect();
		InboxManager.Instance.deleteLetter(mLetter.ID);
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
	
	/// <summary>
	/// Runs after __applyAction, so the letter is already deleted from the inbox but its object can
	/// still be read here. Creature and rune rewards also carry a newly generated id from the
	/// creature or rune key space.
	/// </summary>
	public override JSONClass getData()
	{		
		JSONClass ret = new JSONClass();
		ret[ "id" ] = new JSONData( mLetter.ID ); 
		
		if(mLetter != null){						
			if( 	mLetter.IsRewardCreature ){
					ret[ "entityId" ] = new JSONData( IDManager.Instance.generateNewID(IDManager.eKeyType.E_CREATURES) );
			}
			else if(mLetter.IsRuneCreature ){
				ret[ "entityId" ] = new JSONData( IDManager.Instance.generateNewID(IDManager.eKeyType.E_RUNES) );	
			}
		}
										
		return ret;
	}
}
