/*
 * Unity component that drives a native XMPP chat client through DllImport calls, keeps per-room
 * user lists and bounded message histories, and reports events to a single listener. Native
 * outcomes arrive as JSON strings through onNativeEventXMPP, which updates the connected flag and
 * the room dictionary before calling the XMPPListenerBase. Callers must Initialise with a valid
 * XMPPConfig and then wait for the connected event, because JoinRoom, JoinBestRoom and LeaveRoom
 * do nothing until IsConnected is true. JoinBestRoom asks the game server for a room name, and
 * OnBestRoomResponse passes the filled XMPPBestRoom on to the listener. Game-related messages are
 * encrypted with NetworkManager's crypto key and marked by a text header.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class XMPPManager : MonoBehaviour
{
	/// <summary>
	/// Same command name is used when Awake registers OnBestRoomResponse and when RequestBestRoom
	/// sends the request, which ties the reply to that handler.
	/// </summary>
	private static readonly string CMD_REQUEST_BEST_ROOM = "chat";
	
	/// <summary>
	/// None of the native entry points return a value; on the C# side connection state and joined
	/// rooms change only through events handled in onNativeEventXMPP.
	/// </summary>
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void XMPPClient_Initialise();
	
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void XMPPClient_Deinitialise();
	
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void XMPPClient_Connect([In] string strXMPPHost, [In] int iXMPPPort, [In] string strXMPPDomain, [In] string strXMPPResource, [In] double fPingIntervalSec);
	
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void XMPPClient_Disconnect();
	
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void XMPPClient_Reconnect();
	
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void XMPPClient_SetProxyConnection([In] string strProxyURL, [In] int iProxyPort);
	
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void XMPPClient_Login([In] string strXMPPUser, [In] string strXMPPPassword, [In] string strXMPPNickName);
	
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void XMPPClient_JoinRoom([In] string strRoomName, [In] string strRoomConference);
	
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void XMPPClient_LeaveRoom([In] string strRoomName, [In] string strRoomConference);
	
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void XMPPClient_SendMessage([In] string strRoomName, [In] string strRoomConference, [In] string strMessage);

	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void XMPPClient_ChangeNickName([In] string strNickName);

	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)]
	private static extern void XMPPClient_Update();


	//////////////////////////////
	//  SOME CLASSES FOR XMPP   //
	//////////////////////////////

	public class XMPPConfig
	{
		public string m_strXMPPHost = string.Empty;
		/// <summary>
		/// -1 marks an unset port and is the only port value IsValid rejects; 0 or other negatives
		/// pass.
		/// </summary>
		public int m_iXMPPHostPort = -1;
		public string m_strXMPPDomain = string.Empty;
		public string m_strXMPPResource = string.Empty;
		public string m_strXMPPUser = string.Empty;
		public string m_strXMPPPassword = string.Empty;
		public string m_strXMPPNickName = string.Empty;
		
		/// <summary>
		/// Every string must be non-null and non-empty and the port must not be -1; all checks run
		/// and only a single bool comes back, so the caller is not told which field failed.
		/// </summary>
		public bool IsValid()
		{
			bool bIsValid = true;

			if ((m_strXMPPHost == null) || (m_strXMPPHost.Length == 0))
			{
				bIsValid = false;
			}

			if (m_iXMPPHostPort == -1)
			{
				bIsValid = false;
			}

			if ((m_strXMPPDomain == null) || (m_strXMPPDomain.Length == 0))
			{
				bIsValid = false;
			}

			if ((m_strXMPPResource == null) || (m_strXMPPResource.Length == 0))
			{
				bIsValid = false;
			}

			if ((m_strXMPPUser == null) || (m_strXMPPUser.Length == 0))
			{
				bIsValid = false;
			}

			if ((m_strXMPPPassword == null) || (m_strXMPPPassword.Length == 0))
			{
				bIsValid = false;
			}

			if ((m_strXMPPNickName == null) || (m_strXMPPNickName.Length == 0))
			{
				bIsValid = false;
			}

			return bIsValid;
		}
	}

	public class XMPPUserData
	{
		public string m_strUserID;
		public string m_strUserNickName;
		public string m_strUserDisplayName;
	};

	public enum EXMPPMessageType
	{
		/// <summary>
		/// Join and leave entries are generated locally with empty text; I_SAY and SOMEONE_SAYS are
		/// chosen by comparing the sender ID with the configured user; GAME_RELATED marks decrypted
		/// header-tagged messages.
		/// </summary>
		E_XMPP_MESSAGE_HAS_JOINED,
		E_XMPP_MESSAGE_HAS_LEFT,
		E_XMPP_MESSAGE_I_SAY,
		E_XMPP_MESSAGE_SOMEONE_SAYS,
		E_XMPP_MESSAGE_GAME_RELATED
	};

	public class XMPPMessage
	{
		public XMPPUserData m_kUser;
		public EXMPPMessageType m_eMessageType;
		public string m_strMessage;
		/// <summary>
		/// Milliseconds since the Unix epoch from the local clock for join and leave entries; for
		/// chat messages, the value parsed from the event's timestamp field.
		/// </summary>
		public long m_iTimeStamp;
	};

	/// <summary>
	/// Per-room state: users keyed by user ID, plus a ring buffer holding at most
	/// m_iRoomMaxMessages messages in which the oldest entry is overwritten first.
	/// </summary>
	private class XMPPRoomData
	{
		public string m_strRoomName;
		public string m_strRoomConference;
		public Dictionary<string, XMPPUserData> m_kUsers;
		/// <summary>
		/// Becomes true only when the native join event arrives; LeaveRoom refuses rooms where it
		/// is still false.
		/// </summary>
		public bool m_bIsJoined;

		private List<XMPPMessage> m_kMessages;
		/// <summary>
		/// Slot the next message is written to; once the buffer is full it also points at the
		/// oldest message.
		/// </summary>
		private int m_iCurrentMessageIdx;
		private int m_iRoomMaxMessages;

		public XMPPRoomData(string strRoomName, string strRoomConference, int iMaxRoomMessages)
		{
			m_strRoomName = strRoomName;
			m_strRoomConference = strRoomConference;
			m_iRoomMaxMessages = iMaxRoomMessages;

			m_kUsers = new Dictionary<string, XMPPUserData>();
			
			m_kMessages = new List<XMPPMessage>();
			// The maximum must be positive: a negative value throws here, and with zero AddMessage
			// indexes an empty list.
			m_kMessages.Capacity = m_iRoomMaxMessages;
			m_iCurrentMessageIdx = 0;

			m_bIsJoined = false;
		}

		public void AddNewUser(string strUserID, string strUserNickName, string strUserDisplayName)
		{
			// A duplicate ID is ignored and keeps its first names, which is why ChangeNickName
			// removes the local user before adding it again.
			if (!m_kUsers.ContainsKey(strUserID))
			{
				XMPPUserData kUser = new XMPPUserData();
				kUser.m_strUserID = strUserID;
				kUser.m_strUserNickName = strUserNickName;
				kUser.m_strUserDisplayName = strUserDisplayName;

				m_kUsers[strUserID] = kUser;
			}
		}

		public void RemoveUser(string strUserID)
		{
			if (m_kUsers.ContainsKey(strUserID))
			{
				m_kUsers.Remove(strUserID);
			}
		}

		public void AddMessage(string strUserID, EXMPPMessageType eMessageType, string strMessage, long iTimeStamp)
		{
			// Messages from users not in m_kUsers are dropped, so callers add a joining user
			// before its join entry and remove a leaving user only after its leave entry.
			if (m_kUsers.ContainsKey(strUserID))
			{
				XMPPMessage kMessage = new XMPPMessage();
				kMessage.m_kUser = m_kUsers[strUserID];
				kMessage.m_eMessageType = eMessageType;
				kMessage.m_strMessage = strMessage;
				kMessage.m_iTimeStamp = iTimeStamp;

				// With a maximum of 3, messages A, B and C fill slots 0 to 2 and the index wraps
				// to 0; D then overwrites slot 0, giving [D,B,C] with the index at 1, which is B,
				// the oldest.
				if (m_kMessages.Count < m_iRoomMaxMessages)
				{
					m_kMessages.Add(kMessage);
				}
				else
				{
					m_kMessages[m_iCurrentMessageIdx] = kMessage;
				}

				m_iCurrentMessageIdx = (m_iCurrentMessageIdx + 1) % m_iRoomMaxMessages;
			}
		}

		public XMPPMessage GetMessageAtIdx(int iIdx)
		{
			int iRetrievingMessageIdx = 0;

			if (m_kMessages.Count < m_iRoomMaxMessages)
			{
				iRetrievingMessageIdx = iIdx;
			}
			else
			{
				// Once full, logical index 0 maps to the oldest slot: for [D,B,C] with the current
				// index at 1, iIdx 0, 1 and 2 give B, C and D. Before that, list order is already
				// oldest first.
				iRetrievingMessageIdx = (m_iCurrentMessageIdx + iIdx) % m_iRoomMaxMessages;
			}

			return m_kMessages[iRetrievingMessageIdx];
		}

		public int GetNumMessages()
		{
			return m_kMessages.Count;
		}
	};

	/// <summary>
	/// One shared instance: JoinBestRoom fills language, conference and size, OnBestRoomResponse
	/// adds the room name, and each new request overwrites the previous values.
	/// </summary>
	public class XMPPBestRoom
	{
		public string m_strRoomName = string.Empty;
		public string m_strRoomLanguage = string.Empty;
		public string m_strRoomConference = string.Empty;
		public int m_iRoomMaxMessages = -1;
	};

	public enum EJoinRoomFailedReason
	{
		E_FAILED_NICKNAME_CONFLICT,
		E_FAILED_MAX_USERS,
		E_FAILED_LOCKED_ROOM,
		E_FAILED_BEST_ROOM_CMD,
		E_FAILED_UNKNOWN
	}

	/// <summary>
	/// All callbacks come from onNativeEventXMPP, AddNewMessageToRoom, OnBestRoomResponse and
	/// ChangeNickName on whatever thread calls those methods.
	/// </summary>
	public abstract class XMPPListenerBase
	{
		///PUBLIC VIRTUAL METHODS

		//These functions are virtual and it's up to you how you implement them
		//Only some of them need to be overriden, that depends on your use-case

		public virtual void onConnectedToXMPP() {}
		public virtual void onDisconnectedFromXMPP() {}

		public virtual void onJoinRoom(string strRoomName) {}
		public virtual void onLeaveRoom(string strRoomName) {}

		/// <summary>
		/// Gets the filled best-room info; nothing in the manager joins that room, so the listener
		/// has to call JoinRoom with its fields.
		/// </summary>
		public virtual void onBestRoomPreparing(XMPPBestRoom kBestRoomInfo) { }
		public virtual void onCouldNotConnectToRoom(string strRoomName, EJoinRoomFailedReason eFailedReason) {}

		public virtual void onUserJoinRoom(string strRoomName, string strNickName) {}
		public virtual void onUserLeaveRoom(string strRoomName, string strNickName) {}

		/// <summary>
		/// Receives the sender's user ID as its second argument, and is called even when the room
		/// is not tracked and the message was dropped.
		/// </summary>
		public virtual void onNewMessage(string strRoomName, string strNickName, long iTimeStamp) {}
	}


	//////////////////////////////
	//    MEMBERS AND METHODS   //
	//////////////////////////////

	private static XMPPManager s_pInstance = null;
	/// <summary>
	/// Ping interval in seconds, passed to the native connect call.
	/// </summary>
	private readonly double c_fDefaultPingTime = 30.0;
	/// <summary>
	/// Prefix that marks encrypted game messages; SendMessageToRoom removes it from all outgoing
	/// text before adding it only to game messages, so plain chat is never read as encrypted data.
	/// </summary>
	private static string s_strEncryptGameHeader = "[@System]";
	
	private bool m_bInitialised;
	private bool m_bIsXMPPConnected;
	
	private XMPPConfig m_kXMPPConfig = new XMPPConfig();
	private Dictionary<string, XMPPRoomData> m_kRoomsData = new Dictionary<string, XMPPRoomData>();
	/// <summary>
	/// Lock object for m_kRoomsData and the users and messages inside each room.
	/// </summary>
	private readonly UnityEngine.Object m_kMutex = new UnityEngine.Object();

	private XMPPBestRoom m_kCurrentRequestingBestRoom = new XMPPBestRoom();

	private XMPPListenerBase m_pXMPPListener = null;
	
	/// <summary>
	/// On first access with no cached instance, calls GameContext.AddMainComponent and caches the
	/// result.
	/// </summary>
	public static XMPPManager SharedInstance
	{
		get
		{
			if (s_pInstance == null)
			{
				s_pInstance = GameContext.AddMainComponent<XMPPManager>();
			}
			
			return s_pInstance;
		}
	}
	
	public override string ToString()
	{
		return "XMPPManager";
	}

	/// <summary>
	/// Reads the room name at data.res[0].ares.room. A non-empty name while connected is stored in
	/// the shared XMPPBestRoom and passed to the listener; otherwise the listener gets
	/// E_FAILED_BEST_ROOM_CMD with the room name "BestRoom". A null parse result skips both.
	/// </summary>
	private bool OnBestRoomResponse(string strResponse, string strCmd, int iResponseCode)
	{
		JSONNode kResponse = SimpleJSON.JSON.Parse(strResponse);
		if (kResponse != null)
		{	
			string strBestRoomName = kResponse["data"]["res"].AsArray[0]["ares"]["room"].Value;
			if ((strBestRoomName != null) && (strBestRoomName.Length > 0) && (m_bIsXMPPConnected))
			{
				m_kCurrentRequestingBestRoom.m_strRoomName = strBestRoomName;

				if (m_pXMPPListener != null)
				{ 
					m_pXMPPListener.onBestRoomPreparing(m_kCurrentRequestingBestRoom);
				}
			}
			else
			{
				Debug.Log("XMPP Returned BEST room from server was NULL or empty. Not connecting to any room.");
				if (m_pXMPPListener != null)
				{ 
					m_pXMPPListener.onCouldNotConnectToRoom("BestRoom", EJoinRoomFailedReason.E_FAILED_BEST_ROOM_CMD); 
				}
			}
		}
			
		// Returns false only for status 200 and true for any other code, whatever the body held.
		if (iResponseCode == 200)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// Never creates an entry: it only flags a room JoinRoom already registered as joined, so join
	/// events for rooms not requested there leave no state.
	/// </summary>
	private void AddNewRoom(string strRoomName)
	{
		lock (m_kMutex)
		{
			if (m_kRoomsData.ContainsKey(strRoomName))
			{
				m_kRoomsData[strRoomName].m_bIsJoined = true;
			}
		}
	}

	/// <summary>
	/// Drops the room together with its users and message history; used both for leave events and
	/// for failed joins.
	/// </summary>
	private void RemoveRoom(string strRoomName)
	{
		lock (m_kMutex)
		{
			if (m_kRoomsData.ContainsKey(strRoomName))
			{
				m_kRoomsData.Remove(strRoomName);
			}
		}
	}

	private void AddNewUserToRoom(string strRoomName, string strUserID, string strUserNickName, string strUserDisplayName)
	{
		lock (m_kMutex)
		{
            if (m_kRoomsData.ContainsKey(strRoomName))
			{
				m_kRoomsData[strRoomName].AddNewUser(strUserID, strUserNickName, strUserDisplayName);
			}
		}
	}

	private void RemoveUserFromRoom(string strRoomName, string strUserID)
	{
		lock (m_kMutex)
		{
            if (m_kRoomsData.ContainsKey(strRoomName))
			{
				m_kRoomsData[strRoomName].RemoveUser(strUserID);
			}
		}
	}

	private void AddNewMessageToRoom(string strRoomName, string strUserID, EXMPPMessageType eMessageType, string strMessage = "", long iTimeStamp = 0)
	{
		lock (m_kMutex)
		{
			if (m_kRoomsData.ContainsKey(strRoomName))
			{
				m_kRoomsData[strRoomName].AddMessage(strUserID, eMessageType, strMessage, iTimeStamp);
			}
		}

		// Called outside the lock and regardless of whether the room existed or the message was
		// stored.
		if (m_pXMPPListener != null)
		{
			m_pXMPPListener.onNewMessage(strRoomName, strUserID, iTimeStamp);
		}
	}

	///Native Events
	public void onNativeEventXMPP(string strJSONEvent)
	{
		// Events are JSON objects with EVENT_NAME and EVENT_PARAMS; a null parse result, a missing
		// name or an unrecognised name does nothing.
		JSONNode kJSONEvent = JSONNode.Parse(strJSONEvent);
		
		if (kJSONEvent != null)
		{
			string strEventName = (string) kJSONEvent["EVENT_NAME"];
			
			if (strEventName != null)
			{
				JSONNode kEventParams = kJSONEvent["EVENT_PARAMS"];
				
				if (strEventName == "XMPPPreConnected")
				{

				}
				else if (strEventName == "XMPPConnected")
				{
					// IsConnected becomes true only when this flag and m_bInitialised are both
					// set.
					m_bIsXMPPConnected = true;
					if (m_pXMPPListener != null)
					{
						m_pXMPPListener.onConnectedToXMPP();
					}
				}
				else if (strEventName == "XMPPDisconnected")
				{
					m_bIsXMPPConnected = false;
					if (m_pXMPPListener != null)
					{
						m_pXMPPListener.onDisconnectedFromXMPP();
					}
				}
				else if (strEventName == "XMPPJoinRoom")
				{
					string strRoomName = (string) kEventParams["roomName"];
                    // The local user is added with display name "me" so that its own messages pass
                    // AddMessage's user check.
                    AddNewRoom(strRoomName);
                    AddNewUserToRoom(strRoomName, m_kXMPPConfig.m_strXMPPUser, m_kXMPPConfig.m_strXMPPNickName, "me");

                    if (m_pXMPPListener != null)
					{
						m_pXMPPListener.onJoinRoom(strRoomName);
					}
				}
				else if (strEventName == "XMPPLeaveRoom")
				{
					string strRoomName = (string) kEventParams["roomName"];
					RemoveRoom(strRoomName);
					
					if (m_pXMPPListener != null)
					{
						m_pXMPPListener.onLeaveRoom(strRoomName);
					}
				}
				else if (strEventName == "XMPPUserJoinRoom")
				{
					string strRoomName = (string) kEventParams["roomName"];
                    // Only flags a room already registered; users joining a room not requested
                    // through JoinRoom are stored nowhere, though listeners are still called.
                    AddNewRoom(strRoomName);

                    string strUserID = (string) kEventParams["userID"];
					string strUserNickName = (string) kEventParams["userNickName"];
					string strUserDisplayName = (string) kEventParams["userDisplayName"];

					// Names arrive in the encoded form that StringUtils.EncodeNonAsciiCharacters
					// produces on the sending side and are decoded before storing.
					strUserNickName = StringUtils.DecodeEncodedNonAsciiCharacters(strUserNickName);
					strUserDisplayName = StringUtils.DecodeEncodedNonAsciiCharacters(strUserDisplayName);
					
					AddNewUserToRoom(strRoomName, strUserID, strUserNickName, strUserDisplayName);

					// Unix epoch milliseconds from the local clock, so 1.5 seconds after the epoch
					// would give 1500.
					TimeSpan tsSystemTime = (DateTime.UtcNow - new DateTime(1970, 1, 1));
					long iTimeStamp = (long)tsSystemTime.TotalMilliseconds;
					AddNewMessageToRoom(strRoomName, strUserID, EXMPPMessageType.E_XMPP_MESSAGE_HAS_JOINED, string.Empty, iTimeStamp);
					
					if (m_pXMPPListener != null)
					{
						m_pXMPPListener.onUserJoinRoom(strRoomName, strUserNickName); 
					}
				}
				else if (strEventName == "XMPPUserLeaveRoom")
				{
					string strRoomName = (string) kEventParams["roomName"];
					
					string strUserID = (string) kEventParams["userID"];
					string strUserNickName = (string) kEventParams["userNickName"];
					string strUserDisplayName = (string) kEventParams["userDisplayName"];
					
					strUserNickName = StringUtils.DecodeEncodedNonAsciiCharacters(strUserNickName);
					strUserDisplayName = StringUtils.DecodeEncodedNonAsciiCharacters(strUserDisplayName);
					
					TimeSpan tsSystemTime = (DateTime.UtcNow - new DateTime(1970, 1, 1));
					long iTimeStamp = (long)tsSystemTime.TotalMilliseconds;
					// The leave entry must be added before RemoveUserFromRoom, because AddMessage
					// drops messages from users who are no longer in the room.
					AddNewMessageToRoom(strRoomName, strUserID, EXMPPMessageType.E_XMPP_MESSAGE_HAS_LEFT, string.Empty, iTimeStamp);
					
					RemoveUserFromRoom(strRoomName, strUserID);
					if (m_pXMPPListener != null)
					{
						m_pXMPPListener.onUserLeaveRoom(strRoomName, strUserNickName); 
					}
				}
				else if (strEventName == "XMPPNewMessage")
				{
					string strRoomName = (string) kEventParams["roomName"];
                    // Messages for untracked rooms are dropped without any listener call; a
                    // missing or non-numeric timestamp makes Int64.Parse throw.
                    if (m_kRoomsData.ContainsKey(strRoomName))
                    {
                        string strUserID = (string)kEventParams["userID"];
                        string strMessage = (string)kEventParams["message"];
                        long iTimeStamp = System.Int64.Parse((string)kEventParams["timestamp"]);



                        // Reverses SendMessageToRoom: every occurrence of the header is removed,
                        // the Base64 ciphertext is decrypted with NetworkManager's key, and then
                        // non-ASCII characters are decoded.
                        if (strMessage.StartsWith(s_strEncryptGameHeader))
                        {
                            strMessage = strMessage.Replace(s_strEncryptGameHeader, string.Empty);
                            strMessage = NetworkManager.SharedInstance.GetCryptoKey().Decrypt(strMessage);
                            strMessage = StringUtils.DecodeEncodedNonAsciiCharacters(strMessage);
                            AddNewMessageToRoom(strRoomName, strUserID, EXMPPMessageType.E_XMPP_MESSAGE_GAME_RELATED, strMessage, iTimeStamp);
                        }
                        else
                        {
                            strMessage = StringUtils.DecodeEncodedNonAsciiCharacters(strMessage);
                            // A message whose sender ID equals the configured user is the local
                            // player's own and is tagged I_SAY.
                            if (m_kXMPPConfig.m_strXMPPUser == strUserID)
                            {
                                AddNewMessageToRoom(strRoomName, strUserID, EXMPPMessageType.E_XMPP_MESSAGE_I_SAY, strMessage, iTimeStamp);
                            }
                            else
                            {
                                AddNewMessageToRoom(strRoomName, strUserID, EXMPPMessageType.E_XMPP_MESSAGE_SOMEONE_SAYS, strMessage, iTimeStamp);
                            }
                        }
                    }
				}
				else if (strEventName == "XMPPJoinFailed")
				{
					string strRoomName = (string) kEventParams["roomName"];
					Debug.Log("XMPPJoinFailed strRoomName: " + strRoomName);
                    // Failures for rooms never registered by JoinRoom are only logged. Reasons
                    // other than the three known strings map to E_FAILED_UNKNOWN, and removing the
                    // room lets a later JoinRoom for the same name try again.
                    if ((strRoomName != null) && (m_kRoomsData.ContainsKey(strRoomName)))
					{
						EJoinRoomFailedReason eFailedReason = EJoinRoomFailedReason.E_FAILED_UNKNOWN;
						string strReason = (string) kEventParams["reason"];
						Debug.Log("XMPPJoinFailed reason: " + strReason);
						if (strReason.CompareTo("NickNameConflict") == 0)
						{
							eFailedReason = EJoinRoomFailedReason.E_FAILED_NICKNAME_CONFLICT;
						}
						else if (strReason.CompareTo("MaxUsers") == 0)
						{
							eFailedReason = EJoinRoomFailedReason.E_FAILED_MAX_USERS;
						}
						else if (strReason.CompareTo("LockedRoom") == 0)
						{
							eFailedReason = EJoinRoomFailedReason.E_FAILED_LOCKED_ROOM;
						}
						RemoveRoom(strRoomName);
						
						if (m_pXMPPListener != null)
						{
							m_pXMPPListener.onCouldNotConnectToRoom(strRoomName, eFailedReason); 
						}
					}
				}
			}
		}
	}

	private bool CheckIfInitialised()
	{
		if (!m_bInitialised)
		{
			Debug.Log("XMPP is not initialised!");
		}

		return m_bInitialised;
	}

	/// <summary>
	/// An invalid config is logged and leaves every field unchanged. m_bInitialised is set right
	/// after the native calls, before any connected event arrives, so IsConnected stays false until
	/// XMPPConnected is handled.
	/// </summary>
	public void Initialise(ref XMPPConfig kXMPPConfig)
	{
		if (!kXMPPConfig.IsValid())
		{
			Debug.Log("XMPP Config is not valid. Cannot be initialised.");
			return;
		}

		// XMPPConfig is a class, so the manager keeps the caller's object, and ChangeNickName
		// later writes the new nickname into it.
		m_kXMPPConfig = kXMPPConfig;

		XMPPClient_Initialise();
		// Connect must follow the native initialise call and come before login, using the
		// configured host, port, domain and resource.
		XMPPClient_Connect(kXMPPConfig.m_strXMPPHost, kXMPPConfig.m_iXMPPHostPort, kXMPPConfig.m_strXMPPDomain, kXMPPConfig.m_strXMPPResource, c_fDefaultPingTime);
		XMPPClient_Login(kXMPPConfig.m_strXMPPUser, kXMPPConfig.m_strXMPPPassword, kXMPPConfig.m_strXMPPNickName);

		m_bInitialised = true;
	}

	public void Disconnect()
	{
		if (CheckIfInitialised())
		{
			XMPPClient_Disconnect();
		}
	}

	public void Reconnect()
	{
		if (CheckIfInitialised())
		{
			XMPPClient_Reconnect();
		}
	}

	/// <summary>
	/// For code "en" the body is
	/// {"args":[{"action":"language","args":{"language":"en"}}],"sid":&lt;session id&gt;}; the
	/// reply is handled by OnBestRoomResponse, registered in Awake under the same command.
	/// </summary>
	private void RequestBestRoom(string languageCode)
	{
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["cmd"] = CMD_REQUEST_BEST_ROOM;
		
		JSONClass actionObject = new JSONClass();
		JSONClass argsObject = new JSONClass();
		actionObject.Add("action", new JSONData("language"));
		argsObject.Add("language", new JSONData(languageCode));
		actionObject.Add("args", argsObject);
		
		JSONClass body = new JSONClass();
		JSONArray argsArray = new JSONArray();
		argsArray.Add(actionObject);
		body.Add("args", argsArray);
		body.Add("sid", new JSONData(GameSessionManager.SharedInstance.GetSessionID()));
		
		ServerManager.SharedInstance.FlushActionsNow(GameSessionManager.GAME_END_POINT, CMD_REQUEST_BEST_ROOM, body, null);
	}

	/// <summary>
	/// Does nothing while not connected; the room name is added to the stored request only when the
	/// server reply arrives.
	/// </summary>
	public void JoinBestRoom(string strLanguage, string strRoomConference, int iMaxRoomMessages)
	{
		if (IsConnected())
		{
			m_kCurrentRequestingBestRoom.m_strRoomLanguage = strLanguage;
			m_kCurrentRequestingBestRoom.m_strRoomConference = strRoomConference;
			m_kCurrentRequestingBestRoom.m_iRoomMaxMessages = iMaxRoomMessages;

			RequestBestRoom(strLanguage);
		}
	}

	/// <summary>
	/// The entry is created before the native join so that the later join event can flag it; an
	/// existing entry, pending or joined, makes repeat calls do nothing. iMaxRoomMessages must be
	/// positive.
	/// </summary>
	public void JoinRoom(string strRoomName, string strRoomConference, int iMaxRoomMessages)
	{
		if (IsConnected())
		{
			lock (m_kMutex)
			{
				if (!m_kRoomsData.ContainsKey(strRoomName))
				{
					XMPPRoomData kNewRoom = new XMPPRoomData(strRoomName, strRoomConference, iMaxRoomMessages);
					m_kRoomsData[strRoomName] = kNewRoom;

					XMPPClient_JoinRoom(strRoomName, strRoomConference);
				}
			}
		}
	}

	/// <summary>
	/// Needs non-empty names and a room whose join event has arrived; the entry itself is removed
	/// only when the leave event comes in.
	/// </summary>
	public void LeaveRoom(string strRoomName, string strRoomConference)
	{
		if (IsConnected())
		{
			lock (m_kMutex)
			{
				if ((strRoomName != null) && (strRoomName.Length > 0) && (strRoomConference != null) && (strRoomConference.Length > 0) && (m_kRoomsData.ContainsKey(strRoomName)) && (m_kRoomsData[strRoomName].m_bIsJoined))
				{
					XMPPClient_LeaveRoom(strRoomName, strRoomConference);
				}
			}
		}
	}

	public void SendMessageToRoom(string strRoomName, string strRoomConference, EXMPPMessageType eMessageType, string strMessage = "")
	{
		lock (m_kMutex)
		{
            if (m_kRoomsData.ContainsKey(strRoomName))
			{
				strMessage = strMessage.Replace(s_strEncryptGameHeader, string.Empty);
				string strEncodedMessage =  StringUtils.EncodeNonAsciiCharacters(strMessage);
				
				if (eMessageType == EXMPPMessageType.E_XMPP_MESSAGE_GAME_RELATED)
				{
					string strThisPlayerMessage = s_strEncryptGameHeader + NetworkManager.SharedInstance.GetCryptoKey().Encrypt(strEncodedMessage);
					XMPPClient_SendMessage(strRoomName, strRoomConference, strThisPlayerMessage);
				}
				///I say.
				else if (eMessageType == EXMPPMessageType.E_XMPP_MESSAGE_I_SAY)
				{
					XMPPClient_SendMessage(strRoomName, strRoomConference, strEncodedMessage);
				}
			}
		}
	}

	/// <summary>
	/// The user must be removed from every tracked room first, because AddNewUser keeps an existing
	/// entry unchanged; after the native rename it is added back with the new nickname and each
	/// room is reported through onJoinRoom again, including rooms still waiting for their join
	/// event.
	/// </summary>
	public void ChangeNickName(string strNickName)
	{
		var keys = new List<string>(m_kRoomsData.Keys);
		foreach(string itemKey in keys)
		{
			RemoveUserFromRoom(m_kRoomsData[itemKey].m_strRoomName, m_kXMPPConfig.m_strXMPPUser);
		}
			
		m_kXMPPConfig.m_strXMPPNickName = strNickName;

		string strEncodedNickName =  StringUtils.EncodeNonAsciiCharacters(m_kXMPPConfig.m_strXMPPNickName);
		XMPPClient_ChangeNickName(strEncodedNickName);

		keys = new List<string>(m_kRoomsData.Keys);
		foreach(string itemKey in keys)
		{
			AddNewUserToRoom(m_kRoomsData[itemKey].m_strRoomName, m_kXMPPConfig.m_strXMPPUser, m_kXMPPConfig.m_strXMPPNickName, "me");

			if (m_pXMPPListener != null)
			{
				m_pXMPPListener.onJoinRoom(m_kRoomsData[itemKey].m_strRoomName);
			}
		}
	}

	public bool IsConnected()
	{
		return m_bInitialised && m_bIsXMPPConnected;
	}

	/// <summary>
	/// Clears the caller's list first and fills it with the room's own XMPPUserData objects; an
	/// unknown room leaves it empty.
	/// </summary>
	public void GetRoomUsers(string strRoomName, ref List<XMPPUserData> kRoomUsers)
	{
		kRoomUsers.Clear();

		lock (m_kMutex)
		{
			if (m_kRoomsData.ContainsKey(strRoomName))
			{
				foreach (string strKey in m_kRoomsData[strRoomName].m_kUsers.Keys)
				{
					kRoomUsers.Add(m_kRoomsData[strRoomName].m_kUsers[strKey]);
				}
			}
		}
	}

	/// <summary>
	/// Clears the caller's list and fills it oldest first through GetMessageAtIdx; an unknown room
	/// leaves it empty.
	/// </summary>
	public void GetRoomMessages(string strRoomName, ref List<XMPPMessage> kRoomMessages)
	{
		kRoomMessages.Clear();

		lock (m_kMutex)
		{
			if (m_kRoomsData.ContainsKey(strRoomName))
			{
				for (int i = 0; i < m_kRoomsData[strRoomName].GetNumMessages(); ++i)
				{
					XMPPMessage kMessage = m_kRoomsData[strRoomName].GetMessageAtIdx(i);
					if (kMessage != null)
					{
						kRoomMessages.Add(kMessage);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the live shared object, which later best-room requests and replies overwrite.
	/// </summary>
	public XMPPBestRoom GetCurrentBestRoomInfo()
	{
		return m_kCurrentRequestingBestRoom;
	}

	public void SetListener(XMPPListenerBase pListener)
	{
		m_pXMPPListener = pListener;
	}
	
	private void Awake()
	{
		m_bInitialised = false;
		// Registers the best-room reply handler for the game endpoint, so replies can only reach
		// OnBestRoomResponse once this component has awoken.
		NetworkManager.SharedInstance.RegistryCmdToEndPoint(GameSessionManager.GAME_END_POINT, CMD_REQUEST_BEST_ROOM, OnBestRoomResponse);
	}
	
	private void Update()
	{
		
	}
	
	private void OnApplicationQuit()
	{
		Debug.Log("XMPP OnApplicationQuit");
	}
}
