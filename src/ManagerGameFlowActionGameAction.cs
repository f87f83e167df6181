/*
 * Base for game actions that change state on the client, report the change to the server, then
 * check the server's reply. __sendAction applies the change and replies at once if the action does
 * not block. It then marks the action sent and posts getData under ActionName. Later, process
 * checks any non-empty reply and opens the out-of-sync screen on a mismatch, then replies if the
 * action blocks. Which of the two paths replies depends on Block.
 */
using SimpleJSON;

public abstract class ManagerGameFlowActionGameAction : IManagerGameFlowAction
{
	protected bool mSent;
	
	public abstract string ActionName { get; }
	public abstract bool SendNow { get; }
	
	public override bool IsActionGame
	{
		get
		{
			return true;
		}
	}
	
	public virtual bool Block
	{
		get
		{
			// Outside production builds actions block, so callers wait for the server's reply.
			return ( ServerManager.SharedInstance.GetServerConfig().m_eBuildEnvironment < CaletyConstants.eBuildEnvironments.BUILD_PRODUCTION );
		}
	}
	
	public bool Sent
	{
		get
		{
			return mSent;
		}
	}
	
	public override void update()
	{		
	}

	private void __replyToGame( bool _blocking )
	{
		if ( Block == _blocking )
		{
			__replyToGameAction();
		}
	}
	
	protected void __sendAction()
	{
		__applyAction();
		__replyToGame( false );
		mSent = true;
		GameSessionManager.SharedInstance.SendGamePlayActionInJSON( ActionName, getData(), SendNow, false );
	}
	
	public void process( string _response )
	{
		if ( _response.Length > 0 )
		{
			bool check = __check ( _response );
			if ( !check )
			{
				ManagerGameFlow.getThis().openOOS();
			}
		}
		
		__process( _response );
		__replyToGame( true );
	}
	
	protected abstract void __applyAction();
	protected abstract bool __check( string _response );
	protected abstract void __process( string _response );
	protected abstract void __replyToGameAction();
	
	public abstract JSONClass getData();
}
