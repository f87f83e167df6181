/*
 * Collects traced client and server messages into one JSON array, then uploads it, or a memory
 * trace, through ServerManager's command queue. SharedInstance creates the component and registers
 * the /api/report/send handler on first access. AddMessage wraps each message with a millisecond
 * timestamp, service and type. FlushToServer sends the whole array as the body, with the user id
 * and a response code as query parameters.
 */
using SimpleJSON;
using UnityEngine;
using System.Collections.Generic;

public class ServerMessageTraceManager : MonoBehaviour
{

    #region Fields

    private static ServerMessageTraceManager s_pInstance = null;

    private JSONArray m_kMessagingTraceArray = new JSONArray();


    #endregion


    #region Properties


    public static ServerMessageTraceManager SharedInstance
    {
        get
        {
            if (s_pInstance == null)
            {
                s_pInstance = GameContext.AddMainComponent<ServerMessageTraceManager>();
                s_pInstance.Initialise();
            }

            return s_pInstance;
        }
    }


    #endregion

    #region Public and Protected Methods



    public override string ToString()
    {
        return "ServerMessageTraceManager";
    }

    /// <summary>
    /// Reply handler for /api/report/send; it only logs the status and body.
    /// </summary>
    private bool OnReportResponse(string strResponse, string strCmd, int iResponseStatus)
    {
        Debug.Log("################# MessagingTrace OK");
        Debug.Log(iResponseStatus + " :: " + strResponse);
        return false;
    }

    public void Initialise()
    {
        NetworkManager.SharedInstance.RegistryEndPoint("/api/report/send", NetworkManager.EPacketEncryption.E_ENCRYPTION_GZIP, new int[] { 200 }, new NetworkManager.OnResponse(OnReportResponse));
    }

    /// <summary>
    /// Wraps a message for the trace. The timestamp is ServerManager.GetCurrentTimeMillis as a
    /// string, the type is "server" or "client", and only server responses get a fixed code of
    /// "200".
    /// </summary>
    public void AddMessage(JSONNode kMessageObj, bool bIsResponseFromServer)
    {
        JSONNode kMessageJson = new JSONClass();

        kMessageJson["timestamp"] = string.Empty + ServerManager.SharedInstance.GetCurrentTimeMillis();
        kMessageJson["body"] = kMessageObj;
        kMessageJson["service"] = "game";
        kMessageJson["type"] = bIsResponseFromServer ? "server" : "client";

        if (bIsResponseFromServer)
        {
            kMessageJson["code"] = "200";
        }

        m_kMessagingTraceArray.Add(kMessageJson);
    }

    /// <summary>
    /// Sends the array as accumulated so far; the upload happens when ServerManager next processes
    /// its queue.
    /// </summary>
    public void FlushToServer(int iResponseCode)
    {
        Debug.Log(m_kMessagingTraceArray.ToString());
        Dictionary<string, string> kParams = new Dictionary<string, string>();
        kParams["uid"] = GameSessionManager.SharedInstance.GetUID();
        kParams["code"] = string.Empty + iResponseCode;
        string strData = m_kMessagingTraceArray.ToString();
        ServerManager.SharedInstance.SendCommand("/api/report/send", kParams, strData);
    }

    /// <summary>
    /// Queues the memory trace object to /api/memprint/send with a fixed code of "200".
    /// </summary>
    public void SendMemoryTraceInfoToServer(JSONClass kMemoryTraceJObj)
    {
        Debug.Log(kMemoryTraceJObj.ToString());
        Dictionary<string, string> kParams = new Dictionary<string, string>();
        kParams["uid"] = GameSessionManager.SharedInstance.GetUID();
        kParams["code"] = "200";
        ServerManager.SharedInstance.SendCommand("/api/memprint/send", kParams, kMemoryTraceJObj.ToString());
    }
    void Awake()
    {
    }

    void Update()
    {
    }
    #endregion
}
