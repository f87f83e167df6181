/*
 * Starts a lottery spin. The constructor rolls the prize sku on the client and sends it to the
 * server with the free flag; the callback later receives that sku. __applyAction only records a
 * free or paid lottery use for missions, and the reply is never checked.
 */
using System;
using SimpleJSON;

public class ManagerGameFlowActionGameActionLotteryStart : ManagerGameFlowActionGameAction
{
	bool mIsFree;
	Action< string > mCallbackWhenDone;
	string mSku;
	
	private ManagerGameFlowActionGameActionLotteryStart ()
	{
	}
	public ManagerGameFlowActionGameActionLotteryStart ( bool _isFree, Action< string > _callbackWhenDone )
	{
		mIsFree = _isFree;
		mCallbackWhenDone = _callbackWhenDone;
		
		// The rolled value is used directly as a position in the lottery reward list, so its range
		// depends on CountLotteryRewards.
		int rand = RandomMD5.Instance.nextInt( DailyRewardsManager.Instance.CountLotteryRewards );
		mSku = DailyRewardsManager.Instance.getLotteryRewardSkuAt( rand );
		
		__sendAction();
	}
	
	public override string Status
	{
		get
		{
			return "Getting action (get lottery start)";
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
			return IManagerGameFlowAction.eActionType.E_LOTTERY_START;
		}
	}
	
	public override string ActionName
	{
		get
		{
			return "lottery/start";
		}
	}	
	
	public override bool SendNow
	{
        get { return true; }
	}
	
	/// <summary>
	/// The callback gets the sku rolled in the constructor, not one read from the server's reply.
	/// </summary>
	protected override void __replyToGameAction ()
	{
		if ( mCallbackWhenDone != null )
		{
			mCallbackWhenDone( mSku );
		}
	}
	
	protected override void __applyAction ()
	{
		if ( mIsFree )
		{
			MissionsManager.Instance.useLottery( IMission.eLotteryType.E_FREE );
		}
		else
		{
			MissionsManager.Instance.useLottery( IMission.eLotteryType.E_PAID );
		}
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
		return new JSONClass() { { "lotterySku", new JSONData( mSku ) }, { "isFree", new JSONData( mIsFree ) } };
	}
}
