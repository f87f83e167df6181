/*
 * Keeps one DragonBonesManager component on the GameContext host object, created lazily by
 * SharedInstance, with a string-keyed GameObject dictionary allocated in Awake and a message-only
 * exception type for animation build errors.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;

/// <summary>
/// Dragon Bones Manager base class.
/// </summary>
public class DragonBonesManager : MonoBehaviour {
	
	public static DragonBonesManager SharedInstance {
		get {
			if (s_pInstance == null)
			{
				s_pInstance = GameContext.AddMainComponent<DragonBonesManager>();
			}
			return s_pInstance;
		}
	}
	
	private static DragonBonesManager s_pInstance = null;
	
	private Dictionary<string, GameObject> m_dicAnimationsPrefabs;
	
	public class DBAnimationBuildException: Exception
	{
		 public DBAnimationBuildException(string message): base(message)
		 {
			
		 }
	}
	
	void Awake () {
		m_dicAnimationsPrefabs = new Dictionary<string, GameObject>();
	}
}
