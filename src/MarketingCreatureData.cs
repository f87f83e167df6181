/*
 * Holds serializable settings for one creature: its path, config, action name with time offset,
 * and an anchor's local position, rotation and scale. The default constructor calls Reset to set
 * known values, and the copy constructor copies every field.
 */
using UnityEngine;
using System;

[System.Serializable]
public class MarketingCreatureData 
{
	public string m_strCreaturePath;
	public string m_strCreatureConfig;

	public string m_strCreaturePlayingAction;
	public float m_fCreaturePlayingActionOffset;

	public Vector3 m_kAnchorLocalPosition;
	public Quaternion m_kAnchorLocalRotation;
	public Vector3 m_kAnchorLocalScale;


	public MarketingCreatureData()
	{
		Reset();
	}

	/// <summary>
	/// A null argument throws NullReferenceException; the Vector3 and Quaternion fields are
	/// structs, so they are copied by value.
	/// </summary>
	public MarketingCreatureData(MarketingCreatureData kCreatureData)
	{
		this.m_strCreaturePath = kCreatureData.m_strCreaturePath;
		this.m_strCreatureConfig = kCreatureData.m_strCreatureConfig;

		this.m_strCreaturePlayingAction = kCreatureData.m_strCreaturePlayingAction;
		this.m_fCreaturePlayingActionOffset = kCreatureData.m_fCreaturePlayingActionOffset;

		this.m_kAnchorLocalPosition = kCreatureData.m_kAnchorLocalPosition;
		this.m_kAnchorLocalRotation = kCreatureData.m_kAnchorLocalRotation;
		this.m_kAnchorLocalScale = kCreatureData.m_kAnchorLocalScale;
	}

	public void Reset()
	{
		m_strCreaturePath = string.Empty;
		m_strCreatureConfig = string.Empty;
		
		this.m_strCreaturePlayingAction = "UNASSIGNED ACTION";
		this.m_fCreaturePlayingActionOffset = 0.0f;
		
		m_kAnchorLocalPosition = Vector3.zero;
		m_kAnchorLocalRotation = Quaternion.identity;
		// Scale is one, not zero, so the default anchor is an identity transform rather than a
		// collapsed one.
		m_kAnchorLocalScale = Vector3.one;
	}
}
