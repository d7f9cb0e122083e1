/*
 * Holds one mission's configuration and progress, advances its counter from gameplay events, and
 * reports completion with a toast. The event methods (IncrementMissionScore, UsedPickup,
 * SetGrindComboMax, UpdateTimedMission) add to or set m_Counter, ask the MissionManager to save
 * the active mission groups, then call CheckForCompletion. CheckForCompletion pushes a toast only
 * when the mission first reaches its target, and then sets m_Complete. After that, these event
 * methods ignore further input until ResetMission clears the flag. m_TimerStarted serves two
 * objective types: for lane missions it enables per-frame time counting, and for
 * skateboard-no-crash missions it allows a single increment.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serialised mission class for all mission data consumed.
/// </summary>
[Serializable]
public class Mission
{
    public string m_Name = string.Empty;
    public EObjectiveType m_ObjectiveType = EObjectiveType.k_useSkateboards;
    public EMissionLength m_MissionLength = EMissionLength.k_multipleSessions;
    public EMissionType m_MissionType;
    /// <summary>
    /// Targets by level band: each element covers five levels, and GetScaledTarget picks the
    /// element for a level.
    /// </summary>
    public int[] m_ScalingTarget = new int[0];
    /// <summary>
    /// For specific-pickup objectives this holds an ePickups value as an int, compared in
    /// UsedPickup and used for the text and icon.
    /// </summary>
    public int m_Param2 = 1;
    public bool m_ChinaSafe = false;

    public EMissionBonus m_Bonus = EMissionBonus.None;
    public int m_BonusCount = 0;

    // counter
    private float m_Counter = 0;

    // completed
    private bool m_Complete = false;

    /// <summary>
    /// Lane missions use this as a running timer. Skateboard-no-crash missions use it as a one-shot
    /// gate that StartSkateboard opens and IncrementMissionScore closes.
    /// </summary>
    private bool m_TimerStarted = false;

    public Mission()
    {
        // A single target of 1 ensures that GetScaledTarget on a fresh instance has an element to
        // index.
        m_ScalingTarget = new int[] { 1 };
        m_Counter = 0;
        m_Complete = false;
        m_TimerStarted = false;
    }

    public float CurrentCounter { get { return m_Counter; } }

    /// <summary>
    /// Copies every field, but the clone refers to the same m_ScalingTarget array, so changing its
    /// elements affects both missions.
    /// </summary>
    public Mission Clone()
    {
        Mission clonedMission = new Mission();
        clonedMission.m_Name = m_Name;
        clonedMission.m_ObjectiveType = m_ObjectiveType;
        clonedMission.m_MissionLength = m_MissionLength;
        clonedMission.m_MissionType = m_MissionType;
        clonedMission.m_ScalingTarget = m_ScalingTarget;
        clonedMission.m_Param2 = m_Param2;
        clonedMission.m_ChinaSafe = m_ChinaSafe;
        clonedMission.m_Complete = m_Complete;
        clonedMission.m_Counter = m_Counter;
        clonedMission.m_Bonus = m_Bonus;
        clonedMission.m_BonusCount = m_BonusCount;
        clonedMission.m_TimerStarted = m_TimerStarted;
        return clonedMission;
    }

    /// <summary>
    /// Writes only runtime progress plus the name and type. The name is how MissionGroup.FromJSON
    /// picks the pooled instance to restore into.
    /// </summary>
    public void ParametersToJSON(JSONBuilder json)
    {
        json.BeginObject();
        json.AppendValue("m_Name", m_Name);
        json.AppendValue("m_Counter", m_Counter);
        json.AppendValue("m_Complete", m_Complete);     
        json.AppendValue("m_MissionType", m_MissionType.ToString());
        json.EndObject();
    }

    public void RestoreFromJSON(Dictionary<string, object> dict)
    {
        // The counter is read back as a double and narrowed to float. A missing key or a different
        // boxed type makes the cast throw.
        m_Counter = (float)((double)dict["m_Counter"]);
        m_Complete = (bool)dict["m_Complete"];
        // The type is optional in saved data. It is parsed by member name, so renaming an
        // EMissionType member breaks older saves.
        if (dict.ContainsKey("m_MissionType"))
        {
            m_MissionType = (EMissionType)(Enum.Parse(typeof(EMissionType), dict["m_MissionType"] as string));
        }
    }

    public int GetScaledTarget()
    {
        return GetScaledTarget(1);
    }

    /// <summary>
    /// Index = floor((level - 1) / 5), clamped to the array's last element. With targets {5, 10,
    /// 20}, level 1 gives index 0 (target 5), level 11 gives index 2 (target 20), and level 20
    /// computes 3, which is clamped to 2.
    /// </summary>
    public int GetScaledTarget(int lLevel)
    {
        int index = Mathf.Clamp(Mathf.FloorToInt(((lLevel - 1) / 5.0f)), 0, m_ScalingTarget.Length - 1);
        return m_ScalingTarget[index];
    }

    /// <summary>
    /// Short and Rare are worth 1 point, Medium 2 and Long 3. Any other value falls through to 1.
    /// </summary>
    public int GetPoints()
    {
        switch (m_MissionType)
        {
            case EMissionType.Short:
                return 1;
            case EMissionType.Medium:
                return 2;
            case EMissionType.Long:
                return 3;
            case EMissionType.Rare:
                return 1;
        }

        return 1;
    }

    /// <summary>
    /// Fills the counter to the level-1 target. The toast fires only if the mission was not already
    /// complete.
    /// </summary>
    public void ForceComplete()
    {       
        m_Counter = GetScaledTarget();

        if (!m_Complete)
        {
            CheckForCompletion();
        }
    }

    /// <summary>
    /// A zero increment or a completed mission returns before anything is saved.
    /// </summary>
    internal void IncrementMissionScore(int inc)
    {
        if (m_Complete || inc == 0)
        {
            return;
        }

        switch (m_ObjectiveType)
        {
            // can increment any point where the timer has been started
            case EObjectiveType.k_skateboardNoCrash:
                {
                    // Only one increment is counted per StartSkateboard. The gate closes even when
                    // nothing was added, so a second call adds nothing until the next start.
                    if (m_TimerStarted)
                    {
                        m_Counter += inc;
                    }

                    m_TimerStarted = false;
                }
                break;
            default:
                m_Counter += inc;
                break;
        }

        // cap the counter from going above the target. if its greater than target its ready to complete
        m_Counter = Mathf.Min(m_Counter, GetScaledTarget());

        // Saves on every accepted call, even when the counter did not change.
        SingletonMonoBehaviour<MissionManager>.Instance.SaveActiveMissionGroups();

        CheckForCompletion();
    }

    internal void UsedPickup(ePickups pickupType, int inc)
    {
        if (m_Complete || inc == 0)
        {
            return;
        }

        // Other pickup types add nothing, but the save and completion check below still run.
        if (m_Param2 == (int)pickupType)
        {
            m_Counter += inc;
        }

        // cap the counter from going above the target. if its greater than target its ready to complete
        m_Counter = Mathf.Min(m_Counter, GetScaledTarget());

        SingletonMonoBehaviour<MissionManager>.Instance.SaveActiveMissionGroups();

        CheckForCompletion();
    }

    /// <summary>
    /// Keeps the best combo rather than a total. With a counter of 4, a combo of 3 is ignored. A
    /// combo of 7 against a target of 5 stores 5, which completes the mission.
    /// </summary>
    public void SetGrindComboMax(int combo)
    {
        if ( m_Complete || combo <= m_Counter)
        {
            return;
        }

        m_Counter = Mathf.Min(combo, GetScaledTarget());

        SingletonMonoBehaviour<MissionManager>.Instance.SaveActiveMissionGroups();

        CheckForCompletion();
    }

    /// <summary>
    /// Only k_runInSameLane reacts to start, stop and reset. The skateboard gate is driven by
    /// StartSkateboard and CancelSkateboard instead.
    /// </summary>
    public void StartTimedMission()
    {
        switch(m_ObjectiveType)
        {
            case EObjectiveType.k_runInSameLane:
                {
                    m_TimerStarted = true;
                }
                break;
        }
    }

    public void StopTimedMission()
    {
        switch (m_ObjectiveType)
        {
            case EObjectiveType.k_runInSameLane:
                {
                    m_TimerStarted = false;
                }
                break;
        }
    }

    public void ResetTimedMission()
    {
        switch (m_ObjectiveType)
        {
            case EObjectiveType.k_runInSameLane:
                {
                    m_Counter = 0.0f;
                }
                break;
        }
    }

    /// <summary>
    /// Called per frame. It adds Time.deltaTime while the timer runs, so the counter is in seconds,
    /// and unlike the event methods it does not cap the counter at the target.
    /// </summary>
    internal void UpdateTimedMission()
    {
        if (m_Complete)
        {
            return;
        }

        // Skateboard-no-crash is excluded because it also sets m_TimerStarted, and adding time
        // would count frames as progress.
        if (m_TimerStarted && m_ObjectiveType != EObjectiveType.k_skateboardNoCrash)
        {
            m_Counter += Time.deltaTime;

			SingletonMonoBehaviour<MissionManager>.Instance.SaveActiveMissionGroups();

            // will check for completion
            CheckForCompletion();
        }
    }

    private void CheckForCompletion()
    {
        // IsComplete is already true once m_Complete is set, so the second test keeps the toast
        // from being queued twice.
        if (IsComplete() && !m_Complete)
        {
            PushToast();
            m_Complete = true;
        }
    }

    public void PushToast()
    {
        // The toast shows progress as the target and the counter truncated to int.
        SingletonMonoBehaviour<ToastManager>.Instance.QueueToast(ToastMessageData.CreateMessage(GetMissionText(), GetSpriteName(), 
            null, null, null, GetScaledTarget(), (int)m_Counter));
    }

    internal bool IsComplete()
    {
        return m_Counter >= GetScaledTarget() || m_Complete;
    }

    /// <summary>
    /// Worked example: target 10, counter 3.7 gives 10 - 3 = 7. A one-session mission asked outside
    /// a session reports the full target, because its progress is reset between sessions.
    /// </summary>
    public int GetRemain( bool inSession = false)
    {
        if (m_Complete)
        {
            return 0;
        }

        // A grind combo is a best value rather than a running total, so it always reports the gap
        // to the target.
        if( m_ObjectiveType == EObjectiveType.k_grindCombo)
        {
            return GetScaledTarget() - (int)m_Counter;
        }

        if( m_MissionLength == EMissionLength.k_multipleSessions || inSession)
        {
            return GetScaledTarget() - (int)m_Counter;
        }

        return m_Complete ? 0 : GetScaledTarget();
    }

    /// <summary>
    /// Treats the value as the amount still remaining, which is the inverse of GetRemain. With a
    /// target of 10 and a value of 7, the counter becomes 3. One-session missions restart from 0.
    /// </summary>
    public void SetFromUserStore(int value, bool complete)
    {
        if( m_MissionLength == EMissionLength.k_oneSession )
        {
            m_Counter = 0.0f;
        }
        else
        {
            m_Counter = GetScaledTarget() - value;
        }
        m_Complete = complete;
    }

    internal void ResetProgress()
    {
        // Completed missions keep their counter so that they still read as finished.
        if (!m_Complete)
        {
            m_Counter = 0.0f;
        }
    }

    public void ResetMission()
    {
		m_Counter = 0.0f;
        m_Complete = false;
    }

    /// <summary>
    /// Marks the mission done without CheckForCompletion, so no toast is queued.
    /// </summary>
    internal void SkipMission()
    {
        m_Complete = true;
        m_Counter = GetScaledTarget();
    }

    internal void StartSkateboard()
    {
        m_TimerStarted = true;
    }

    internal void CancelSkateboard()
    {
        m_TimerStarted = false;
    }

    public string GetMissionText()
    {
        // If the objective has no case, the "Null" key is looked up and a log line is written.
        string missionKey = "Null";
        string secondParam = null;

        switch (m_ObjectiveType)
        {

            case EObjectiveType.k_useSkateboards: missionKey = "Missions_UseSkateboard"; break;
            case EObjectiveType.k_completeDailyChallenge: missionKey = "Missions_DailyChallenge"; break;
            case EObjectiveType.k_jump: missionKey = "Missions_Jump"; break;
            case EObjectiveType.k_runInSameLane: missionKey = "Missions_StaySameLane"; break;
            case EObjectiveType.k_softHitObstacle: missionKey = "Missions_BumpInto"; break;
            case EObjectiveType.k_collectPoints: missionKey = "Missions_ScorePoints"; break;
            case EObjectiveType.k_collectCoins: missionKey = "Missions_CollectCoins"; break;
            case EObjectiveType.k_collectPickups: missionKey = "Missions_PickupPowerups"; break;
            case EObjectiveType.k_collectSpeficicPickup: 
                missionKey = "Missions_PickupSpecificPowerup";
                // The pickup's enum name is used as the localisation key, and the result fills the
                // {1} slot of the format string.
                ePickups pickupType = (ePickups)m_Param2;
                secondParam = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(pickupType.ToString());
                break;
            case EObjectiveType.k_roll: missionKey = "Missions_RollInLane"; break;
            case EObjectiveType.k_skateboardNoCrash: missionKey = "Missions_SkateboardNoCrash"; break;
            case EObjectiveType.k_coinMagnet: missionKey = "Missions_CoinsWithMagnet"; break;
            case EObjectiveType.k_buyMysteryBox: missionKey = "Missions_BuyMysteryBox"; break;
            case EObjectiveType.k_spendCoins: missionKey = "Missions_SpendCoins"; break;
            case EObjectiveType.k_triggerRevivals: missionKey = "Missions_TriggerRevival"; break;
            case EObjectiveType.k_boostStart: missionKey = "Missions_BoostStart"; break;
            case EObjectiveType.k_grindDistance: missionKey = "Missions_GrindDistance"; break;
            case EObjectiveType.k_grindCombo: missionKey = "Missions_GrindCombo"; break;
            case EObjectiveType.k_flyThroughRings: missionKey = "Missions_FlyThroughRings"; break;
            case EObjectiveType.k_sendGifts: missionKey = "Missions_SendGiftBox"; break;
            case EObjectiveType.k_collectFriendCoins: missionKey = "Missions_CollectFriendCoins"; break;
            case EObjectiveType.k_pokeFriends: missionKey = "Missions_PokeFriends"; break;
            case EObjectiveType.k_jumpSmallObstacles: missionKey = "Missions_JumpObstacles"; break;
            case EObjectiveType.k_duckSmallObstacles: missionKey = "Missions_DuckObstacles"; break;
            case EObjectiveType.k_findHiddenRoutes: missionKey = "Missions_FindHiddenRoutes"; break;
            case EObjectiveType.k_noCoinsDistance: missionKey = "Missions_CollectNoCoins"; break;
            case EObjectiveType.k_tripOver: missionKey = "Missions_SoftKnock"; break;
            default:
                Debug.Log("Mission without text description");
                break;
        }

        // One-session variants use a separate text key with an "OneRun" suffix. The no-coins
        // distance objective has only one key.
        if( m_MissionLength == EMissionLength.k_oneSession && m_ObjectiveType != EObjectiveType.k_noCoinsDistance)
        {
            missionKey = missionKey + "OneRun";
        }

        if( secondParam != null )
        {
            // In every format string, {0} is the level-1 target.
            return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(missionKey), GetScaledTarget(), secondParam);
        }

        return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(missionKey), GetScaledTarget());
    }

    public string GetSpriteName()
    {
        switch (m_ObjectiveType)
        {
            case EObjectiveType.k_useSkateboards: return "Icon_Graphic_Skateboard";
            case EObjectiveType.k_completeDailyChallenge: return "Icon_DailyChallenge";
            case EObjectiveType.k_skateboardNoCrash: return "Icon_Graphic_Skateboard";
            case EObjectiveType.k_collectPoints: return "Icon_Graphic_Score";
            case EObjectiveType.k_noCoinsDistance: return "Icon_Graphic_NoCoins";
            case EObjectiveType.k_triggerRevivals: return "Icon_No_Off";
            case EObjectiveType.k_collectCoins:
            case EObjectiveType.k_spendCoins:
            case EObjectiveType.k_collectFriendCoins:
                return "Icon_Graphic_Coin";
            case EObjectiveType.k_grindDistance:
            case EObjectiveType.k_grindCombo:
                return "Icon_Graphic_Grind";
            case EObjectiveType.k_flyThroughRings: return "Icon_Graphic_Rocket";
            case EObjectiveType.k_sendGifts: return "Icon_Graphic_Gift";
            case EObjectiveType.k_pokeFriends: return "Icon_Facebook";
            case EObjectiveType.k_collectSpeficicPickup:
                // The icon depends on which pickup m_Param2 names. Unlisted pickups use the
                // fallback icon.
                ePickups pickupType = (ePickups)m_Param2;
                switch (pickupType)
                {
                    case ePickups.Magnet: return "Icon_Graphic_Magnet";
                    case ePickups.Rocket: return "Icon_Graphic_Rocket";
                    case ePickups.ScoreMultiplier: return "Icon_Graphic_ScoreMultiplier";
                    case ePickups.CoinMultiplier: return "Icon_Graphic_CoinMultiplier";
                    case ePickups.DoubleJump: return "Icon_Graphic_DoubleJump";
                    case ePickups.CoinJump: return "Icon_Graphic_CoinJump";
                    default: return "Icon_No_Off";
                }

            case EObjectiveType.k_collectPickups:
            case EObjectiveType.k_coinMagnet:
                return "Icon_Graphic_Magnet";
            case EObjectiveType.k_tripOver: return "Icon_Graphic_Trip";

            case EObjectiveType.k_jump: return "Icon_Graphic_Jump";
            case EObjectiveType.k_jumpSmallObstacles: return "Icon_Graphic_Jump";


            case EObjectiveType.k_roll: return "Icon_Graphic_Duck";
            case EObjectiveType.k_duckSmallObstacles: return "Icon_Graphic_Duck";
            case EObjectiveType.k_findHiddenRoutes: return "Icon_Graphic_HiddenRoute";

            case EObjectiveType.k_buyMysteryBox: return "Icon_Graphic_MysteryBox";
            case EObjectiveType.k_boostStart: return "Icon_Graphic_Rocket";
            case EObjectiveType.k_runInSameLane: return "Icon_Graphic_Time";
            default: return "Icon_No_Off";
        }
    }

    public enum EMissionType
    {
        Short,
        Medium,
        Long,
        Rare
    }

    // script enum for checking completion. 
    public enum EObjectiveType
    {
        // skateboard based missions
        k_useSkateboards,
        k_completeDailyChallenge,

        // generic
        k_jump,
        k_runInSameLane,
        k_softHitObstacle,

        k_collectPoints,
        k_collectCoins,
        k_collectPickups,
        k_collectSpeficicPickup,

        k_roll,

        k_skateboardNoCrash,
        k_coinMagnet,

        k_buyMysteryBox,
        k_spendCoins,

        // revivals
        k_triggerRevivals,

        k_boostStart,

        k_grindDistance,
        k_grindCombo,
        k_flyThroughRings,
        k_sendGifts,

        k_collectFriendCoins,
        k_pokeFriends,           // total pokes to friends. aka knock knock.

        k_jumpSmallObstacles,
        k_duckSmallObstacles,

        k_findHiddenRoutes,

        k_noCoinsDistance,

        k_tripOver,

    }

    public enum EMissionLength
    {
        k_oneSession,
        k_multipleSessions,
    }

    public enum EMissionBonus
    {
        None,
        Gems,
        Coins,
        MysteryBox_Green,
        MysteryBox_Red,
        MysteryBox_Gold,
    }
}
