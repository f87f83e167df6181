/*
 * Draws a custom Inspector for ExporterSettings, writes each edited field back, and marks the
 * asset dirty so Unity saves the change. Export checks the URL, content file and tracking-events
 * file, and gathers every failure into one error string shown under the button. The battle-info
 * file is edited here but is neither checked nor exported. When all checks pass, the URL is handed
 * to SmartFoxManager, both files go through the scene's XmlConverter and are exported, and
 * OasisDecoder.FinishExport runs last.
 */
using UnityEngine;
using UnityEditor;
using System;


[CustomEditor(typeof(ExporterSettings))]

public class ExporterSettingsEditor: Editor
{
	string m_strError = "";
			bool m_bValid = false;
	
	public override void OnInspectorGUI()
	{
		ExporterSettings pTarget = (ExporterSettings)target;
		pTarget.m_strOASISUrl = EditorGUILayout.TextField("OASIS URL  ", pTarget.m_strOASISUrl);
		
		pTarget.m_ContentXMLFile = EditorGUILayout.ObjectField("Content : ", pTarget.m_ContentXMLFile, typeof(UnityEngine.Object), true);
		pTarget.m_TrackingEventsXMLFile = EditorGUILayout.ObjectField("TrackingEvents : ", pTarget.m_TrackingEventsXMLFile, typeof(UnityEngine.Object), true);
		pTarget.m_BattleInfoXMLFile = EditorGUILayout.ObjectField("PvPBattleInfo : ", pTarget.m_BattleInfoXMLFile, typeof(UnityEngine.Object), true);
		if (GUI.changed)
			EditorUtility.SetDirty(pTarget);
		
		if (GUILayout.Button("Export", EditorStyles.miniButtonRight))
		{
			OnExportClick(pTarget);
		}
		
		// m_bValid and m_strError live on the editor between repaints, so the last error text
		// stays visible until the next Export click.
		if(!m_bValid && m_strError != "")
		{
			EditorGUILayout.TextArea(m_strError);
		}
	}
	void OnExportClick(ExporterSettings pTarget)
	{
		m_bValid = true;		
		m_strError = "";
		
		// An empty URL or the literal "OASIS URL" counts as an unfilled URL.
		if(string.IsNullOrEmpty(pTarget.m_strOASISUrl) || pTarget.m_strOASISUrl == "OASIS URL")
		{
			m_strError += "OasisUrl not completed;";
		}
		if(pTarget.m_ContentXMLFile == null)
		{
			m_strError += "ContentXML not set;";
		}
		if(pTarget.m_TrackingEventsXMLFile == null)
		{
			m_strError += "TrackingEventsXML not set;";
		}
		
		m_bValid = (m_strError == "");
		if(m_strError == "" )
		{
			SmartFoxManager.SharedInstance.m_strOasisURL = pTarget.m_strOASISUrl;
			// Needs a scene object named XmlConverter that carries an XmlConverter component; if
			// Find returns null, this line throws NullReferenceException.
			XmlConverter pConv = GameObject.Find("XmlConverter").GetComponent<XmlConverter>();
			
			OasisExporter.ExportTrackingEvents(pConv.TransformXMLToClass(pTarget.m_TrackingEventsXMLFile as TextAsset));
			OasisExporter.ExportContent(pConv.TransformXMLToClass(pTarget.m_ContentXMLFile as TextAsset));
			
			OasisDecoder.FinishExport();
		}
	}
}
