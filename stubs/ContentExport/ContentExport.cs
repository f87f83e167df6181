// Stand-ins for the editor-only content export chain (SmartFox connection, XML converter, OASIS
// exporter and decoder) used by ExporterSettingsEditor. The export server is not rebuilt: the XML
// is read, nothing is sent.
using System.Xml;
using UnityEngine;

public class SmartFoxManager
{
	static SmartFoxManager s_pInstance;
	public static SmartFoxManager SharedInstance { get { return s_pInstance ?? (s_pInstance = new SmartFoxManager()); } }

	public string m_strOasisURL;
}

public class XmlConverter : MonoBehaviour
{
	public object TransformXMLToClass(TextAsset kXML)
	{
		if (kXML == null) return null;
		XmlDocument kDoc = new XmlDocument();
		kDoc.LoadXml(kXML.text);
		return kDoc;
	}
}

public static class OasisExporter
{
	public static void ExportTrackingEvents(object kData) { }
	public static void ExportContent(object kData) { }
}

public static class OasisDecoder
{
	public static void FinishExport() { }
}
