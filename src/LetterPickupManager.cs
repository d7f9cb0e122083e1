/*
 * Tracks the daily word the player spells by collecting letter pickups, how far they have got, the
 * daily challenge streak and the reward for finishing. Start registers ApplicationPause, which
 * calls GetWordFromServer when the game resumes. Until the bonus character is unlocked, that
 * method uses the fixed word "HUGO". After that it asks the server for a daily word, caches the
 * response in user settings, and falls back to that cache when the network fails. LetterCollected
 * advances and saves the progress, GetCurrentLetter gives the next letter to show, and
 * ApplyDailyReward pays out for a finished word. Most state is kept in User settings so it
 * survives restarts.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using AssetLookup;
using FuzzNetClient;
using FuzzNetClient.HugoTrollRace2.DailyChallenge;
using FuzzNetClient.HugoTrollRace2;
using BrivaRo;
using BrivaRo.Metrics;


using SelnoRelClient.Store.Core;


class LetterPickupManager : SingletonMonoBehaviour<LetterPickupManager>
{
    /// <summary>
    /// Cleared when a new day's word starts and set at the end of ApplyDailyReward, which returns
    /// early while it is true.
    /// </summary>
    const string REWARDED_KEY = "HasAwardedDailyPrize";
    const string BONUS_UNLOCK_KEY = "BonusCharacterUnlockDayStart";

    /// <summary>
    /// Becomes true once a word is set, from "HUGO", the server or the cache; no shown code sets it
    /// back to false.
    /// </summary>
    bool m_wordReady = false;
    int m_letterProgress = 0;
    UILabel m_frontendText;
    UILabel m_menuTimer;
	bool m_CollectedThisRun = false;
    /// <summary>
    /// -1 marks the "HUGO" word; otherwise it is the streak position, used through
    /// DailyChallengeIndexSafe to pick from dailyRewards.
    /// </summary>
    public int DailyChallengeIndex = 0;

	public bool CollectedLetterThisRun { get{ return m_CollectedThisRun; } }
    public int DailyChallengeIndexSafe
    {
        get
        {
            // The clamp keeps reward lookups in range: index -1 reads reward 0, and index 10 with
            // 7 rewards reads reward 6.
            return Mathf.Clamp(DailyChallengeIndex, 0, SingletonMonoBehaviour<GameController>.Instance.dailyRewards.Length - 1);
        }
    }

    public AudioClip m_WordCompleteSound;
    public AudioClip m_ChallengeCompleteSound;

    private string m_currentWord;
    public string CurrentWord
    {
        get
        {
            return m_currentWord;
        }
        set
        {
            m_currentWord = value;
        }
    }

    public int Progress
    {
        get
        {
            return m_letterProgress;
        }
    }

    public int DailyChallengeDaysCompleted
    {
        get
        {
            // Counts today once its word is finished: index 2 gives 3 when complete, 2 otherwise.
            if (TodayComplete)
            {
                return DailyChallengeIndex+1;
            }
            else
            {
                return DailyChallengeIndex;
            }
        }
    }

    public bool TodayComplete
    {
        get
        {
            // True only when a word has been set and all of its letters have been collected.
            return (!WordActive && WordAvailable);
        }
    }
    public bool WordActive
    {
        get
        {
            if (CurrentWord == null)
                return false;
            // Progress equal to the word length means finished: for "HUGO", a progress of 4 makes
            // this false.
            return m_letterProgress < CurrentWord.Length;
        }
    }
    public bool WordAvailable
    {
        get
        {
            return m_wordReady;
        }
    }

    public DateTime WordExpiryTime { get; set; }

    public bool HasRewardBeenGiven
    {
        get
        {
            bool lValue = false;
            SingletonMonoBehaviour<User>.Instance.GetSetting(REWARDED_KEY, out lValue);
            return lValue;
        }
    }
    
    
    public void Start()
    {
        // Lets a resumed game recheck whether the daily word has expired.
        SingletonMonoBehaviour<GameController>.Instance.PauseCallback += ApplicationPause;               
    }


    public void GetWordFromServer()
    {
      
        long storedDate = 0;
        bool lDay1Eligible = false;

        // The day-1 check runs only when both settings are found.
        if(SingletonMonoBehaviour<User>.Instance.GetSetting("FirstPlayedDate", out storedDate)
        && SingletonMonoBehaviour<User>.Instance.GetSetting("Day1IncentiveValid", out lDay1Eligible))
        {
            if (lDay1Eligible)
            {
                DateTime lStartDay1 = FuzzNetTime.EpochToDateTime(storedDate);
                // Three windows are built from the first-play date: the rest of that day, then the
                // next day up to 19:54:59, then from 19:55:00 to 23:59:59 of that same next day.
                DateTime lEndDay1 = new DateTime(lStartDay1.Year, lStartDay1.Month, lStartDay1.Day, 23,59,59); //23/12/2014 23:59:59

                DateTime lStartDay2 = lEndDay1.AddSeconds(1);
                DateTime lEndDay2 = new DateTime(lStartDay2.Year, lStartDay2.Month, lStartDay2.Day, 19,54,59); //24/12/2014 19:54:59

                DateTime lStartDay3 = lEndDay2.AddSeconds(1);
                DateTime lEndDay3 = new DateTime(lStartDay3.Year, lStartDay3.Month, lStartDay3.Day, 23,59,59); //25/12/2014 23:59:59

                // In the first two windows the flag is kept true and in the third the offer
                // message is created; any other time, including before the first play, clears
                // eligibility.
                if(DateTime.Now >= lStartDay1 && DateTime.Now <= lEndDay2)
                {
                    MoonBug.Log("Day 1 Offer - first install window");
                    SingletonMonoBehaviour<User>.Instance.SetSetting("Day1IncentiveValid", true);
                }
                else if(DateTime.Now >= lStartDay3 && DateTime.Now <= lEndDay3)
                {
                    MoonBug.Log("Day 1 Offer - valid time window");
                    SingletonMonoBehaviour<MessageManager>.Instance.CreateMessage("SkateboardDay1");
                }
                else
                {
                    MoonBug.Log("Day 1 Offer - invalid window " + DateTime.Now.ToShortTimeString());
                    SingletonMonoBehaviour<User>.Instance.SetSetting("Day1IncentiveValid", false);
                }
            } 
            else 
            {
                MoonBug.Log("Day 1 Offer - not eligible");
            }
           
        }


        //if we have not unlocked Hugo yet, then do the work
        if (SingletonMonoBehaviour<CharacterManager>.Instance.IsBonusCharacterUnlocked() == false)
        {
            // While the bonus character is locked, the word is fixed and saved progress is read
            // back instead of being reset.
            CurrentWord = "HUGO";
            m_wordReady = true;
            SingletonMonoBehaviour<User>.Instance.GetSetting("LetterPickupProgress", out m_letterProgress);
            // Caps letter pickups at the word length, which is 4 for "HUGO".
            SingletonMonoBehaviour<PlaceholderPickupMgr>.Instance.OverrideMaxPickups(ePickups.LetterPickup, CurrentWord.Length);
            DailyChallengeIndex = -1;
            SingletonMonoBehaviour<LetterPickupManager>.Instance.WordExpiryTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
           
        }
        else
        {
            //Check if we have a word for today and the time hasnt expired
            TimeSpan timeleft = SingletonMonoBehaviour<LetterPickupManager>.Instance.WordExpiryTime - FuzzNetTime.UtcNow;
            
            // A server word that has not expired is kept; an index of -1 (the "HUGO" word) always
            // forces a fetch.
            if ((DailyChallengeIndex != -1) && (timeleft.TotalSeconds > 0))
            {
                MoonBug.Log("We dont need to get a new daily word. Time remain = " + timeleft.TotalSeconds + " DailyChallengeIndex = " + DailyChallengeIndex);
                return;
            }

            MoonBug.Log("Getting new daily word from server");

            //get the word from the server
            DailyChallengeRequest lDcRequest = new DailyChallengeRequest();
            // Local offset from UTC in milliseconds, for example 3600000 at UTC+1.
            lDcRequest.TimeZoneOffset = (long)(DateTime.Now - DateTime.UtcNow).TotalMilliseconds;

            lDcRequest.fuzznetRequestCompleteCallback +=
                (req) => {
                    DailyChallengeResponse lDCResponse = (DailyChallengeResponse)req.fuzznetResponse;
                    if (lDCResponse == null || req.fuzznetError is FuzzNetClient.FuzznetNetworkAccessError)
                    {
                        Debug.LogError("Could not get daily challenge from server. Checking for cached version. " + req.fuzznetError.message);
                        string cached = null;
                        // Rebuilds the last successful response from its cached JSON; with no
                        // cache nothing changes and a later call tries again.
                        if (SingletonMonoBehaviour<User>.Instance.GetSetting("ActiveDailyChallenge", out cached))
                        {
                            Dictionary<string, object> dict = (Dictionary<string, object>)MiniJSON.Json.Deserialize(cached);
                            lDCResponse = new DailyChallengeResponse();
                            lDCResponse.Deserialise(dict);
                        }
                        else
                        {
                            //do nothing and return, this will retry next time, which will use the previous values.
                           return;
                        }
                    }
                    else
                    {
                        //cache the response
                        string json = lDCResponse.Serialise();
                        // Saved so a later network failure can fall back to this word.
                        SingletonMonoBehaviour<User>.Instance.SetSetting("ActiveDailyChallenge", json);
                    }

                    CurrentWord = lDCResponse.DailyWord;
                    int lCurrentDay = lDCResponse.DayOfYear;
                    m_wordReady = true;

                    int lPlayerDay;
                    SingletonMonoBehaviour<User>.Instance.GetSetting("LetterPickupDay", out lPlayerDay);

                    // The streak index starts at 0 when no saved value exists.
                    if (SingletonMonoBehaviour<User>.Instance.GetSetting("DailyChallenge_CurrentIndex", out DailyChallengeIndex) == false)
                    {
                        DailyChallengeIndex = 0;
                    }

                    // Expiry comes from the server's remaining seconds, and
                    // GetTimeStringWithoutPrefix counts down to it.
                    WordExpiryTime = FuzzNetTime.UtcNow.AddSeconds(lDCResponse.SecondsRemaining);

                    //dont have progress for this word yet, clear it and start new one
                    if (lCurrentDay != lPlayerDay)
                    {
                        // A different day of year starts a new word: the reward flag is cleared,
                        // the streak moves on or resets, and progress goes to zero.
                        SingletonMonoBehaviour<User>.Instance.SetSetting(REWARDED_KEY, false);
                        BrivaRo.Metrics.MetricsManager.LogEvent("Misc", "DailyWord_Start");
                       
                        bool completedLastChallenge;
                        long lastCompleteTimestamp;
                        if(!SingletonMonoBehaviour<User>.Instance.GetSetting("DailyChallengeComplete", out completedLastChallenge))
                        {
                            completedLastChallenge = false;
                        }
                        if( !SingletonMonoBehaviour<User>.Instance.GetSetting("DailyChallengeCompleteTime", out lastCompleteTimestamp))
                        {
                            lastCompleteTimestamp = 0;
                        }

                        // The streak continues only if the last challenge was completed and its
                        // stored time (the end of that word's day, in epoch milliseconds) plus 24
                        // hours is still ahead: finishing on day D keeps the streak until the end
                        // of day D+1.
                        if(completedLastChallenge && lastCompleteTimestamp + 86400000L > FuzzNetTime.DateTimeToEpoch(FuzzNetTime.UtcNow))
                        {
                            DailyChallengeIndex++;
                            SingletonMonoBehaviour<User>.Instance.SetSetting("DailyChallenge_CurrentIndex", DailyChallengeIndex);
                        }
                        else
                        {
                            //if we didnt complete the last challenge, restart streak
                            BrivaRo.Metrics.MetricsManager.LogEvent("DailyChallengeStreak", "LastStreakDays", new Dictionary<string, object>() { { "LastStreakDays", DailyChallengeIndex } });
                            DailyChallengeIndex = 0;
                            SingletonMonoBehaviour<User>.Instance.SetSetting("DailyChallenge_CurrentIndex", DailyChallengeIndex);
                        }

                        // Cleared so the new word must be finished to extend the streak again.
                        SingletonMonoBehaviour<User>.Instance.SetSetting("DailyChallengeComplete", false);

                        SingletonMonoBehaviour<User>.Instance.SetSetting("LetterPickupDay", lCurrentDay);
                        SingletonMonoBehaviour<User>.Instance.SetSetting("LetterPickupProgress", 0);
                        m_letterProgress = 0;

                        // Refreshes the daily challenge page if it is loaded.
                        UIPanel lPage = SingletonMonoBehaviour<UI>.Instance.GetPanel("DailyChallenge");
                        if (lPage != null)
                        {
                            DailyChallengePage dailyChallengePage = lPage.GetComponent<DailyChallengePage>();
                            if (dailyChallengePage != null)
                            {
                                dailyChallengePage.SetupDailyChallengeMenu();
                            }
                        }
                    }
                    else
                    {
                        // Same day as the saved word: resumes the saved progress.
                        SingletonMonoBehaviour<User>.Instance.GetSetting("LetterPickupProgress", out m_letterProgress);
                    }
                    // Runs for both new and resumed words, so the pickup cap matches whichever
                    // word was loaded.
                    SingletonMonoBehaviour<PlaceholderPickupMgr>.Instance.OverrideMaxPickups(ePickups.LetterPickup, CurrentWord.Length);
                };
            SingletonMonoBehaviour<GameController>.Instance.fuzzNetter.Send(lDcRequest, new BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });
        }
    }

    /// <summary>
    /// Wraps the collected letters in a colour tag, closes it at the first uncollected letter and
    /// puts a space after each letter: "HUGO" with progress 2 gives "[FAB600]H U [-]G O ".
    /// </summary>
    string WordToHUD(string currentWord)
    {
        bool coloured = false;
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < currentWord.Length; ++i)
        {

            if (!coloured && m_letterProgress > i)
            {
                sb.Append("[FAB600]");
                coloured = true;
            }
            else if (coloured && m_letterProgress <= i)
            {
                sb.Append("[-]");
                coloured = false;
            }

            sb.Append(currentWord[i]+" ");
        }

        return sb.ToString();
    }

  
    public char GetCurrentLetter()
    {
        // The progress count indexes the next letter: with 1 of "HUGO" collected this returns 'U'.
        // LetterPickup.OnEnable checks WordActive before calling this.
        return CurrentWord[m_letterProgress];
    }

    internal void LetterCollected()
    {
		m_CollectedThisRun = true;
        ++m_letterProgress;
        MoonBug.Log("Current word progress : " + CurrentWord.Substring(0,m_letterProgress));

		string cachedCurrentWord = CurrentWord;
		// The toast text splits the word at the progress point, with a colour tag before the
		// uncollected rest; the completion sound is passed only when this letter finishes the
		// word.
		SingletonMonoBehaviour<ToastManager>.Instance.QueueToast(
			ToastMessageData.CreateDailyWord(
				cachedCurrentWord.Substring(0,m_letterProgress) + "[ffffff01]" + cachedCurrentWord.Substring(m_letterProgress),
				cachedCurrentWord,
				null,
				m_letterProgress >= CurrentWord.Length ? m_WordCompleteSound : null
			)
		);

        // Saved after every letter, so GetWordFromServer can restore the progress on the same day.
        SingletonMonoBehaviour<User>.Instance.SetSetting("LetterPickupProgress", m_letterProgress);
    }

    public int GetRewardValue()
    {
        // -1 means today's reward is not coins.
        if (SingletonMonoBehaviour<GameController>.Instance.dailyRewards[DailyChallengeIndexSafe].rewardType == DailyReward.RewardType.Coins)
        {
            return SingletonMonoBehaviour<GameController>.Instance.dailyRewards[DailyChallengeIndexSafe].quantity;
        }
        else
        {
            return -1;
        }
    }
    public void ApplyDailyReward(bool lDouble)
    {
        if (HasRewardBeenGiven == true)
        {
            return;
        }

        // An unfinished word pays nothing, but REWARDED_KEY is still set at the end.
        if (m_letterProgress >= CurrentWord.Length)
        {
            if (SingletonMonoBehaviour<GameController>.Instance.dailyRewards[DailyChallengeIndexSafe].rewardType == DailyReward.RewardType.Coins)
            {
                // lDouble doubles the coin amount: 50 coins become 100.
                SingletonMonoBehaviour<User>.Instance.IncrementSetting("Currency_Coins",
                    SingletonMonoBehaviour<GameController>.Instance.dailyRewards[DailyChallengeIndexSafe].quantity * (lDouble ? 2 : 1));
            }
            else
            {
                SingletonMonoBehaviour<HugoController>.Instance.SuperMysteryBoxesCollected++;
                SingletonMonoBehaviour<HugoController>.Instance.MysteryBoxesCollected++;
                MysteryBoxRewardsPage.SetType(MysteryBoxManager.EMysteryBoxType.Super);
                UISingletonScreen<MysteryBoxRewardsPage>.Instance.ShowMenu();
            }

            // The first finished word while the bonus character is locked unlocks it; the
            // streak-completion settings are written only in the else branch.
            if (SingletonMonoBehaviour<CharacterManager>.Instance.IsBonusCharacterUnlocked() == false)
            {
                SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge("TheGreatDane");

                string itemName = string.Format("Character{0:d2}", (int)eAvatar.Hugo);
                StoreItem hugoItem = SingletonMonoBehaviour<StoreManager>.Instance.FindItemName("Character", itemName);

                SingletonMonoBehaviour<CharacterManager>.Instance.SetBonusCharacterUnlocked();
                UISingletonScreen<MainMenuScreen>.Instance.AddHugoBadge(hugoItem);

                // Stores the unlock time as the end of the word's day.
                SingletonMonoBehaviour<User>.Instance.SetSetting(BONUS_UNLOCK_KEY, FuzzNetTime.GetEndOfDay(WordExpiryTime));
            }
            else
            {
				
				string rewardIcon;
                if (SingletonMonoBehaviour<GameController>.Instance.dailyRewards[DailyChallengeIndexSafe].rewardType == DailyReward.RewardType.Coins)
                {
                    rewardIcon = "Icon_Graphic_CoinBag";
                }
                else
                {
                    rewardIcon = "Icon_Graphic_MysteryBox_gold";
                }

				BrivaRo.Metrics.MetricsManager.LogEvent("Misc", "DailyWord_Complete");

				SingletonMonoBehaviour<MissionManager>.Instance.IncrementMissionScore(Mission.EObjectiveType.k_completeDailyChallenge, 1);
                SingletonMonoBehaviour<User>.Instance.SetSetting("DailyChallengeComplete", true);
                // This time feeds the 24-hour streak check in GetWordFromServer.
                SingletonMonoBehaviour<User>.Instance.SetSetting("DailyChallengeCompleteTime", FuzzNetTime.GetEndOfDay(WordExpiryTime));
            }
        }
        SingletonMonoBehaviour<User>.Instance.SetSetting(REWARDED_KEY, true);
    }

	public void ResetPerRunValues()
	{
		m_CollectedThisRun = false;
	}

    public bool HugoChallengeActive()
    {
        bool lUnlocked = SingletonMonoBehaviour<CharacterManager>.Instance.IsBonusCharacterUnlocked();

        //If we havent unlocked hugo OR we have unlocked Hugo AND no daily challenge has started yet
        if(lUnlocked == false || (lUnlocked && DailyChallengeIndex == -1))
        {
            return true;
        }
     
        return false;
    }

    void ApplicationPause(bool pauseState)
    {
        // Only a resume rechecks the word; pausing does nothing.
        if (pauseState == false)
        {
            GetWordFromServer();
        }
    }

    public string GetDailyChallengeTimeRemain()
    {
        // Puts the countdown into a localised format string.
        return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("DailyChallenge_TimeVar"), GetTimeStringWithoutPrefix());
    }

    public string GetTimeStringWithoutPrefix()
    {
        DateTime time;
        TimeSpan timeleft = SingletonMonoBehaviour<LetterPickupManager>.Instance.WordExpiryTime - FuzzNetTime.UtcNow;
        if (timeleft.TotalSeconds <= 0.0)
        {
            // After expiry the countdown shows 00:00:00 rather than a negative time.
            timeleft = new TimeSpan(0L);
        }
        // Adding the span to DateTime.MinValue lets a time-of-day format print it: 1 h 5 min 9 s
        // left prints 01:05:09.
        time = DateTime.MinValue + timeleft;
        return time.ToString("HH\\:mm\\:ss");
    }
}
