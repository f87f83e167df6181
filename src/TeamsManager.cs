/*
 * Keeps up to three saved creature teams and remembers which one was used last, persisting both
 * through `PersistenceManager`. The active slot is stored as 1–3 and restored in the lazily
 * created singleton's constructor. Team contents are saved as a small JSON object holding an "ids"
 * array. Reading a team drops IDs of creatures that `CreatureManager` does not report as obtained,
 * and can cap the count. Both reading and writing go through whichever slot `LastUsedTeam`
 * currently selects.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class TeamsManager {
    private static TeamsManager sInstance;
    public enum eTeam {
        E_TEAM_1,
        E_TEAM_2,
        E_TEAM_3
    }
    private eTeam mLastUsedTeam;

    public eTeam LastUsedTeam {
        // Writes the 1-based slot number to persistence so the constructor can restore it next
        // session.
        set {
            mLastUsedTeam = value;
            switch(mLastUsedTeam) {
                case eTeam.E_TEAM_1: PersistenceManager.Instance.LastTeamUsed = 1;
                    break;
                case eTeam.E_TEAM_2: PersistenceManager.Instance.LastTeamUsed= 2;
                    break;
                case eTeam.E_TEAM_3: PersistenceManager.Instance.LastTeamUsed= 3;
                    break;
                default:
                    break;
            }
        }
        get { return mLastUsedTeam; }
    }

    /// <summary>
    /// Any stored value other than 1, 2 or 3 leaves the field at its default, `E_TEAM_1`.
    /// </summary>
    private TeamsManager() {
        int tLastTeamUsed = PersistenceManager.Instance.LastTeamUsed;
        if(tLastTeamUsed == 1) { mLastUsedTeam = eTeam.E_TEAM_1;
        } else if(tLastTeamUsed == 2) { mLastUsedTeam = eTeam.E_TEAM_2;
        } else if(tLastTeamUsed == 3) { mLastUsedTeam = eTeam.E_TEAM_3;
        }
    }

    public static TeamsManager Instance {
        get {
            if(sInstance == null) {
                sInstance = new TeamsManager();
            }
            return sInstance;
        }
    }

    /// <summary>
    /// An empty saved string, or JSON without an "ids" array, yields an empty list. For example,
    /// saved ids [a,b,c] with b not obtained and `_numAllies` 1 return just [a].
    /// </summary>
    private List<string> getValidIDsOfTeam(eTeam _team, int _numAllies = -1) {
        string tEncodedTeams = string.Empty;
        List<string> tResults = new List<string>();
        switch(_team) {
            case eTeam.E_TEAM_1: tEncodedTeams = PersistenceManager.Instance.SavedTeam1;
                break;
            case eTeam.E_TEAM_2: tEncodedTeams = PersistenceManager.Instance.SavedTeam2;
                break;
            case eTeam.E_TEAM_3: tEncodedTeams = PersistenceManager.Instance.SavedTeam3;
                break;
            default:
                break;
        }

        if(tEncodedTeams.Length > 0) {
            JSONNode tNodeSaves = JSON.Parse(tEncodedTeams);
            if(tNodeSaves != null && tNodeSaves["ids"] != null) {
                JSONArray tSavedCreatureIDs = tNodeSaves["ids"].AsArray;
                if(tSavedCreatureIDs != null) {
                    for(int i = 0; i < tSavedCreatureIDs.Count; i++) {
                        // Each element's string form is stripped of quote characters to get the
                        // bare ID.
                        string tID = tSavedCreatureIDs[i].ToString().Replace("\"", string.Empty);
                        if(CreatureManager.Instance.isObtained(tID)) {
                            tResults.Add(tID);
                            // The limit is checked only after an obtained ID is added, so
                            // unobtained IDs never count toward it.
                            if(_numAllies != -1) {
                                if(tResults.Count == _numAllies) {
                                    break;
                                }
                            }
                        }
                        
                    }
                }
            }
        }
        return tResults;
    }

    public List<string> getValidIDs(int _numAllies = -1) {
        return getValidIDsOfTeam(mLastUsedTeam, _numAllies);
    }

    /// <summary>
    /// A null or empty list saves nothing, and the slot keeps its previous team. For example,
    /// ["7","12"] is stored as "{ids:[7,12]}" with the IDs unquoted, and the reader strips quotes
    /// when loading it back.
    /// </summary>
    public void setIDsOfTeam(List<string> _ids) {
        if(_ids != null && _ids.Count > 0) {
            string tStringFormat = string.Empty;
            foreach(string tID in _ids) {
                if(tStringFormat.Length > 0) {
                    tStringFormat += ",";
                }
                tStringFormat += tID;
            }
            tStringFormat += "]}";
            tStringFormat = "{ids:[" + tStringFormat;

            switch(mLastUsedTeam) {
                case eTeam.E_TEAM_1: PersistenceManager.Instance.SavedTeam1 = tStringFormat;
                    break;
                case eTeam.E_TEAM_2: PersistenceManager.Instance.SavedTeam2 = tStringFormat;
                    break;
                case eTeam.E_TEAM_3: PersistenceManager.Instance.SavedTeam3 = tStringFormat;
                    break;
                default:
                    break;
            }
        }

    }
}
