/*
 * Tracks one award's progress through three levels and stores it in the user's settings as JSON.
 * AwardManager calls Load once with the award's data, forwards game events to the On methods,
 * which raise counterA or counterB and mark the model dirty, and then calls EvaluateProgress.
 * EvaluateProgress turns counters, or totals read from other managers, into a fraction from 0 to
 * 1; reaching 1 calls CompleteLevel, and the award stays CollectPending until Collect pays the
 * reward and moves to the next level. Save and Load use a key built from
 * kAwardsDataPlayerPrefsPrefixKey and the award identifier.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AwardModel
{
    public const string kAwardsDataPlayerPrefsPrefixKey = "AwardsData_";
    /// <summary>
    /// Boards owned from the start, subtracted so OwnXNewBoards counts only new ones; it also sets
    /// the length of kStartingOutfitCounts.
    /// </summary>
    public const int kStartingBoardCount = 2;

    public enum eState
    {
        InProgress,
        CollectPending,
        Complete
    }

    public string debugName;

    public AwardData data;

    /// <summary>
    /// Set by every counter change and cleared by Save, so Save(false) writes only models changed
    /// since their last write.
    /// </summary>
    [SerializeField] private bool _isDirty;
    public bool isDirty { get { return _isDirty; } private set { _isDirty = value; } }
    [SerializeField] private int _level;
    public int level { get { return _level; } private set { _level = value; } }
    [SerializeField] private int _counterA;
    public int counterA { get { return _counterA; } private set { _counterA = value; } }
    [SerializeField] private int _counterB;
    public int counterB { get { return _counterB; } private set { _counterB = value; } }
    [SerializeField] private int _tempCounterA;
    public int tempCounterA { get { return _tempCounterA; } private set { _tempCounterA = value; } }
    [SerializeField] private eState _state;
    public eState state { get { return _state; } private set { _state = value; } }

    /// <summary>
    /// Outfits owned from the start, indexed by the tier's paramY for OwnXFullOutfitsForCharacterY;
    /// its length is kStartingBoardCount.
    /// </summary>
    public static int[] kStartingOutfitCounts = new int[kStartingBoardCount];
    string[] kMetricsLevels = new string[]{ "Bronze", "Silver", "Gold" };
    /// <summary>
    /// Reused by every Save and cleared first, so saving builds no new dictionary.
    /// </summary>
    Dictionary<string, int> scratchSaveDict = new Dictionary<string, int>(8);

    public string GetParamXFormatted()
    {
		return data.conditions[level].paramX.ToString();
    }

    public string GetParamYFormatted()
    {
		return data.conditions[level].paramY.ToString();
    }

    /// <summary>
    /// Query-only evaluation: gives the fraction without completing a level, and gives 1 for
    /// CollectPending and Complete awards.
    /// </summary>
    public float Progress()
    {
        float progress;
        EvaluateProgress(out progress, true);
		return progress;
	}
    
    /// <summary>
    /// The save is forced, so the pending state is stored at once even during a run.
    /// </summary>
    public void CompleteLevel()
    {
        MoonBug.Log(string.Format("[Award] Completed Level {0} of Award {1}", level, data.identifier));
        state = eState.CollectPending;
        isDirty = true;
        Save(true);
        
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("Award", data.identifier);
        parms.Add("Level", kMetricsLevels[level]);
        MetricsManager.LogEventWithParameters("Award Collect Pending", parms);
    }

    public void Collect()
    {
        MoonBug.Log(string.Format("[Award] Collected reward Level {0} of Award {1}", level, data.identifier));
        // The reward is looked up with the level being collected, before level is advanced.
        SingletonMonoBehaviour<User>.Instance.IncrementSetting("Currency_Gems", SingletonMonoBehaviour<AwardManager>.Instance.rewards[level]);
        // Example: collecting level 0 gives level 1 and InProgress; collecting level 2 gives 3,
        // which is set back to 2 with state Complete so data.conditions[level] stays a valid
        // index.
        level++;
        if (level == 3)
        {
            level = 2;
            state = eState.Complete;
        }
        else
        {
            state = eState.InProgress;
        }

        // For the listed types the counters carry over, so the next tier continues from the
        // current count; every other type starts the next level from zero.
        switch (data.conditionType)
        {
            case eAwardConditionType.CollectExactlyXCoins:
            case eAwardConditionType.ReachRankXInYWeeks:
            case eAwardConditionType.EarnXGoldMedals:
                //don't reset counters, these are persistent
                break;
            default:
                counterA = 0;
                counterB = 0;
                break;
        }
        
        isDirty = true;
        Save(true);
        
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("Award", data.identifier);
        // Level now points past the collected tier, except after the last collect where it was set
        // back to 2. Example: collecting level 1 logs Silver, collecting level 2 logs Gold.
        parms.Add("Level", kMetricsLevels[state == eState.Complete ? level : level - 1]);
        MetricsManager.LogEventWithParameters("Award Collected", parms);
    }

    public bool Load(AwardData pData)
    {
        data = pData;

        debugName = data.identifier;

        string valueRaw;
        tempCounterA = 0;
        // With no stored setting the model keeps its defaults (level 0, zero counters, InProgress
        // as the first enum value) and Load returns false.
        if(SingletonMonoBehaviour<User>.Instance.GetSetting(kAwardsDataPlayerPrefsPrefixKey + data.identifier, out valueRaw))
        {
            // MiniJSON returns the values as objects, so each is turned into a string and parsed;
            // a missing key or a non-numeric value throws.
            var values = (Dictionary<string, object>)MiniJSON.Json.Deserialize(valueRaw);
            level = int.Parse(values["level"].ToString());
            counterA = int.Parse(values["a"].ToString());
            counterB = int.Parse(values["b"].ToString());
            state = (eState)int.Parse(values["state"].ToString());
            MoonBug.Log(string.Format("[Award] Loaded Level {0} State{1} Counters A:{2} B:{3} of Award {4} ", level, state, counterA, counterB, data.identifier));

            return true;
        }
        return false;
    }

    public void Save(bool pForce)
    {
        // Writes only when changed since the last save or when forced.
        if (isDirty || pForce)
        {
            scratchSaveDict.Clear();
            scratchSaveDict.Add("level", level);
            scratchSaveDict.Add("a", counterA);
            scratchSaveDict.Add("b", counterB);
            scratchSaveDict.Add("state", (int)state);
            
                
            string jsonString = MiniJSON.Json.Serialize(scratchSaveDict);

            SingletonMonoBehaviour<User>.Instance.SetSetting(kAwardsDataPlayerPrefsPrefixKey + data.identifier, jsonString);

            MoonBug.Log(string.Format("[Award] Saved Level {0} State{1} Counters A:{2} B:{3} of Award {4} ", level, state, counterA, counterB, data.identifier));

            isDirty = false;
        }
    }

    public bool EvaluateProgress(out float pProgress, bool pQueryOnly)
    { 
        // CollectPending and Complete awards report full progress and can never complete again.
        if (state != eState.InProgress)
        {
            pProgress = 1f;
            return false;
        }
            
            
        switch (data.conditionType)
        {
        case eAwardConditionType.CollectXOfPickupY:
        case eAwardConditionType.UseXPowerups:
        case eAwardConditionType.EarnXGoldMedals:
        case eAwardConditionType.PokeFriendsXTimes:
        case eAwardConditionType.GrindMultiplierX:
        case eAwardConditionType.EscapeScullaXTimes:
        case eAwardConditionType.UseXOfPickupY:
            // Counter-based types divide counterA by the tier's paramX. Example: counterA 30 with
            // paramX 50 gives 0.6.
            pProgress = Mathf.Clamp01((float)counterA / data.conditions[level].paramX);
            break;
        case eAwardConditionType.XDailyChallenges:
            // The day count is read from LetterPickupManager instead of being kept in counterA.
            pProgress = Mathf.Clamp01((float)SingletonMonoBehaviour<LetterPickupManager>.Instance.DailyChallengeDaysCompleted / data.conditions[level].paramX);
            break;
        case eAwardConditionType.CompleteXMissions:
            {
                int metTotal = SingletonMonoBehaviour<MissionManager>.Instance.GetTotalCompleteMissions();
                // Mission totals are lifetime counts, so progress is measured from the previous
                // tier's target. Example: targets 10, 25 and 50, level 1 and 15 missions done give
                // (15 - 10) / (25 - 10) = 0.33.
                int startNo = 0;
                if (level > 0)
                    startNo = data.conditions[level-1].paramX;
                pProgress = Mathf.Clamp01((float)(metTotal - startNo) / (data.conditions[level].paramX - startNo));
                break;
            }
        case eAwardConditionType.OwnXNewBoards:
            {
                // Example: 7 owned boards minus kStartingBoardCount 2 gives 5 new boards.
                int boardCount = SingletonMonoBehaviour<CharacterManager>.Instance.FindOwnedSkateboardCount() - kStartingBoardCount;
                int startNo = 0;
                if (level > 0)
                    startNo = data.conditions[level-1].paramX;
                pProgress = Mathf.Clamp01((float)(boardCount - startNo) / (data.conditions[level].paramX - startNo));
                break;
            }
        case eAwardConditionType.OwnXFullOutfitsForCharacterY:
            {
                // paramY picks both the character and its starting outfit count; startNo stays 0,
                // so each tier is measured from zero.
                int outfitCount = SingletonMonoBehaviour<CharacterManager>.Instance.FindFullOwnedOutfits((eAvatar)data.conditions[level].paramY).Length - kStartingOutfitCounts[data.conditions[level].paramY];
                int startNo = 0;
                pProgress = Mathf.Clamp01((float)(outfitCount - startNo) / (data.conditions[level].paramX - startNo));
                break;
            }
            // counterA is the current run of qualifying weeks built by OnTopRunResults or
            // OnRankReached.
            case eAwardConditionType.ReachRankXInYWeeks:
            pProgress = Mathf.Clamp01((float)counterA / data.conditions[level].paramY); // param y is number of weeks
            break;
        case eAwardConditionType.CollectExactlyXCoins:
            // A count above the target gives 0 instead of being clamped, so only an exact hit
            // reaches 1. Example: paramX 100 completes with counterA 100 and shows 0.8 with 80.
            if (counterA > data.conditions[level].paramX)
                pProgress = 0;
            else
                pProgress = (float)counterA / data.conditions[level].paramX;
            break;
        default:
            throw new System.NotImplementedException("eAwardConditionType." + data.conditionType.ToString());
        }

        // Only a non-query call at full progress completes the level.
        if (!pQueryOnly && pProgress >= 1)
        {
            CompleteLevel();
            return true;
        }
        return false;
    }

    public void OnRunStart()
    {
        if (data.inOneRun)
	    {
            counterA = 0;
            counterB = 0;
	    }
    }

    public void OnRunEnded(int pCoins)
    {
        switch (data.conditionType)
        {
            case eAwardConditionType.CollectExactlyXCoins:
                // these are checked on run end
                if (pCoins <= data.conditions[level].paramX)
                {
                    // Reached only when the run's coins do not exceed the target; counterA then
                    // takes this run's coins, replacing any earlier value rather than keeping the
                    // best.
                    counterA = pCoins;
                    isDirty = true;
                }
                break;
        }
    }
    

    public void OnTopRunResults(eTopRunRank pRank, int pWeek)
    {
        switch (data.conditionType)
        {
            case eAwardConditionType.EarnXGoldMedals:
                if (pRank <= eTopRunRank.First)
                {
                    counterA++;
                    isDirty = true;
                }
                break;
            case eAwardConditionType.ReachRankXInYWeeks:
                // counterB holds the last qualifying week, and 0 means there is none. A qualifying
                // week that does not follow it restarts the streak at 1.
                bool consecutive = (counterB == 0 || pWeek == counterB + 1);
                if (pRank <= (eTopRunRank)data.conditions[level].paramX) 
                {
                    if (consecutive)
                        counterA++;
                    else
                        counterA = 1;
                    counterB = pWeek;
                }
                else
                {
                    // A week that misses the rank clears both the streak and the last qualifying
                    // week.
                    counterA = 0;
                    counterB = 0;
                }
                isDirty = true;
                break;
        }
    }
    
    public void OnRankReached(int pRank, int pThisWeekNumber)
    {
        switch (data.conditionType)
        {
            case eAwardConditionType.ReachRankXInYWeeks:
            // Example: counterB 4, week 5 and a qualifying rank raise the streak; any other case
            // sets it to 1 or 0 by rank alone. counterB becomes this week in both branches, even
            // when the rank misses.
            if (pThisWeekNumber-1 == counterB && pRank <= data.conditions[level].paramX) 
            {
                counterA ++;
                counterB = pThisWeekNumber;
            }
            else
            {
                counterA = pRank <= data.conditions[level].paramX ? 1 : 0;
                counterB = pThisWeekNumber;
            }
            isDirty = true;
            break;
        }
    }

    public void OnPokedFriend()
    {
        if (data.conditionType != eAwardConditionType.PokeFriendsXTimes)
            return;
        counterA++;
        isDirty = true;
    }

    public void OnGoldMedalAwarded()
    {
        if (data.conditionType != eAwardConditionType.EarnXGoldMedals)
            return;
        counterA++;
        isDirty = true;
    }

    public void OnCollectedPickup(ePickups pPickups, eAwardCollectType pCollectType, int pQuantity = 1)
    {
        // Counts only the pickup named by the current tier's paramY, and only when the collect
        // type shares a bit with the tier's paramZ mask; pQuantity is added as given.
        if (data.conditionType == eAwardConditionType.CollectXOfPickupY && (int)pPickups == data.conditions[level].paramY && ((int)pCollectType & data.conditions[level].paramZ) != 0)
        {
            counterA += pQuantity;
            isDirty = true;
        }
    }
    

    public void OnUsedPickup(ePickups pPickups)
    {
        switch (data.conditionType)
        {
            case eAwardConditionType.UseXPowerups:
                // Only the listed pickup kinds count as powerups; any other pickup is ignored.
                switch (pPickups)
                {
                    case ePickups.Rocket:
                    case ePickups.Magnet:
                    case ePickups.ScoreMultiplier:
                    case ePickups.CoinMultiplier:
                    case ePickups.CoinJump:
                    case ePickups.DoubleJump:
                        counterA++;
                        isDirty = true;
                        break;
                }
                break;
            case eAwardConditionType.UseXOfPickupY:
                if ((int)pPickups == data.conditions[level].paramY)
                {
                    counterA ++;
                    isDirty = true;
                }
                break;
        }
    }

    public void OnGrindMultiplierIncreased(int pMultiplier)
    {
        if (data.conditionType != eAwardConditionType.GrindMultiplierX)
            return;
        // Keeps the highest multiplier seen, so progress compares the best multiplier with paramX
        // rather than a running total.
        counterA = Mathf.Max(counterA, pMultiplier);
        isDirty = true;
    }

    public void OnEscapedFromScylla()
    {
        if (data.conditionType != eAwardConditionType.EscapeScullaXTimes)
            return;
        counterA++;
        isDirty = true;
    }

}
