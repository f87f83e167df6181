using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named clocks in seconds of game time. Each name starts at 0 on its first read.
/// </summary>
public class TimersEngine
{
	private static TimersEngine s_pInstance = null;

	private Dictionary<string, float> m_kStartTimes = new Dictionary<string, float>();

	public static TimersEngine SharedInstance
	{
		get
		{
			if (s_pInstance == null)
			{
				s_pInstance = new TimersEngine();
			}
			return s_pInstance;
		}
	}

	public float GetTimer(string strName)
	{
		if (!m_kStartTimes.ContainsKey(strName))
		{
			m_kStartTimes.Add(strName, Time.time);
		}
		return Time.time - m_kStartTimes[strName];
	}
}
