/*
 * Queues HTTP POST packets and file downloads and runs each kind one at a time. Callers add
 * requests to lists guarded by a mutex. A background thread takes the head upload and sends it
 * with blocking HttpWebRequest calls, and Update on the main thread reads the stored result,
 * removes finished requests and calls the callback registered for the endpoint and status code.
 * Per-endpoint properties decide how bodies are encoded and decoded and which status codes count
 * as success. Awake creates the lists, timers, mutex and thread, Start launches the thread, and
 * Initialise installs the certificate callback and the key used for AES bodies.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.ComponentModel;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using SimpleJSON;

public class NetworkManager : MonoBehaviour
{
	/// <summary>
	/// When set before SharedInstance is first read, the singleton is created as
	/// DummyNetworkManager instead; later changes have no effect because the instance is cached.
	/// </summary>
	public static bool DUMMY;
	/// <summary>
	/// Consecutive upload failures after which m_bReportServerDown is raised; the check uses ==, so
	/// with the default of 2 the flag is set on exactly the second failure in a row.
	/// </summary>
	public static int NUM_NETWORK_RETRIES = 2;
	/// <summary>
	/// Milliseconds; applied both to uploads and, through WebClientCreator, to downloads.
	/// </summary>
	private static int HTTP_TIMEOUT_CONNECT = 10000;
	private static int HTTP_TIMEOUT_READING = 10000;
	/// <summary>
	/// Key in m_kEntryPointProps of the pseudo-endpoint created by RegistryErrorCodeCallBack. Its
	/// callbacks take status codes that the request's own endpoint does not accept.
	/// </summary>
	protected static string NETWORK_ERROR_RESPONSE_ENTRYPOINT = "NETWORK_ERROR_RESPONSE";

	private static NetworkManager s_pInstance = null;
	/// <summary>
	/// The return value matters in Update's server-down path: false drops the failed request from
	/// the queue, true keeps it to be sent again.
	/// </summary>
	public delegate bool OnResponse(string body,string action,int code);
	public OnResponse m_pOnResponse;

	public delegate void NetworkRequestCallback(NetworkResponse response);

	/// <summary>
	/// Values up to GZIP name one mode. A paired value names the mode for outgoing bodies first and
	/// the mode for replies second: Encrypt switches on the first half and Decrypt on the second.
	/// </summary>
	public enum EPacketEncryption 
	{
		// Base Methods
		E_ENCRYPTION_NONE = 0,
		E_ENCRYPTION_SIMPLE,
		E_ENCRYPTION_AES,
		E_ENCRYPTION_GZIP,
		// Double Methods
		E_ENCRYPTION_NONE_SIMPLE,
		E_ENCRYPTION_NONE_AES,
		E_ENCRYPTION_NONE_GZIP,
		E_ENCRYPTION_SIMPLE_NONE,
		E_ENCRYPTION_SIMPLE_AES,
		E_ENCRYPTION_SIMPLE_GZIP,
		E_ENCRYPTION_AES_NONE,
		E_ENCRYPTION_AES_SIMPLE,
		E_ENCRYPTION_AES_GZIP,
		E_ENCRYPTION_GZIP_NONE,
		E_ENCRYPTION_GZIP_SIMPLE,
		E_ENCRYPTION_GZIP_AES,
	}
	public enum NetworkResult
	{
		NETWORK_RESULT_OK=0,
		NETWORK_RESULT_CANCELLED,
		NETWORK_RESULT_FAILED,
		NETWORK_RESULT_UNKNOWN
	}
	/// <summary>
	/// The numeric values equal the matching HTTP status codes.
	/// </summary>
	public enum EPacketRespondCodes
	{
		EPacketRespondCode_RequestSucceeded = 200,
		EPacketRespondCode_BadRequest = 400,
		EPacketRespondCode_Unauthorized = 401,
		EPacketRespondCode_PaymentRequired = 402,
		EPacketRespondCode_NotFound = 404,
		EPacketRespondCode_NotAcceptable = 406,
		EPacketRespondCode_Conflict = 409,
		EPacketRespondCode_InternalServerError = 500,
		EPacketRespondCode_ServiceUnavailable = 503
	}

	/// <summary>
	/// Notified from Update with the status code of each upload that ends with an OK result;
	/// subclasses override OnResponseReceived.
	/// </summary>
	public class NetworkResponseListenerBase
	{
		public NetworkResponseListenerBase (){}

		public virtual void OnResponseReceived(int responseCode){}
	}

	/// <summary>
	/// Built in Initialise from the server secret key; used both to encode AES request bodies and
	/// to decode AES replies.
	/// </summary>
	private AESEncryptionVault m_kCryptoKey;

	/// <summary>
	/// AddNetWorkListener skips duplicates, but the list is public and can also be changed
	/// directly.
	/// </summary>
	public List<NetworkResponseListenerBase> m_NetworkListeners = new List<NetworkResponseListenerBase>();

	
	private PingTester m_kNetworkPingTester;

	/// <summary>
	/// Upload queue. Index 0 is the request in flight or the next one to send, and Update removes
	/// it with RemoveAt(0) once it is finished; read and written only under
	/// m_kNetworkRequestsMutex.
	/// </summary>
	private List<NetworkRequest> m_kPendingNetworkRequests;
	private List<NetworkRequest> m_kPendingNetworkDownloads;
	/// <summary>
	/// Set by the worker thread when it takes the head request. Update clears it after an OK result
	/// or in the server-down path, and IsWaitingForCommandResponse reports whether it is set.
	/// </summary>
	private NetworkRequest m_pCurrentRequestBeingProcessed;
	/// <summary>
	/// Set and cleared by Update; the WebClient completion handler writes its result.
	/// </summary>
	private NetworkRequest m_pCurrentDownloadBeingProcessed;

	/// <summary>
	/// Number of consecutive failed uploads; reset to 0 by any accepted response and by the
	/// server-down handling in Update.
	/// </summary>
	private int m_iNetworkProblemCounter;
	/// <summary>
	/// Started for TIME_BETWEEN_RETRIES after a failed upload; the worker does not resend the head
	/// request until it finishes.
	/// </summary>
	private DeltaTimer m_kNetworkRequestRetryTimer;
	private DeltaTimer m_kNetworkDownloadRetryTimer;

	/// <summary>
	/// Set on each failed upload and cleared on an accepted one; polled through
	/// IsNetworkProblemReportingNeeded.
	/// </summary>
	private bool m_bReportNetworkProblem;
	/// <summary>
	/// While true the worker sends nothing. It is set when the failure counter reaches
	/// NUM_NETWORK_RETRIES and cleared by ReportServerDownShouldBeSolved, or in Update when an
	/// error callback declines a resend.
	/// </summary>
	private bool m_bReportServerDown;
	/// <summary>
	/// Marks that sending resumed after a server-down report, so the next accepted response raises
	/// the recovery notice.
	/// </summary>
	private bool m_bReportServerDownWasRestarted;
	private bool m_bNetworkPaused;
	/// <summary>
	/// Set on the worker thread and consumed in Update, so the recovery listener is called on the
	/// main thread.
	/// </summary>
	private bool m_bNeedToReportAboutNetworkRecovery;

	private Thread m_kNetworkRequestsThread;
	/// <summary>
	/// Shared by the worker thread, Update, the public queue methods and the download completion
	/// handler; it guards both queues and the result fields of the current requests.
	/// </summary>
	private Mutex m_kNetworkRequestsMutex;

	/// <summary>
	/// Read once in Awake and applied to every upload and download.
	/// </summary>
	private WebProxy m_kCurrentProxySettings;

	/// <summary>
	/// Headers are logged only while the first upload is built.
	/// </summary>
	private bool m_bLoggedHeadersForOnce;

	/// <summary>
	/// Incremented on every certificate validation callback.
	/// </summary>
	public static int s_iTrustCertificatesCounter = 0;

	/// <summary>
	/// Copy of Time.time taken each Update. The worker thread stamps m_fSentAt with it, because
	/// Time.time may only be read on the main thread.
	/// </summary>
	private float m_fLastUpdateTime;

	public class HttpRequestCreator : IWebRequestCreate
	{
		public WebRequest Create (Uri uri)
		{
			return WebRequest.Create (uri);
		}
	}

	/// <summary>
	/// WebClient subclass that gives each request it builds the same connect and read/write
	/// timeouts as uploads; the cast assumes an http or https URL.
	/// </summary>
	public class WebClientCreator : WebClient
	{
		protected override WebRequest GetWebRequest (Uri uri)
		{
			HttpWebRequest httpWebRequest = (HttpWebRequest)base.GetWebRequest (uri);
			httpWebRequest.Timeout = HTTP_TIMEOUT_CONNECT;
			httpWebRequest.ReadWriteTimeout = HTTP_TIMEOUT_READING;

			return httpWebRequest;
		}
	}

	/// <summary>
	/// Settings for one endpoint: the body encoding mode, the status codes accepted as success
	/// mapped to their callbacks, and callbacks by command name that GetRegisteredCmd looks up.
	/// </summary>
	protected class EntryPointProps
	{
		public EPacketEncryption m_eEncryptionType = EPacketEncryption.E_ENCRYPTION_NONE;
		public Dictionary<int, OnResponse> m_kCallbacks = new Dictionary<int, OnResponse>();
		public Dictionary<string, OnResponse> m_kCommandResponses = new Dictionary<string, OnResponse>();
	}

	public class NetworkRequest
	{
		public enum eNetworkRequestType
		{
			NETWORK_REQUEST_SEND_PACKET = 0,
			NETWORK_REQUEST_DOWNLOAD_FILE
		}

		/// <summary>
		/// Milliseconds passed to DeltaTimer.Start for the wait after a failed upload.
		/// </summary>
		public static float TIME_BETWEEN_RETRIES = 1000;			//1 second

		public eNetworkRequestType m_eRequestType;
		public string m_strMethod;
		public string m_strKey;
		public string m_strEndPoint;
		public string m_strURL;
		public string m_strSaveFile; 
		public string m_strBody;
		/// <summary>
		/// True while the request is being sent. The worker and Update only pick a request that has
		/// this flag false and an UNKNOWN result.
		/// </summary>
		public bool m_bRequestSent;
		/// <summary>
		/// UNKNOWN while the request waits or is in flight, then OK, FAILED or CANCELLED as written
		/// by the sender; Update acts on it and resets it to UNKNOWN when the request must be
		/// retried.
		/// </summary>
		public NetworkResult m_eProcessRequestResult;
		/// <summary>
		/// Value of m_fLastUpdateTime when the request was sent, in seconds; AddLatencyEntry
		/// subtracts it from the current time.
		/// </summary>
		public float m_fSentAt;
		public Dictionary<string, string> m_kHeaders;
		/// <summary>
		/// Written under the same mutex hold as the result, so Update never sees a result without
		/// its response.
		/// </summary>
		public NetworkResponse m_kServerResponse;
		public UnityEngine.Events.UnityAction<bool, string, long> m_pOnResponse;
		/// <summary>
		/// Stays -1 until a progress event arrives and is passed to the callback as the file size,
		/// so -1 means no progress was reported.
		/// </summary>
		public long m_iBytesReceived;

		/// <summary>
		/// Upload constructor; the headers dictionary is stored by reference, and every key is sent
		/// as a request header.
		/// </summary>
		public NetworkRequest(string strEndPoint, string strURL, string strBody, Dictionary<string, string> headers)
		{
			m_eRequestType = eNetworkRequestType.NETWORK_REQUEST_SEND_PACKET;
			m_strMethod = string.Empty;
			m_strKey = string.Empty;
			m_strEndPoint = strEndPoint;
			m_strURL = strURL;
			m_strSaveFile = string.Empty;
			m_kHeaders = headers;
			m_strBody = strBody;
			m_bRequestSent = false;
			m_kServerResponse = null;
			m_eProcessRequestResult = NetworkResult.NETWORK_RESULT_UNKNOWN;
			m_pOnResponse = null;
			m_iBytesReceived = -1;
		}

		/// <summary>
		/// Download constructor; m_strEndPoint stays null because downloads do not use endpoint
		/// properties.
		/// </summary>
		public NetworkRequest(string strEndPoint, string strKey, string strURL, Dictionary<string, string> headers,string strSaveFile, UnityEngine.Events.UnityAction<bool, string, long> pOnResponse = null)
		{
			m_eRequestType = eNetworkRequestType.NETWORK_REQUEST_DOWNLOAD_FILE;
			m_strMethod = string.Empty;
			m_strKey = strKey;
			m_strURL = strURL;
			m_strSaveFile = strSaveFile;
			m_strBody = string.Empty;
			m_kHeaders = headers;
			m_bRequestSent = false;
			m_kServerResponse = null;
			m_eProcessRequestResult = NetworkResult.NETWORK_RESULT_UNKNOWN;
			m_pOnResponse = pOnResponse;
			m_iBytesReceived = -1;
		}
	}

	public class NetworkResponse
	{
		public int	    m_iResponseCode;
		public bool	    m_bSuccess;
		public string   m_strBody;
	};

	protected Dictionary<string, EntryPointProps> m_kEntryPointProps = new Dictionary<string, EntryPointProps>();

	private List<float> m_kLatencyList = new List<float>();

	/// <summary>
	/// A listener that Contains already finds is not added a second time.
	/// </summary>
	public void AddNetWorkListener(NetworkResponseListenerBase listener)
	{
		if(!m_NetworkListeners.Contains(listener))
		{
			m_NetworkListeners.Add (listener);
		}
	}

	/// <summary>
	/// Creates the singleton lazily on first access and registers the http and https prefixes once,
	/// together with that creation.
	/// </summary>
	public static NetworkManager SharedInstance
	{
		get
		{ 
			if (s_pInstance == null) 
			{
				if (DUMMY) {
					s_pInstance = GameContext.AddMainComponent<DummyNetworkManager>();
				} else {
					s_pInstance = GameContext.AddMainComponent<NetworkManager>();
				}
				//Include here all the webproxy protocols to avoid removal by optimization when building.
				System.Net.WebRequest.RegisterPrefix("https", new HttpRequestCreator ());
				System.Net.WebRequest.RegisterPrefix("http", new HttpRequestCreator ());
			}
			return s_pInstance; 
		} 
	} 

	public override string ToString()
	{
		return "NetworkManager";
	}

	/// <summary>
	/// Checks every 10 ms, while not paused and no server-down report is pending. It takes the head
	/// upload only if that upload has no result yet, is not marked sent and the retry timer has
	/// finished. The mutex is released before the blocking upload, so Update and callers can use
	/// the queues during network I/O. The loop ends only through an exception; the
	/// ThreadAbortException raised by OnApplicationQuit is not logged.
	/// </summary>
	private void NetworkRequestsThreadWorker()
	{
		try
		{
			while (true)
			{
				Thread.Sleep(10);

				if (!m_bNetworkPaused)
				{
					bool bFoundProcess = false;
					// Check for items in queue
					if (!m_bReportServerDown)
					{
						if (m_kNetworkRequestsMutex.WaitOne())
						{
							if (m_kPendingNetworkRequests.Count > 0)
							{
								NetworkRequest kRequest = m_kPendingNetworkRequests[0];
								// A head request with an OK result is waiting for Update to remove
								// it, so it is skipped here.
								if (kRequest.m_eProcessRequestResult != NetworkResult.NETWORK_RESULT_OK)
								{
									bool bFinishedTimer = false;

									if (m_kNetworkRequestRetryTimer.IsFinished())
									{
										bFinishedTimer = true;
									}

									if (kRequest.m_eProcessRequestResult == NetworkResult.NETWORK_RESULT_UNKNOWN && !kRequest.m_bRequestSent && bFinishedTimer)
									{
										m_pCurrentRequestBeingProcessed = kRequest;
										bFoundProcess = true;
									}
								}
							}

							if (bFoundProcess)
							{
								// Marking the request as sent before the mutex is released stops
								// the next pass from picking it again.
								m_pCurrentRequestBeingProcessed.m_bRequestSent = true;
								m_kNetworkRequestsMutex.ReleaseMutex();
								UploadPacket_Internal(m_pCurrentRequestBeingProcessed);
							}
							else
							{
								m_kNetworkRequestsMutex.ReleaseMutex();
							}
						}
					}
				}
			}
		} 
		catch (Exception e)
		{
			if (e != null && !(e is ThreadAbortException))
			{
				Debug.LogError("Unexpected Death: " + e.Message + " " + e.StackTrace);
			}
		}
	}

	/// <summary>
	/// Stores the download outcome under the mutex and calls the request's callback with a failed
	/// flag, the key and the last byte count. Cancelled and failed downloads both report
	/// failed=true but store different results. The callback runs while the mutex is held; a Mutex
	/// can be re-entered by its owning thread, so a callback that queues the next file through
	/// DownloadFile on the same thread does not block.
	/// </summary>
	private void OnDownloadComplete(System.Object sender, AsyncCompletedEventArgs e)
	{
		bool bFailed = false;
		if (m_kNetworkRequestsMutex.WaitOne())
		{
			if(e.Cancelled)
			{
				bFailed = true;
				m_pCurrentDownloadBeingProcessed.m_eProcessRequestResult = NetworkResult.NETWORK_RESULT_CANCELLED;
			}
			else if(e.Error == null)
			{
				m_pCurrentDownloadBeingProcessed.m_eProcessRequestResult = NetworkResult.NETWORK_RESULT_OK;
	
			}
			else 
			{
				bFailed = true;
				m_pCurrentDownloadBeingProcessed.m_eProcessRequestResult = NetworkResult.NETWORK_RESULT_FAILED;
			} 
			if(m_pCurrentDownloadBeingProcessed.m_pOnResponse != null)
			{
				m_pCurrentDownloadBeingProcessed.m_pOnResponse(bFailed , m_pCurrentDownloadBeingProcessed.m_strKey , m_pCurrentDownloadBeingProcessed.m_iBytesReceived);
			}
			// Clearing the flag leaves only the result for Update, which removes the download from
			// the queue whatever the outcome.
			m_pCurrentDownloadBeingProcessed.m_bRequestSent = false;
			m_kNetworkRequestsMutex.ReleaseMutex();
		}
	}

	/// <summary>
	/// Each event overwrites the count, so the field holds the total received so far, which becomes
	/// the size reported on completion.
	/// </summary>
	private void OnUpdateDownloadProgress(object sender, DownloadProgressChangedEventArgs e)
	{
		if(m_pCurrentDownloadBeingProcessed != null)
		{
			m_pCurrentDownloadBeingProcessed.m_iBytesReceived = e.BytesReceived;
		}
	}

	/// <summary>
	/// For each character from 32 to 127, the low five bits are XORed with (i + UID % 31) &amp;
	/// 0x1F and the upper bits are kept, so the character stays in its 32-wide block. For example,
	/// with UID 5, 'A' (65) at index 0 gets key 5: 64 | (65 ^ 5) = 68, 'D'. Running it again with
	/// the same UID restores the input, which is why decryption reuses it. A UID that does not
	/// parse as an integer returns the input unchanged.
	/// </summary>
	private string SimpleStringEncrypt(string strInput)
	{
		int iUID = -1;
		if (Int32.TryParse(GameSessionManager.SharedInstance.GetUID(), out iUID))
		{
			char[] chars = strInput.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				char c = chars[i];
				if (c >= (char)32 && c < (char)128)
				{
					uint uc = (uint)(((int)c) ^ ((i + iUID % 31) & 0x1F));
					chars[i] = (char)((((int)c) & ~(0x1F)) | (int)uc);
				}
			}

			return new string(chars);
		}

		return strInput;
	}

	private string SimpleStringDecrypt(string strInput)
	{
		return SimpleStringEncrypt(strInput);
	}

	/// <summary>
	/// Returns null for a null or empty body or for missing endpoint properties, and the upload
	/// then sends no body. GZIP modes zip the UTF-8 bytes, and UploadPacket_Internal adds
	/// Content-Encoding: gzip for the same four modes.
	/// </summary>
	private byte[] Encrypt(string body, EntryPointProps kEntryPointProps)
	{
		string strEncrypted;
		byte[] bodyData = null;

		if (kEntryPointProps != null && !string.IsNullOrEmpty (body)) {
			switch (kEntryPointProps.m_eEncryptionType) {
			case EPacketEncryption.E_ENCRYPTION_SIMPLE:
			case EPacketEncryption.E_ENCRYPTION_SIMPLE_NONE:
			case EPacketEncryption.E_ENCRYPTION_SIMPLE_AES:
			case EPacketEncryption.E_ENCRYPTION_SIMPLE_GZIP: {
					strEncrypted = SimpleStringEncrypt (body);
					Debug.Log ("UploadPacket_Internal SEND: E_ENCRYPTION_SIMPLE: " + strEncrypted);
					bodyData = System.Text.Encoding.UTF8.GetBytes (strEncrypted);	
		} break;


			case EPacketEncryption.E_ENCRYPTION_AES:
			case EPacketEncryption.E_ENCRYPTION_AES_NONE:
			case EPacketEncryption.E_ENCRYPTION_AES_SIMPLE:
			case EPacketEncryption.E_ENCRYPTION_AES_GZIP: {
					strEncrypted = m_kCryptoKey.Encrypt (body);
					Debug.Log ("UploadPacket_Internal SEND: E_ENCRYPTION_AES: " + strEncrypted);
					bodyData = System.Text.Encoding.UTF8.GetBytes (strEncrypted);
		} break;


			case EPacketEncryption.E_ENCRYPTION_GZIP:
			case EPacketEncryption.E_ENCRYPTION_GZIP_NONE:
			case EPacketEncryption.E_ENCRYPTION_GZIP_SIMPLE:
			case EPacketEncryption.E_ENCRYPTION_GZIP_AES: {
					byte[] bodyDataString = System.Text.Encoding.UTF8.GetBytes (body);
					bodyData = FileUtils.Zip (ref bodyDataString);
		} break;
			default: {
				bodyData = System.Text.Encoding.UTF8.GetBytes(body);
	} break;

			}
		}
		return bodyData;
	}

	/// <summary>
	/// Returns null for a null or empty body. GZIP reply modes only decode UTF-8, because
	/// ReadResponse has already unzipped the bytes when the reply's Content-Encoding is gzip.
	/// </summary>
	private string Decrypt(byte[] body, EntryPointProps kEntryPointProps)
	{
		string strDecrypted = null;
		//Convert back the byte[] to string
		if (kEntryPointProps != null && body != null && body.Length > 0) {
			switch (kEntryPointProps.m_eEncryptionType) {
			case EPacketEncryption.E_ENCRYPTION_SIMPLE:
			case EPacketEncryption.E_ENCRYPTION_NONE_SIMPLE:
			case EPacketEncryption.E_ENCRYPTION_AES_SIMPLE:
			case EPacketEncryption.E_ENCRYPTION_GZIP_SIMPLE:
				strDecrypted = SimpleStringDecrypt(System.Text.Encoding.UTF8.GetString (body));
				break;

			case EPacketEncryption.E_ENCRYPTION_AES:
			case EPacketEncryption.E_ENCRYPTION_NONE_AES:
			case EPacketEncryption.E_ENCRYPTION_SIMPLE_AES:
			case EPacketEncryption.E_ENCRYPTION_GZIP_AES:
				strDecrypted = m_kCryptoKey.Decrypt(System.Text.Encoding.UTF8.GetString (body));

				break;

			case EPacketEncryption.E_ENCRYPTION_GZIP:
			case EPacketEncryption.E_ENCRYPTION_NONE_GZIP:
			case EPacketEncryption.E_ENCRYPTION_SIMPLE_GZIP:
			case EPacketEncryption.E_ENCRYPTION_AES_GZIP:
				strDecrypted = System.Text.Encoding.UTF8.GetString (body);
				break;
			default:
				strDecrypted = System.Text.Encoding.UTF8.GetString(body);
				break;

			}
		}
		return strDecrypted;
	}

	/// <summary>
	/// Reads the stream to its end in chunks of up to 4096 bytes, then joins them into one array of
	/// exact size; reads of 4096 and 904 bytes, for example, give a 5000-byte array. The using
	/// block disposes the stream. The bytes are unzipped only when Content-Encoding is exactly
	/// "gzip", then decoded with the endpoint's reply mode.
	/// </summary>
	private string ReadResponse(Stream kStream, string strContentEncoding, EntryPointProps kEntryPointProps)
	{
		byte[] respBytes = null; 
		string respDataString = null;
		using (Stream respStream = kStream)
		{
			int siz;
			int bufsiz = 4096;
			List<byte[]> buffers = new List<byte[]>();
			siz = 0;
			int read = 0;
			do
			{
				byte[] buffer = new byte[bufsiz];
				read = respStream.Read(buffer, 0, bufsiz);
				if (read > 0)
				{
					byte[] chunk = new byte[read]; 
					Array.Copy(buffer, chunk, read);
					siz += read;     
					buffers.Add(chunk);
				}
			} while (read > 0);
			
			respBytes = new byte[siz];
			read = 0;
			// The chunk lengths add up to siz, so the loop ends just after the last chunk is
			// copied.
			while (read < siz) 
			{ 
				byte[] buff = buffers[0];
				buffers.RemoveAt(0);
				int len = buff.Length;
				Array.Copy(buff, 0, respBytes, read, len);
				read += len;
			} 
		}    

		if(strContentEncoding == "gzip")
		{
			respBytes = FileUtils.UnZip(ref respBytes);
		}

		string strRespDataString = Decrypt(respBytes, kEntryPointProps);
		
		return strRespDataString;
	}

	/// <summary>
	/// Runs on the worker thread and sends one request synchronously. A response counts as success
	/// when its status code is registered on the endpoint, and an error endpoint can take codes the
	/// endpoint does not accept. A failure starts the retry timer and counts toward the server-down
	/// report. At the end the result and response are stored under the mutex for Update, which does
	/// all further handling.
	/// </summary>
	private void UploadPacket_Internal(NetworkRequest kNetworkRequest)
	{
		string strBodyData = kNetworkRequest.m_strBody; 
		byte[] bodyData = null;
		kNetworkRequest.m_fSentAt = m_fLastUpdateTime;
		Debug.Log("UploadPacket_Internal SEND: "+kNetworkRequest.m_strURL+" - body: "+strBodyData);

		// Precondition: the endpoint must have been registered before the request was queued,
		// because this indexer throws for an unknown key.
		EntryPointProps kEntryPoint = m_kEntryPointProps[kNetworkRequest.m_strEndPoint];
		bodyData = Encrypt (strBodyData, kEntryPoint);

		HttpWebRequest request = (HttpWebRequest)WebRequest.Create(kNetworkRequest.m_strURL);
		if(m_kCurrentProxySettings != null)
		{
			request.Proxy = m_kCurrentProxySettings;
		}
		request.Timeout = HTTP_TIMEOUT_CONNECT;
		request.ReadWriteTimeout = HTTP_TIMEOUT_READING;
		// Redirects are not followed, so a 3xx status is judged against the registered codes like
		// any other code.
		request.AllowAutoRedirect = false;
		request.Method = "POST";
		request.Accept = "Accept=text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";

		//Fill headers parameters
		foreach (string rawKey in kNetworkRequest.m_kHeaders.Keys)
		{
			// Content-Type is a restricted header on HttpWebRequest and must be set through the
			// ContentType property rather than Headers.Add.
			if(rawKey != "Content-Type")
			{
				request.Headers.Add(rawKey, kNetworkRequest.m_kHeaders[rawKey]);
			}
			else
			{
				request.ContentType = kNetworkRequest.m_kHeaders[rawKey];
			}

			if(!m_bLoggedHeadersForOnce)
			{
				Debug.Log("Headers["+rawKey+"] = "+kNetworkRequest.m_kHeaders[rawKey]);
			}
		}

		// These are the same four modes in which Encrypt zips the body.
		if (kEntryPoint.m_eEncryptionType == EPacketEncryption.E_ENCRYPTION_GZIP ||
		    kEntryPoint.m_eEncryptionType == EPacketEncryption.E_ENCRYPTION_GZIP_AES ||
		    kEntryPoint.m_eEncryptionType == EPacketEncryption.E_ENCRYPTION_GZIP_SIMPLE ||
		    kEntryPoint.m_eEncryptionType == EPacketEncryption.E_ENCRYPTION_GZIP_NONE) {
			request.Headers.Add("Content-Encoding", "gzip");		
		}

		m_bLoggedHeadersForOnce = true;
		if(bodyData != null)
		{
			request.ContentLength = bodyData.Length;
		}

		bool bRequestUnauthorized  = false;
		//----- Request Write -----
		Stream dataStream = null;
		try
		{
			// If the request stream cannot be opened, dataStream stays null, nothing further is
			// tried and the result is FAILED with status -1. Only a WebException also starts the
			// retry timer and counts toward the server-down report.
			dataStream = request.GetRequestStream();
		}
		catch(WebException webEx)
		{
			Debug.Log("Exception: " + webEx.Message);
			bRequestUnauthorized = true;
		}
		catch(Exception ex)
		{
			Debug.Log("Exception: " + ex.Message);
		}
		HttpWebResponse response = null;

		string strResponse = string.Empty;
		bool bResponseOk = false;
		int iStatusCode = -1;
		bool bExitToNetworkErrorEndpoint = false;

		if(dataStream != null)
		{
			try 
			{
				if(bodyData != null)
				{
					dataStream.Write (bodyData, 0, bodyData.Length);
				}
				dataStream.Close();

				// GetResponse throws WebException for error statuses, with the server's response
				// attached, so non-success codes are handled in the catch below.
				response = (HttpWebResponse)request.GetResponse ();
				iStatusCode = (int)response.StatusCode;
			}
			catch(WebException ex) 
			{
				strResponse = "none";
				if(ex.Response != null)
				{
					iStatusCode = (int)((HttpWebResponse)ex.Response).StatusCode;
					Stream respStream = ex.Response.GetResponseStream ();
					try
					{
						// The body of a 426 reply is decoded with the request's own endpoint mode.
						// Other error bodies are read only when the error endpoint exists, using
						// its mode (NONE or SIMPLE).
						if(iStatusCode == 426)
						{
							strResponse = ReadResponse(respStream, ((HttpWebResponse)ex.Response).ContentEncoding, m_kEntryPointProps[m_pCurrentRequestBeingProcessed.m_strEndPoint]);
						}
						else 
						{
							Debug.Log("Exception UPLOAD PACKET Protocol error = "+(ex.Status == WebExceptionStatus.ProtocolError)+"   statusCode: " + iStatusCode);
							if (m_kEntryPointProps.ContainsKey(NETWORK_ERROR_RESPONSE_ENTRYPOINT))
							{
								strResponse = ReadResponse(respStream, ((HttpWebResponse)ex.Response).ContentEncoding, m_kEntryPointProps[NETWORK_ERROR_RESPONSE_ENTRYPOINT]);
							}
						}
					}
					catch(Exception readEx)
					{
						Debug.Log("Exception: " + readEx.Message);
						// Resetting the code to -1 ensures no registered callback matches a reply
						// whose body could not be read.
						iStatusCode = -1;
					}
					respStream.Close();
				}
				else
				{
					Debug.Log("UPLOAD PACKET No response in exception!");
				}
			}
			catch(Exception ex)
			{
				strResponse = "none";
				Debug.Log("UPLOAD PACKET Exception: " + ex.Message);
			}

			// Success means the status code is registered on the endpoint, not that it is 2xx. An
			// endpoint registered with {200, 409}, for example, treats 409 as success and
			// dispatches it to its callback.
			if (kEntryPoint != null)
			{
				bResponseOk = kEntryPoint.m_kCallbacks.ContainsKey(iStatusCode);
			}
			else if (iStatusCode == (int)HttpStatusCode.OK)
			{
				bResponseOk = true; // GET DATA
			}
			else
			{
				bResponseOk = false;
			}

			if(bResponseOk)
			{
				// if we were able to make this request again
				if(m_bReportServerDownWasRestarted)
				{
					// The first accepted response after a server-down report has been cleared
					// queues the recovery notice for Update.
					m_bNeedToReportAboutNetworkRecovery = true;
					m_bReportServerDownWasRestarted = false;
				}

				m_bReportNetworkProblem = false;
				m_iNetworkProblemCounter = 0;
			}
			else
			{
				bool bTreatErrorAsNormalResponse = true;
				if(iStatusCode == 426)		// UPGRADE_REQUIRED
				{
					Debug.Log("SERVER RETURNED 426 (wrong app version) ...");

					// When the server config does not make new versions restrictive, the 426 is
					// rewritten to 200 and accepted. The session listener is told a new version
					// exists, and that call runs on this worker thread.
					if(!ServerManager.SharedInstance.GetServerConfig().m_bIsNewVersionRestrictive)
					{
						Debug.Log("Processing 426 (wrong app version) as non restrictive 200 code ...");
						iStatusCode = (int)HttpStatusCode.OK;
						// The flag only prevents the retry below; the request keeps its own
						// endpoint.
						bExitToNetworkErrorEndpoint = true;
						bResponseOk = true;
						bTreatErrorAsNormalResponse = false;
						Debug.Log("UPLOAD PACKET ["+iStatusCode+"] Response: "+strResponse);
						if(GameSessionManager.SharedInstance.GetListener() != null)
						{
							GameSessionManager.SharedInstance.GetListener().onNewAppVersionNeeded();
						}
					}
				}

				if(bTreatErrorAsNormalResponse)
				{
					if (m_kEntryPointProps.ContainsKey(NETWORK_ERROR_RESPONSE_ENTRYPOINT)) 
					{ 
						// If the error endpoint registers this code, the request is moved to that
						// endpoint, so Update calls the error callback with the body. The request
						// then counts as OK and is not retried. For example, with an endpoint
						// accepting only 200 and the error endpoint registering 401, a 401 reply
						// ends as OK on the error endpoint.
						if (m_kEntryPointProps[NETWORK_ERROR_RESPONSE_ENTRYPOINT].m_kCallbacks.ContainsKey(iStatusCode))
						{
							m_pCurrentRequestBeingProcessed.m_strEndPoint = NETWORK_ERROR_RESPONSE_ENTRYPOINT;
							kEntryPoint = m_kEntryPointProps[NETWORK_ERROR_RESPONSE_ENTRYPOINT];
							Debug.Log("UPLOAD PACKET statusCode: " + iStatusCode +"   ex.Response: "+strResponse);
							bExitToNetworkErrorEndpoint = true;
							bResponseOk = true;
						}
					}
				}

				// Any code that neither the endpoint nor the error endpoint accepts marks the
				// request for retry.
				if(!bExitToNetworkErrorEndpoint)
				{
					// Trying to redo it
					bRequestUnauthorized = true;
				}
			}

			// The response is set only when GetResponse returned normally. Its body is decoded
			// with the current endpoint's mode, which may by now be the error endpoint's.
			if(response != null)
			{
				try
				{
					strResponse = ReadResponse(response.GetResponseStream(), response.ContentEncoding, m_kEntryPointProps[m_pCurrentRequestBeingProcessed.m_strEndPoint]);
				}
				catch(Exception ex)
				{
					// A reply cut short fails the request like no reply, and it is sent again.
					Debug.Log("Exception: " + ex.Message);
					strResponse = "none";
					iStatusCode = -1;
					bResponseOk = false;
					bRequestUnauthorized = true;
				}
				Debug.Log("UPLOAD PACKET ["+iStatusCode+"] Response: "+strResponse);
			}
		}

		// The timer blocks resending for TIME_BETWEEN_RETRIES, and the counter raises the
		// server-down report when it reaches NUM_NETWORK_RETRIES. That report stops the worker
		// until Update or ReportServerDownShouldBeSolved clears it.
		if(bRequestUnauthorized)
		{
			m_kNetworkRequestRetryTimer.Start(NetworkRequest.TIME_BETWEEN_RETRIES, false);

			m_bReportNetworkProblem = true;
			m_iNetworkProblemCounter ++;

			if(m_iNetworkProblemCounter == NUM_NETWORK_RETRIES)
			{
				m_bReportServerDown = true;
			}
		}

		// Add response
		if(m_kNetworkRequestsMutex.WaitOne())
		{
			if(m_pCurrentRequestBeingProcessed == null)
			{
				Debug.Log("WARNING! UploadPacket_Internal m_pCurrentRequestBeingProcessed is NULL");
			}
			// The result, the cleared sent flag and the response are published in one mutex hold,
			// so Update reads a consistent set.
			if(bResponseOk)
			{
				m_pCurrentRequestBeingProcessed.m_eProcessRequestResult = NetworkResult.NETWORK_RESULT_OK;
			}
			else
			{
				m_pCurrentRequestBeingProcessed.m_eProcessRequestResult = NetworkResult.NETWORK_RESULT_FAILED;	
			}
			//END OF BODY OF STANDARD REQUEST
			m_pCurrentRequestBeingProcessed.m_bRequestSent = false;

			NetworkResponse kServerResponse = new NetworkResponse ();
			kServerResponse.m_strBody = strResponse;
			kServerResponse.m_iResponseCode = iStatusCode;
			kServerResponse.m_bSuccess = bResponseOk;
					
			m_pCurrentRequestBeingProcessed.m_kServerResponse = kServerResponse;
			m_kNetworkRequestsMutex.ReleaseMutex();
		}

		if(response != null)
		{
			response.Close();
		} 

		// Don't return anything here - any request result processing should be done in Update()
	}

	/// <summary>
	/// Starts an asynchronous download with a new WebClient and returns at once; completion and
	/// progress arrive in OnDownloadComplete and OnUpdateDownloadProgress. strKey is not used here,
	/// because the completion handler reads the key from the current download request.
	/// </summary>
	private void DownloadFile_Internal(string strKey, string strURL, string strSaveFile)
	{
		Debug.Log ("DownloadFile_Internal: " + strURL + " to " + strSaveFile);
		WebClient webClient = new WebClientCreator();

		webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(OnDownloadComplete);
		webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(OnUpdateDownloadProgress);
		if(m_kCurrentProxySettings != null)
		{
			webClient.Proxy = m_kCurrentProxySettings;
		}

		Uri uri = new Uri(strURL);
		webClient.DownloadFileAsync(uri, strSaveFile);
	}

	/// <summary>
	/// Counts and logs each validation and accepts the certificate only when there are no SSL
	/// policy errors; installed process-wide by Initialise.
	/// </summary>
	private static bool TrustCertificate(System.Object sender, X509Certificate x509Certificate, X509Chain x509Chain, SslPolicyErrors sslPolicyErrors)
	{
		s_iTrustCertificatesCounter ++;
		HttpWebRequest request = (HttpWebRequest)sender;
		Debug.LogWarning("TrustCertificate: " + request.RequestUri);

		return sslPolicyErrors == SslPolicyErrors.None;
	}

	/// <summary>
	/// Does not touch the queues, counter or thread, which Awake sets up; call it before queuing
	/// any endpoint whose mode uses AES, because m_kCryptoKey is null until then.
	/// </summary>
	public void Initialise(string strServerApplicationSecretKey)
	{
		ServicePointManager.ServerCertificateValidationCallback = TrustCertificate;
		
		m_kCryptoKey = new AESEncryptionVault(strServerApplicationSecretKey);
		ZLibManager.SharedInstance.Initialise ();

		m_bReportNetworkProblem = false;
		m_bReportServerDown = false;
		m_bReportServerDownWasRestarted = false;
		m_bNetworkPaused = false;
		m_bNeedToReportAboutNetworkRecovery = false;
	}
	
	/// <summary>
	/// Only queues the request; nothing is sent until the worker thread picks it up. If the mutex
	/// handle is invalid, the request is dropped without notice.
	/// </summary>
	public virtual void UploadPacket(string strEndPoint, string strURL, string strBody, ref Dictionary<string, string> kHeaders)
	{
		NetworkRequest kNetworkRequest = new NetworkRequest(strEndPoint, strURL, strBody, kHeaders);
		if((m_kNetworkRequestsMutex.SafeWaitHandle.IsInvalid == false) && m_kNetworkRequestsMutex.WaitOne())
		{	
			m_kPendingNetworkRequests.Add(kNetworkRequest);
			m_kNetworkRequestsMutex.ReleaseMutex();
		}
	}

	/// <summary>
	/// Queues a download; Update starts the head download whenever no other download is in
	/// progress.
	/// </summary>
	public void DownloadFile(string strKey, string strURL, string strSaveFile, UnityEngine.Events.UnityAction<bool , string , long> pOnResponse = null)
	{
	    NetworkRequest kNetworkRequest = new NetworkRequest(string.Empty, strKey, strURL, null, strSaveFile, pOnResponse);

		if ((m_kNetworkRequestsMutex.SafeWaitHandle.IsInvalid == false) && m_kNetworkRequestsMutex.WaitOne())
		{	
			m_kPendingNetworkDownloads.Add(kNetworkRequest);
			m_kNetworkRequestsMutex.ReleaseMutex();
		}


	}

	/// <summary>
	/// Downloads a list of URLs one after another, each completion queuing the next, and stops at
	/// the first failure. The caller gets a JSON summary of the form {key: [{filename, fileSize,
	/// bDownloadFailed}, ...]} and the total byte count. While it runs, m_kCurrentBunchOfFiles
	/// holds a reference to it, and it removes itself at the end.
	/// </summary>
	private class BunchOfFilesToDownload
	{
	    public List<string> m_kFileURLs;
		public string m_kSaveFolder;
		public UnityEngine.Events.UnityAction<bool , string , long> m_kOnResponse;

		private string m_strKey;
		private JSONClass m_kDownloadedFilesInfo;
		private long m_iTotalDownloaded;

		public BunchOfFilesToDownload()
		{
		    m_kFileURLs = new List<string>();
			m_strKey = string.Empty;
			m_kSaveFolder = string.Empty;
			m_kOnResponse = null;
				
			m_kDownloadedFilesInfo = null;
			m_iTotalDownloaded = 0;
		}

		/// <summary>
		/// Each call replaces the summary; strKey becomes its top-level key, and the URLs are
		/// appended to those already pending.
		/// </summary>
		public void AddFilesToDownload(string strKey, ref List<string> strURLs)
		{
			m_strKey = strKey;
			m_kFileURLs.AddRange(strURLs);

			m_kDownloadedFilesInfo = new JSONClass ();
			m_kDownloadedFilesInfo[m_strKey] = new JSONArray();
		}

		public void Process()
		{
			DownloadNextFile();
		}

		private void DownloadNextFile()
		{
			if (m_kFileURLs.Count > 0)
			{
				// The file-name part of the URL is both the saved name and the key passed back as
				// strFilename; for example, ".../a.png" with folder "f" is saved to "f/a.png".
				string strFile = System.IO.Path.GetFileName(m_kFileURLs[0]);
				string strSaveFile = m_kSaveFolder + @"/" + strFile;

				NetworkManager.SharedInstance.DownloadFile(strFile, m_kFileURLs[0], strSaveFile, Internal_OnResponse);
			}
		}

		private void Internal_OnResponse(bool bDownloadFailed, string strFilename, long iFileSize)
		{
			Debug.Log("OnDownloadedFile failed: " + bDownloadFailed + "   File: " + strFilename + "   Size: " + iFileSize);

			JSONClass fileInfo = new JSONClass();
			fileInfo["filename"] = strFilename;
			fileInfo["fileSize"].AsLong = iFileSize;
			fileInfo["bDownloadFailed"].AsBool = bDownloadFailed;
			m_kDownloadedFilesInfo[m_strKey].Add(fileInfo);

			// A size of -1 means no progress was reported and is left out of the total; sizes 100,
			// -1 and 50 add up to 150.
			if (iFileSize != -1)
			{
				m_iTotalDownloaded += iFileSize;
			}
			
			m_kFileURLs.RemoveAt(0);
			
			// After a failure the remaining URLs are not tried, and the failed flag passed on is
			// the one for the last file.
			if (m_kFileURLs.Count == 0 || bDownloadFailed == true)
			{
				if (m_kOnResponse != null)
				{
					m_kOnResponse(bDownloadFailed, m_kDownloadedFilesInfo.ToString(), m_iTotalDownloaded);
				}

				NetworkManager.SharedInstance.m_kCurrentBunchOfFiles.Remove(this);
			}
			else
			{
				DownloadNextFile();
			}
		}
	}
	
	private List<BunchOfFilesToDownload> m_kCurrentBunchOfFiles = new List<BunchOfFilesToDownload>();

	/// <summary>
	/// DownloadFile only queues the first file and Update starts it later, so when this runs on the
	/// main thread the bunch is in the list before any callback can remove it.
	/// </summary>
	public void DownloadBunchOfFiles(string strKey, ref List<string> strURLs, string strSaveFolder, UnityEngine.Events.UnityAction<bool , string , long> pOnResponse = null)
	{
		BunchOfFilesToDownload kNewBunchOfFiles = new BunchOfFilesToDownload();
		kNewBunchOfFiles.AddFilesToDownload(strKey, ref strURLs);
		kNewBunchOfFiles.m_kSaveFolder = strSaveFolder;
		kNewBunchOfFiles.m_kOnResponse = pOnResponse;
		kNewBunchOfFiles.Process();

		m_kCurrentBunchOfFiles.Add(kNewBunchOfFiles);
	}

	/// <summary>
	/// Encoding for the error endpoint is NONE, or SIMPLE when the settings asset's build
	/// environment value is at least 3. Each listed code is mapped to the callback, which replaces
	/// any earlier callback for that code; codes not listed are kept.
	/// </summary>
	public void RegistryErrorCodeCallBack(int[] kValidHTTPResponseCodes, OnResponse kCallback)
	{
		EntryPointProps kEntryPointProps;

		if (m_kEntryPointProps.ContainsKey(NETWORK_ERROR_RESPONSE_ENTRYPOINT))
		{
			kEntryPointProps = m_kEntryPointProps[NETWORK_ERROR_RESPONSE_ENTRYPOINT];
		}
		else
		{
			kEntryPointProps = new EntryPointProps();
			m_kEntryPointProps[NETWORK_ERROR_RESPONSE_ENTRYPOINT] = kEntryPointProps;
		}

		kEntryPointProps.m_eEncryptionType = EPacketEncryption.E_ENCRYPTION_NONE;
		// Resources.Load returns null when the asset is missing, and the encoding then stays NONE.
		CaletySettings caletySettings = Resources.Load<CaletySettings>("CaletySettings");
		if(caletySettings != null)
		{

			if(caletySettings.m_iBuildEnvironmentSelected >= 3)
			{
				kEntryPointProps.m_eEncryptionType = EPacketEncryption.E_ENCRYPTION_SIMPLE;
			}
		}
		
		foreach (int iRespCode in kValidHTTPResponseCodes) 
		{
			kEntryPointProps.m_kCallbacks[iRespCode] = kCallback;
		}
	}

	/// <summary>
	/// Each call replaces the encoding mode and merges the codes. Registering {200} with A and then
	/// {200, 409} with B leaves both codes mapped to B.
	/// </summary>
	public void RegistryEndPoint(string strEntryPoint, EPacketEncryption eEncryptionType, int[] kValidHTTPResponseCodes, OnResponse kCallback)
	{
		EntryPointProps kEntryPointProps;

		if (m_kEntryPointProps.ContainsKey(strEntryPoint))
		{
			kEntryPointProps = m_kEntryPointProps[strEntryPoint];
		}
		else
		{
			kEntryPointProps = new EntryPointProps();
			m_kEntryPointProps[strEntryPoint] = kEntryPointProps;
		}

		kEntryPointProps.m_eEncryptionType = eEncryptionType;

		foreach (int iRespCode in kValidHTTPResponseCodes) 
		{
			kEntryPointProps.m_kCallbacks[iRespCode] = kCallback;
		}	
	}

	/// <summary>
	/// Creates the endpoint with NONE encoding and no accepted codes if it does not exist yet; a
	/// later RegistryEndPoint call sets those.
	/// </summary>
	public void RegistryCmdToEndPoint(string strEntryPoint, string strCommand, OnResponse kCallback)
	{
		EntryPointProps kEntryPointProps;
		
		if (m_kEntryPointProps.ContainsKey(strEntryPoint))
		{
			kEntryPointProps = m_kEntryPointProps[strEntryPoint];
		}
		else
		{
			kEntryPointProps = new EntryPointProps();
			m_kEntryPointProps[strEntryPoint] = kEntryPointProps;
		}
		
		kEntryPointProps.m_kCommandResponses[strCommand] = kCallback;	
	}

	/// <summary>
	/// Returns null when either the endpoint or the command is not registered.
	/// </summary>
	public OnResponse GetRegisteredCmd(string strEntryPoint, string strCommand)
	{
		if (m_kEntryPointProps.ContainsKey(strEntryPoint) && m_kEntryPointProps[strEntryPoint].m_kCommandResponses.ContainsKey(strCommand))
		{
			return m_kEntryPointProps[strEntryPoint].m_kCommandResponses[strCommand];
		}

		return null;
	}

	/// <summary>
	/// Only one ping test can run at a time. A call made while one is running is ignored, and its
	/// callback is never called.
	/// </summary>
	public void MakePingTest(string strPingURL, Action<bool> kPingCallback)
	{
		if(m_kNetworkPingTester == null)
		{
			m_kNetworkPingTester = new PingTester(strPingURL,kPingCallback);
		}
	}

	/// <summary>
	/// Reads the JVM http.proxyHost and http.proxyPort properties and creates a proxy only when
	/// both are non-empty; int.Parse throws on a port that is not numeric.
	/// </summary>
	private WebProxy GetCurrentProxySettings()
	{
		WebProxy wp = null;
		AndroidJavaObject prop = new AndroidJavaObject("java.lang.System");
		string strProxyHost = prop.CallStatic<string>("getProperty", "http.proxyHost");
		string strProxyPort = prop.CallStatic<string>("getProperty", "http.proxyPort");

		if(!string.IsNullOrEmpty(strProxyHost) && !string.IsNullOrEmpty(strProxyPort))
		{
			wp = new WebProxy(strProxyHost, int.Parse(strProxyPort));
		}

		Debug.Log("strProxyHost: "+strProxyHost);
		Debug.Log("strProxyPort: "+strProxyPort);
		Debug.Log("proxy: "+wp);

		if(wp != null)
		{
			Debug.Log("Using proxy: " + wp.Address);
		}
	    return wp;
	}

	public bool IsNetworkProblemReportingNeeded()
	{
		return m_bReportNetworkProblem;
	}

	public bool IsServerDownReportingNeeded()
	{
		return m_bReportServerDown;
	}

	/// <summary>
	/// Lets the worker send again and arms the recovery notice for the next accepted response.
	/// </summary>
	public void ReportServerDownShouldBeSolved()
	{
		m_bReportServerDown = false;
		m_bReportServerDownWasRestarted = true;
	}

	public AESEncryptionVault GetCryptoKey()
	{
		return m_kCryptoKey;
	}

	/// <summary>
	/// True from when the worker picks a request until Update handles an OK result or a server-down
	/// failure. It stays true across ordinary retries, because a failure without a server-down
	/// report keeps the same current request.
	/// </summary>
	public bool IsWaitingForCommandResponse()
	{
		return m_pCurrentRequestBeingProcessed != null;
	}

	/// <summary>
	/// Runs before Start, so the lists, timers and mutex exist before the worker thread is
	/// launched.
	/// </summary>
	void Awake() 
	{
		m_kPendingNetworkRequests = new List<NetworkRequest>();
		m_kPendingNetworkDownloads = new List<NetworkRequest>();

		m_iNetworkProblemCounter = 0;

		m_kNetworkRequestRetryTimer = new DeltaTimer (true);
		m_kNetworkDownloadRetryTimer = new DeltaTimer (true);

		m_bReportServerDown = false;
		m_bReportNetworkProblem = false;
		m_bNetworkPaused = false;

		m_kNetworkRequestsThread = new Thread(new ThreadStart(NetworkRequestsThreadWorker));
		m_kNetworkRequestsMutex = new Mutex();

		// Allows at most 4 concurrent connections per host and sends POST bodies without waiting
		// for a 100-Continue reply.
		ServicePointManager.DefaultConnectionLimit = 4;
		ServicePointManager.Expect100Continue = false;
		
		m_kCurrentProxySettings = GetCurrentProxySettings();

		m_fLastUpdateTime = Time.time;
	}

	void Start()
	{
		m_kNetworkRequestsThread.Start();
	}

	void OnApplicationQuit() 
	{
		// Abort raises ThreadAbortException in the worker, whose catch ends the loop without
		// logging it.
		m_kNetworkRequestsThread.Abort();
	}

	/// <summary>
	/// Main-thread half of the pipeline. It raises the recovery notice and polls the ping test,
	/// then, under the mutex, handles a finished upload and advances the download queue. Callbacks
	/// and listeners run while the mutex is held.
	/// </summary>
	void Update()
	{
		if (m_bNeedToReportAboutNetworkRecovery)
		{
			if(GameSessionManager.SharedInstance.GetListener() != null)
			{
				GameSessionManager.SharedInstance.GetListener().onShowLostConnectionRecovery();
			}
			m_bNeedToReportAboutNetworkRecovery = false;
		}

		if(m_kNetworkPingTester != null)
		{
			bool complete = m_kNetworkPingTester.Update();

			//Did it worked?
			if(complete)
			{
				m_kNetworkPingTester.m_kCallback(true);
				m_kNetworkPingTester = null;
			}
			//Its fail?
			else if(m_kNetworkPingTester.m_iTries == PingTester.c_iMaxPingRetries)
			{
				// PingTester stops counting at c_iMaxPingRetries, so reaching it means every ping
				// ran out of time without finishing.
				m_kNetworkPingTester.m_kCallback(false);
				m_kNetworkPingTester = null;
			}
		}

		// Updated before results are handled, so the latency of a finished request is measured
		// against this frame's time.
		m_fLastUpdateTime = Time.time;

		if (!m_bNetworkPaused)
		{
			bool bFoundProcess = false;
			// Check for items in queue
			
			if (m_kNetworkRequestsMutex.WaitOne())
			{
				if(m_pCurrentRequestBeingProcessed != null)
				{
					if(m_pCurrentRequestBeingProcessed.m_eProcessRequestResult != NetworkResult.NETWORK_RESULT_UNKNOWN)
					{
						switch(m_pCurrentRequestBeingProcessed.m_eProcessRequestResult)
						{
						// The head of the queue is the finished request. Its callback is looked up
						// by status code on its current endpoint, which may be the error endpoint,
						// and every listener gets the code as well.
						case NetworkResult.NETWORK_RESULT_OK:
							m_kPendingNetworkRequests.RemoveAt(0);
							NetworkRequest kRequest = m_pCurrentRequestBeingProcessed;
							m_pCurrentRequestBeingProcessed = null;

							AddLatencyEntry(kRequest.m_fSentAt);

							// We got an OK response, lets check its a registered action
							OnResponse pOnResponse;

							if(m_kEntryPointProps.ContainsKey(kRequest.m_strEndPoint))
							{
								if(m_kEntryPointProps[kRequest.m_strEndPoint].m_kCallbacks.TryGetValue(kRequest.m_kServerResponse.m_iResponseCode, out pOnResponse))
								{
									pOnResponse(kRequest.m_kServerResponse.m_strBody, kRequest.m_strURL, kRequest.m_kServerResponse.m_iResponseCode);
								}
							}

							foreach (NetworkResponseListenerBase entry in m_NetworkListeners)
							{
								if(entry != null)
								{
									entry.OnResponseReceived(kRequest.m_kServerResponse.m_iResponseCode);
								}
							}

							break;
						// Resetting the result to UNKNOWN, with the sent flag already false, makes
						// the worker send the request again.
						case NetworkResult.NETWORK_RESULT_CANCELLED:
							Debug.Log ("Network Request cancelled.");
							m_pCurrentRequestBeingProcessed.m_eProcessRequestResult = NetworkResult.NETWORK_RESULT_UNKNOWN;
							break;
						case NetworkResult.NETWORK_RESULT_FAILED:
							Debug.Log ("Network Request failed: status: " + m_pCurrentRequestBeingProcessed.m_kServerResponse.m_iResponseCode);

							// The request is reset. The first callback of its endpoint, in
							// dictionary order rather than by code, is called with body "{}" and
							// code 401; if the endpoint has none, the first error-endpoint
							// callback is used. A false return drops the request and clears the
							// server-down report; otherwise the report stays until
							// ReportServerDownShouldBeSolved. The failure counter is reset either
							// way.
							if (m_bReportServerDown)
							{
								bool bErrorCallbackFound = false;
								bool bPendingRequestNeedsToBeSentAgain = true;

								NetworkRequest kPendingRequestFromCriticalError = m_pCurrentRequestBeingProcessed;
								kPendingRequestFromCriticalError.m_bRequestSent = false;
								kPendingRequestFromCriticalError.m_eProcessRequestResult = NetworkResult.NETWORK_RESULT_UNKNOWN;
								m_pCurrentRequestBeingProcessed = null;

								if (m_kEntryPointProps.ContainsKey(kPendingRequestFromCriticalError.m_strEndPoint) && m_kEntryPointProps[kPendingRequestFromCriticalError.m_strEndPoint].m_kCallbacks.Count > 0)
								{
									var enumerator = m_kEntryPointProps[kPendingRequestFromCriticalError.m_strEndPoint].m_kCallbacks.Values.GetEnumerator();
									
									if (enumerator.MoveNext())
									{
										// trigger error callback
										bPendingRequestNeedsToBeSentAgain = enumerator.Current(@"{}", kPendingRequestFromCriticalError.m_strURL, 401);	// making up a response code that isnt in the error list
									}

									bErrorCallbackFound = true;
								}

								if (bErrorCallbackFound == false)
								{
									if (m_kEntryPointProps.ContainsKey(NETWORK_ERROR_RESPONSE_ENTRYPOINT))
									{
										var enumerator = m_kEntryPointProps[NETWORK_ERROR_RESPONSE_ENTRYPOINT].m_kCallbacks.Values.GetEnumerator();

										if (enumerator.MoveNext())
										{
											// trigger error callback
											bPendingRequestNeedsToBeSentAgain = enumerator.Current(@"{}", kPendingRequestFromCriticalError.m_strURL, 401);	// making up a response code that isnt in the error list
										}
									}
								}

								if (bPendingRequestNeedsToBeSentAgain == false)
								{
									m_kPendingNetworkRequests.RemoveAt(0);
									m_bReportServerDown = false;
								}

								m_bReportNetworkProblem = false;
								m_iNetworkProblemCounter = 0;
							}
							else
							{
								// Before the server-down threshold, the request stays current and
								// is resent once the retry timer finishes.
								m_pCurrentRequestBeingProcessed.m_eProcessRequestResult = NetworkResult.NETWORK_RESULT_UNKNOWN;
							}
							
							break;
						}
					}
				}

				// Whatever the outcome, a finished download is removed from the queue, so
				// downloads are never retried.
				if(m_pCurrentDownloadBeingProcessed != null)
				{
					if(m_pCurrentDownloadBeingProcessed.m_eProcessRequestResult != NetworkResult.NETWORK_RESULT_UNKNOWN)
					{
						switch(m_pCurrentDownloadBeingProcessed.m_eProcessRequestResult)
						{
							case NetworkResult.NETWORK_RESULT_OK:
								m_kPendingNetworkDownloads.RemoveAt(0);
								Debug.Log ("Network Download succeed.");
								break;
							case NetworkResult.NETWORK_RESULT_CANCELLED:
								Debug.Log ("Network Download cancelled.");
								m_kPendingNetworkDownloads.RemoveAt(0);
								break;
							case NetworkResult.NETWORK_RESULT_FAILED:
								Debug.Log ("Network Download failed.");
								m_kPendingNetworkDownloads.RemoveAt(0);
								break;
						}
						m_pCurrentDownloadBeingProcessed = null;
					}
				}
				else
				{
					if (m_kPendingNetworkDownloads.Count > 0)
					{
						NetworkRequest kRequest = m_kPendingNetworkDownloads[0];
						if (kRequest.m_eProcessRequestResult == NetworkResult.NETWORK_RESULT_OK)
						{
							m_kPendingNetworkDownloads.RemoveAt(0);
						}
						else
						{
							bool bFinishedTimer = false;

							if (m_kNetworkDownloadRetryTimer.IsFinished())
							{
								bFinishedTimer = true;
							}

							// Same pick rule as the worker uses for uploads: no result yet, not
							// marked sent, and the download retry timer has finished.
							if (kRequest.m_eProcessRequestResult == NetworkResult.NETWORK_RESULT_UNKNOWN && !kRequest.m_bRequestSent && bFinishedTimer)
							{
								m_pCurrentDownloadBeingProcessed = kRequest;
								bFoundProcess = true;
							}
						}
					}

					if (bFoundProcess)
					{
						m_pCurrentDownloadBeingProcessed.m_bRequestSent = true;

						// Called with the mutex held; the asynchronous start returns at once.
						DownloadFile_Internal(m_pCurrentDownloadBeingProcessed.m_strKey, m_pCurrentDownloadBeingProcessed.m_strURL, m_pCurrentDownloadBeingProcessed.m_strSaveFile);
					}
				}
			
				m_kNetworkRequestsMutex.ReleaseMutex();
			}
		}
	}

	/// <summary>
	/// Keeps the 10 most recent round-trip times in seconds, dropping the oldest first.
	/// </summary>
	public void AddLatencyEntry(float sentAt)
	{
		m_kLatencyList.Add((m_fLastUpdateTime - sentAt));	// In seconds
		
		while(m_kLatencyList.Count > 10)
		{
			m_kLatencyList.RemoveAt(0);
		}
	}

	public float GetLatencyAverageDuration()
	{
		float sum = 0;
		for(int i = 0; i < m_kLatencyList.Count; i ++)
		{
			sum+= m_kLatencyList[i];
		}

		// Returns 0 when the list is empty, so there is no division by zero; entries of 0.2 and
		// 0.4 give 0.3.
		return m_kLatencyList.Count>0?(sum/((float)m_kLatencyList.Count)):0;
	}

	public float GetLatencyLastEntryDuration()
	{
		if(m_kLatencyList.Count > 0)
		{
			return m_kLatencyList[m_kLatencyList.Count -1];
		}
		return 0;
	}

	/// <summary>
	/// Wraps Unity's Ping, which NetworkManager.Update polls. It sends up to c_iMaxPingRetries
	/// pings, one per second, and reports completion as soon as the current ping's isDone is true.
	/// If five one-second intervals pass without that, m_iTries reaches the limit, no new ping is
	/// started and Update keeps returning false, which NetworkManager treats as failure.
	/// </summary>
	private class PingTester
	{
		public System.Action<bool> m_kCallback;
		public int m_iTries;
		
		public const int c_iMaxPingRetries = 5;
		private const float c_iTimeBetweenPings = 1000f;				//1 second
		
		private Ping m_kPingTester;
		private DeltaTimer m_kPingTimer;
		private string m_strIPToPing;
		
		public PingTester(string strPingURL, System.Action<bool> kCallback)
		{
			m_strIPToPing = strPingURL;
			m_kCallback = kCallback;
			
			m_kPingTimer = new DeltaTimer(false);
			m_iTries = 0;
			m_kPingTester = null;		//will init the ping on update
		}
		
		public bool Update()
		{
			bool complete = false;
			
			//Only try to ping for X times. After that, return as a fail.
			if(m_iTries < c_iMaxPingRetries)
			{
				//If the tester is not initialized yet, instantiate the Ping and initialize the timer too.
				if(m_kPingTester == null)
				{
					m_kPingTester = new Ping(m_strIPToPing);
					m_kPingTimer.Start(c_iTimeBetweenPings,false);
					Debug.Log("Trying Ping n. "+(m_iTries+1)+" to "+m_strIPToPing);
				}
				else //If it passed the requested time interval since the last test, send out a ping again
				if(m_kPingTimer.IsFinished())
				{
					// The try count rises only when a ping's interval has run out, so m_iTries
					// reaches c_iMaxPingRetries after the last interval passes.
					m_iTries++;
					if(m_iTries < c_iMaxPingRetries)
					{
						m_kPingTester = new Ping(m_strIPToPing);
						m_kPingTimer.Start(c_iTimeBetweenPings,false);
						Debug.Log("Trying Ping n. "+(m_iTries+1)+" to "+m_strIPToPing);
					}
				}
				
				//Was either tried to ping enough timers
				if(m_iTries < c_iMaxPingRetries && m_kPingTester != null)
				{
					if(m_kPingTester.isDone)
					{
						complete = true;
					}
				}
			}
			
			//return complete in either case of success or fail
			return complete;
		}
	}
	
} // class NetworkManager
