// Stand-in for the AppsFlyer attribution SDK for Unity. The tracking service cannot be had here:
// every call is fire-and-forget and does nothing.
using System.Collections.Generic;

public static class AppsFlyer
{
	public static void setAppsFlyerKey(string key) { }
	public static void setIsDebug(bool shouldEnable) { }
	public static void setAppID(string appId) { }
	public static void setCustomerUserID(string id) { }
	public static void setGCMProjectNumber(string googleGCMNumber) { }
	public static void setCurrencyCode(string currencyCode) { }
	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) { }
}
