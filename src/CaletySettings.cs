/*
 * Serializable asset of build and platform settings. Per-environment strings live in arrays
 * indexed by m_iBuildEnvironmentSelected. MakeSetup creates those arrays and the permission lists
 * whenever they are null, both on construction and in OnEnable. Clone builds a separate instance
 * with the same values. CheckAndroidManifestUpdateNeeded compares this object with another,
 * looking only at the selected environment and Android market. GetClientBuildVersion and
 * GetBundleID each pick a single value from those two selectors.
 */
using System.Collections.Generic;
using UnityEngine;

public class CaletySettings : ScriptableObject
{
	[SerializeField] public string m_strPVPProtoFile;
	/// <summary>
	/// Index into each per-environment array below. GetBundleID also uses m_strBundleDEV when this
	/// value is below 3.
	/// </summary>
	[SerializeField] public int m_iBuildEnvironmentSelected;
	[SerializeField] public string m_strBundleDEV;
	[SerializeField] public string m_strBundleSTAGEPROD;
	/// <summary>
	/// Each of these arrays holds one entry per build environment. MakeSetup sizes them to the
	/// number of names in CaletyConstants.eBuildEnvironments.
	/// </summary>
	[SerializeField] public string[] m_strLocalServerURL;
	[SerializeField] public string[] m_strLocalServerPort;
	[SerializeField] public string[] m_strLocalServerDomain;
	[SerializeField] public string[] m_strGameCenterAppGoogle;
	[SerializeField] public string[] m_strAndroidPublicKeysGoogle;
	[SerializeField] public string[] m_strAndroidServerClientIDs;
	[SerializeField] public string[] m_strGameCenterAppAmazon;
	[SerializeField] public string[] m_strAndroidPublicKeysAmazon;
	[SerializeField] public string m_strVersionIOS;
	[SerializeField] public string m_strVersionIOSCode;
	[SerializeField] public string m_strVersionAndroidGplay;
	[SerializeField] public string m_strVersionAndroidGplayCode;
	[SerializeField] public string m_strVersionAndroidAmazon;
	[SerializeField] public string m_strVersionAndroidAmazonCode;
	[SerializeField] public bool m_biOSBitcode;
	[SerializeField] public bool m_bDebugLibraries;
	/// <summary>
	/// Value 1 selects the m_strGameCenterAppAmazon and m_strAndroidPublicKeysAmazon pair. Any
	/// other value keeps the m_strGameCenterAppGoogle and m_strAndroidPublicKeysGoogle pair.
	/// GetClientBuildVersion returns a fixed string for values other than 0 and 1.
	/// </summary>
	[SerializeField] public int m_iAndroidMarketSelected;
	[SerializeField] public int m_iAndroidMinSDKVersion;
	[SerializeField] public int m_iAndroidTargetSDKVersion;
	[SerializeField] public bool m_bAndroidDebuggable;
	[SerializeField] public int m_iAndroidOrientationSelected;
	[SerializeField] public bool m_bAndroidSkipUnityPermissions;
	/// <summary>
	/// Permission lists are compared item by item and in order when checking for manifest changes.
	/// </summary>
	[SerializeField] public List<string> m_kAndroidNormalPermissions;
	[SerializeField] public List<string> m_kAndroidDangerousPermissions;
	[SerializeField] public string m_strFacebookAppID;
	[SerializeField] public string m_strFacebookDisplayName;
	[SerializeField] public bool m_bDontDeleteTrackingLogs;
	[SerializeField] public bool m_bAddFacebookSDK;
	[SerializeField] public bool m_bAddAdColonySDK;
	[SerializeField] public bool m_bAddChartBoostSDK;
	[SerializeField] public bool m_bAddFlurrySDK;
	[SerializeField] public bool m_bAddAppsFlyerSDK;

	//Should setup everything if not done yet
	public CaletySettings()
	{
		MakeSetup ();
	}

	/// <summary>
	/// The constructor and OnEnable both call MakeSetup. Because it only creates fields that are
	/// still null, running it again keeps any values already present.
	/// </summary>
	public void OnEnable()
	{
		MakeSetup ();
	}

