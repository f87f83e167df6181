/*
 * Keeps one XMPP chat session and turns its room messages into display rows. A nested listener
 * receives XMPP events and moves a status value from not logged, through logging, joining and
 * preparing a room, to joined. Update polls that status each frame, retrying login or delaying the
 * room join by a few seconds. Listener events call back into the component through getThis, so
 * Awake must already have named the object ChatManager. Each new message rebuilds every ChatEntry
 * row and may fire the callbacks registered for new messages.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ManagerChat : IManager
{
	/// <summary>
	/// One display row. The constructor turns the Unix timestamp into text when the row is created.
	/// The two flags are set true where the field holds a TID_ key such as TID_ME or
	/// TID_CHAT_GREETING.
	/// </summary>
	public class ChatEntry
	{
		public string	mTime;
		public string	mUser;
		public string	mText;
		public bool		mTranslateUser;
		public bool		mTranslateText;

		private ChatEntry()
		{}
		public ChatEntry( long _timeStamp, string _user, string _text, bool _translateUser, bool _translateText )
		{
			mTime = TimeUtils.FromUnixTimeStr(_timeStamp);
			mUser = _user;
			mText = _text;
			mTranslateUser = _translateUser;
			mTranslateText = _translateText;
		}
	}
	//--------------------------------------------------------------------------------------------------------------------------
	private class ChatDelegate : XMPPManager.XMPPListenerBase
	{
		/// <summary>
		/// Only E_JOINED_MAIN_ROOM counts as logged. Update acts only on E_NOT_LOGGED and
		/// E_PREPARING_ROOM, so the other states wait for an XMPP event to move on.
		/// </summary>
		public enum eStatus
		{
			E_NOT_LOGGED,
			E_LOGGING,
			E_JOINING_MAIN_ROOM,
			E_PREPARING_ROOM,
			E_JOINED_MAIN_ROOM,
			E_LEAVING_MAIN_ROOM,
			E_DISCONNECTING
		};
		//----------------------------------------------------------------------------------------------------------------------
		private string													mRoomName;
		/// <summary>
		/// Filled in place by GetRoomUsers on every join or user change in any room, not only the
		/// main room.
		/// </summary>
		private List<XMPPManager.XMPPUserData> m_kRoomUsers = new List<XMPPManager.XMPPUserData>();
		/// <summary>
		/// Replaced through ref by GetRoomMessages on each new message. LastMessage here reads
		/// index 0, while the component's LastMessage reads the end of its own row list.
		/// </summary>
		private List<XMPPManager.XMPPMessage> m_kRoomMessages = new List<XMPPManager.XMPPMessage>();
		/// <summary>
		/// Conference suffix used when asking for the best room, leaving and sending. joinBestRoom
		/// uses the conference from the best-room info instead.
		/// </summary>
		private readonly string											MAIN_CONFERENCE_NAME = "@conference.runeguard";
		private eStatus													mStatus;
		//----------------------------------------------------------------------------------------------------------------------
		public ChatDelegate()
		{
			// Registering in the constructor means that creating this object in Awake is what
			// routes XMPP events here.
			XMPPManager.SharedInstance.SetListener(this);
		}
		//----------------------------------------------------------------------------------------------------------------------
		public	string RoomName
		{
			get{ return mRoomName; }
		}
		//----------------------------------------------------------------------------------------------------------------------
		public List<XMPPManager.XMPPUserData> Users
		{
			get{ return m_kRoomUsers; }
		}
		//----------------------------------------------------------------------------------------------------------------------
		public	List<XMPPManager.XMPPMessage> Messages
		{
			get{ return m_kRoomMessages; }
		}
		//----------------------------------------------------------------------------------------------------------------------
		public	XMPPManager.XMPPMessage LastMessage
		{
			get{ return ( m_kRoomMessages != null && m_kRoomMessages.Count > 0 ) ? m_kRoomMessages[0] : null; }
		}
		//----------------------------------------------------------------------------------------------------------------------
		public bool IsLogged
		{
			get{ return ( mStatus == eStatus.E_JOINED_MAIN_ROOM ); }
		}
		//----------------------------------------------------------------------------------------------------------------------
		public	eStatus Status
		{
			get{ return mStatus; }
		}
		//----------------------------------------------------------------------------------------------------------------------
		public override void onConnectedToXMPP() 
		{	
			Debug.TaggedLog(DebugTags.CHAT_TAG, "onConnectedToXMPP");
			// A connection alone is not a login: status becomes E_JOINING_MAIN_ROOM until a room
			// is prepared and joined.
			__askForMainRoom();
		}
		//----------------------------------------------------------------------------------------------------------------------
		public override void onDisconnectedFromXMPP() 
		{
			Debug.TaggedLog(DebugTags.CHAT_TAG, "onDisconnectedFromXMPP");
			// Going back to E_NOT_LOGGED lets Update start the timed login retry.
			mStatus = eStatus.E_NOT_LOGGED;
		}
		//----------------------------------------------------------------------------------------------------------------------
		public override void onJoinRoom(string strRoomName) 
		{
			Debug.TaggedLog(DebugTags.CHAT_TAG, "onJoinRoom to "+strRoomName);
				
			XMPPManager.SharedInstance.GetRoomUsers( strRoomName, ref m_kRoomUsers );
			ManagerChat.getThis().updateUsers();

			// The user list is refreshed for any room, but only the room recorded by
			// onBestRoomPreparing marks the session as joined.
			if( mRoomName == strRoomName )
			{
				mStatus = eStatus.E_JOINED_MAIN_ROOM;
			}
		}
		//----------------------------------------------------------------------------------------------------------------------
		public override void onLeaveRoom(string strRoomName) 
		{	
			Debug.TaggedLog(DebugTags.CHAT_TAG, "onLeaveRoom from "+strRoomName);

			// Leaving the recorded room also disconnects and clears the name, which completes
			// leaveRoomAndLogout. Leaving any other room is only logged.
			if( mRoomName == strRoomName )
			{
				XMPPManager.SharedInstance.Disconnect();
				mStatus = eStatus.E_NOT_LOGGED;
				mRoomName = string.Empty;
			}
		}
		//----------------------------------------------------------------------------------------------------------------------
		public override void onCouldNotConnectToRoom(string strRoomName, XMPPManager.EJoinRoomFailedReason eFailedReason) 
		{
			Debug.TaggedLog(DebugTags.CHAT_TAG, "onCouldNotConnectToRoom: XMPP could not connect to server BEST room.");
			// A failed best-room command or a nickname conflict drops to E_NOT_LOGGED for a later
			// login retry. A locked room re-arms the delayed join, and a full room asks for a best
			// room again. Other reasons change nothing.
			switch (eFailedReason) 
			{
			case XMPPManager.EJoinRoomFailedReason.E_FAILED_BEST_ROOM_CMD:
				XMPPManager.SharedInstance.Disconnect();
				mStatus = eStatus.E_NOT_LOGGED;
				break;
			case XMPPManager.EJoinRoomFailedReason.E_FAILED_LOCKED_ROOM:

				// Status is still E_PREPARING_ROOM here because joinBestRoom does not change it.
				// So this restarts the join timer, and Update tries again once more than five
				// whole seconds have passed.
				ManagerChat.getThis().prepareToJoinRoom();
				break;
			case XMPPManager.EJoinRoomFailedReason.E_FAILED_MAX_USERS:
			
				__askForMainRoom();
				break;
			case XMPPManager.EJoinRoomFailedReason.E_FAILED_NICKNAME_CONFLICT:
				XMPPManager.SharedInstance.Disconnect();
				mStatus = eStatus.E_NOT_LOGGED;
				break;
			}
		}
		//----------------------------------------------------------------------------------------------------------------------
		public override void onUserJoinRoom(string strRoomName, string strNickName) 
		{
			Debug.TaggedLog(DebugTags.CHAT_TAG, "onUserJoinRoom "+strNickName+" to room "+strRoomName);
			XMPPManager.SharedInstance.GetRoomUsers( strRoomName, ref m_kRoomUsers );
			ManagerChat.getThis().updateUsers();
		}
		//----------------------------------------------------------------------------------------------------------------------
		public override void onUserLeaveRoom(string strRoomName, string strNickName) 
		{		
			Debug.TaggedLog(DebugTags.CHAT_TAG, "onUserLeaveRoom "+strNickName+" from room "+strRoomName);
			XMPPManager.SharedInstance.GetRoomUsers( strRoomName, ref m_kRoomUsers );
			ManagerChat.getThis().updateUsers();
		}
		//----------------------------------------------------------------------------------------------------------------------
		public override void onNewMessage(string strRoomName, string strNickName, long iTimeStamp) 
		{
			Debug.TaggedLog(DebugTags.CHAT_TAG, "onNewMessage "+strNickName+" in room "+strRoomName+" at "+iTimeStamp);
			
   			// The whole message list is fetched again and every display row is rebuilt, rather
   			// than only the new message being appended.
   			XMPPManager.SharedInstance.GetRoomMessages( strRoomName, ref m_kRoomMessages );
			ManagerChat.getThis().updateMessages();
		}
		//----------------------------------------------------------------------------------------------------------------------
		public override void onBestRoomPreparing(XMPPManager.XMPPBestRoom kBestRoomInfo) 
		{
			Debug.TaggedLog(DebugTags.CHAT_TAG, "onBestRoomPreparing "+kBestRoomInfo.m_strRoomName);

			// onJoinRoom and onLeaveRoom compare against the room name recorded here.
			// E_PREPARING_ROOM must be set before prepareToJoinRoom, which only starts the timer
			// in that state.
			mRoomName = kBestRoomInfo.m_strRoomName;
			mStatus = eStatus.E_PREPARING_ROOM;
			ManagerChat.getThis().prepareToJoinRoom();
		}

		//----------------------------------------------------------------------------------------------------------------------
		public void login()
		{
			// Runs only from E_NOT_LOGGED, so repeated calls while connecting do nothing. Host,
			// port and domain come from the chat section of the server auth config. The session
			// UID is both user and nickname, and the user token is the password.
			if( mStatus == eStatus.E_NOT_LOGGED )
			{
				SimpleJSON.JSONNode chatConfig = ServerManager.SharedInstance.GetServerAuthBConfig()["config"]["chat"].AsObject;
				int iPort = chatConfig["port"].AsInt;
				
				XMPPManager.XMPPConfig kConfig = new XMPPManager.XMPPConfig();
				kConfig.m_strXMPPHost			= chatConfig["url"];
				kConfig.m_iXMPPHostPort			= iPort;
				kConfig.m_strXMPPDomain			= chatConfig["domain"];
				kConfig.m_strXMPPResource		= "runeguard";
				kConfig.m_strXMPPUser			= GameSessionManager.SharedInstance.GetUID();
				kConfig.m_strXMPPPassword		= GameSessionManager.SharedInstance.GetUserToken();
				kConfig.m_strXMPPNickName		= GameSessionManager.SharedInstance.GetUID();
				
				XMPPManager.SharedInstance.Initialise( ref kConfig );
				// Stays E_LOGGING until onConnectedToXMPP or onDisconnectedFromXMPP moves it on.
				mStatus = eStatus.E_LOGGING;
			}
		}

        //----------------------------------------------------------------------------------------------------------------------
        private void __askForMainRoom()
		{
			int iLanguageId = TranslationsManager.Instance.ISO;
			// Sends the current TranslationsManager ISO value as text, together with the main
			// conference name.
			XMPPManager.SharedInstance.JoinBestRoom(iLanguageId.ToString(), MAIN_CONFERENCE_NAME, 10);
			mStatus = eStatus.E_JOINING_MAIN_ROOM;
		}
        //----------------------------------------------------------------------------------------------------------------------
        public				void joinBestRoom()
		{
			XMPPManager.XMPPBestRoom bestRoomInfo = XMPPManager.SharedInstance.GetCurrentBestRoomInfo();
			// Uses the room name, conference and message limit that XMPPManager holds for the
			// current best room.
			XMPPManager.SharedInstance.JoinRoom(bestRoomInfo.m_strRoomName, bestRoomInfo.m_strRoomConference, bestRoomInfo.m_iRoomMaxMessages);
		}
		//----------------------------------------------------------------------------------------------------------------------
		public				void leaveMainRoom()
		{
			XMPPManager.SharedInstance.LeaveRoom(mRoomName, MAIN_CONFERENCE_NAME);
			// The logout itself happens in onLeaveRoom, when the leave event for this room
			// arrives.
			mStatus = eStatus.E_LEAVING_MAIN_ROOM;
		}

		//----------------------------------------------------------------------------------------------------------------------
		public				void sendMessage( string _message )
		{
			// Sent with the I_SAY type, which updateChatTexts shows under the TID_ME user key.
			XMPPManager.SharedInstance.SendMessageToRoom(mRoomName, MAIN_CONFERENCE_NAME, XMPPManager.EXMPPMessageType.E_XMPP_MESSAGE_I_SAY, _message);
		}
	}
	//----------------------------------------------------------------------------------------------------------------------
	//----------------------------------------------------------------------------------------------------------------------
	static ManagerChat mThis;
	//----------------------------------------------------------------------------------------------------------------------
	List<System.Action>	mCallBacksWhenNewMessage;
	/// <summary>
	/// Created in Awake; every null check on it matters only before Awake has run.
	/// </summary>
	ChatDelegate		m_kChatDelegate;
	/// <summary>
	/// Rebuilt from scratch by updateChatTexts, in the delegate list's order, with join and leave
	/// notices skipped.
	/// </summary>
	List<ChatEntry>		mChatTexts;

	/// <summary>
	/// The retry check compares TimeSpan.Seconds, the seconds component rather than the total. With
	/// a check every frame the gap stays small, so login fires once six whole seconds have passed.
	/// For example, 6.2 s gives Seconds = 6, which is greater than 5.
	/// </summary>
	readonly int SECONDS_TO_RETRY_LOGIN = 5;
	/// <summary>
	/// Null until the first frame seen as not logged; that frame only starts the clock and does not
	/// log in.
	/// </summary>
	DateTime? mLastTime;

	readonly int SECONDS_TO_RETRY_JOIN = 5;
	/// <summary>
	/// Set by prepareToJoinRoom and cleared when the join is attempted, so each preparation
	/// triggers at most one join.
	/// </summary>
	DateTime? mJoinTime;
	//----------------------------------------------------------------------------------------------------------------------
	public bool	IsLogged
	{
		get { return ( m_kChatDelegate != null && m_kChatDelegate.IsLogged ); }
	}
	//----------------------------------------------------------------------
	public ChatEntry LastMessage
	{
		get { return ( mChatTexts != null && mChatTexts.Count > 0 ) ? mChatTexts[ mChatTexts.Count - 1 ] : null;}
	}
	//----------------------------------------------------------------------
	public int CountMessages
	{
		get { return mChatTexts != null ? mChatTexts.Count : 0; }
	}
	//----------------------------------------------------------------------
	public void addCallbackFroNewMessage( System.Action _callBackWhenNewMessage )
	{
		// Callbacks are kept in registration order and duplicates are allowed. The same action
		// added twice fires twice and needs two removals.
		if( mCallBacksWhenNewMessage == null )
		{
			mCallBacksWhenNewMessage = new List<System.Action>();
		}

		mCallBacksWhenNewMessage.Add( _callBackWhenNewMessage );
	}
	//----------------------------------------------------------------------
	public void removeCallbackFroNewMessage( System.Action _callBackWhenNewMessage )
	{
		if( mCallBacksWhenNewMessage != null && mCallBacksWhenNewMessage.Contains( _callBackWhenNewMessage ) )
		{
			mCallBacksWhenNewMessage.Remove( _callBackWhenNewMessage );
		}
	}
	//---------------------------------------------
	public static ManagerChat getThis()
	{
		// Looks up an object named ChatManager once and caches its component. If no such object
		// exists, GetComponent is called on null and throws.
		if( mThis == null )
		{
			GameObject singletonObject = GameObject.Find("ChatManager");
			mThis = singletonObject.GetComponent<ManagerChat>();
		}
		return mThis;
	}
	//---------------------------------------------
	void Awake()
	{
		// The name must be set before any XMPP event arrives, since the listener reaches this
		// component through getThis.
		gameObject.name = "ChatManager";
		mChatTexts = new List<ChatEntry>();
		m_kChatDelegate = new ChatDelegate();
	}

	//---------------------------------------------
	public void leaveRoomAndLogout()
	{
		// Only asks to leave; the disconnect follows in the listener when the leave event arrives.
		if( m_kChatDelegate != null )
		{
			m_kChatDelegate.leaveMainRoom();
		}
	}

	//---------------------------------------------
	public bool updateChatTexts()
	{
		// The result reflects the last message of a handled type. It is true for game, own or
		// other users' text and false for join or leave notices. A list ending in a join therefore
		// returns false even when earlier rows were added.
		bool addGreetingsMessage = false;
		if( m_kChatDelegate != null )
		{
			List<XMPPManager.XMPPMessage> messages = m_kChatDelegate.Messages;
			// Rows are rebuilt from the full list each time, so duplicate rows do not pile up
			// across updates.
			mChatTexts.Clear();
			foreach (XMPPManager.XMPPMessage kMessage in messages) 
			{
				switch (kMessage.m_eMessageType) 
				{
				case XMPPManager.EXMPPMessageType.E_XMPP_MESSAGE_GAME_RELATED:
					mChatTexts.Add( new ChatEntry( kMessage.m_iTimeStamp, string.Empty, kMessage.m_strMessage, false, false ) );
					addGreetingsMessage = true;
					break;
				case XMPPManager.EXMPPMessageType.E_XMPP_MESSAGE_HAS_JOINED:
					addGreetingsMessage = false;
					break;
				case XMPPManager.EXMPPMessageType.E_XMPP_MESSAGE_HAS_LEFT:
					addGreetingsMessage = false;
					break;
				case XMPPManager.EXMPPMessageType.E_XMPP_MESSAGE_I_SAY:
					addGreetingsMessage = true;
					mChatTexts.Add( new ChatEntry( kMessage.m_iTimeStamp, "TID_ME", kMessage.m_strMessage, true, false ) );
					break;
				case XMPPManager.EXMPPMessageType.E_XMPP_MESSAGE_SOMEONE_SAYS:
					addGreetingsMessage = true;
					// Other users appear under their display name rather than their id.
					mChatTexts.Add( new ChatEntry( kMessage.m_iTimeStamp, kMessage.m_kUser.m_strUserDisplayName, kMessage.m_strMessage, false, false ) );
					break;
				}
			}
		}
		return addGreetingsMessage;
	}
	//----------------------------------------------------------------------
	// Se usa para cuando se abre el panel de chat
	//----------------------------------------------------------------------
	public void createRoomMessageGOs()
	{
		// Rebuilds the rows and adds each one to the popup registered as Chat. With no such popup,
		// the rows are built but shown nowhere.
		updateChatTexts();

		GameObject chatGO = PopupManager.Instance.get("Chat");
		if (chatGO != null)
		{
			PopupChat chat = chatGO.GetComponentInChildren<PopupChat>();
			foreach( ChatEntry msg in mChatTexts )
			{
				chat.AddMessage( msg );
			}
			// The greeting is added once per set flag, because the flag is cleared first. It is
			// stamped with the current time cut to a whole number.
			if(PersistenceManager.Instance.ChatGreetingsMsgShown)
			{
				PersistenceManager.Instance.ChatGreetingsMsgShown = false;
				chat.AddMessage( new ChatEntry( (long)TimeUtils.NowDouble(), string.Empty, "TID_CHAT_GREETING", true, true ) );
			}
		}
	}
	//----------------------------------------------------------------------
	// Se cuando se recibe un evento de XMPP que es un mensaje y sino no se ha actualizado el componente de chat ya actualiza que no
	// pasará nada ya que no está el popup en el diccionario
	//----------------------------------------------------------------------
	public	void updateMessages()
	{
		// Solo hacemos el calculo si hay updates
		if(updateChatTexts() && mCallBacksWhenNewMessage != null)
		{
			// Callbacks run in registration order. One that adds or removes callbacks while this
			// loop runs changes the list during enumeration, which throws
			// InvalidOperationException.
			foreach(System.Action t_callBack in mCallBacksWhenNewMessage )
			{
				t_callBack.Invoke();
			}
		}
	}
	//----------------------------------------------------------------------
	public	void updateUsers()
	{
	}
	//----------------------------------------------------------------------
	public	void sendMessage( string _message )
	{
		// Messages are dropped silently unless the main room has been joined.
		if( IsLogged && m_kChatDelegate != null )
		{
			m_kChatDelegate.sendMessage( _message );
		}
	}
	//-------------------------------------------------------------------
	// Se usa para comprobar si el room está cerrado y asi poder entrar
	// mas adelante. Se lanza cuando se recibe un broadcast de la room
	// principal.
	//-------------------------------------------------------------------
	public	void	prepareToJoinRoom()
	{
		// Starts the join timer only in E_PREPARING_ROOM; in any other state the call does
		// nothing.
		if( m_kChatDelegate != null && m_kChatDelegate.Status == ChatDelegate.eStatus.E_PREPARING_ROOM)
		{
			mJoinTime = DateTime.Now;
		}
	}
    //-------------------------------------------------------------------
    void	Update()
    {			
		if( ManagerGameFlow.getThis().IsLogged && m_kChatDelegate != null )
		{
			switch( m_kChatDelegate.Status )
			{
				case ChatDelegate.eStatus.E_NOT_LOGGED:
				{
					if( !mLastTime.HasValue )
					{
						mLastTime = DateTime.Now;
					}else if( (DateTime.Now - mLastTime.Value).Seconds > SECONDS_TO_RETRY_LOGIN )
					{
						mLastTime = DateTime.Now;
						m_kChatDelegate.login();
					}
					break;
				}
				case ChatDelegate.eStatus.E_PREPARING_ROOM:
				{
					// Without a recorded time no join happens, so E_PREPARING_ROOM waits until
					// prepareToJoinRoom runs.
					if( mJoinTime.HasValue )
					{
						if( (DateTime.Now - mJoinTime.Value).Seconds > SECONDS_TO_RETRY_JOIN )
						{
							// Cleared before joining, so a slow answer cannot trigger a second
							// join; a locked-room failure re-arms it.
							mJoinTime = null;
							m_kChatDelegate.joinBestRoom();
						}
					}
					break;
				}
			}
		}
    }
}
