/*
 * Holds per-character asset data in a Unity ScriptableObject: model height, shadow X and Z scales,
 * a serializable list of decoration entries, and an ordered list of CharacterAction entries.
 * Actions are added, inserted, removed and looked up by name or by assigned game action through
 * linear scans of that list, so name lookups and deletions act on the first match in list order.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class DecorationData
{
	public string m_strDecorationVisualsName;
	public string m_strDecorationBehaviour;
	public string m_strDecorationPath;
	public string m_strDecorationBoneAttached;
	public string m_strDecorationJSONData;
	
};



// Scriptable Object
public class ActionsData : ScriptableObject 
{
	public float m_fModelDefaultHeight;
	public float m_fModelShadowXScale;
	public float m_fModelShadowZScale;
	
	public List<DecorationData> m_kCharacterDecorations;
    public List<CharacterAction> m_kCharacterActions;

    public ActionsData()
    {
        m_kCharacterActions = new List<CharacterAction>();
		m_kCharacterDecorations = new List<DecorationData>();


        m_fModelDefaultHeight = 0;
        // Shadow scales start at 1, meaning unscaled, while the default height starts at 0.
        m_fModelShadowXScale = 1;
        m_fModelShadowZScale = 1;
    }

    public CharacterAction AddAction(string strActionName)
    {
        CharacterAction kAction = new CharacterAction(strActionName);
        m_kCharacterActions.Add(kAction);
        return kAction;
    }

    public void AddAction(CharacterAction kAction)
    {
        m_kCharacterActions.Add(kAction);
    }
    public void AddActionAt(CharacterAction kAction, int iIndexAt)
    {
        // List.Insert throws if the index is below 0 or above Count; an index equal to Count
        // appends.
        m_kCharacterActions.Insert(iIndexAt, kAction);
    }

    public void DeleteAction(string strActionName)
    {
        for (int i = 0; i < m_kCharacterActions.Count; ++i)
        {
            if (m_kCharacterActions[i].m_strActionName == strActionName)
            {
                m_kCharacterActions.RemoveAt(i);
                // Stops after the first name match, so any later actions with the same name stay
                // in the list.
                break;
            }
        }
    }
    public CharacterAction GetActionByName(string strActionName)
    {
        foreach (CharacterAction kAction in m_kCharacterActions)
        {
            if (kAction.m_strActionName == strActionName)
            {
                return kAction;
            }
        }

        return null;
    }

    // Game Actions
    public List<CharacterAction> GetActionsByAssignedAction(string strAssignedAction)
    {
        // Stays null when nothing matches, so callers get null rather than an empty list and must
        // check for it.
        List<CharacterAction> kList = null;

        foreach (CharacterAction kAction in m_kCharacterActions)
        {
            if (kAction.m_strAssignedGameAction == strAssignedAction)
            {
                if (kList == null)
                {
                    kList = new List<CharacterAction>();
                }

                kList.Add(kAction);
            }
        }

        return kList;
    }
}