	/// <summary>
	/// Example: if the enum has four names, each missing array becomes four null strings. An
	/// existing array is kept even when its length differs from the enum count.
	/// </summary>
	private void MakeSetup()
	{
		int iLength = System.Enum.GetNames (typeof(CaletyConstants.eBuildEnvironments)).Length;
		if (m_strLocalServerURL == null)
		{
			m_strLocalServerURL = new string[iLength];
		}
		if (m_strLocalServerPort == null)
		{
			m_strLocalServerPort = new string[iLength];
		}
		if (m_strLocalServerDomain == null)
		{
			m_strLocalServerDomain = new string[iLength];
		}

		if (m_strGameCenterAppGoogle == null)
		{
			m_strGameCenterAppGoogle = new string[iLength];
		}
		if (m_strAndroidPublicKeysGoogle == null)
		{
			m_strAndroidPublicKeysGoogle = new string[iLength];
		}
		if (m_strAndroidServerClientIDs == null)
		{
			m_strAndroidServerClientIDs = new string[iLength];
		}

		if (m_strGameCenterAppAmazon == null)
		{
			m_strGameCenterAppAmazon = new string[iLength];
		}
		if (m_strAndroidPublicKeysAmazon == null)
		{
			m_strAndroidPublicKeysAmazon = new string[iLength];
		}

		if (m_kAndroidNormalPermissions == null)
		{
			m_kAndroidNormalPermissions = new List<string>();
		}

		if (m_kAndroidDangerousPermissions == null)
		{
			m_kAndroidDangerousPermissions = new List<string>();
		}
	}
	
