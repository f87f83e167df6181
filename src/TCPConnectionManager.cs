/*
 * Runs framed TCP connections for a Unity game, each kept under a string ID, where this side
 * either listens as host or dials out as client. Connecting happens on a caller or worker thread,
 * and a per-connection read thread splits incoming bytes into messages, each led by a 4-byte
 * length. Worker threads only set flags and fill a locked queue; Update, on the main thread, turns
 * them into listener callbacks (connect once, then each message) and stamps the last-operation
 * time. Disconnect shares a mutex with the reader so a stream is never closed mid-read, and
 * nulling the socket ends that connection's read thread.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using UnityEngine;
using System;

public class TCPConnectionManager : MonoBehaviour
{
    /// <summary>
    /// Callback base class; subclasses override only the events they need. Connect and receive
    /// events are raised from Update, while send failures are raised on whatever thread called
    /// Send.
    /// </summary>
    public class TCPConnectionListenerBase
    {
		public virtual void onConnectedToIP(String strConnectedIP)
        {
        }

		public virtual void onReceivedMessage(MemoryStream kMessageStream)
        {
        }

        public virtual void onSentMessageFailed(string strErrorDesc)
        {
        }
    }
    /// <summary>
    /// All state for one connection ID. Fields written by the listener and read threads are read by
    /// Update, and Update acts on them only through the ready/ack flags and the locked message
    /// queue.
    /// </summary>
    private class TCPConnectionData
    {
        public TCPConnectionData(String strTCPConnectionID)
        {
            m_strTCPConnectionID = strTCPConnectionID;
            m_kCurrentReadData = new char[1024];
        }

        public String m_strTCPConnectionID;

        /// <summary>
        /// Set by SetSocketReady once a socket exists and cleared by Disconnect; ReadSocket, Send
        /// and Disconnect do nothing while it is false.
        /// </summary>
        public bool m_bSocketReady;
        /// <summary>
        /// Cleared when the socket becomes ready and set by Update after it raises onConnectedToIP,
        /// so that callback fires once per connection.
        /// </summary>
        public bool m_bSocketReadyAck;
        public TcpListener m_kSocketListener;
        public TcpClient m_kConnSocket;
        public NetworkStream m_kConnStream;
        public String m_strConnectedIP;
        public int m_iConnectedPort;
        public Thread m_kWaitingPlayerThread;
        /// <summary>
        /// Stops ConnectAsHost from starting a second listener thread while one is still waiting.
        /// </summary>
        public bool m_bSearchingForPlayer;
        /// <summary>
        /// Held around reading and around closing, so Disconnect cannot close the stream in the
        /// middle of a Read.
        /// </summary>
        public object m_kCloseMutex = new object();
        public double m_iLastOperationTime;
        /// <summary>
        /// Set off the main thread; Update reads it and writes Time.realtimeSinceStartup into
        /// m_iLastOperationTime there.
        /// </summary>
        public bool m_bNeedToUpdateLastOperationTime;
        /// <summary>
        /// Body bytes that come after the current length header, possibly running on into the next
        /// messages.
        /// </summary>
        public Queue<byte> m_kIncomingData = new Queue<byte>();
        /// <summary>
        /// Complete messages handed from the read thread to Update, guarded by locking on the queue
        /// itself.
        /// </summary>
        public Queue<MemoryStream> m_kReceivedMessages = new Queue<MemoryStream>();
        public Thread m_kReadSocketThread;
        public char[] m_kCurrentReadData;

        /// <summary>
        /// Collects the 4-byte length header of the message being assembled.
        /// </summary>
        public Queue<byte> m_kProtoSize = new Queue<byte>();

        public TCPConnectionListenerBase m_kTCPConnectionListener;
    };

    private Dictionary<String, TCPConnectionData> m_kTCPConnections = new Dictionary<String, TCPConnectionData>();

    private static TCPConnectionManager s_pInstance = null;

    private const int PROTO_TYPE_SIZE = 4;
    private const int PROTO_SIZE = 4;

    //static function
    //----------------------------------------------
    public static TCPConnectionManager SharedInstance
    {
        get
        {
            if (s_pInstance == null)
            {
                // Created on first access through GameContext.AddMainComponent and cached from
                // then on.
                s_pInstance = GameContext.AddMainComponent<TCPConnectionManager>();
            }

            return s_pInstance;
        }
    }

    public override String ToString()
    {
        return "TCPConnectionManager";
    }

    //private function
    //----------------------------------------------

    private void WaitForPlayerFunc(TCPConnectionData kTCPConnectionData, int iMaxTimeWaiting)
    {
        try
        {
            // Runs on the waiting thread, listening on every local interface at the port set by
            // ConnectAsHost.
            kTCPConnectionData.m_kSocketListener = new TcpListener(IPAddress.Any, kTCPConnectionData.m_iConnectedPort);
            kTCPConnectionData.m_kSocketListener.Start();

            //try to get a connection from external

            DeltaTimer kDeltaTime = new DeltaTimer();
            kDeltaTime.Start(iMaxTimeWaiting);
            // Pending is polled instead of blocking in AcceptTcpClient, so the wait can end when
            // the timer runs out. Accepting does not leave the loop; it keeps polling until the
            // timer finishes, and any further pending request is accepted the same way.
            while (kDeltaTime.IsFinished() == false)
            {
                if (kTCPConnectionData.m_kSocketListener.Pending())
                {
                    kTCPConnectionData.m_kConnSocket = kTCPConnectionData.m_kSocketListener.AcceptTcpClient();
                    kTCPConnectionData.m_strConnectedIP = ((IPEndPoint)kTCPConnectionData.m_kConnSocket.Client.RemoteEndPoint).Address.ToString();

                    Debug.Log("My HOST IP: " + IPAddress.Parse(((IPEndPoint)kTCPConnectionData.m_kConnSocket.Client.LocalEndPoint).Address.ToString()));
                    Debug.Log("Connected client IP: " + kTCPConnectionData.m_strConnectedIP);

                    kTCPConnectionData.m_kConnStream = kTCPConnectionData.m_kConnSocket.GetStream();
                    
                    SetSocketReady(kTCPConnectionData);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("Socket error: " + e);
        }

        // The listener is stopped whether or not a client arrived, so no further requests are
        // accepted after the wait.
        kTCPConnectionData.m_kSocketListener.Stop();

        // Without a connection the searching flag is cleared here, so ConnectAsHost may try again.
        if (kTCPConnectionData.m_bSocketReady == false)
        {
            Debug.Log("Sorry, no connection requests have arrived");
            kTCPConnectionData.m_bSearchingForPlayer = false;
        }
    }

    /// <summary>
    /// Called repeatedly by the read thread, each time first draining whatever bytes the socket has
    /// buffered and then slicing off every complete message that has fully arrived.
    /// </summary>
    private void ReadSocket(ref TCPConnectionData kTCPConnectionData)
    {
        if (kTCPConnectionData.m_bSocketReady == false)
        {
            return;
        }

        // Reading happens under the close mutex, and the stream is checked again on every pass
        // because Disconnect may have nulled it.
        lock (kTCPConnectionData.m_kCloseMutex)
        {
            if (kTCPConnectionData.m_kConnStream != null)
            {
                while (kTCPConnectionData.m_kConnStream != null && kTCPConnectionData.m_kConnStream.DataAvailable)
                {
                    byte[] bytes = new byte[1024];
                    int iReadSize = kTCPConnectionData.m_kConnStream.Read(bytes, 0, 1024);
                    for (int i = 0; i < iReadSize; ++i)
                    {
                        // The first PROTO_SIZE bytes of a message fill the header queue and the
                        // rest go to the body queue.
                        if (kTCPConnectionData.m_kProtoSize.Count < PROTO_SIZE)
                        {
                            kTCPConnectionData.m_kProtoSize.Enqueue(bytes[i]);
                        }
                        else
                        {
                            kTCPConnectionData.m_kIncomingData.Enqueue(bytes[i]);
                        }
                    }
                    
                }
            }
        }

        bool bCompleted = true;
        // A header with too little body for its message ends the loop, and the bytes wait for the
        // next call.
        while (kTCPConnectionData.m_kProtoSize.Count >= PROTO_SIZE && bCompleted == true)
        {
            byte[] bytes = kTCPConnectionData.m_kProtoSize.ToArray();

            //convert it to big endian
            System.Array.Reverse(bytes);

            // On a little-endian host, reversing makes the bytes read as a big-endian length:
            // header 00 00 00 05 becomes 05 00 00 00, giving 5.
            int iMessageSize = BitConverter.ToInt32(bytes, 0);
            // A negative length cannot be framed, so buffered data is dropped and the connection
            // closed; Disconnect can take the close mutex because it was released above.
            if (iMessageSize < 0)
            {
                Debug.Log("TCPConnectionManager received invalid message size: " + iMessageSize);
                kTCPConnectionData.m_kProtoSize.Clear();
                kTCPConnectionData.m_kIncomingData.Clear();
                Disconnect(kTCPConnectionData.m_strTCPConnectionID);
                return;
            }

            if (kTCPConnectionData.m_kIncomingData.Count >= iMessageSize)
            {
                // The stream covers only the first iMessageSize bytes of a copy of the body queue,
                // so later bytes already buffered stay out of it.
                MemoryStream kMessageStream = new MemoryStream(kTCPConnectionData.m_kIncomingData.ToArray(), 0, iMessageSize);
                // With no listener set the message is not queued, but its bytes are still consumed
                // below.
                if (kTCPConnectionData.m_kTCPConnectionListener != null)
                {
                    lock (kTCPConnectionData.m_kReceivedMessages)
                    {
                        kTCPConnectionData.m_kReceivedMessages.Enqueue(kMessageStream);
                    }
                }

                kTCPConnectionData.m_kProtoSize.Clear();

                //remove all processed data
                for (int i = 0; i < iMessageSize; ++i)
                {
                    kTCPConnectionData.m_kIncomingData.Dequeue();
                }

                // Leftover bytes belong to the next message, so its header is rebuilt from them.
                // With a length of 5 and 9 body bytes, 5 are dequeued and the remaining 4 become
                // the next header.
                while (kTCPConnectionData.m_kIncomingData.Count > 0 && kTCPConnectionData.m_kProtoSize.Count < PROTO_SIZE)
                {
                    kTCPConnectionData.m_kProtoSize.Enqueue(kTCPConnectionData.m_kIncomingData.Dequeue());
                }

                kTCPConnectionData.m_bNeedToUpdateLastOperationTime = true;
            }
            else
            {
                //Need to read more;
                bCompleted = false;
            }
        }
    }

    /// <summary>
    /// The socket is captured at start, so the loop ends once Disconnect nulls m_kConnSocket or a
    /// newer accept replaces it.
    /// </summary>
    private void ReadSocketThreadFunc(TCPConnectionData kTCPConnectionData)
    {
        TcpClient kSocket = kTCPConnectionData.m_kConnSocket;
        while (kSocket != null && kTCPConnectionData.m_kConnSocket == kSocket)
        {
            ReadSocket(ref kTCPConnectionData);
            Thread.Sleep(1);
        }
    }

    /// <summary>
    /// The thread is started before m_bSocketReady is set, and ReadSocket returns at once until the
    /// flag is true.
    /// </summary>
    private void SetSocketReady(TCPConnectionData kTCPConnectionData)
    {
        kTCPConnectionData.m_kReadSocketThread = new Thread(() =>
        {
            ReadSocketThreadFunc(kTCPConnectionData);
        });
        kTCPConnectionData.m_kReadSocketThread.Start();

        kTCPConnectionData.m_bSocketReady = true;
        kTCPConnectionData.m_bSocketReadyAck = false;
    }
    
    private TCPConnectionData GetTCPConnectionByID(String strTCPConnectionID)
    {
        if (m_kTCPConnections.ContainsKey(strTCPConnectionID))
        {
            return m_kTCPConnections[strTCPConnectionID];
        }

        return null;
    }

	//public function
    //----------------------------------------------

    public void ConnectAsHost(String strTCPConnectionID, int iPort, int iMaxTimeWaiting)
    {
        TCPConnectionData kTCPConnectionData = GetTCPConnectionByID(strTCPConnectionID);
        
        if (kTCPConnectionData == null)
        {
            kTCPConnectionData = new TCPConnectionData(strTCPConnectionID);
            m_kTCPConnections[strTCPConnectionID] = kTCPConnectionData;
        }
        
        // The searching flag is cleared by WaitForPlayerFunc on timeout with no connection, or by
        // Disconnect once the waiting thread has ended.
        if (kTCPConnectionData != null
            && kTCPConnectionData.m_bSearchingForPlayer == false)
        {
            kTCPConnectionData.m_bSearchingForPlayer = true;

            Debug.Log("Waiting for player...");
            kTCPConnectionData.m_iConnectedPort = iPort;
			// The wait runs on its own thread, so the caller returns at once; success shows up
			// later as onConnectedToIP from Update.
			kTCPConnectionData.m_kWaitingPlayerThread = new Thread(() =>
            {
                WaitForPlayerFunc(kTCPConnectionData, iMaxTimeWaiting);
            });
            kTCPConnectionData.m_kWaitingPlayerThread.Start();
        }
    }

    public void ConnectAsClient(String strTCPConnectionID, String strToConnectIP, int iPort)
    {
        TCPConnectionData kTCPConnectionData = GetTCPConnectionByID(strTCPConnectionID);

        if (kTCPConnectionData == null)
        {
            kTCPConnectionData = new TCPConnectionData(strTCPConnectionID);
            m_kTCPConnections[strTCPConnectionID] = kTCPConnectionData;
        }

        if (kTCPConnectionData != null)
        {
            try
            {
                kTCPConnectionData.m_strConnectedIP = strToConnectIP;
                kTCPConnectionData.m_iConnectedPort = iPort;

                // This TcpClient constructor connects synchronously, so the calling thread blocks
                // until the connection succeeds or throws.
                kTCPConnectionData.m_kConnSocket = new TcpClient(kTCPConnectionData.m_strConnectedIP, kTCPConnectionData.m_iConnectedPort);
                
                Debug.Log("My CLIENT IP: " + IPAddress.Parse(((IPEndPoint)kTCPConnectionData.m_kConnSocket.Client.LocalEndPoint).Address.ToString()));
                Debug.Log("Connected to host IP: " + IPAddress.Parse(((IPEndPoint)kTCPConnectionData.m_kConnSocket.Client.RemoteEndPoint).Address.ToString()));

                kTCPConnectionData.m_kConnStream = kTCPConnectionData.m_kConnSocket.GetStream();

                SetSocketReady(kTCPConnectionData);
            }
            catch (Exception e)
            {
                Debug.Log("Socket error: " + e);
            }
        }
    }

    public void Disconnect(string strTCPConnectionID)
    {
        TCPConnectionData kTCPConnectionData = GetTCPConnectionByID(strTCPConnectionID);
       
        if (kTCPConnectionData != null)
        {
            // A connection that never became ready has no stream or socket to close.
            if (kTCPConnectionData.m_bSocketReady == false)
            {
                return;
            }

            kTCPConnectionData.m_strConnectedIP = String.Empty;

            // Taking the mutex waits for any Read in progress on the read thread, and nulling
            // m_kConnSocket makes ReadSocketThreadFunc exit.
            lock (kTCPConnectionData.m_kCloseMutex)
            {
                kTCPConnectionData.m_kConnStream.Close();
                kTCPConnectionData.m_kConnStream = null;

                //used to close the connected socket only.
                //the m_kSocketListener still listen to connecting request
                kTCPConnectionData.m_kConnSocket.Close();
                kTCPConnectionData.m_kConnSocket = null;
            }

            kTCPConnectionData.m_bSocketReady = false;

            // While a listener thread is still waiting, the searching flag stays set so
            // ConnectAsHost does not start a second one.
            if (kTCPConnectionData.m_kWaitingPlayerThread == null || kTCPConnectionData.m_kWaitingPlayerThread.IsAlive == false)
            {
                kTCPConnectionData.m_bSearchingForPlayer = false;
            }
        }
    }

    void OnApplicationQuit()
    {
        foreach (KeyValuePair<string, TCPConnectionData> pair in m_kTCPConnections)
        {
            TCPConnectionData kTCPConnectionData = pair.Value;

            // Waiting threads are aborted before Disconnect, so no listener is left polling for
            // connections after quit.
            if (kTCPConnectionData.m_kWaitingPlayerThread != null)
            {
                kTCPConnectionData.m_kWaitingPlayerThread.Abort();
                kTCPConnectionData.m_kWaitingPlayerThread = null;
            }

            Disconnect(pair.Key);
        }     
    }

	/// <summary>
	/// Writes the stream's bytes exactly as given on the caller's thread and adds no length prefix
	/// of its own.
	/// </summary>
	public void Send(string strTCPConnectionID, MemoryStream kMemoryStream)
    {
        TCPConnectionData kTCPConnectionData = GetTCPConnectionByID(strTCPConnectionID);

        if (kTCPConnectionData != null)
        {
            if (kTCPConnectionData.m_bSocketReady == false)
            {
                return;
            }
            try
            {
                byte[] kByteStream = kMemoryStream.ToArray();

                kTCPConnectionData.m_kConnStream.Write(kByteStream, 0, kByteStream.Length);
                kTCPConnectionData.m_kConnStream.Flush();

                kTCPConnectionData.m_iLastOperationTime = Time.realtimeSinceStartup;
            }
            catch (Exception e)
            {
                Debug.Log("TCPConnectionManager Send error: " + e.Message);
                if (kTCPConnectionData.m_kTCPConnectionListener != null)
                {
                    kTCPConnectionData.m_kTCPConnectionListener.onSentMessageFailed(e.Message);
                }
            }
        }
    }

    public bool IsConnected(String strTCPConnectionID)
    {
        TCPConnectionData kTCPConnectionData = GetTCPConnectionByID(strTCPConnectionID);
        
        if (kTCPConnectionData != null)
        {
            // Reports the socket's own connected state, not m_bSocketReady.
            return (kTCPConnectionData.m_kConnSocket != null && kTCPConnectionData.m_kConnSocket.Connected);
        }

        return false;
    }

	public double GetLastOperationTime(String strTCPConnectionID)
    {
        TCPConnectionData kTCPConnectionData = GetTCPConnectionByID(strTCPConnectionID);
        
        if (kTCPConnectionData != null)
        {
			return kTCPConnectionData.m_iLastOperationTime;
        }
       
        // Unknown IDs report 0.
        return 0;
    }

    public void SetTCPConnectionListener(String strTCPConnectionID, TCPConnectionListenerBase kListener)
    {
        TCPConnectionData kTCPConnectionData = GetTCPConnectionByID(strTCPConnectionID);
        
        // Creating the entry here lets a listener be attached before connecting, which matters
        // because received messages are only queued when a listener exists.
        if (kTCPConnectionData == null)
        {
            kTCPConnectionData = new TCPConnectionData(strTCPConnectionID);
            m_kTCPConnections[strTCPConnectionID] = kTCPConnectionData;
        }

        if (kTCPConnectionData != null)
        {
            kTCPConnectionData.m_kTCPConnectionListener = kListener;
        }
    }

	//update
	//----------------------------------------------
	void Update()
	{
        // Runs each frame on the main thread, so every listener callback raised here comes from
        // that thread.
        Dictionary<string, TCPConnectionData>.Enumerator iter = m_kTCPConnections.GetEnumerator();

        while (iter.MoveNext())
        {
            TCPConnectionData kTCPConnectionData = iter.Current.Value;

            if (kTCPConnectionData.m_bSocketReady == true
                && kTCPConnectionData.m_bSocketReadyAck == false)
            {
                if (kTCPConnectionData.m_kTCPConnectionListener != null)
                {
                    kTCPConnectionData.m_kTCPConnectionListener.onConnectedToIP(kTCPConnectionData.m_strConnectedIP);
                }
                kTCPConnectionData.m_bNeedToUpdateLastOperationTime = true;
                kTCPConnectionData.m_bSocketReadyAck = true;
            }

            while (true)
            {
                MemoryStream kMessageStream = null;
                // The lock is held only for the dequeue, so onReceivedMessage runs without
                // blocking the read thread.
                lock (kTCPConnectionData.m_kReceivedMessages)
                {
                    if (kTCPConnectionData.m_kReceivedMessages.Count > 0)
                    {
                        kMessageStream = kTCPConnectionData.m_kReceivedMessages.Dequeue();
                    }
                }

                if (kMessageStream == null)
                {
                    break;
                }

                if (kTCPConnectionData.m_kTCPConnectionListener != null)
                {
                    kTCPConnectionData.m_kTCPConnectionListener.onReceivedMessage(kMessageStream);
                }
            }

            // Time.realtimeSinceStartup is read here on the main thread rather than from the read
            // thread that set the flag.
            if (kTCPConnectionData.m_bNeedToUpdateLastOperationTime == true)
            {
                kTCPConnectionData.m_iLastOperationTime = Time.realtimeSinceStartup;
                kTCPConnectionData.m_bNeedToUpdateLastOperationTime = false;
            }
        }
	}
}
