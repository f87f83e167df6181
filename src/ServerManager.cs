/*
 * Queues outgoing server requests, uploads them through NetworkManager and drives the login flow
 * against the server. SendCommand builds a Command with the full URL, escaped query parameters and
 * the default headers, then appends it to a locked list. Update calls CommandsLogicUpdate each
 * frame, which passes queued commands to NetworkManager.UploadPacket. Initialise registers the
 * handlers for the auth endpoints, so auth replies are only processed after it has run.
 * Authentication first calls /api/auth/a, whose body becomes the anonymous user id, then
 * /api/auth/b, whose reply sets the session and the server time; failed replies are resent up to
 * NUM_LOGIN_RETRIES times before the user is logged out.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class ServerManager : MonoBehaviour
{
    #region Static fields

    /// <summary>
    /// Query parameter name under which CreateSignature's hash is sent, both by Server_SendLogin
    /// and in the cached parameters of FlushActionsNow.
    /// </summary>
    public static readonly string KEY_SIGNATURE = "sig";

    private static ServerManager s_pInstance = null;

    /// <summary>
    /// How many times OnGetGenerateId and OnGetAuth resend after a failed reply before logging out;
    /// with 1, the first failure resends once and the second logs out.
    /// </summary>
    public static int NUM_LOGIN_RETRIES = 1;

    /// <summary>
    /// Unix epoch in UTC, the base for GetCurrentTimeMillis.
    /// </summary>
    private static readonly DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    #endregion


    #region Fields

    private const string DEBUG_TAG = "[SERVER] ";

    /// <summary>
    /// Server address and client identity settings; the constructor defaults point at plain HTTP on
    /// localhost port 80 in the dev environment.
    /// </summary>
    public class ServerConfig
    {
        public string m_strServerURL;
        public string m_strServerPort;
        public string m_strServerDomain;
        public string m_strClientVersion;
        public string m_strClientPlatformBuild;
        public string m_strSocialPlatform;
        public bool m_bIsNewVersionRestrictive;
        public bool m_bIsUsingHTTPS;
        public string m_strServerApplicationSecretKey;
        public bool m_bUseMessagingTracking;
        public bool m_bAllowSendDebugActionsInWarningReports;
        public CaletyConstants.eBuildEnvironments m_eBuildEnvironment;

        public ServerConfig()
        {
            m_strServerURL = "localhost";
            m_strServerPort = "80";
            m_strServerDomain = string.Empty;
            m_strClientVersion = "0.1";
            m_strClientPlatformBuild = "unknown";
            m_strSocialPlatform = "unknown";
            m_bIsNewVersionRestrictive = true;
            m_bIsUsingHTTPS = false;
            m_strServerApplicationSecretKey = string.Empty;
            m_bUseMessagingTracking = true;
            m_bAllowSendDebugActionsInWarningReports = true;
            m_eBuildEnvironment = CaletyConstants.eBuildEnvironments.BUILD_DEV;
        }

        public string GetServerURLComplete()
        {
            if( !m_bIsUsingHTTPS )
            {
                return "http://" + m_strServerURL + ":" + m_strServerPort + "/" + m_strServerDomain;
            }
            else
            {
                return "https://" + m_strServerURL + ":443/" + m_strServerDomain;
            }
        }
    }

    /// <summary>
    /// One queued request; SendCommand fills the endpoint, full URL, headers, action and body, and
    /// CommandsLogicUpdate hands the endpoint, URL, body and headers to
    /// NetworkManager.UploadPacket.
    /// </summary>
    public class Command
    {
        public NetworkManager.OnResponse m_pOnResponse;
        public string m_strEndPoint;
        public string m_strURL;
        public Dictionary<string, string> m_kHeaders;
        public string m_strAction;
        public string m_kData;
        public int m_iRetry;
    }

    private ServerConfig m_kServerConfig = new ServerConfig();
    private string m_strNetworkPlatform = string.Empty;
    private double m_fCurrentServerTime = 0;
    /// <summary>
    /// Value of Time.realtimeSinceStartup when m_fCurrentServerTime was last set; GetServerTime
    /// extrapolates from it.
    /// </summary>
    private double m_fCurrentServerTimeAt = 0;
    private int m_iCurrentRevisionVersion;
    /// <summary>
    /// Count of consecutive failed auth replies; reset to 0 by each new auth request and by each
    /// successful reply.
    /// </summary>
    private int m_iCurrentRetry;
    /// <summary>
    /// Headers merged into each command when SendCommand builds it, so later changes reach only
    /// commands queued afterwards.
    /// </summary>
    private Dictionary<string, string> m_kDefaultHeaders = new Dictionary<string, string>();
    /// <summary>
    /// Pending commands; entries are removed from index 0, so they are uploaded in the order they
    /// were queued.
    /// </summary>
    private List<Command> m_kCommandsStack = new List<Command>();
    private readonly UnityEngine.Object m_kMutex = new UnityEngine.Object();



    /// <summary>
    /// Cached uid, cmd and sig parameters that FlushActionsNow reuses while the command name stays
    /// the same.
    /// </summary>
    private Dictionary<string, string> m_kURLParams = new Dictionary<string, string>();
    private JSONNode m_kServerAuthBConfig = null;
    /// <summary>
    /// Command name the cached parameters were built for; the value "UNKNOWN" forces a rebuild on
    /// the next FlushActionsNow.
    /// </summary>
    private string m_strLastCmdURLParams = "UNKNOWN";
    /// <summary>
    /// Sequence number added as "pid" to each flushed JSON body; ResetSession sets it back to 1.
    /// </summary>
    private int m_iPacketId = 1;

    //Retry//////////////////////////////
    private Dictionary<string, string> m_kRetryParams = new Dictionary<string, string>();
    #endregion


    #region Properties

    /// <summary>
    /// Lazily creates the component through GameContext on first access and returns the same
    /// instance afterwards.
    /// </summary>
    public static ServerManager SharedInstance
    {
        get
        {
            if (s_pInstance == null)
            {
                s_pInstance = GameContext.AddMainComponent<ServerManager>();
            }

            return s_pInstance;
        }
    }

    #endregion



    #region Public and Protected Methods
    public override string ToString()
    {
        return "ServerManager";
    }
    /// <summary>
    /// Handles /fakeAuth by passing the parsed body to the game session as the auth result, with no
    /// retry handling.
    /// </summary>
    private bool OnGetFakeAuth(string strBody, string strAction, int iCode)
    {
        Debug.Log("Fake auth response code = " + iCode + "\nbody = " + strBody);
        var kJSON = JSONNode.Parse(strBody);

        GameSessionManager.SharedInstance.GameSession_OnAuth(kJSON);
        return false;
    }
    /// <summary>
    /// Handles /api/auth/a. Any 4xx code counts as a failure: 401 / 100 is 4, so the same request
    /// is resent until m_iCurrentRetry reaches NUM_LOGIN_RETRIES, and then the user is logged out.
    /// Any other code makes the body the anonymous platform user id, which goes straight to
    /// Server_SendAuth with an empty token and so chains to /api/auth/b.
    /// </summary>
    private bool OnGetGenerateId(string strBody, string strAction, int iCode)
    {
        if (iCode / 100 == 4) //Error
        {
            if (m_iCurrentRetry < NUM_LOGIN_RETRIES)
            {
                m_iCurrentRetry++;

                // Hack Account Issue 
                NetworkManager.SharedInstance.ReportServerDownShouldBeSolved();

                __RequestAuth();
            }
            else
            {
                GameSessionManager.SharedInstance.LogOutFromServer(true);
            }
        }
        else
        {
            m_iCurrentRetry = 0;
            Debug.Log("OnGetGenerateId strBody = " + strBody);
            GameSessionManager.SharedInstance.SetAnonymousPlatformUserID(strBody);

            Server_SendAuth(strBody, string.Empty);
        }

        return false;
    }
    /// <summary>
    /// Handles /api/auth/b. Unlike OnGetGenerateId, every code of 400 or above, 500 included,
    /// counts as a failure, and retries resend the credentials that Server_SendAuth saved in
    /// m_kRetryParams. On success the parsed body is kept for GetServerAuthBConfig and handed to
    /// the game session, and its serverTime field syncs the clock.
    /// </summary>
    private bool OnGetAuth(string strBody, string strAction, int iCode)
    {

        if (iCode / 100 >= 4) //Error
        {
            if (m_iCurrentRetry < NUM_LOGIN_RETRIES)
            {
                m_iCurrentRetry++;

                // Hack Account Issue 
                NetworkManager.SharedInstance.ReportServerDownShouldBeSolved();


                __Server_SendAuth(m_kRetryParams["user"], m_kRetryParams["token"]);
            }
            else
            {
                GameSessionManager.SharedInstance.LogOutFromServer(true);
            }
        }
        else
        {
            m_iCurrentRetry = 0;
            Debug.Log("Auth response code = " + iCode + "\nbody = " + strBody);
            m_kServerAuthBConfig = JSON.Parse(strBody);
            
            GameSessionManager.SharedInstance.GameSession_OnAuth(m_kServerAuthBConfig);            

            SetServerTime(m_kServerAuthBConfig["serverTime"].AsDouble);
        }

        return false;
    }

    /// <summary>
    /// Makes the next FlushActionsNow rebuild uid, cmd and sig even when the command name matches
    /// the last one.
    /// </summary>
    public void ForceCmdSignatureReset()
    {
        m_strLastCmdURLParams = "UNKNOWN";
    }

    /// <summary>
    /// Signs a query string. The pairs are split on '&amp;', sorted with the default string
    /// comparer and rejoined; the token and the app secret key are then appended, and the result is
    /// hashed with MD5 into 32 lowercase hex digits. Example: "uid=7&amp;cmd=login" becomes
    /// "cmd=login&amp;uid=7" before the token and key are added, so the caller's parameter order
    /// does not change the signature.
    /// </summary>
    public string CreateSignature(string strUID, string strData, string strToken)
    {
        string[] keys = strData.Split('&');
        List<String> b = new List<string>(keys);
        b.Sort();
        strData = string.Join<string>("&", b.ToArray());

        string strTokenToEncode = strData + strToken + m_kServerConfig.m_strServerApplicationSecretKey;
        MD5 pMD5 = new MD5CryptoServiceProvider();
        byte[] pDataToEncode = System.Text.Encoding.UTF8.GetBytes(strTokenToEncode);
        pMD5.ComputeHash(pDataToEncode);
        byte[] kBuff = pMD5.Hash;

        StringBuilder sb = new StringBuilder(kBuff.Length * 2);
        foreach (byte b1 in kBuff)
        {
            sb.AppendFormat("{0:x2}", b1);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Public entry for /api/auth/b: resets the retry count and saves the credentials so that
    /// OnGetAuth can resend them.
    /// </summary>
    public void Server_SendAuth(string strPlatformUserId, string strPlatformToken = "")
    {
        m_iCurrentRetry = 0;

        m_kRetryParams.Clear();
        m_kRetryParams["user"] = strPlatformUserId;
        m_kRetryParams["token"] = strPlatformToken;

        __Server_SendAuth(m_kRetryParams["user"], m_kRetryParams["token"]);
    }

    /// <summary>
    /// Builds the auth body from platformUserId plus a credentials object. The credential key
    /// depends on the social platform: "token" for Google, Amazon and Facebook, "signature" for
    /// Game Center, and no key at all for any other platform.
    /// </summary>
    private void __Server_SendAuth(string strPlatformUserId, string strPlatformToken = "")
    {
        JSONClass kJSON = new JSONClass();
        kJSON["platformUserId"] = strPlatformUserId;
        JSONClass kJSONCredentials = new JSONClass();

        if (m_kServerConfig.m_strSocialPlatform == CaletyConstants.SOCIAL_PLATFORM_ANDROID_GOOGLE
            || m_kServerConfig.m_strSocialPlatform == CaletyConstants.SOCIAL_PLATFORM_ANDROID_AMAZON
            || m_kServerConfig.m_strSocialPlatform == CaletyConstants.SOCIAL_PLATFORM_FACEBOOK)
        {
            kJSONCredentials["token"] = strPlatformToken;
        }
        else if (m_kServerConfig.m_strSocialPlatform == CaletyConstants.SOCIAL_PLATFORM_IOS_GAMECENTER)
        {
            kJSONCredentials["signature"] = strPlatformToken;
        }

        kJSON["platformUserCredentials"] = kJSONCredentials;

        SendCommand("/api/auth/b", kJSON.ToString());
    }

    /// <summary>
    /// Queues a login to the strCmd endpoint with uid, cmd and a signature over
    /// "uid=...&amp;cmd=..."; the cmd value is always GameSessionManager.CMD_LOGIN.
    /// </summary>
    public void Server_SendLogin(string strCmd, string strUID, Dictionary<string, string> kData, string strToken)
    {
        // Send login with sig
        Dictionary<string, string> kParams = new Dictionary<string, string>();
        kParams["uid"] = strUID;
        kParams["cmd"] = GameSessionManager.CMD_LOGIN;

        string strData = "uid=" + strUID + "&cmd=" + GameSessionManager.CMD_LOGIN;
        kParams[KEY_SIGNATURE] = SharedInstance.CreateSignature(strUID, strData, strToken);
        SendCommand(strCmd, kParams);
    }

    /// <summary>
    /// Stores the caller's config object itself, so later SetSocialPlatform calls change that
    /// object too. Also fills the default headers, where X-Brand is the first space-separated word
    /// of the device model, sets X-Version through SetRevisionVersion(0), and registers each
    /// response handler with its encryption mode and listed status codes.
    /// </summary>
    public void Initialise(ref ServerConfig kServerConfig)
    {
        m_kServerConfig = kServerConfig;
        NetworkManager.SharedInstance.Initialise(m_kServerConfig.m_strServerApplicationSecretKey);

        m_kDefaultHeaders["X-ClientBuild"] = m_kServerConfig.m_strClientPlatformBuild;
        m_kDefaultHeaders["X-Model"] = SystemInfo.deviceModel;
        m_kDefaultHeaders["X-Brand"] = SystemInfo.deviceModel.Split(' ')[0];
        m_kDefaultHeaders["Accept-Encoding"] = "gzip";
        SetRevisionVersion(0);
        NetworkManager.SharedInstance.RegistryEndPoint("/fakeAuth", NetworkManager.EPacketEncryption.E_ENCRYPTION_NONE, new int[] { 200 }, new NetworkManager.OnResponse(OnGetFakeAuth));

        NetworkManager.SharedInstance.RegistryEndPoint("/api/auth/a", NetworkManager.EPacketEncryption.E_ENCRYPTION_AES, new int[] { 200, 201, 401 }, new NetworkManager.OnResponse(OnGetGenerateId)); //Login
        NetworkManager.SharedInstance.RegistryEndPoint("/api/auth/b", NetworkManager.EPacketEncryption.E_ENCRYPTION_AES, new int[] { 200, 201, 401, 500 }, new NetworkManager.OnResponse(OnGetAuth)); //Login
    }

    /// <summary>
    /// Restarts the pid sequence used by FlushActionsNow.
    /// </summary>
    public void ResetSession()
    {
        m_iPacketId = 1;
    }

    /// <summary>
    /// Queues /fakeAuth with the given id as a query parameter; its reply goes to OnGetFakeAuth.
    /// </summary>
    public void RequestFakeAuth(string strFakePlatformID)
    {
        m_iCurrentRetry = 0;

        Dictionary<string, string> kParams = new Dictionary<string, string>();
        kParams["platformUserId"] = strFakePlatformID;

        SendCommand("/fakeAuth", kParams);
    }
    /// <summary>
    /// Starts the login chain at /api/auth/a with a fresh retry count; __RequestAuth is the retry
    /// path, which keeps the count.
    /// </summary>
    public void RequestAuth()
    {
        m_iCurrentRetry = 0;
        __RequestAuth();
    }

    private void __RequestAuth()
    {
        SendCommand("/api/auth/a");
    }

    public void SendCommand(string strCommandName)
    {
        SendCommand(strCommandName, null, (string)null);
    }

    public void SendCommand(string strCommandName, Dictionary<string, string> kURLParams)
    {
        SendCommand(strCommandName, kURLParams, (string)null);
    }

    public void SendCommand(string strCommandName, string strBody)
    {
        SendCommand(strCommandName, null, strBody);
    }

    public void SendCommand(string strCommandName, Dictionary<string, string> kURLParams, string strBody)
    {
        SendCommand(strCommandName, kURLParams, null, strBody);
    }

    /// <summary>
    /// All other overloads end here. Query values are URL-escaped and joined in dictionary
    /// enumeration order, the first with "?" and the rest with "&amp;". Default headers overwrite
    /// caller headers that share a key, and they are written into the caller's dictionary when one
    /// is given. The URL string is complete before queueing, so a caller may reuse or clear
    /// kURLParams afterwards. Nothing is sent here; the command waits for CommandsLogicUpdate.
    /// </summary>
    public void SendCommand(string strCommandName, Dictionary<string, string> kURLParams, Dictionary<string, string> kHeaderParams, string strBody)
    {
        Command pCmd = new Command();
        pCmd.m_strEndPoint = strCommandName;
        pCmd.m_strURL = m_kServerConfig.GetServerURLComplete() + strCommandName;

        if (kURLParams != null)
        {
            string strJoinDelimiter = "?";
            foreach (KeyValuePair<string, string> kvp in kURLParams)
            {
                pCmd.m_strURL += strJoinDelimiter + kvp.Key + "=" + WWW.EscapeURL(kvp.Value);
                strJoinDelimiter = "&";
            }
        }

        if (kHeaderParams == null)
        {
            kHeaderParams = new Dictionary<string, string>();
        }
        foreach (string strKey in m_kDefaultHeaders.Keys)
        {
            kHeaderParams[strKey] = m_kDefaultHeaders[strKey];
        }
        pCmd.m_kHeaders = kHeaderParams;
        pCmd.m_kData = strBody;
        pCmd.m_strAction = strCommandName;

        lock (m_kMutex)
        {
            m_kCommandsStack.Add(pCmd);
        }
    }

    /// <summary>
    /// Runs each frame from Update. Normally it uploads at most one command, and only while
    /// NetworkManager reports it is not waiting for a command response. With bFlushAllCommandsNow
    /// it uploads the whole queue at once whatever that state is. The inner lock re-enters the
    /// monitor this thread already holds, which C# allows.
    /// </summary>
    public void CommandsLogicUpdate(bool bFlushAllCommandsNow = false)
    {
        lock (m_kMutex)
        {
            if (m_kCommandsStack.Count > 0)//new server
            {
                if (!NetworkManager.SharedInstance.IsWaitingForCommandResponse() || bFlushAllCommandsNow)
                {
                    do
                    {
                        Command kCmd;
                        lock (m_kMutex)
                        {
                            kCmd = m_kCommandsStack[0];
                            m_kCommandsStack.RemoveAt(0);
                        }
                        NetworkManager.SharedInstance.UploadPacket(kCmd.m_strEndPoint, kCmd.m_strURL, kCmd.m_kData, ref kCmd.m_kHeaders);
                    } while (bFlushAllCommandsNow && m_kCommandsStack.Count > 0);
                }
            }
        }
    }

    /// <summary>
    /// Queues a signed action. kJSON gets the next pid and is then serialised as the body. The uid,
    /// cmd and sig parameters are rebuilt only when strCmd differs from the previous call's, so
    /// consecutive calls with the same command reuse the cached signature. When messaging tracking
    /// is on and kJSONTraced is given, that node is also recorded in ServerMessageTraceManager.
    /// </summary>
    public void FlushActionsNow(string strEndPoint, string strCmd, JSONNode kJSON, JSONNode kJSONTraced = null)
    {
        if (kJSON != null)
        {
            kJSON.Add("pid", new JSONData(m_iPacketId));
        }
        // The counter advances even when kJSON is null.
        m_iPacketId++;

        string strData = kJSON.ToString();
        if (strCmd.CompareTo(m_strLastCmdURLParams) != 0)
        {
            string strSigData = "uid=" + GameSessionManager.SharedInstance.GetUID() + "&cmd=" + strCmd;
            m_kURLParams.Clear();
            m_kURLParams["uid"] = GameSessionManager.SharedInstance.GetUID();
            m_kURLParams["cmd"] = strCmd;
            m_kURLParams[KEY_SIGNATURE] = CreateSignature(GameSessionManager.SharedInstance.GetUID(), strSigData, GameSessionManager.SharedInstance.GetUserToken());
            m_strLastCmdURLParams = strCmd;
        }

        SendCommand(strEndPoint, m_kURLParams, strData);

        if ((ServerManager.SharedInstance.GetServerConfig().m_bUseMessagingTracking) && (kJSONTraced != null))
        {
            ServerMessageTraceManager.SharedInstance.AddMessage(kJSONTraced, false);
        }
    }

    public string ProcessURLWithHTTPS(string strURI)
    {
        if (strURI.StartsWith("http://") && m_kServerConfig.m_bIsUsingHTTPS)
        {
            return "https" + strURI.Substring(4);
        }
        else
        {
            return strURI;
        }
    }

    //
    // Accessors
    //

    public ServerConfig GetServerConfig()
    {
        return m_kServerConfig;
    }

    public JSONNode GetServerAuthBConfig()
    {
        return m_kServerAuthBConfig;
    }

    /// <summary>
    /// Estimated current server time: the last server value plus the real seconds since it was set.
    /// Example: set to 1000 at realtime 20 and read at realtime 25, it returns 1005. Before any
    /// SetServerTime it is simply the time since startup.
    /// </summary>
    public double GetServerTime()
    {
        return m_fCurrentServerTime + (UnityEngine.Time.realtimeSinceStartup - m_fCurrentServerTimeAt);
    }

    /// <summary>
    /// Client wall clock in milliseconds since the Unix epoch, in UTC.
    /// </summary>
    public long GetCurrentTimeMillis()
    {
        return (long)((DateTime.UtcNow - Jan1st1970).TotalMilliseconds);
    }

    public string GetNetworkPlatform()
    {
        return m_strNetworkPlatform;
    }

    public int GetRevisionVersion()
    {
        return m_iCurrentRevisionVersion;
    }
    //
    // Mutators
    //
    public void SetServerTime(double fValue)
    {
        // Values of zero or less are ignored, which keeps the previous reading.
        if (fValue > 0)
        {
            m_fCurrentServerTime = fValue;
            m_fCurrentServerTimeAt = UnityEngine.Time.realtimeSinceStartup;
            Debug.Log("Server time = " + m_fCurrentServerTime);
        }
    }

    /// <summary>
    /// Also sets the X-Platform default header, which only commands queued afterwards carry.
    /// </summary>
    public void SetNetworkPlatform(string strNetworkPlatform)
    {
        m_strNetworkPlatform = strNetworkPlatform;
        m_kDefaultHeaders["X-Platform"] = m_strNetworkPlatform;
    }

    public void SetSocialPlatform(string strSocialPlatform)
    {
        if (m_kServerConfig != null)
        {
            m_kServerConfig.m_strSocialPlatform = strSocialPlatform;
        }
    }

    /// <summary>
    /// X-Version is the client version plus the revision; for example "0.1" and 3 give "0.1.3".
    /// </summary>
    public void SetRevisionVersion(int iRevisionVersion)
    {
        m_iCurrentRevisionVersion = iRevisionVersion;
        m_kDefaultHeaders["X-Version"] = m_kServerConfig.m_strClientVersion + "." + iRevisionVersion;
    }

    //
    // GameManager
    //

    void Awake()
    {
    }

    /// <summary>
    /// Processes the queue once per frame without flushing.
    /// </summary>
    void Update()
    {
        CommandsLogicUpdate(false);
    }

    #endregion
}
