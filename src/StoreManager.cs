/*
 * Wraps a native store plugin through P/Invoke and turns its JSON events into product data, a
 * queue of purchases to verify, and callbacks on registered listeners. Initialise starts the
 * native store and registers the verification endpoint with the network layer. Update then pumps
 * the native store and, once the session is logged in, sends queued purchases to the server one at
 * a time. OnVerifyPurchaseResponse settles each verification by consuming the purchase, reporting
 * success or failure, or requeuing it behind a retry timer. Shop readiness needs both the native
 * initialisation event and a first non-empty product list.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class StoreManager : MonoBehaviour {

	/// <summary>
	/// Duration handed to the retry timer after an internal-server-error or service-unavailable
	/// response. Update sends no verification until that timer reports finished.
	/// </summary>
	public static float TIME_BETWEEN_VERIFICATION_RETRIES = 60000f;

	static private readonly string VERIFY_ENDPOINT = "/api/googlePayment/apply";

	static private StoreManager s_pInstance;
	
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)]
	static private extern void Store_Initialise(
		[In] string[] kStoreSKUs,
		int iNumStoreSKUs
		);
	
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)]
	static private extern void Store_Update();

	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)]
	static private extern void Store_RequestProduct(
		[In] string kProductSKU
		);
	
	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)]
	static private extern void Store_ConsumeProduct(
		[In] string kProductData,
		[In] string signature
		);

	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)]
	static private extern bool Store_CanMakePayments();

	[DllImport("Calety", CallingConvention = CallingConvention.Cdecl)]
	static private extern void Store_onReceivedPublicKey(
		[In] string strPublicKey);


	private List<StoreListenerBase> m_kStoreListeners = new List<StoreListenerBase>();
	
	private bool m_bInitialised;
	private bool m_bInitialising;
	
	private bool m_bShopReady;

	/// <summary>
	/// Purchases reported by the native store and waiting to be sent, in arrival order.
	/// m_kPendingTransactionBeingVerified holds the one in flight, and while it is set no other is
	/// sent.
	/// </summary>
	private List<JSONNode> m_kPendingTransactions = new List<JSONNode>();	
	private JSONNode m_kPendingTransactionBeingVerified = null;
	
	/// <summary>
	/// When true, queued purchases skip the server and are handled as a 200 response.
	/// </summary>
	private bool m_bAvoidVerification = false;
	
	private Dictionary<string, StoreProduct> m_kStoreProducts = new Dictionary<string, StoreProduct>();
	
	
	private DeltaTimer m_kStorePendingVerificationRequestRetryTimer;
	public class StoreProduct {
		public string	m_strSKU;
		public string	m_strLocalisedPrice;
		public string	m_strCurrencySymbol;
		public string	m_strCurrencyCode;
		public float		m_fPrice;
		public float		m_fLocalisedPriceValue;
		public bool		m_bIsConsumable;
	};
	
	/// <summary>
	/// Listeners override only the callbacks they need; the base versions do nothing.
	/// </summary>
	public class StoreListenerBase
	{
		public virtual void onPurchaseCompleted(string sku, JSONNode kReceiptJSON) {}
		public virtual void onPurchaseCancelled(string sku, string strTransactionID) {}
		public virtual void onPurchaseFailed(string sku, string strTransactionID) {}
		public virtual void onStoreIsReady() {}
	}
		
	public static StoreManager SharedInstance {
		get {
			if(s_pInstance == null)
			{
				s_pInstance = GameContext.AddMainComponent<StoreManager>();
			}
			
			return s_pInstance;
		}
	}

	public void onReceivedPublicKey(string strPublicKey) 
	{
		Store_onReceivedPublicKey(strPublicKey);
	}

	public void onNativeEventStore(string strJSONEvent)
	{
		// Events carry EVENT_NAME and, apart from StoreInitialisationFinished, an EVENT_PARAMS
		// object. A null name or an unknown event is ignored.
		JSONNode pEventJSON = JSONNode.Parse(strJSONEvent);

		if (pEventJSON != null)			
		{
			string eventName;
			eventName = (string)pEventJSON["EVENT_NAME"];

			if( eventName != null )
			switch (eventName)
			{
				case "StoreInitialisationFinished":
				{
					m_bInitialising = false;
					m_bInitialised = true;
					break;
				}			
				
				default: 
				{
					JSONNode eventParams = pEventJSON["EVENT_PARAMS"];
									
					switch (eventName)
					{
						
						case "StoreVerifyPurchase":	
						{
							Debug.Log("Adding a transaction to verify = " + pEventJSON["EVENT_PARAMS"].ToString());
							m_kPendingTransactions.Add(eventParams);
							break;						
						}
					
						case "StoreGetProducts": 
						{
							// Only the first product list after Initialise is taken; later lists
							// are ignored until Initialise clears m_bShopReady. An empty list
							// leaves the shop not ready and fires no listener.
							if(!m_bShopReady)
							{
								m_kStoreProducts.Clear();
							
								JSONArray jsonProductsArray = eventParams["products"].AsArray;
		
								if(jsonProductsArray.Count > 0)
								{
									for(int i=0;i<jsonProductsArray.Count;i++){
								
										JSONNode jsonProduct = jsonProductsArray[i];
									
										if(jsonProduct != null)
										{								
											StoreProduct kProduct = new StoreProduct();
									
											kProduct.m_strSKU = (string)jsonProduct[(string)"sku"];
									
											kProduct.m_strLocalisedPrice = StringUtils.DecodeEncodedNonAsciiCharacters((string)jsonProduct[(string)"localisedPriceStr"]);
											kProduct.m_strCurrencySymbol = StringUtils.DecodeEncodedNonAsciiCharacters((string)jsonProduct[(string)"currencySymbol"]);
		
											kProduct.m_strCurrencyCode= (string)jsonProduct[(string)"currencyCode"];
									
											// Prices are rounded to two decimals before narrowing
											// to float, e.g. 1.2349 becomes 1.23.
											kProduct.m_fPrice = (float)(System.Math.Round (jsonProduct[(string)"price"].AsDouble , 2));
											kProduct.m_fLocalisedPriceValue = (float)(System.Math.Round (jsonProduct[(string)"localisedPrice"].AsDouble , 2));

											kProduct.m_bIsConsumable = jsonProduct[(string)"localisedPrice"].AsBool;
									
											// Keyed by SKU, so a repeated SKU keeps the last
											// entry.
											m_kStoreProducts[kProduct.m_strSKU] = kProduct;
									
										}	
								
									}
								
									m_bShopReady = true;
								
									foreach(StoreListenerBase kListener in m_kStoreListeners)
									{
										kListener.onStoreIsReady();	//Called even if we have already send it into the past
									}							
								
								}
								
							}
							
							break;
						}
										
						case "StoreTransactionFinished":			
						{
							//onPurchaseCompleted
							
							JSONNode receipt = JSONNode.Parse((string)eventParams["receipt"]);

							foreach(StoreListenerBase kListener in m_kStoreListeners)
							{
								kListener.onPurchaseCompleted((string)eventParams["sku"], receipt);		
							}
						
							break;
						}
						
						case "StoreTransactionCancelled":		
						{
							foreach(StoreListenerBase kListener in m_kStoreListeners)
							{
								kListener.onPurchaseCancelled((string)eventParams["sku"], (string)eventParams["transactionID"]);
							}
														
							break;
						}
						
						case "StoreTransactionFailed":		
						{
							foreach(StoreListenerBase kListener in m_kStoreListeners)
							{
								kListener.onPurchaseFailed((string)eventParams["sku"], (string)eventParams["transactionID"]);																					
							}
							
							break;
						}					
					}
					
					break;
				}
			}
		}
	}		

	/// <summary>
	/// Turns each backslash-quote into a plain quote, then, if the text starts with a quote, drops
	/// its first and last characters. For example, "{\"id\":1}" (quotes included) becomes {"id":1}.
	/// </summary>
	public static string ParseJSONString(string strJSON)
	{
		strJSON = strJSON.Replace("\\\"","\"");
				
		if(strJSON.IndexOf("\"")==0)
		{
			strJSON = strJSON.Substring(1, strJSON.Length-2);
		}

		return strJSON;
	}
	
	/// <summary>
	/// Resets shop readiness so the next product list is accepted. With no SKUs the native store is
	/// not started, yet m_bInitialising is still set, so Update keeps calling Store_Update. The
	/// endpoint is registered with the listed response codes and OnVerifyPurchaseResponse as its
	/// handler.
	/// </summary>
	public void Initialise(ref string[] kStoreSKUs, bool bAvoidVerification = false)
	{
		Debug.Log("StoreManager Initialise: " + kStoreSKUs.Length);
		
		m_bAvoidVerification = bAvoidVerification;
		
		m_bShopReady = false;
		m_bInitialising = true;
		
		if(kStoreSKUs.Length > 0)
		{
			Store_Initialise(kStoreSKUs, kStoreSKUs.Length);		
		}
	
		NetworkManager.SharedInstance.RegistryEndPoint(VERIFY_ENDPOINT, 
			NetworkManager.EPacketEncryption.E_ENCRYPTION_NONE, 
			new int[]{
						(int)NetworkManager.EPacketRespondCodes.EPacketRespondCode_RequestSucceeded, 
						(int)NetworkManager.EPacketRespondCodes.EPacketRespondCode_BadRequest, 
						(int)NetworkManager.EPacketRespondCodes.EPacketRespondCode_Unauthorized, 
						(int)NetworkManager.EPacketRespondCodes.EPacketRespondCode_PaymentRequired, 
						(int)NetworkManager.EPacketRespondCodes.EPacketRespondCode_NotFound, 
						(int)NetworkManager.EPacketRespondCodes.EPacketRespondCode_NotAcceptable, 
						(int)NetworkManager.EPacketRespondCodes.EPacketRespondCode_Conflict, 
						(int)NetworkManager.EPacketRespondCodes.EPacketRespondCode_InternalServerError,
						(int)NetworkManager.EPacketRespondCodes.EPacketRespondCode_ServiceUnavailable
			}, OnVerifyPurchaseResponse);
		
	}
	
	public void RequestProduct(string strProductSKU)
	{
		Store_RequestProduct(strProductSKU);		
	}
	
	public void ConsumeOrDiscardProduct(string purchaseData, string signature)
	{
		Store_ConsumeProduct(purchaseData, signature);		
	}
	
	/// <summary>
	/// Duplicates are ignored, so each listener gets each callback once.
	/// </summary>
	public void AddListener(StoreListenerBase pListener)
	{
		if (!m_kStoreListeners.Contains(pListener))
		{			
			m_kStoreListeners.Add(pListener);
		}
	}

	public bool IsInitialised()
	{
		return m_bInitialised;
	}

	public bool IsShopReady()
	{
		return (m_bInitialised && m_bShopReady);
	}

	public bool CanMakePayments()
	{
		// The && short-circuits, so the native payment check only runs once the shop is ready.
		return (IsShopReady() && Store_CanMakePayments());
	}
	
	public StoreProduct GetStoreProduct(string strSKU)
	{
		// Returns null for a SKU not in the product list, including before the list has arrived.
		if(m_kStoreProducts.ContainsKey(strSKU))
		{
			return m_kStoreProducts[strSKU];
		}
		else
		{
			return null;
		}
	}
	
	void Awake()
	{
		m_bInitialised = m_bInitialising = false;
		
		m_kStorePendingVerificationRequestRetryTimer = new DeltaTimer(true);
	}
		
	void	Update()
	{
		// The native store is pumped from the moment Initialise is called, before its
		// initialisation event arrives.
		if(m_bInitialised || m_bInitialising)
		{
			Store_Update();
		}		
		
		if(IsInitialised())
		{
			// With verification on, the sent transaction stays in flight until the server answers,
			// so the loop ends after one send. With verification avoided, the response handler
			// runs at once and clears the in-flight entry, so the whole queue is drained in one
			// frame.
			while(m_kPendingTransactionBeingVerified == null && GameSessionManager.SharedInstance.IsLogged() && m_kPendingTransactions.Count > 0)
			{
				// While the retry timer is running, the loop stops and tries again next frame.
				if(m_kStorePendingVerificationRequestRetryTimer.IsFinished())
				{
					m_kPendingTransactionBeingVerified = m_kPendingTransactions[0];
					m_kPendingTransactions.RemoveAt(0);
													
					if(!m_bAvoidVerification)
					{
						Dictionary<string, string> dictionary = new Dictionary<string, string>();
						dictionary["uid"] = GameSessionManager.SharedInstance.GetUID();
						dictionary["token"] = GameSessionManager.SharedInstance.GetUserToken();

						dictionary["signature"] = (string)m_kPendingTransactionBeingVerified["signature"];
						
						// The request carries uid, token and signature as fields, and the raw
						// purchaseData as a separate argument.
						ServerManager.SharedInstance.SendCommand(VERIFY_ENDPOINT, dictionary, m_kPendingTransactionBeingVerified["purchaseData"].Value);
					}
					else
					{
						OnVerifyPurchaseResponse(string.Empty, string.Empty, 200);
					}
				}
				else
				{
					break;
				}
			}
		}
	}
		
	/// <summary>
	/// Runs with the in-flight transaction that Update set. It reads productId and orderId from the
	/// parsed purchaseData for the listener callbacks. It passes the unquoted purchaseData and its
	/// signature to the native consume call.
	/// </summary>
	private bool OnVerifyPurchaseResponse(string strBody, string strAction, int iCode)
	{
		string strPurchaseData = string.Empty;			
		string productId = string.Empty;
		string orderId = string.Empty;
		string signature = string.Empty;			

		Debug.Log("OnVerifyPurchaseResponse pendingTransaction is: "+m_kPendingTransactionBeingVerified.ToString());
		strPurchaseData = ParseJSONString(m_kPendingTransactionBeingVerified["purchaseData"].ToString());
		
		JSONNode receipt = null;
		
		receipt= JSONNode.Parse((string)m_kPendingTransactionBeingVerified["purchaseData"]);	
		productId = (string)receipt[(string)"productId"];
		orderId = (string)receipt[(string)"orderId"];					
		signature = string.Empty + (string)m_kPendingTransactionBeingVerified["signature"];
		
		switch (iCode)
		{
		// Server-side errors put the purchase back at the end of the queue, report failure and
		// start the retry timer. The purchase is then sent again after that delay without being
		// consumed.
		case (int)NetworkManager.EPacketRespondCodes.EPacketRespondCode_InternalServerError:
		case (int)NetworkManager.EPacketRespondCodes.EPacketRespondCode_ServiceUnavailable:	
			{				
				m_kPendingTransactions.Add(m_kPendingTransactionBeingVerified);
				
				foreach(StoreListenerBase kListener in m_kStoreListeners)
				{
					kListener.onPurchaseFailed(productId,orderId);
				}
					
				m_kStorePendingVerificationRequestRetryTimer.Start(TIME_BETWEEN_VERIFICATION_RETRIES, false);
									
				break;				
			}			
			
		// These responses are final: the purchase is consumed and failure is reported, with no
		// requeue.
		case (int)NetworkManager.EPacketRespondCodes.EPacketRespondCode_PaymentRequired:
		case (int)NetworkManager.EPacketRespondCodes.EPacketRespondCode_NotFound:
		case (int)NetworkManager.EPacketRespondCodes.EPacketRespondCode_NotAcceptable:
		case (int)NetworkManager.EPacketRespondCodes.EPacketRespondCode_Conflict:			
			{
				StoreManager.SharedInstance.ConsumeOrDiscardProduct(strPurchaseData, signature);				
				
				foreach(StoreListenerBase kListener in m_kStoreListeners)
				{
					kListener.onPurchaseFailed(productId,orderId);
				}
				
				break;				
			}
						
		// Consumes the purchase and reports completion with the parsed receipt.
		case (int)NetworkManager.EPacketRespondCodes.EPacketRespondCode_RequestSucceeded:
			{
				StoreManager.SharedInstance.ConsumeOrDiscardProduct(strPurchaseData, signature);
				
				foreach(StoreListenerBase kListener in m_kStoreListeners)
				{
					kListener.onPurchaseCompleted(productId, receipt);
				}
				
				break;				
			}
		}
			
		Debug.Log("Purchase with productId: "+productId+" verified with code "+iCode);
			
			
		// Any other code, such as BadRequest or Unauthorized, reaches here with no callback and no
		// requeue, so the purchase leaves the queue. Clearing the in-flight entry lets Update send
		// the next one.
		m_kPendingTransactionBeingVerified = null;
			
		return true;
	}
}
