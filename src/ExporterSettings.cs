/*
 * Asset holding a server URL and three file references for export.
 */
using UnityEngine;

public class ExporterSettings : ScriptableObject
{
	public string m_strOASISUrl;
	
	public Object m_ContentXMLFile = null;
	public Object m_TrackingEventsXMLFile = null;
	public Object m_BattleInfoXMLFile = null;
}