	//Create an exact copy of this class and return
	public CaletySettings Clone()
	{
		// CreateInstance runs the clone's constructor, so its arrays and lists already exist,
		// sized to the enum count. The loops below run over this instance's lengths. If an array
		// here is longer than that count, the copy throws IndexOutOfRangeException.
		CaletySettings kClone = (CaletySettings)ScriptableObject.CreateInstance (typeof(CaletySettings));

		kClone.m_strPVPProtoFile = m_strPVPProtoFile;
		kClone.m_iBuildEnvironmentSelected = m_iBuildEnvironmentSelected;
		kClone.m_strBundleDEV = m_strBundleDEV;
		kClone.m_strBundleSTAGEPROD = m_strBundleSTAGEPROD;

		for (int i = 0; i < m_strLocalServerURL.Length; ++i)
		{
			kClone.m_strLocalServerURL[i] = m_strLocalServerURL[i];
		}

		for (int i = 0; i < m_strLocalServerPort.Length; ++i)
		{
			kClone.m_strLocalServerPort[i] = m_strLocalServerPort[i];
		}

		for (int i = 0; i < m_strLocalServerDomain.Length; ++i)
		{
			kClone.m_strLocalServerDomain[i] = m_strLocalServerDomain[i];
		}

		for (int i = 0; i < m_strGameCenterAppGoogle.Length; ++i)
		{
			kClone.m_strGameCenterAppGoogle[i] = m_strGameCenterAppGoogle[i];
		}

		for (int i = 0; i < m_strAndroidPublicKeysGoogle.Length; ++i)
		{
			kClone.m_strAndroidPublicKeysGoogle[i] = m_strAndroidPublicKeysGoogle[i];
		}

		for (int i = 0; i < m_strAndroidServerClientIDs.Length; ++i)
		{
			kClone.m_strAndroidServerClientIDs[i] = m_strAndroidServerClientIDs[i];
		}

		for (int i = 0; i < m_strGameCenterAppAmazon.Length; ++i)
		{
			kClone.m_strGameCenterAppAmazon[i] = m_strGameCenterAppAmazon[i];
		}

		for (int i = 0; i < m_strAndroidPublicKeysAmazon.Length; ++i)
		{
			kClone.m_strAndroidPublicKeysAmazon[i] = m_strAndroidPublicKeysAmazon[i];
		}

		kClone.m_strVersionIOS = m_strVersionIOS;
		kClone.m_strVersionIOSCode = m_strVersionIOSCode;

		kClone.m_strVersionAndroidGplay = m_strVersionAndroidGplay;
		kClone.m_strVersionAndroidGplayCode = m_strVersionAndroidGplayCode;

		kClone.m_strVersionAndroidAmazon = m_strVersionAndroidAmazon;
		kClone.m_strVersionAndroidAmazonCode = m_strVersionAndroidAmazonCode;

		kClone.m_biOSBitcode = m_biOSBitcode;
		kClone.m_bDebugLibraries = m_bDebugLibraries;

		kClone.m_iAndroidMarketSelected = m_iAndroidMarketSelected;
		kClone.m_iAndroidMinSDKVersion = m_iAndroidMinSDKVersion;
		kClone.m_iAndroidTargetSDKVersion = m_iAndroidTargetSDKVersion;
		kClone.m_bAndroidDebuggable = m_bAndroidDebuggable;
		kClone.m_iAndroidOrientationSelected = m_iAndroidOrientationSelected;
		kClone.m_bAndroidSkipUnityPermissions = m_bAndroidSkipUnityPermissions;

		// The clone's own lists are filled, so later edits to either object's permission lists do
		// not affect the other.
		for (int i = 0; i < m_kAndroidNormalPermissions.Count; ++i)
		{
			kClone.m_kAndroidNormalPermissions.Add (m_kAndroidNormalPermissions[i]);
		}

		for (int i = 0; i < m_kAndroidDangerousPermissions.Count; ++i)
		{
			kClone.m_kAndroidDangerousPermissions.Add (m_kAndroidDangerousPermissions[i]);
		}

		kClone.m_strFacebookAppID = m_strFacebookAppID;
		kClone.m_strFacebookDisplayName = m_strFacebookDisplayName;

		kClone.m_bDontDeleteTrackingLogs = m_bDontDeleteTrackingLogs;

		kClone.m_bAddFacebookSDK = m_bAddFacebookSDK;
		kClone.m_bAddAdColonySDK = m_bAddAdColonySDK;
		kClone.m_bAddChartBoostSDK = m_bAddChartBoostSDK;
		kClone.m_bAddFlurrySDK = m_bAddFlurrySDK;
		kClone.m_bAddAppsFlyerSDK = m_bAddAppsFlyerSDK;

		return kClone;
	}


