/*
 * Manages a group of missions stored in a fixed array of three slots, where slot 0 is the current
 * top mission. PushMission resets a new mission, shifts the existing ones toward the front and
 * appends the new one at the end. FromJSON rebuilds the slots from saved JSON by taking missions
 * from the MissionManager pool by name and restoring their progress. Any slot it cannot fill is
 * left null, and PopulateNulls fills such slots with reset, randomly chosen pooled missions.
 * ToJSON writes the same shape that FromJSON reads.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MissionGroup
{
    public string m_debugName = string.Empty;
    public const int MISSIONS_PER_GROUP = 3; // 3 missions to a group.
    public Mission[] m_missions = new Mission[MISSIONS_PER_GROUP];

    public const int kVersion = 1;

    public MissionGroup()
    {
        m_missions = new Mission[MISSIONS_PER_GROUP];
    }

    public Mission TopMission
    {
        get
        {
            return m_missions[0];
        }
    }

    public Mission[] Missions
    {
        get
        {
            return m_missions;
        }
    }

    public void PushMission(Mission lNewMission)
    {
        if (lNewMission == null)
        {
            return;
        }
        lNewMission.ResetMission();
        // Drops slot 0 and moves the others forward. For example, [A, B, C] with D pushed becomes
        // [B, C, D].
        for (int i = 0; i < m_missions.Length-1; i++)
        {
            m_missions[i] = m_missions[i + 1];
        }
        m_missions[m_missions.Length-1] = lNewMission;
    }

    /// <summary>
    /// Returns the first slot whose name matches, or null if no slot matches.
    /// </summary>
    public Mission GetMission(string lMissionName)
    {
        for (int i = 0; i < m_missions.Length; i ++)
        {
            if ( m_missions[i].m_Name.Equals(lMissionName) )
            {
                return m_missions[i];
            }
        }
        return null;
    }

    public string[] GetGroupIDs()
    {
        string[] ids = new string[m_missions.Length];
        for (int i = 0; i < m_missions.Length; i++)
        {
            ids[i] = m_missions[i].m_Name;
        }
        return ids;
    }

    // resets all session based missions that are 'not complete'
    public void ResetSessionProgress()
    {
        for (int i = 0; i < m_missions.Length; i ++)
        {
            // Only one-session missions are reset, and ResetProgress leaves completed ones
            // unchanged.
            if (m_missions[i].m_MissionLength == Mission.EMissionLength.k_oneSession)
            {
                m_missions[i].ResetProgress();
            }
        }
    }

    public void ToJSON(JSONBuilder builder)
    {
        builder.BeginObject();
        // The version is written with every group so that readers can tell which format they are
        // parsing.
        builder.AppendValue("kVersion", kVersion);
        builder.AppendValue("m_debugName", m_debugName);
        builder.BeginArray("m_missions");
        for (int i = 0; i < m_missions.Length; i ++)
        {
            builder.BeginArrayElement();
            m_missions[i].ParametersToJSON(builder);
            builder.EndArrayElement();
        }
        builder.EndArray();
        builder.EndObject();
    }

    public bool FromJSON(string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return false;
        }

        var dict = (Dictionary<string, object>)Json.Deserialize(json);
        int version = (int)((long)dict["kVersion"]);
        m_debugName = (String)dict["m_debugName"];
        var missionArray = (System.Collections.Generic.List<object>)dict["m_missions"];
        // The array length is taken from the saved data, so it can differ from MISSIONS_PER_GROUP.
        m_missions = new Mission[missionArray.Count];
        
        for (int i = 0; i < m_missions.Length; i ++)
        {
            var mdict = (Dictionary<string, object>)missionArray[i];
            // Missions are pulled from the manager's pool by name. A name the pool does not return
            // leaves this slot null.
            m_missions[i] = SingletonMonoBehaviour<MissionManager>.Instance.GetMissionFromPool(mdict["m_Name"] as string);
            if (m_missions[i] != null)
            {
                m_missions[i].RestoreFromJSON(mdict);
            }
        }
        return true;
    }

    public void PopulateNulls()
    {
        for (int i = 0; i < m_missions.Length; i ++ )
        {
            if (m_missions[i] == null )
            {
                m_missions[i] = SingletonMonoBehaviour<MissionManager>.Instance.PopRandomPooledMission();
                // Pooled missions are reset so that they start without progress or a completion
                // flag.
                m_missions[i].ResetMission();
            }
        }
    }
}
