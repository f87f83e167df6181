using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Records tracking events for the analytics service, which is not rebuilt: where an event would
/// be sent it is written to the Debug log. Events are kept in a log saved in PlayerPrefs until
/// they can be sent, that is while the game is logged in; entries older than
/// m_iMaxCachedLoggedDays are dropped. Only events named in the JSON config file are tracked.
/// </summary>
public class TrackingManager
{
	public enum ETrackPlatform
	{
		E_TRACK_PLATFORM_ONLINE
	}

	public class TrackingConfig
	{
		public ETrackPlatform m_eTrackPlatform;
		public string m_strJSONConfigFilePath;
		public string m_strStartSessionEventName;
		public string m_strEndSessionEventName;
		public string m_strMergeAccountEventName;
		public string m_strClientVersion;
		public string m_strTrackingID;
		public int m_iSessionNumber;
		public int m_iMaxCachedLoggedDays;
	}

	public class TrackingEvent
	{
		public string m_strName;
		public JSONClass m_kParameters = new JSONClass();

		public TrackingEvent(string strName)
		{
			m_strName = strName;
		}

		/// <summary>
		/// Numbers and booleans keep their JSON type; anything else is stored as text.
		/// </summary>
		public void SetParameterValue<T>(string strName, T kValue)
		{
			object kObject = kValue;
			if (kObject is bool) m_kParameters[strName] = new JSONData((bool)kObject);
			else if (kObject is int) m_kParameters[strName] = new JSONData((int)kObject);
			else if (kObject is float) m_kParameters[strName] = new JSONData((float)kObject);
			else if (kObject is double) m_kParameters[strName] = new JSONData((double)kObject);
			else m_kParameters[strName] = new JSONData(kObject == null ? string.Empty : Convert.ToString(kObject, CultureInfo.InvariantCulture));
		}
	}

	private static readonly string KEY_LOGS = "TrackingManager.Logs";

	public static TrackingManager s_pInstance = null;

	private TrackingConfig m_kConfig = null;
	private HashSet<string> m_kEventNames = new HashSet<string>();
	private JSONArray m_kLogs = null;
	private JSONClass m_kPreviousMerge = null;

	public static TrackingManager SharedInstance
	{
		get
		{
			if (s_pInstance == null)
			{
				s_pInstance = new TrackingManager();
			}
			return s_pInstance;
		}
	}

	/// <summary>
	/// Can be called again (after a merge) to start over with a new ID and session. A merge stored
	/// with StorePreviousMergeInfo is then reported with the merge event.
	/// </summary>
	public void Initialise(ref TrackingConfig kConfig)
	{
		m_kConfig = kConfig;
		m_kEventNames.Clear();
		TextAsset kFile = Resources.Load<TextAsset>(kConfig.m_strJSONConfigFilePath);
		if (kFile == null)
		{
			Debug.LogError("TrackingManager: missing config " + kConfig.m_strJSONConfigFilePath);
		}
		else
		{
			JSONArray kEvents = JSONNode.Parse(kFile.text)["events"].AsArray;
			for (int i = 0; kEvents != null && i < kEvents.Count; ++i)
			{
				m_kEventNames.Add(kEvents[i].Value);
			}
		}

		m_kLogs = JSONNode.Parse(PlayerPrefs.GetString(KEY_LOGS, "[]")).AsArray ?? new JSONArray();

		if (m_kPreviousMerge != null)
		{
			TrackingEvent kEvent = GetNewTrackingEvent(kConfig.m_strMergeAccountEventName, true);
			if (kEvent != null)
			{
				kEvent.m_kParameters["previous"] = m_kPreviousMerge;
				SendEvent(kEvent);
			}
			m_kPreviousMerge = null;
		}
		FlushLogs();
	}

	/// <summary>
	/// Null before Initialise and for events the config does not name. With bAddCommonParams the
	/// event carries the tracking ID, session number and client version.
	/// </summary>
	public TrackingEvent GetNewTrackingEvent(string strName, bool bAddCommonParams)
	{
		if (m_kConfig == null || !m_kEventNames.Contains(strName))
		{
			return null;
		}
		TrackingEvent kEvent = new TrackingEvent(strName);
		if (bAddCommonParams)
		{
			kEvent.SetParameterValue<string>("Tracking_ID", m_kConfig.m_strTrackingID);
			kEvent.SetParameterValue<int>("Session_Number", m_kConfig.m_iSessionNumber);
			kEvent.SetParameterValue<string>("Client_Version", m_kConfig.m_strClientVersion);
		}
		return kEvent;
	}

	public void SendEvent(TrackingEvent kEvent)
	{
		if (m_kConfig == null || kEvent == null)
		{
			return;
		}
		JSONClass kEntry = new JSONClass();
		kEntry["name"] = kEvent.m_strName;
		kEntry["time"] = new JSONData(TimeUtils.NowDouble());
		kEntry["params"] = kEvent.m_kParameters;
		m_kLogs.Add(kEntry);
		FlushLogs();
	}

	/// <summary>
	/// Keeps the current ID and session, to be reported once the merged account is initialised.
	/// </summary>
	public void StorePreviousMergeInfo(GameSessionManager.EMergeType eMergeType)
	{
		m_kPreviousMerge = new JSONClass();
		m_kPreviousMerge["mergeType"] = eMergeType.ToString();
		if (m_kConfig != null)
		{
			m_kPreviousMerge["trackingID"] = m_kConfig.m_strTrackingID;
			m_kPreviousMerge["sessionNumber"] = new JSONData(m_kConfig.m_iSessionNumber);
		}
	}

	public void DiscardAllCurrentTrackingLogs()
	{
		m_kLogs = new JSONArray();
		PlayerPrefs.SetString(KEY_LOGS, m_kLogs.ToString());
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Writes the whole log to the Debug log when logged in, otherwise saves it for later.
	/// </summary>
	private void FlushLogs()
	{
		double dOldest = TimeUtils.NowDouble() - m_kConfig.m_iMaxCachedLoggedDays * 86400.0;
		bool bCanSend = ManagerGameFlow.getThis().IsLogged;
		JSONArray kKept = new JSONArray();
		for (int i = 0; i < m_kLogs.Count; ++i)
		{
			JSONNode kEntry = m_kLogs[i];
			if (kEntry["time"].AsDouble < dOldest)
			{
				continue;
			}
			if (bCanSend)
			{
				Debug.Log("TrackingManager: " + kEntry.ToString());
			}
			else
			{
				kKept.Add(kEntry);
			}
		}
		m_kLogs = kKept;
		PlayerPrefs.SetString(KEY_LOGS, m_kLogs.ToString());
		PlayerPrefs.Save();
	}
}
