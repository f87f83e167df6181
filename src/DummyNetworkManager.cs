/*
 * Network manager that can answer chosen endpoints locally instead of sending anything.
 * SetForcedResponse stores a status code and body per endpoint, UploadPacket delivers a stored
 * reply straight to the registered callback, and endpoints without one fall through to the base
 * NetworkManager upload.
 */
using UnityEngine;
using System.Collections.Generic;

public class DummyNetworkManager : NetworkManager 
{
	private class ForcedResponse
	{
		public int m_iResponseCode;
		public string m_strResponseBody;
	}
	
	private Dictionary<string, ForcedResponse> m_ForcedResponses = new Dictionary<string, ForcedResponse>();
	
	public void ResetResponses()
	{
		m_ForcedResponses.Clear();
	}
	
	public void SetForcedResponse(string strEndPoint, int responseCode, string responseJSON)
	{
		ForcedResponse fr = new ForcedResponse();
		fr.m_iResponseCode = responseCode;
		fr.m_strResponseBody = responseJSON;
		
		// Indexer assignment replaces an earlier forced reply for the same endpoint;
		// ResetResponses drops them all.
		m_ForcedResponses[strEndPoint] = fr;
	}
	
	public override void UploadPacket(string strEndPoint, string strURL, string strBody, ref Dictionary<string, string> kHeaders)
	{
		NetworkManager.OnResponse onResponseCallback;
		ForcedResponse fr;
		if (m_ForcedResponses.TryGetValue(strEndPoint, out fr))
		{
			// The endpoint's own handler for the forced code wins, then the shared network-error
			// entry point's handler; with neither, the reply is silently dropped. The body and
			// headers are never used here.
			if (m_kEntryPointProps[strEndPoint].m_kCallbacks.TryGetValue(fr.m_iResponseCode, out onResponseCallback))
			{
				onResponseCallback(fr.m_strResponseBody, strURL, fr.m_iResponseCode);
			}
			else if (m_kEntryPointProps[NetworkManager.NETWORK_ERROR_RESPONSE_ENTRYPOINT].m_kCallbacks.TryGetValue(fr.m_iResponseCode, out onResponseCallback))
			{
				onResponseCallback(fr.m_strResponseBody, strURL, fr.m_iResponseCode);
			}
		}
		else
		{
			base.UploadPacket(strEndPoint, strURL, strBody, ref kHeaders);
		}
	}
}
