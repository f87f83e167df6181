/*
 * Holds editor data for staged scenes. Each MarketingSceneData carries a scene name, the chosen
 * game scene, fixed-size ally and enemy creature slots, and light and camera placements.
 * MarketingData is a ScriptableObject asset that keeps a list of these scenes, with add, clone,
 * delete and lookup by name. Names are not checked for uniqueness, so lookup and deletion act on
 * the first match.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MarketingSceneData
{
	/// <summary>
	/// Arrays get c_iNumCreatures+1 entries, 11 for the value 10; as a mutable static, changing it
	/// affects every scene built or copied afterwards.
	/// </summary>
	public		static int						c_iNumCreatures			=	10;
	public		string							m_strMarketingSceneName;
	public		string							m_strGameSceneSelected;
	public		MarketingCreatureData[]			m_kAllyCreatures;
	public		MarketingCreatureData[]			m_kEnemyCreatures;
	public		Vector3							m_kLightAmbientPosition;
	public		Quaternion						m_kLightAmbientRotation;
	public		Vector3							m_kCameraPosition;
	public		Quaternion						m_kCameraRotation;
	
	public MarketingSceneData(string strName)
	{
		m_strMarketingSceneName					=	strName;
		m_kAllyCreatures						=	new MarketingCreatureData[c_iNumCreatures+1];
		m_kEnemyCreatures						=	new MarketingCreatureData[c_iNumCreatures+1];
		// Every slot is filled, so the creature arrays hold no null after construction.
		for (int i = 0; i < c_iNumCreatures+1; i++)
		{
			m_kAllyCreatures[i]					=	new MarketingCreatureData();
			m_kEnemyCreatures[i]				=	new MarketingCreatureData();
		}
		m_kLightAmbientPosition					=	Vector3.zero;
		m_kLightAmbientRotation					=	Quaternion.identity;
		m_kCameraPosition						=	Vector3.zero;
		m_kCameraRotation						=	Quaternion.identity;
	}
	
	public MarketingSceneData(MarketingSceneData kScene)
	{
		m_strMarketingSceneName					=	kScene.m_strMarketingSceneName;
		m_strGameSceneSelected					=	kScene.m_strGameSceneSelected;
		m_kAllyCreatures						=	new MarketingCreatureData[c_iNumCreatures+1];
		m_kEnemyCreatures						=	new MarketingCreatureData[c_iNumCreatures+1];
		// Copies slot by slot through MarketingCreatureData's copy constructor, so the source
		// arrays need at least c_iNumCreatures+1 entries.
		for (int i = 0; i < c_iNumCreatures+1; i++)
		{
			m_kAllyCreatures[i]					=	new MarketingCreatureData(kScene.m_kAllyCreatures[i]);
			m_kEnemyCreatures[i]				=	new MarketingCreatureData(kScene.m_kEnemyCreatures[i]);
		}
		m_kLightAmbientPosition					=	kScene.m_kLightAmbientPosition;
		m_kLightAmbientRotation					=	kScene.m_kLightAmbientRotation;
		m_kCameraPosition						=	kScene.m_kCameraPosition;
		m_kCameraRotation						=	kScene.m_kCameraRotation;
	}
}

public class MarketingData : ScriptableObject
{
	public int										m_iNextSceneIdx;
	public List<MarketingSceneData>					m_kMarketingScenes;

	public MarketingData()
	{
		m_kMarketingScenes						=	new List<MarketingSceneData>();
	}
	
	public MarketingSceneData AddMarketingScene(string strSceneName)
	{
		MarketingSceneData kScene				=	new MarketingSceneData(strSceneName);
		m_kMarketingScenes.Add(kScene);
		return kScene;
	}

	/// <summary>
	/// Adds the given instance itself, without copying.
	/// </summary>
	public void AddMarketingScene(MarketingSceneData pScene)
	{
		m_kMarketingScenes.Add(pScene);
	}
	
	/// <summary>
	/// Stores a renamed copy and leaves pScene unchanged.
	/// </summary>
	public void CloneThis(MarketingSceneData pScene,string strSceneName)
	{
		MarketingSceneData kScene				=	new MarketingSceneData(pScene);
		kScene.m_strMarketingSceneName			=	strSceneName;
		m_kMarketingScenes.Add(kScene);
	}
	
	/// <summary>
	/// Removes only the first scene with that name; no match does nothing.
	/// </summary>
	public void DeleteMarketingScene(string strSceneName)
	{
		for (int i = 0; i < m_kMarketingScenes.Count; i++)
		{
			if (m_kMarketingScenes[i].m_strMarketingSceneName == strSceneName)
			{
				m_kMarketingScenes.RemoveAt(i);
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns the first scene with that name, or null.
	/// </summary>
	public MarketingSceneData GetMarketingSceneByName(string strSceneName)
	{
		foreach (MarketingSceneData kScene in m_kMarketingScenes)
		{
			if (kScene.m_strMarketingSceneName == strSceneName)
			{
				return kScene;
			}
		}
		return null;
	}
}
