/*
 * Starts a PVP battle and checks the PVP energy in the server's reply. The constructor reads the
 * current PVP energy before sending and changes nothing on the client, so the server must report
 * that same value. The action always blocks, so the callback runs only after the reply is checked
 * and processed.
 */
using System;
using SimpleJSON;
using UnityEngine;

public class ManagerGameFlowActionGameActionPVPBattleStart : ManagerGameFlowActionGameAction
{
	Action mCallbackWhenDone;
	
	bool mVersusMe;
	int mPVPEnergy;
	
	private ManagerGameFlowActionGameActionPVPBattleStart ()
	{
	}
	public ManagerGameFlowActionGameActionPVPBattleStart ( bool _versusMe, Action _callbackWhenDone)
	{
		mCallbackWhenDone = _callbackWhenDone;
		
		mVersusMe = _versusMe;
		// Read before __sendAction, so the snapshot holds the value at the moment the battle
		// starts.
		mPVPEnergy = (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_PVP_ENERGY );
		__sendAction();
	}
	
	public override string Status
	{
		get
		{
			return "Getting action (pvp battle start)";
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
			return IManagerGameFlowAction.eActionType.E_PVP_BATTLE_START;
		}
	}
	
	public override string ActionName
	{
		get
		{
			return "pvp/battle/start";
		}
	}	
	
	public override bool SendNow
	{
        get { return true; }
	}
	
	public override bool Block
	{
		get
		{
			return true;
		}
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
	}
	
	protected override bool __check (string _response)
	{
		JSONNode response = JSON.Parse( _response );
		
		if ( response[ "pvpEnergy" ] != null )
		{
			// A mismatch is logged and fails at once; a missing field passes.
			if ( response[ "pvpEnergy" ].AsInt != mPVPEnergy )
			{
				LogManager.Instance.logOoS( ActionName, "pvpEnergy", mPVPEnergy, response[ "pvpEnergy" ].AsInt );
				return false;
			}
		}		
		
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
		return new JSONClass() { { "versusMe", new JSONData( mVersusMe ) } };
	}
}
