using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using SimpleJSON;

/// <summary>
/// One content definition: the attributes of a &lt;Definition&gt; element as key/value strings.
/// Numbers are read with the invariant culture, so "1.5" means one and a half on every device.
/// </summary>
public class DefinitionNode
{
	private Dictionary<string, string> m_kValues = new Dictionary<string, string>();

	/// <summary>
	/// Every attribute becomes a key.
	/// </summary>
	public void LoadFromXml(XmlNode kNode)
	{
		m_kValues.Clear();
		foreach (XmlAttribute kAttribute in kNode.Attributes)
		{
			m_kValues[kAttribute.Name] = kAttribute.Value;
		}
	}

	public string sku
	{
		get { return Get("sku"); }
	}

	public bool Has(string strKey)
	{
		return m_kValues.ContainsKey(strKey);
	}

	/// <summary>
	/// A missing key gives an empty string, never null.
	/// </summary>
	public string Get(string strKey)
	{
		string strValue;
		if (m_kValues.TryGetValue(strKey, out strValue))
		{
			return strValue;
		}
		return string.Empty;
	}

	public string GetAsString(string strKey, string strDefault)
	{
		string strValue;
		if (m_kValues.TryGetValue(strKey, out strValue))
		{
			return strValue;
		}
		return strDefault;
	}

	public double GetAsDouble(string strKey, double dDefault)
	{
		double dValue;
		if (m_kValues.ContainsKey(strKey) && double.TryParse(m_kValues[strKey], NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
		{
			return dValue;
		}
		return dDefault;
	}

	public float GetAsFloat(string strKey, float fDefault = 0f)
	{
		return (float)GetAsDouble(strKey, fDefault);
	}

	/// <summary>
	/// A value written with decimals ("3.0") is truncated toward zero.
	/// </summary>
	public int GetAsInt(string strKey, int iDefault = 0)
	{
		int iValue;
		if (m_kValues.ContainsKey(strKey) && int.TryParse(m_kValues[strKey], NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue))
		{
			return iValue;
		}
		return (int)GetAsDouble(strKey, iDefault);
	}

	/// <summary>
	/// "true" in any case or a non-zero number is true; "false" or zero is false; anything else
	/// gives the default.
	/// </summary>
	public bool GetAsBool(string strKey, bool bDefault = false)
	{
		bool bValue;
		if (m_kValues.ContainsKey(strKey) && bool.TryParse(m_kValues[strKey].Trim(), out bValue))
		{
			return bValue;
		}
		double dValue = GetAsDouble(strKey, double.NaN);
		if (!double.IsNaN(dValue))
		{
			return dValue != 0;
		}
		return bDefault;
	}

	/// <summary>
	/// Replaces one value with the customizer's; numbers and booleans are stored as their JSON text.
	/// </summary>
	public void ChangeValueByCustomizer(string strKey, JSONNode kValue)
	{
		m_kValues[strKey] = kValue.Value;
	}
}