	/// <summary>
	/// Returns true at the first Android-relevant difference from kOrig, and false only when none
	/// is found. Per-environment values are compared only at m_iBuildEnvironmentSelected, so that
	/// index must be valid for the arrays of both objects.
	/// </summary>
	public bool CheckAndroidManifestUpdateNeeded(ref CaletySettings kOrig)
	{
		if (m_iBuildEnvironmentSelected != kOrig.m_iBuildEnvironmentSelected)
		{
			return true;
		}
		if (m_strBundleDEV != kOrig.m_strBundleDEV)
		{
			return true;
		}
		if (m_strBundleSTAGEPROD != kOrig.m_strBundleSTAGEPROD)
		{
			return true;
		}
		if (m_iAndroidMarketSelected != kOrig.m_iAndroidMarketSelected)
		{
			return true;
		}
		if (m_strVersionAndroidGplay != kOrig.m_strVersionAndroidGplay)
		{
			return true;
		}
		if (m_strVersionAndroidGplayCode != kOrig.m_strVersionAndroidGplayCode)
		{
			return true;
		}
		if (m_strVersionAndroidAmazon != kOrig.m_strVersionAndroidAmazon)
		{
			return true;
		}
		if (m_strVersionAndroidAmazonCode != kOrig.m_strVersionAndroidAmazonCode)
		{
			return true;
		}
		if (m_iAndroidMinSDKVersion != kOrig.m_iAndroidMinSDKVersion)
		{
			return true;
		}
		if (m_iAndroidTargetSDKVersion != kOrig.m_iAndroidTargetSDKVersion)
		{
			return true;
		}
		if (m_iAndroidOrientationSelected != kOrig.m_iAndroidOrientationSelected)
		{
			return true;
		}
		if (m_bAndroidDebuggable != kOrig.m_bAndroidDebuggable)
		{
			return true;
		}
		if (m_iAndroidOrientationSelected != kOrig.m_iAndroidOrientationSelected)
		{
			return true;
		}
		if (m_bAndroidSkipUnityPermissions != kOrig.m_bAndroidSkipUnityPermissions)
		{
			return true;
		}
		// The first two arrays come from this object and the last two are their same-kind
		// counterparts in kOrig. The m_strGameCenterAppGoogle and m_strAndroidPublicKeysGoogle
		// pair is used unless market 1 is selected.
		string[] arrayAppName = m_strGameCenterAppGoogle;
		string[] arrayPublicKey = m_strAndroidPublicKeysGoogle;
		string[] arrayServerClientID = kOrig.m_strGameCenterAppGoogle;
		string[] arrayServerClientIDOld = kOrig.m_strAndroidPublicKeysGoogle;
		if (m_iAndroidMarketSelected == 1)
		{
			arrayAppName = m_strGameCenterAppAmazon;
			arrayPublicKey = m_strAndroidPublicKeysAmazon;
			
			arrayServerClientID = kOrig.m_strGameCenterAppAmazon;
			arrayServerClientIDOld = kOrig.m_strAndroidPublicKeysAmazon;
		}
		if (arrayAppName[m_iBuildEnvironmentSelected] != arrayServerClientID[m_iBuildEnvironmentSelected])
		{
			return true;
		}
		if (arrayPublicKey[m_iBuildEnvironmentSelected] != arrayServerClientIDOld[m_iBuildEnvironmentSelected])
		{
			return true;
		}

		// Server client IDs are compared only when market 0 is selected.
		if (m_iAndroidMarketSelected == 0 && m_strAndroidServerClientIDs[m_iBuildEnvironmentSelected] != kOrig.m_strAndroidServerClientIDs[m_iBuildEnvironmentSelected])
		{
			return true;
		}
		if (m_kAndroidNormalPermissions.Count != kOrig.m_kAndroidNormalPermissions.Count)
		{
			return true;
		}
		// Order matters here: [A, B] against [B, A] counts as a change even though both lists hold
		// the same items.
		for (int i = 0; i < m_kAndroidNormalPermissions.Count; ++i)
		{
			if (m_kAndroidNormalPermissions[i] != kOrig.m_kAndroidNormalPermissions[i])
			{
				return true;
			}
		}
		if (m_kAndroidDangerousPermissions.Count != kOrig.m_kAndroidDangerousPermissions.Count)
		{
			return true;
		}
		for (int i = 0; i < m_kAndroidDangerousPermissions.Count; ++i)
		{
			if (m_kAndroidDangerousPermissions[i] != kOrig.m_kAndroidDangerousPermissions[i])
			{
				return true;
			}
		}

		return false;
	}

	public string GetClientBuildVersion()
	{
		// Example: market 0 returns m_strVersionAndroidGplay, market 1 returns
		// m_strVersionAndroidAmazon, and a value such as 2 returns "999.0". The iOS version fields
		// are never consulted.
		if (m_iAndroidMarketSelected == 0)
		{
			return m_strVersionAndroidGplay;
		}

		if (m_iAndroidMarketSelected == 1)
		{
			return m_strVersionAndroidAmazon;
		}

		return "999.0";
	}

	public string GetBundleID()
	{
		// Environments 0, 1 and 2 take m_strBundleDEV; environment 3 and above take
		// m_strBundleSTAGEPROD.
		if (m_iBuildEnvironmentSelected < 3)
		{
			return m_strBundleDEV;
		}
		return m_strBundleSTAGEPROD;
	}

	public void IncreaseAllMinorVersionNumber()
	{
	}

	private string IncreaseMinorVersionNumber(string currentVersionNumber)
	{
		return string.Empty;
	}
}
